/*
 * Checks saving, loading and the Extreme mode unlock in a running game. Tests read the
 * Settings.dat progress file through Saved. Before launch they seed save files, prefs files or a
 * parameters.txt of remote settings. They then relaunch on the same folder to show what persists.
 * Launch merges and SyncDataToiCloud are checked with worked coin, score and popup-state values.
 * The unlock tests drive rounds and unlock-screen taps through Host and JobTests.
 */
using System.IO;
using IxlaVel.Gaming.Engine;
using UnityEngine;
using Xunit;

public partial class RuleTests
{
    /// <summary>
    /// Reads the progress file as raw text, so tests can look for plain XML tags or their absence.
    /// </summary>
    static string Saved(string data)
    {
        return File.ReadAllText(Path.Combine(data, "Settings.dat"));
    }

    [Fact] // Save throttle: 2 s of real time between non-forced saves; pause and quit always write.
    public void QuickSavesAreDroppedButPauseAndQuitAlwaysWrite()
    {
        string data = JobTests.PlayClassic();
        // Waiting 130 frames first puts any save made during startup outside the throttle window.
        Host.Frames(130);
        GUtility g = GUtility.Me;
        g.PProgress.Coins = 1;
        // The first save writes. A second one straight after is dropped by the 2 s throttle, and
        // so is one after only 100 more frames.
        Assert.True(g.SavePProgres());
        g.PProgress.Coins = 2;
        Assert.False(g.SavePProgres());
        Host.Frames(100);
        Assert.False(g.SavePProgres());
        // The dropped saves left Coins 1 on disk.
        Assert.Contains("<Coins>1</Coins>", Saved(data));
        // 25 more frames, 125 since the first save, clear the window, so this write goes through.
        Host.Frames(25);
        Assert.True(g.SavePProgres());
        Assert.Contains("<Coins>2</Coins>", Saved(data));
        g.Score = 300;
        g.PProgress.Coins = 3;
        // Pause writes even inside the throttle window, and the current round score goes with it.
        Host.Run("pause");
        Assert.Contains("<Score>300</Score>", Saved(data));
        Assert.Contains("<Coins>3</Coins>", Saved(data));
        Host.Run("resume");
        g.PProgress.Coins = 4;
        Host.Run("quit");
        Assert.Contains("<Coins>4</Coins>", Saved(data));
        Host.Start(data);
        Host.Frames(120);
        // After the relaunch, the 300 written at pause is read back as the classic mode's score.
        Assert.Equal(300, GUtility.Me.PProgress.Modes[0].Score);
    }

    [Fact] // A missing or unreadable save gives fresh defaults, saved as plain XML.
    public void MissingOrGarbageSaveStartsFreshAndIsRewritten()
    {
        // A start with no save file writes fresh progress as plain XML.
        string data = Game.Start();
        Assert.StartsWith("<?xml", Saved(data));
        Assert.True(GUtility.Me.PProgress.IsTutorial);
        data = Game.NewDataFolder();
        Directory.CreateDirectory(data);
        // Unreadable content is treated like a missing save. The game gets defaults with the
        // tutorial on, 0 coins and two modes, and starts in classic gameplay.
        File.WriteAllText(Path.Combine(data, "Settings.dat"), "garbage, not a save");
        Game.Start(data);
        Assert.True(GUtility.Me.PProgress.IsTutorial);
        Assert.Equal(0, GUtility.Me.PProgress.Coins);
        Assert.Equal(2, GUtility.Me.PProgress.Modes.Count);
        Assert.Equal("GamePlay_Classic", Application.loadedLevelName);
        // The garbage file is replaced by a plain XML save.
        Assert.StartsWith("<?xml", Saved(data));
    }

