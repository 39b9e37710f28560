/*
 * Checks the app's services, such as achievements, store purchases, ads, popups, social links,
 * cloud merge, shortcuts, screen recording, particle pools and the speed check, mostly by what
 * they print to the console. Steps supplies the shared pieces: Out captures everything printed
 * during an action, Count counts a literal text in it, Raise fires a PluginManager event by
 * reflection as the native plugin would, and Saved finds a saved achievement. Remote values such
 * as GAME_REWARD_VIDEO or SPEED_CHECK_URL come from the parameters text that Game writes to
 * parameters.txt before launch.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Translator = GarviZoTranslator.Translator;
using IxlaVel.Gaming.Engine;
using UnityEngine;
using Xunit;

/// <summary>Shared steps of the tests: the printed log of an action, a plugin event, a saved achievement.</summary>
static class Steps
{
    /// <summary>
    /// Console.Out is swapped for a StringWriter during the action and restored in finally, so a
    /// throwing action still leaves the console as it was; the caught text is returned whether or
    /// not the action succeeded.
    /// </summary>
    public static string Out(Action action)
    {
        TextWriter old = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { action(); }
        finally { Console.SetOut(old); }
        return log.ToString();
    }

    public static int Count(string log, string what)
    {
        // The text is escaped so it matches literally, counting non-overlapping hits: "a.b" counts
        // only "a.b", not "axb".
        return Regex.Matches(log, Regex.Escape(what)).Count;
    }

    /// <summary>Raises a PluginManager event, playing the native plugin's part.</summary>
    public static void Raise(string evt, params object[] args)
    {
        // GetField looks up a non-public static field by the event's name; an unknown name or an
        // event with no subscriber gives null and this line or the next throws. DynamicInvoke
        // throws when the arguments do not match the delegate's parameters in count or type.
        var d = (Delegate)typeof(PluginManager).GetField(evt, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        d.DynamicInvoke(args);
    }

    public static Achievement Saved(string id)
    {
        // First throws InvalidOperationException when no saved achievement has that id.
        return GUtility.Me.PProgress.Achievements.First(a => a.IOSID == id);
    }
}

public partial class JobTests
{
    [Fact] // a score goal is reported, stamped once, saved; FetchStatus reads it unlocked
    public void AchievementUnlockIsReportedStampedAndSaved()
    {
        string data = Game.StartOnMainMenu();
        // 1200 in Classic passes the 1000-point goal, which must be reported exactly once.
        string log = Steps.Out(() => AchievementManager.Me.CheckAchievement(1200, AchievementType.Score, GameModes.Classic));
        Assert.Equal(1, Steps.Count(log, "achievement Achi_Classic_1000 reported"));
        Achievement a = Steps.Saved("Achi_Classic_1000");
        Assert.True(a.IsAchieved);
        // The unlock is stamped with a time, so AchievedTime is no longer the default DateTime.
        Assert.NotEqual(default(DateTime), a.AchievedTime);
        AchievementManager.Me.ShowMessage();
        Host.Frames(30);
        Assert.Equal("Classic: 1000 points", Game.Text("AchievementMsg"));
        // The stamp is kept to check that the reload after the quit does not stamp the achievement
        // again.
        DateTime stamp = a.AchievedTime;
        Host.Run("quit");
        Game.Start(data);
        Assert.True(Steps.Saved("Achi_Classic_1000").IsAchieved);
        Assert.Equal(stamp, Steps.Saved("Achi_Classic_1000").AchievedTime);
        AchievementManager.Me.FetchStatus();
        // FetchStatus is read through GUtility.Me.Achievements, a separate list from the saved
        // PProgress one.
        Assert.True(GUtility.Me.Achievements.First(x => x.IOSID == "Achi_Classic_1000").IsAchieved);
    }

    [Fact] // shop button fails unpaid, paid purchases grant, restore answers, set-up retried, offline message
    public void PurchasesThroughTheStore()
    {
        // the launch's set-up success comes before InAppsRefresh listens: it retries, then goes
        string setUp = Steps.Out(() => { Game.StartOnMainMenu(); Host.Frames(600); });
        // Two "in-apps set up" lines within the launch and 600 more frames, and no InAppsRefresh
        // object left, show the retried set-up then ended.
        Assert.Equal(2, Steps.Count(setUp, "in-apps set up"));
        Assert.Null(Host.Find("InAppsRefresh"));
        Assert.True(Host.Tap("OpenStore"));
        Host.Frames(30);
        Assert.Equal(StoreMenu.Layer, GameEngine.CurrentLayer);
        string log = Steps.Out(() => Host.Tap("PurchaseItem2"));
        // On a purchase that is not paid the store logs it and the failure popup follows; OK
        // returns to the store layer.
        Assert.Contains("purchase of INAPP_COINS_SMALL not paid", log);
        Host.Frames(30);
        Assert.Equal(Translator.Translate("purchaseFail"), GUtility.Me.CustPopupMsgTM.text);
        Assert.True(Host.Tap("BtnOK"));
        Host.Frames(30);
        Assert.Equal(StoreMenu.Layer, GameEngine.CurrentLayer);
        PluginManager.CompletePaidPurchaseForTest("INAPP_COINS_SMALL");
        // Coins start at 0 on a fresh folder, so 3000 is exactly what the small coin pack grants.
        Assert.Equal(3000, GUtility.Me.PProgress.Coins);
        PluginManager.CompletePaidPurchaseForTest("INAPP_REMOVE_ADS");
        Assert.True(GUtility.Me.PProgress.IsRemoveAds);
        // Remove ads sets the saved flag and hides its store button.
        Assert.False(StoreMenu.ins.RemoveAdsButton.activeSelf);
        GUtility.Me.RestorePurchase(new ButtonEventArgs());
        Host.Frames(30);
        Assert.Equal(Translator.Translate("restoreFail"), GUtility.Me.CustPopupMsgTM.text);
        Host.Tap("BtnOK");
        Host.Frames(30);
        // Offline, a purchase tap must not reach the store at all (no "purchase of" line) and asks
        // to check the connection.
        Host.Run("offline");
        log = Steps.Out(() => Host.Tap("PurchaseItem1"));
        Host.Frames(30);
        Assert.DoesNotContain("purchase of", log);
        Assert.Equal(Translator.Translate("checkInternet"), GUtility.Me.CustPopupMsgTM.text);
    }

    [Fact] // a watched video adds GAME_REWARD_VIDEO coins and holds the game-over interstitial back
    public void RewardVideoAddsCoinsAndHoldsInterstitialsBack()
    {
        // The parameters set the video reward to 25 coins and the interstitial hold after a video
        // to 8.
        Game.StartOnMainMenu("GAME_REWARD_VIDEO=25\nGAME_DELAY_AD_AFTER_VIDEO=8\n");
        Assert.True(Host.Tap("ShowRewardAd"));
        // The reward is paid right on the tap, from 0 to 25, with no frames run.
        Assert.Equal(25, GUtility.Me.PProgress.Coins);
        Assert.Contains("banner shown: MENU", Steps.Out(() => GUtility.Me.ShowBannerMenu()));
        Host.Tap("Play");
        Host.Frames(60);
        Assert.Equal("GamePlay_Classic", Application.loadedLevelName);
        // The game over is started directly on the board, soon after the video, so its
        // interstitial is expected to be held back.
        string log = Steps.Out(() => { BoardBehaviour.Me.StartCoroutine(BoardBehaviour.Me.GameOver(true, GameOverReason.BoardFill)); Host.Frames(120); });
        Assert.DoesNotContain("ad shown: GAMEOVER_AD", log);
        // After 600 more frames the hold is expected to have run out, and the next game over shows
        // the interstitial.
        Host.Frames(600);
        log = Steps.Out(() => { BoardBehaviour.Me.StartCoroutine(BoardBehaviour.Me.GameOver(true, GameOverReason.BoardFill)); Host.Frames(120); });
        Assert.Contains("ad shown: GAMEOVER_AD", log);
    }

    [Fact] // one popup at a time, translated, Yes/No routed by the alert; menu message and top notification
    public void MessagesShowAndReturnToTheirLayer()
    {
        Game.StartOnMainMenu();
        GUtility g = GUtility.Me;
        g.ShowCustMessage("oops", "outOfCoins", string.Empty, MessageButtonStyle.YesNo);
        // The second message is sent while the first is up; the asserts below expect only the
        // first to show and nothing to follow it once it is closed.
        g.ShowCustMessage("oops", "purchaseFail", string.Empty, MessageButtonStyle.OK);
        Host.Frames(30);
        Assert.Equal("Custom Popup", GameEngine.CurrentLayer);
        Assert.Equal(Translator.Translate("oops"), g.CustPopupTitleTM.text);
        Assert.Equal(Translator.Translate("outOfCoins"), g.CustPopupMsgTM.text);
        // YesNo style shows Yes and No and hides OK.
        Assert.True(g.BtnYes.activeSelf && g.BtnNo.activeSelf && !g.BtnOK.activeSelf);
        Assert.True(Host.Tap("BtnNo"));
        Host.Frames(30);
        Assert.Equal("MainMenu", GameEngine.CurrentLayer);
        Assert.False(g.CustomPoupup.activeSelf);
        // With the in-app alert set, Yes is routed to the store, and the alert goes back to None
        // once handled.
        g.Alert = AlertType.InAppWindow;
        g.ShowCustMessage("oops", "outOfCoins", string.Empty, MessageButtonStyle.YesNo);
        Host.Frames(30);
        Host.Tap("BtnYes");
        Host.Frames(30);
        Assert.Equal(StoreMenu.Layer, GameEngine.CurrentLayer);
        Assert.Equal(AlertType.None, g.Alert);
        // The menu message switches the layer at once; hiding it returns to the layer it came
        // from, the store.
        g.ShowMMes(MMesType.FriendBusy);
        Assert.Equal("MMes", GameEngine.CurrentLayer);
        Assert.Equal(Translator.Translate("friendOffline"), g.MMesData.text);
        Host.Frames(30);
        Assert.True(Host.Tap("HideMMes"));
        Assert.Equal(StoreMenu.Layer, GameEngine.CurrentLayer);
        // A top notification asked for 1 is expected gone after 90 frames.
        g.ShowTopNotification("oops", 1);
        Assert.True(g.TopNotification.activeSelf);
        Assert.Equal(Translator.Translate("oops"), Game.Text("TopNotifText"));
        Host.Frames(90);
        Assert.False(g.TopNotification.activeSelf);
    }

    [Fact] // like pays its remote coins once after 10 s away; share, rate and store links go out
    public void SocialRewardsAndLinks()
    {
        Game.StartOnMainMenu("GAME_REWARD_FACEBOOK=40\nGAME_REWARD_TWITTER=30\n");
        Host.Tap("ShowSettingMenu");
        Assert.Equal("Settings", GameEngine.CurrentLayer);
        // Settings links are checked by the Application.OpenURL line each prints.
        Assert.Contains("Application.OpenURL: https://twitter.com/", Steps.Out(() => Host.Tap("Tweet")));
        // The tweet and a 540-frame absence are expected to pay nothing.
        Host.Run("pause");
        Host.Frames(540);
        Host.Run("resume");
        Assert.Equal(0, GUtility.Me.PProgress.Coins);
        // Liking twice, each time away 660 frames, must pay the 40 coins once: the second pass
        // still finds 40.
        for (int i = 0; i < 2; i++)
        {
            string log = Steps.Out(() => Host.Tap("FBLike"));
            Assert.Contains("Application.OpenURL: http://www.facebook.com/valtarogames", log);
            Host.Run("pause");
            Host.Frames(660);
            Host.Run("resume");
            Assert.Equal(40, GUtility.Me.PProgress.Coins);
            Assert.True(GUtility.Me.PProgress.IsAppLikedOnFacebook);
        }
        string links = Steps.Out(() =>
        {
            Host.Tap("RateNow");
            Host.Tap("ShareGame");
            Host.Tap("BestGames");
            Host.Tap("CloseSettingMenu");
            // CloseSettingMenu comes first so the ShareButton tap lands on the main menu.
            Host.Tap("ShareButton");
        });
        Assert.Contains("review page opened", links);
        Assert.Contains("[FBService] shared on Facebook", links);
        Assert.Contains("Application.OpenURL: " + GUtility.BEST_SELLER_1, links);
        Assert.Contains("[ShareManager] game shared", links);
        // More games is expected not to leave the main menu, so the store can still open from it.
        Assert.Contains("more games shown", Steps.Out(() => Host.Tap("MoreGames")));
        Host.Frames(5);
        Assert.Equal("MainMenu", GameEngine.CurrentLayer);
        Assert.True(Host.Tap("OpenStore"));
        Host.Frames(30);
        Assert.Equal(StoreMenu.Layer, GameEngine.CurrentLayer);
    }

    [Fact] // the challenge screen hides settings and brings them back; login button shows login
    public void ChallengeScreenAndLoginButton()
    {
        Game.StartOnMainMenu();
        Host.Tap("ShowSettingMenu");
        Assert.True(Host.Find("LoginText") != null && Host.Find("LogoutText") == null);
        // The high-score button goes to the "Wait" layer and hides the settings content until the
        // challenge screen has been shown, then returns to Settings.
        Assert.True(Host.Tap("HighScore"));
        Assert.Equal("Wait", GameEngine.CurrentLayer);
        Assert.False(SettingMenu.ins.content.activeSelf);
        string log = Steps.Out(() => Host.Frames(30));
        Assert.Contains("challenge screen shown: Highscore classic", log);
        Assert.Equal("Settings", GameEngine.CurrentLayer);
        Assert.True(SettingMenu.ins.content.activeSelf);
        // A failed sign-in leaves the login text showing.
        log = Steps.Out(() => { Host.Tap("GPLoginLogou"); Host.Frames(5); });
        Assert.Contains("sign-in failed", log);
        Assert.True(Host.Find("LoginText") != null && Host.Find("LogoutText") == null);
    }

    [Fact] // launch merge takes larger coins and scores, smaller popup states; server rewards apply
    public void CloudMergeAndServerRewards()
    {
        string data = Game.StartOnMainMenu();
        GUtility.Me.PProgress.Coins = 900;
        // The quit saves 900 coins before the cloud values are written beside the save.
        Host.Run("quit");
        // Cloud values: fewer coins (700), a higher Classic best (5000) and a rate-me counter of
        // -1; the launch merge should keep 900 coins, take 5000 and take -1.
        File.WriteAllText(Path.Combine(data, "cloudprefs.txt"), "CC_Coins=700\nClassicBestScore=5000\nRateMePopupCounter=-1\n");
        Game.Start(data);
        Assert.Equal(900, GUtility.Me.PProgress.Coins);
        Assert.Equal(5000, GUtility.Me.PProgress.Modes[0].BestScore);
        Assert.Equal(-1, RateMePopup.actHighscores);
        // Server rewards arrive as plugin events: 900 + 100 = 1000 coins, and SCORE_EXTREME sets
        // the Extreme best (Modes[1]) to 1234.
        Steps.Raise("GetRewardSuccessEvent", "coins", 100);
        Steps.Raise("GetRewardSuccessEvent", "SCORE_EXTREME", 1234);
        Assert.Equal(1000, GUtility.Me.PProgress.Coins);
        Assert.Equal(1234, GUtility.Me.PProgress.Modes[1].BestScore);
        // The new coin total is also written back to the cloud pref CC_Coins.
        Assert.Equal(1000, AppleTVPrefs.GetInt("CC_Coins"));
    }

    [Fact] // shortcuts start Classic or go to multiplayer; leaving multiplayer asks and records a loss
    public void ShortcutsAndMultiplayerExit()
    {
        Game.StartOnMainMenu();
        Steps.Raise("StartWithShortcutItemEvent", "classic");
        Host.Frames(30);
        Assert.Equal("GamePlay_Classic", Application.loadedLevelName);
        // Two wins in a row make a streak of two, which leaving the match must reset.
        GUtility.Me.SetGameStatstict("win");
        GUtility.Me.SetGameStatstict("win");
        Assert.Equal(2, GUtility.Me.CurPMode.ContiWon);
        SingletonAuto<NotificationCentre>.Me.PostNotification(new Notification(GUtility.Me, "GoToHomeMP", new ButtonEventArgs()));
        Host.Frames(30);
        Assert.Equal(Translator.Translate("leaveGame"), GUtility.Me.CustPopupMsgTM.text);
        // Yes on the leave question counts the match as lost: one loss, a loss streak of one, and
        // the win streak back to 0.
        Assert.True(Host.Tap("BtnYes"));
        Host.Frames(30);
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.Equal(1, GUtility.Me.CurPMode.MatchLost);
        Assert.Equal(1, GUtility.Me.CurPMode.ContiLost);
        Assert.Equal(0, GUtility.Me.CurPMode.ContiWon);
        // The multiplayer shortcut only records the menu to open and stays on the MainMenu scene.
        Steps.Raise("StartWithShortcutItemEvent", "multiplayer");
        Host.Frames(30);
        Assert.Equal("Multiplayer", GUtility.Me.GoToMenu);
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }

    [Fact] // the recording toggle is saved; no indicator where recording is unavailable
    public void ScreenRecordingToggleAndIndicator()
    {
        string data = Game.StartOnMainMenu();
        bool before = GUtility.Me.PProgress.IsReplayKitOn;
        Host.Tap("ShowSettingMenu");
        Assert.True(Host.Tap("UserChangeReplyKit"));
        Assert.Equal(!before, GUtility.Me.PProgress.IsReplayKitOn);
        Game.Start(data); // a relaunch without quit: the toggle's own save counts
        Assert.Equal(!before, GUtility.Me.PProgress.IsReplayKitOn);
        Assert.False(GUtility.Me.IOSReplyKitIndicator.activeSelf);
        Host.Tap("Play");
        Host.Frames(60);
        Assert.Equal("Game Play", GameEngine.CurrentLayer);
        Assert.False(GUtility.Me.IOSReplyKitIndicator.activeSelf);
    }

    [Fact] // a pooled particle goes back after its time and is reused; punch and move helpers act
    public void PooledParticlesAndTweenHelpers()
    {
        Game.StartOnMainMenu();
        GUtility g = GUtility.Me;
        GameObject target = Host.Find("ClassicMode");
        g.CreateSmokeParticle(target.transform);
        // Single expects exactly one active copy named Particle56Tile other than the template held
        // by GUtility, and throws otherwise.
        GameObject spark = EngineHost.Objects.Single(o => o.name == "Particle56Tile" && o.activeSelf && o != g.Particle56Tile);
        Host.Frames(60);
        // The particle is still active after 60 frames and back in the pool (inactive) by 90.
        Assert.True(spark.activeSelf);
        Host.Frames(30);
        Assert.False(spark.activeSelf);
        g.CreateSmokeParticle(target.transform);
        // The next request reuses that same pooled object.
        Assert.True(spark.activeSelf);
        g.PunchObject(target, 0.5f, 0.5f, 0.2f);
        g.MoveY(target, 2f, 0.2f);
        Host.Frames(30);
        // After 30 frames both 0.2 s helpers are expected finished: scale 0.5 and world y 2,
        // within two decimals.
        Assert.Equal(0.5f, target.transform.localScale.x, 2);
        Assert.Equal(2f, target.transform.position.y, 2);
    }

    [Fact] // the speed from SPEED_CHECK_URL hides the message when fast; no setting shows low speed
    public void InternetSpeedCheck()
    {
        // Port 0 lets the system pick a free port; the probe is stopped so the HttpListener can
        // take it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        string url = "http://127.0.0.1:" + port + "/";
        using (var listener = new HttpListener())
        {
            listener.Prefixes.Add(url);
            listener.Start();
            Task server = Task.Run(() =>
            {
                try
                {
                    // Each request gets a 256 * 1024 = 262144-byte zero body; when the listener
                    // stops GetContext throws and the catch ends the task.
                    while (listener.IsListening)
                    {
                        HttpListenerContext ctx = listener.GetContext();
                        byte[] body = new byte[256 * 1024];
                        ctx.Response.ContentLength64 = body.Length;
                        ctx.Response.OutputStream.Write(body, 0, body.Length);
                        ctx.Response.Close();
                    }
                }
                catch (Exception) { }
            });
            try
            {
                Game.StartOnMainMenu("SPEED_CHECK_URL=" + url + "file\n");
                GUtility.Me.StartCoroutine(GUtility.Me.CheckInternetSpeed());
                Host.Frames(2);
                // Two frames in, the checking message is already shown.
                Assert.Equal(GUtility.CHECK_NET_SPEED, GUtility.Me.MMesData.text);
                Host.Frames(90);
                // The download from the local server is expected to measure above the minimum
                // speed, so the message closes and the layer returns to MainMenu with no button.
                Assert.True(GUtility.Me.NetSpeedKBps > GUtility.Me.MinNetSpeedKBps);
                Assert.Equal("MainMenu", GameEngine.CurrentLayer);
                Assert.False(GUtility.Me.MMesButton.activeSelf);
            }
            finally
            {
                listener.Stop();
                // The server task is given up to 5 s to end after the listener stops.
                server.Wait(TimeSpan.FromSeconds(5));
            }
        }
        // A fresh folder with no SPEED_CHECK_URL measures 0 and leaves the low-speed message up
        // with its button.
        Game.StartOnMainMenu();
        GUtility.Me.StartCoroutine(GUtility.Me.CheckInternetSpeed());
        Host.Frames(90);
        Assert.Equal(0, GUtility.Me.NetSpeedKBps);
        Assert.Equal("MMes", GameEngine.CurrentLayer);
        Assert.Equal(GUtility.LOW_NET_SPEED, GUtility.Me.MMesData.text);
        Assert.True(GUtility.Me.MMesButton.activeSelf);
    }
}
