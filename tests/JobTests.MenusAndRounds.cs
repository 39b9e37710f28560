/*
 * End-to-end checks of the menus and of a round's end, each starting the app on a fresh data
 * folder through Game and driving it with Host taps, swipes, mouse states and frame runs, then
 * asserting on the loaded scene, the GameEngine layer, shown texts and saved progress. PlayClassic
 * and EndRound are shared helpers, internal so other parts of JobTests can reuse them: the first
 * reaches a Classic round, the second ends one through the power-ups offer. Tests that check
 * persistence keep the returned data folder and relaunch on it with Host.Start.
 */
using System.IO;
using IxlaVel.Gaming.Engine;
using UnityEngine;
using Xunit;

public partial class JobTests
{
    /// <summary>
    /// Parameters go on to StartOnMainMenu, which writes them to parameters.txt; the data folder is
    /// returned so a caller can relaunch on the same saved progress.
    /// </summary>
    internal static string PlayClassic(string parameters = null)
    {
        string data = Game.StartOnMainMenu(parameters);
        Assert.True(Host.Tap("Play"));
        Host.Frames(60);
        Assert.Equal("GamePlay_Classic", Application.loadedLevelName);
        return data;
    }

    // Ends the round as the board does: the power-ups offer, then No thanks.
    internal static void EndRound(int score, int coins = 0)
    {
        // Score and coins are set before the offer so the game over reached through No thanks
        // shows them; EndRound(500, 30) is expected to show "500" and "30".
        GUtility.Me.Score = score;
        GUtility.Me.CoinEarned = coins;
        Singleton<ScreenPowerUps>.Me.ShowScreen();
        Host.Frames(40);
        Assert.True(Host.Tap("NoThanksPowerUpsButton"));
        // 240 frames leave time for the game-over screen to come up before the caller asserts on
        // it.
        Host.Frames(240);
    }

    /// <summary>
    /// Values are changed only in memory, so the relaunch can show them only if the pause event
    /// saved them.
    /// </summary>
    [Fact]
    public void ProgressSavedOnPauseComesBackOnNextLaunch()
    {
        string data = Game.StartOnMainMenu();
        GUtility.Me.PProgress.Coins = 777;
        GUtility.Me.PProgress.Modes[0].BestScore = 4321;
        GUtility.Me.PProgress.IsMute = true;
        Host.Run("pause");
        // Relaunches on the same folder without a quit, so nothing but the pause could have
        // written the values.
        Host.Start(data);
        Host.Frames(120);
        Assert.Equal(777, GUtility.Me.PProgress.Coins);
        Assert.Equal(4321, GUtility.Me.PProgress.Modes[0].BestScore);
        Assert.True(GUtility.Me.PProgress.IsMute);
        // StartOnMainMenu closed the tutorial popup, and that finished tutorial is expected to be
        // kept too.
        Assert.False(GUtility.Me.PProgress.IsTutorial);
    }

    [Fact]
    public void ModeChooserMovesBetweenModesAndPlayStartsOrOpensUnlock()
    {
        Game.StartOnMainMenu();
        Assert.True(Host.Find("ClassicDot") != null && Host.Find("ExtremeDot") == null);
        // A 400-pixel swipe moves the chooser one mode on, from Classic to Extreme, swapping which
        // page dot exists.
        Host.Swipe(400);
        Host.Frames(60);
        Assert.Equal("Extreme", Game.Text("ModeTitle"));
        Assert.True(Host.Find("ExtremeDot") != null && Host.Find("ClassicDot") == null);
        // "10.000" is the Extreme unlock score as this label prints it;
        // UseCoinsOnUnlockScreenPaysAndStartsExtreme checks the same 10000 in the unlock message.
        Assert.Contains("10.000", Game.Text("ReachToUnlock"));
        // Play on a locked Extreme opens the unlock offer layer instead of loading a scene.
        Host.Tap("Play");
        Host.Frames(40);
        Assert.Equal("UnlockExtreme", GameEngine.CurrentLayer);
        Assert.True(Host.Tap("NoThanksExtremeModeScreen"));
        Host.Frames(30);
        // ResetSelectedMode is expected to bring the chooser straight back to Classic, title and
        // dot.
        ModeChooser.instance.ResetSelectedMode();
        Assert.Equal("Classic", Game.Text("ModeTitle"));
        Assert.NotNull(Host.Find("ClassicDot"));
        Assert.True(Host.Tap("rightArrow"));
        Host.Frames(60);
        Assert.True(Host.Tap("leftArrow"));
        Host.Frames(60);
        Assert.Equal("Classic", Game.Text("ModeTitle"));
        // A fresh folder has no best score, so the Classic best label holds "0".
        Assert.Contains("0", Game.Text("ClassicBest"));
        Host.Tap("Play");
        Host.Frames(60);
        Assert.Equal("GamePlay_Classic", Application.loadedLevelName);
    }

