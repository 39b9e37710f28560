/*
 * Checks first launch end to end: a new player starts in the classic gameplay tutorial, closing
 * its end popup leads to the main menu, and a relaunch keeps that.
 */
using System;
using System.IO;
using IxlaVel.Gaming.Engine;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LaunchTests
{
    [Fact]
    public void NewPlayerEndsTutorialIntoMainMenuAndKeepsItOnRestart()
    {
        string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Host.Start(data);
        Host.Frames(120);
        Assert.Equal("GamePlay_Classic", Application.loadedLevelName);
        Assert.True(Host.Tap("TutorialEndPopupClose"));
        Host.Frames(120);
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.Equal("MainMenu", GameEngine.CurrentLayer);
        Host.Run("quit");
        // Reusing the same data folder is what lets the relaunch see the finished tutorial.
        Host.Start(data);
        Host.Frames(60);
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.False(GUtility.Me.PProgress.IsTutorial);
    }
}