    [Fact] // IsEncryptDataFile: the save is not plain and loads back; a plain save loads with it on.
    public void EncryptedSaveLoadsBackAndPlainSaveLoadsWithEncryptionOn()
    {
        string data = Game.NewDataFolder();
        Host.Start(data);
        // Encryption is switched on right after start, so the quit save below is written
        // encrypted.
        GUtility.Me.IsEncryptDataFile = true;
        Host.Frames(120);
        Host.Tap("TutorialEndPopupClose");
        Host.Frames(60);
        GUtility.Me.PProgress.Coins = 55;
        Host.Run("quit");
        // The encrypted file neither begins as XML nor shows the Coins tag.
        Assert.False(Saved(data).StartsWith("<?xml"));
        Assert.DoesNotContain("Coins", Saved(data));
        // This start leaves the flag off yet still reads the encrypted file, and its next save is
        // plain XML.
        Game.Start(data);
        Assert.Equal(55, GUtility.Me.PProgress.Coins);
        Assert.Equal("MainMenu", Application.loadedLevelName);
        GUtility.Me.PProgress.Coins = 66;
        Host.Run("quit");
        Assert.StartsWith("<?xml", Saved(data));
        Host.Start(data);
        // With the flag on again, a plain save still loads.
        GUtility.Me.IsEncryptDataFile = true;
        Host.Frames(120);
        Assert.Equal(66, GUtility.Me.PProgress.Coins);
        Assert.False(GUtility.Me.PProgress.IsTutorial);
    }

    [Fact] // Launch merge of the cloud store and PlayerPrefs, and the unlock from the cloud load.
    public void LaunchMergeTakesLargerCoinsAndScoresAndSmallerPopupStates()
    {
        string data = Game.NewDataFolder();
        Directory.CreateDirectory(data);
        // Worked merge: coins max(1200, 900) = 1200; classic best max(300, 700) = 700; extreme
        // best 900 from the cloud alone; popup state min(4, 2) = 2; rate counter min(-1, 1) = -1.
        File.WriteAllText(Path.Combine(data, "cloudprefs.txt"), "CC_Coins=1200\nClassicBestScore=300\nExtremeBestScore=900\nExtremeModePopupState=4\nRateMePopupCounter=-1\n");
        // ExtremeModeUnlocked=5 in PlayerPrefs marks the persistent unlock.
        File.WriteAllText(Path.Combine(data, "PlayerPrefs.txt"), "CC_Coins=900\nClassicBestScore=700\nExtremeModePopupState=2\nRateMePopupCounter=1\nExtremeModeUnlocked=5\n");
        Game.Start(data);
        GUtility g = GUtility.Me;
        Assert.Equal(1200, g.PProgress.Coins);
        Assert.Equal(700, g.PProgress.Modes[0].BestScore);
        Assert.Equal(900, g.PProgress.Modes[1].BestScore);
        Assert.Equal(2, ExtremeModePopup.ExtremeModePopupState);
        Assert.Equal(-1, RateMePopup.actHighscores);
        Assert.True(ModeManager.IsExtremePersistentUnlocked);
        // The merged best and the unlock value are written back to the cloud store.
        Assert.Equal(700, AppleTVPrefs.GetInt("ClassicBestScore"));
        Assert.Equal(5, AppleTVPrefs.GetInt("ExtremeModeUnlocked"));
    }