    [Fact]
    public void PressShrinksButtonReleaseFiresAndGrowsBack()
    {
        Game.StartOnMainMenu();
        Transform arrow = Host.Find("rightArrow").transform;
        Vector3 p = Host.ScreenPoint(Host.Find("rightArrow"));
        // Holding the mouse down on the arrow for 20 frames must shrink it without firing, so the
        // mode stays Classic.
        EngineHost.SetMouse(p, true);
        Host.Frames(20);
        Assert.True(arrow.localScale.x < 0.95f);
        Assert.Equal("Classic", Game.Text("ModeTitle"));
        // Releasing away from the button, at the screen centre, is expected to grow it back to
        // scale 1 within three decimals and still not fire.
        EngineHost.SetMouse(new Vector3(Screen.width / 2f, Screen.height / 2f, 0), false);
        Host.Frames(30);
        Assert.Equal(1f, arrow.localScale.x, 3);
        Assert.Equal("Classic", Game.Text("ModeTitle"));
        Assert.True(Host.Tap("rightArrow"));
        Host.Frames(60);
        Assert.Equal("Extreme", Game.Text("ModeTitle"));
        // With input disabled a full tap on the left arrow is ignored and the mode stays Extreme;
        // the flag is set back right after so later taps work.
        InputHandler.inputsEnabled = false;
        Host.Tap("leftArrow");
        Host.Frames(60);
        Assert.Equal("Extreme", Game.Text("ModeTitle"));
        InputHandler.inputsEnabled = true;
        // On the "Wait" layer the settings button does nothing, which shows taps depend on the
        // current layer.
        GameEngine.CurrentLayer = "Wait";
        Host.Tap("ShowSettingMenu");
        Assert.Equal("Wait", GameEngine.CurrentLayer);
        GameEngine.CurrentLayer = "MainMenu";
        Assert.True(Host.Tap("ShowSettingMenu"));
        Assert.Equal("Settings", GameEngine.CurrentLayer);
    }

    [Fact]
    public void UseCoinsOnUnlockScreenPaysAndStartsExtreme()
    {
        Game.StartOnMainMenu();
        // 500 coins are enough to pay for the Extreme unlock shown on the offer.
        GUtility.Me.PProgress.Coins = 500;
        Host.Tap("rightArrow");
        Host.Frames(60);
        Host.Tap("Play");
        Host.Frames(40);
        Assert.Equal("UnlockExtreme", GameEngine.CurrentLayer);
        Assert.Contains("500", Game.Text("ExtremeCoins"));
        Assert.Contains("10000", Game.Text("ExtremeMessage"));
        Assert.True(Host.Tap("ExtremeModeScreenUseCoins"));
        // Each of the first six frames after the tap must already be off the unlock layer, so the
        // offer closes at once.
        for (int i = 0; i < 6; i++)
        {
            Host.Frames(1);
            Assert.NotEqual("UnlockExtreme", GameEngine.CurrentLayer);
        }
        Host.Frames(60);
        // 500 - 200 means the coin unlock costs 300; it unlocks Extreme for this play only, not
        // for good, and loads the Challenge scene.
        Assert.Equal(200, GUtility.Me.PProgress.Coins);
        Assert.True(ModeManager.IsExtremeTemporaryUnlocked);
        Assert.False(ModeManager.IsExtremePersistentUnlocked);
        Assert.Equal("GamePlay_Challenge", Application.loadedLevelName);
    }

