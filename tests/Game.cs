using System;
using System.IO;
using UnityEngine;

/// <summary>
/// A fresh start of the app on a data folder of the test's own.
/// </summary>
public static class Game
{
    public static string NewDataFolder()
    {
        return Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    }

    /// <summary>
    /// Starts the app on data (a new folder when null), writing parameters.txt first when given,
    /// and runs frames until the first scene has loaded.
    /// </summary>
    public static string Start(string data = null, string parameters = null, int frames = 120)
    {
        data = data ?? NewDataFolder();
        if (parameters != null)
        {
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(data, "parameters.txt"), parameters);
        }
        Host.Start(data);
        Host.Frames(frames);
        return data;
    }

    /// <summary>
    /// A returning player's start: the tutorial done, landing on the main menu.
    /// </summary>
    public static string StartOnMainMenu(string parameters = null)
    {
        string data = Start(null, parameters);
        Host.Tap("TutorialEndPopupClose");
        Host.Frames(120);
        return data;
    }

    /// <summary>
    /// The text of the active object's TextMesh.
    /// </summary>
    public static string Text(string name)
    {
        return Host.Find(name).GetComponent<TextMesh>().text;
    }
}