    [Fact] // SyncDataToiCloud: progress never lowered, popup states take the smaller; another device's best unlocks.
    public void SyncKeepsLargerProgressSmallerPopupStatesAndAnotherDevicesUnlock()
    {
        Game.StartOnMainMenu();
        GUtility g = GUtility.Me;
        g.PProgress.Coins = 5000;
        g.PProgress.Modes[1].BestScore = 800;
        // For coins, progress 5000 beats cloud 10 and prefs 20, so it stays 5000 and is written to
        // the cloud.
        AppleTVPrefs.SetInt("CC_Coins", 10);
        PlayerPrefs.SetInt("CC_Coins", 20);
        // Classic best 12000 from prefs raises progress. Being at or above the default 10000
        // threshold, it also unlocks Extreme.
        PlayerPrefs.SetInt("ClassicBestScore", 12000);
        // For extreme best, progress 800 beats cloud 100.
        AppleTVPrefs.SetInt("ExtremeBestScore", 100);
        // Popup state takes min(-1, 2) = -1.
        AppleTVPrefs.SetInt("ExtremeModePopupState", -1);
        PlayerPrefs.SetInt("ExtremeModePopupState", 2);
        // The counter ends at 0, below both stored 7 and 9, and that 0 is written to the cloud
        // store.
        AppleTVPrefs.SetInt("RateMePopupCounter", 7);
        PlayerPrefs.SetInt("RateMePopupCounter", 9);
        g.SyncDataToiCloud();
        Assert.Equal(5000, g.PProgress.Coins);
        Assert.Equal(12000, g.PProgress.Modes[0].BestScore);
        Assert.Equal(800, g.PProgress.Modes[1].BestScore);
        Assert.Equal(-1, ExtremeModePopup.ExtremeModePopupState);
        Assert.Equal(0, RateMePopup.actHighscores);
        Assert.True(ModeManager.IsExtremePersistentUnlocked);
        Assert.Equal(5000, AppleTVPrefs.GetInt("CC_Coins"));
        Assert.Equal(0, AppleTVPrefs.GetInt("RateMePopupCounter"));
    }

    [Fact] // Remote settings: missing or non-numeric fall back to the defaults; numeric values are used.
    public void RemoteSettingsFallBackToDefaults()
    {
        string data = Game.StartOnMainMenu();
        ModeManager m = ModeManager.Me;
        // A count of 2 meets the default ratio of 2, so the popup is due.
        RateMePopup.actHighscores = 2;
        Assert.Equal(10000, m.ScoreToUnlockExtreme);
        Assert.Equal(300, m.CoinsToUnlockExtreme);
        Assert.True(RateMePopup.Me.ShouldShowPopup());
        string parameters = Path.Combine(data, "parameters.txt");
        // Each value is non-numeric, and 1e3 counts as such too, so all three keep their defaults
        // of 10000, 300 and 2.
        File.WriteAllText(parameters, "GAME_SCORE_TO_UNLOCK_EXTREME=lots\nGAME_COINS_TO_UNLOCK_EXTREME=1e3\nGAME_RATE_ME_HIGHSCORE_RATIO=two\n");
        // The values change with no restart between writing the file and these checks, so each
        // access reads the file again.
        Assert.Equal(10000, m.ScoreToUnlockExtreme);
        Assert.Equal(300, m.CoinsToUnlockExtreme);
        Assert.Equal(2, RateMePopup.Me.HighscorePerRateMe);
        File.WriteAllText(parameters, "GAME_SCORE_TO_UNLOCK_EXTREME=5000\nGAME_COINS_TO_UNLOCK_EXTREME=120\nGAME_RATE_ME_HIGHSCORE_RATIO=3\n");
        Assert.Equal(5000, m.ScoreToUnlockExtreme);
        Assert.Equal(120, m.CoinsToUnlockExtreme);
        // With a ratio of 3, a count of 2 no longer shows the popup.
        Assert.False(RateMePopup.Me.ShouldShowPopup());
        ModeChooser.instance.UpdateLocks();
        // The unlock label shows the new 5000 threshold grouped with a dot.
        Assert.Contains("5.000", Game.Text("ReachToUnlock"));
    }