    [Fact]
    public void ClassicRoundAtUnlockScoreUnlocksExtremeForGood()
    {
        string data = PlayClassic();
        // A Classic score of exactly 10000, the unlock score, is expected to unlock Extreme for
        // good.
        EndRound(10000);
        Assert.True(ModeManager.IsExtremePersistentUnlocked);
        // Quit, then relaunch on the same folder, so the unlock must have been saved.
        Host.Run("quit");
        Host.Start(data);
        Host.Frames(120);
        Assert.True(ModeManager.IsExtremeModeUnlocked);
        Host.Tap("rightArrow");
        Host.Frames(60);
        Assert.NotNull(Host.Find("unlockedExtreme"));
    }

    [Fact]
    public void GameOverKeepsBestScoreCountsUpAddsCoinsReplaysAndGoesHome()
    {
        PlayClassic();
        // First round on a fresh folder: 500 is a new best and the 30 coins are the only coins, so
        // the title says New Highscore and the coin total is 30.
        EndRound(500, 30);
        Assert.Equal("Game Over", GameEngine.CurrentLayer);
        Assert.Equal("New Highscore", Game.Text("GameOverTitle"));
        Assert.Equal(500, GUtility.Me.PProgress.Modes[0].BestScore);
        Assert.Equal("500", Game.Text("Score"));
        Assert.Equal("30", Game.Text("EarnedCoins"));
        Assert.Equal(30, GUtility.Me.PProgress.Coins);
        // The best score must already be written to Settings.dat in the persistent data path, not
        // only held in memory.
        Assert.Contains("<BestScore>500</BestScore>", File.ReadAllText(Path.Combine(Application.persistentDataPath, "Settings.dat")));
        Assert.True(Host.Tap("ReplyGame"));
        Host.Frames(90);
        Assert.Equal("Game Play", GameEngine.CurrentLayer);
        // After a replay the power and undo costs are expected back at 50 and 25.
        Assert.Equal(50, GUtility.Me.CurPMode.LastPowerCost);
        Assert.Equal(25, GUtility.Me.CurPMode.LastUndoCost);
        // 200 is below the kept best of 500, so the title is the plain "Score" and the best stays
        // 500.
        EndRound(200);
        Assert.Equal("Score", Game.Text("GameOverTitle"));
        Assert.Equal("Won 0", Game.Text("MWon"));
        Assert.Equal(500, GUtility.Me.PProgress.Modes[0].BestScore);
        // In multiplayer a "win" game over adds the 40 earned coins: 30 + 40 = 70; the flag is
        // cleared after so the home button acts as in single play.
        GUtility.Me.CurEMode.IsMultiplyer = true;
        GUtility.Me.CoinEarned = 40;
        SingletonAuto<NotificationCentre>.Me.PostNotification(new Notification(GUtility.Me, "ShowGameOver", new GameOverData { Status = "win" }));
        Host.Frames(120);
        Assert.Equal(70, GUtility.Me.PProgress.Coins);
        GUtility.Me.CurEMode.IsMultiplyer = false;
        Assert.True(Host.Tap("GoToHome"));
        Host.Frames(60);
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.Equal("MainMenu", GameEngine.CurrentLayer);
    }

    [Fact]
    public void PowerUpsOfferShowsOnceAndNoThanksEndsTheRound()
    {
        PlayClassic();
        ScreenPowerUps offer = Singleton<ScreenPowerUps>.Me;
        offer.ShowScreen();
        Host.Frames(40);
        Assert.Equal("EndGamePowerUps", GameEngine.CurrentLayer);
        // The layer is put back by hand so a second ShowScreen can be seen to leave it alone: the
        // offer shows once per round.
        GameEngine.CurrentLayer = "Game Play";
        offer.ShowScreen();
        Host.Frames(40);
        Assert.Equal("Game Play", GameEngine.CurrentLayer);
        // The offer layer is restored so the No thanks tap is accepted.
        GameEngine.CurrentLayer = "EndGamePowerUps";
        Assert.True(Host.Tap("NoThanksPowerUpsButton"));
        Host.Frames(60);
        Assert.False(offer.isShowed);
        Assert.Equal(GamePlayState.Gameover, GUtility.Me.GameStatus);
        Assert.True(Host.Find("GameOverParentObj") != null);
        Assert.Equal("Game Over", GameEngine.CurrentLayer);
        // After game over the offer is expected not to show again and the layer to stay on Game
        // Over.
        offer.ShowScreen();
        Host.Frames(40);
        Assert.False(offer.isShowed);
        Assert.Equal("Game Over", GameEngine.CurrentLayer);
    }

    [Fact]
    public void PauseInGameplayShowsOverlayAndTapResumes()
    {
        PlayClassic();
        // A pause followed by a resume event still leaves the game paused, with its overlay and
        // Resume shown.
        Host.Run("pause");
        Host.Run("resume");
        Assert.True(PauseBoard.IsGamePaused);
        Assert.True(Host.Find("PauseBackground") != null && Host.Find("Resume") != null);
        Vector3 mid = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        // Pressing at the screen centre hides the overlay within 30 frames while the game stays
        // paused; only the release, two frames later, unpauses it.
        EngineHost.SetMouse(mid, true);
        Host.Frames(30);
        Assert.True(PauseBoard.IsGamePaused);
        Assert.Null(Host.Find("PauseBackground"));
        EngineHost.SetMouse(mid, false);
        Host.Frames(2);
        Assert.False(PauseBoard.IsGamePaused);
    }

    [Fact]
    public void PickedLanguageSwitchesTextsFlagAndIsKept()
    {
        string data = Game.StartOnMainMenu();
        Assert.True(Host.Tap("ShowSettingMenu"));
        Assert.True(Host.Tap("ShowLangMenu"));
        Host.Frames(90);
        Assert.Equal("Localization", GameEngine.CurrentLayer);
        // Picking Spanish is expected to translate the mode title, change the flag sprite, close
        // the language menu and go back to Settings.
        Assert.True(Host.Tap("Spanish"));
        Host.Frames(90);
        Assert.Equal("Clásico", Game.Text("ModeTitle"));
        Assert.Equal("Spanish", Host.Find("LangFlag").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("Settings", GameEngine.CurrentLayer);
        Assert.Null(Host.Find("LangMenuParentObj"));
        // Quit and relaunch on the same folder: the language must come back from saved settings.
        Host.Run("quit");
        Host.Start(data);
        Host.Frames(120);
        Assert.Equal("Spanish", GarviZoTranslator.Translator.usedLanguage);
        Assert.Equal("Clásico", Game.Text("ModeTitle"));
    }

    [Fact]
    public void RateMeShowsAfterTwoNewBestScoresAndYesStopsIt()
    {
        PlayClassic();
        // 100 then 200 are each a new best on a fresh folder, so the counter reaches 2.
        EndRound(100);
        Host.Tap("ReplyGame");
        Host.Frames(90);
        EndRound(200);
        Assert.Equal(2, RateMePopup.actHighscores);
        Host.Tap("GoToHome");
        Host.Frames(90);
        // With two new bests the home button opens the rate-me popup instead of the plain main
        // menu.
        Assert.Equal("RateMePopup", GameEngine.CurrentLayer);
        Assert.True(Host.Find("RateMeContent") != null);
        Assert.True(Host.Tap("RateMePopupYes"));
        Host.Frames(60);
        // Yes sets the counter to -1, the same value CloudMergeAndServerRewards brings in as
        // RateMePopupCounter=-1.
        Assert.Equal(-1, RateMePopup.actHighscores);
        Assert.Equal("MainMenu", GameEngine.CurrentLayer);
    }

    [Fact]
    public void HelpReplaysTutorialAndClosingItReturnsToMainMenu()
    {
        Game.StartOnMainMenu();
        Assert.True(Host.Tap("ShowSettingMenu"));
        // Help from settings replays the tutorial inside the Classic scene, ending on its end
        // popup.
        Assert.True(Host.Tap("HelpOption"));
        Host.Frames(90);
        Assert.Equal("GamePlay_Classic", Application.loadedLevelName);
        Assert.Equal("TutorialEndPopup", GameEngine.CurrentLayer);
        Assert.True(Host.Tap("TutorialEndPopupClose"));
        Host.Frames(60);
        Assert.Equal("MainMenu", Application.loadedLevelName);
        // Closing that popup returns home, clears the from-options flag and saves the tutorial as
        // done in Settings.dat.
        Assert.False(GUtility.Me.IsTutorailFromOption);
        Assert.Contains("<IsTutorial>false</IsTutorial>", File.ReadAllText(Path.Combine(Application.persistentDataPath, "Settings.dat")));
    }
}