    [Fact] // Only a classic score at or above the threshold unlocks; then Play starts Extreme directly.
    public void ScoreBelowThresholdKeepsExtremeLockedAndAtThresholdUnlocksIt()
    {
        // A ratio of 9 keeps the rate-me popup from being due after these two rounds.
        JobTests.PlayClassic("GAME_RATE_ME_HIGHSCORE_RATIO=9\n");
        // 9999 is one below the 10000 threshold, so the stored unlock value stays 0.
        JobTests.EndRound(9999);
        Assert.False(ModeManager.IsExtremeModeUnlocked);
        Assert.Equal(0, AppleTVPrefs.GetInt("ExtremeModeUnlocked"));
        Host.Tap("ReplyGame");
        Host.Frames(90);
        // Exactly 10000 unlocks for good and stores 5.
        JobTests.EndRound(10000);
        Assert.True(ModeManager.IsExtremePersistentUnlocked);
        Assert.Equal(5, AppleTVPrefs.GetInt("ExtremeModeUnlocked"));
        Host.Tap("GoToHome");
        Host.Frames(60);
        // A -400 swipe shows Classic, and swiping back shows Extreme with its unlocked marker.
        Host.Swipe(-400);
        Host.Frames(60);
        Assert.Equal("Classic", Game.Text("ModeTitle"));
        Host.Swipe(400);
        Host.Frames(60);
        Assert.NotNull(Host.Find("unlockedExtreme"));
        // With Extreme unlocked, Play skips the unlock screen and loads the challenge level.
        Host.Tap("Play");
        Host.Frames(60);
        Assert.Equal("GamePlay_Challenge", Application.loadedLevelName);
        Assert.Equal(GameModes.Challenge, GUtility.Me.CurEMode.ModeName);
    }

    [Fact] // A score unlock is for good even after a session unlock bought with coins.
    public void ScoreUnlockAfterCoinUnlockIsKept()
    {
        string data = Game.StartOnMainMenu();
        // 300 coins pay exactly for the session unlock used below.
        GUtility.Me.PProgress.Coins = 300;
        Host.Tap("rightArrow");
        Host.Frames(60);
        Host.Tap("Play");
        Host.Frames(40);
        Host.Tap("ExtremeModeScreenUseCoins");
        Host.Frames(60);
        Assert.Equal("GamePlay_Challenge", Application.loadedLevelName);
        // Back in classic mode, a 10000 round adds the persistent unlock on top of the coin one.
        GUtility.Me.StartClassicMode();
        Host.Frames(60);
        JobTests.EndRound(10000);
        Assert.Equal("Game Over", GameEngine.CurrentLayer);
        Assert.True(ModeManager.IsExtremePersistentUnlocked);
        Host.Run("quit");
        // The relaunch shows the score unlock outlived the session.
        Game.Start(data);
        Assert.True(ModeManager.IsExtremeModeUnlocked);
    }

    [Fact] // Unlock screen: too few coins shows the message and stays; No thanks returns; video unlocks.
    public void UnlockScreenWithTooFewCoinsStaysAndVideoUnlocks()
    {
        Game.StartOnMainMenu("GAME_REWARD_VIDEO=25\n");
        // 299 coins are one short of the 300 price.
        GUtility.Me.PProgress.Coins = 299;
        Host.Tap("rightArrow");
        Host.Frames(60);
        Host.Tap("Play");
        Host.Frames(40);
        // Paying fails: coins stay 299, a not-enough-coins message shows and the unlock screen
        // stays open.
        Assert.True(Host.Tap("ExtremeModeScreenUseCoins"));
        Host.Frames(40);
        Assert.Equal(299, GUtility.Me.PProgress.Coins);
        Assert.Contains("enough coins", Game.Text("CustPopupMsg"));
        Assert.True(ScreenExtremeMode.Me.isShowed);
        Assert.False(ModeManager.IsExtremeModeUnlocked);
        // BtnNo closes only the message and leaves the unlock layer in place.
        Assert.True(Host.Tap("BtnNo"));
        Host.Frames(30);
        Assert.Equal("UnlockExtreme", GameEngine.CurrentLayer);
        Assert.True(Host.Tap("NoThanksExtremeModeScreen"));
        Host.Frames(30);
        Assert.Equal("MainMenu", GameEngine.CurrentLayer);
        Assert.False(ScreenExtremeMode.Me.isShowed);
        Host.Tap("Play");
        Host.Frames(40);
        // The video path unlocks for the session only and costs no coins.
        Assert.True(Host.Tap("ExtremeModeScreenVideo"));
        Host.Frames(60);
        Assert.True(ModeManager.IsExtremeTemporaryUnlocked);
        Assert.Equal(299, GUtility.Me.PProgress.Coins);
        Assert.Equal("GamePlay_Challenge", Application.loadedLevelName);
    }
}
