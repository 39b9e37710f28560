/*
 * Exercises engine-level rules inside a running game started on the main menu: achievement
 * matching, the frozen rate counter, the prefab pool, translation inserts, notification dispatch
 * and chooser-button input. Each test drives the game through Host frames, taps and simulated
 * mouse states. It then reads singletons such as GUtility.Me, or log text captured by Steps.Out.
 * The two helpers at the end count pooled copies under a warehouse transform and feed one mouse
 * state per frame.
 */
using System.Linq;
using GarviZoTranslator;
using IxlaVel.Gaming.Engine;
using UnityEngine;
using Xunit;

public partial class RuleTests
{
    [Fact] // score goals at or above, combination goals exact, per mode; a reached goal is not reported again
    public void AchievementMatching()
    {
        Game.StartOnMainMenu();
        AchievementManager m = AchievementManager.Me;
        string log = Steps.Out(() =>
        {
            // 999 is one short of the classic score goal of 1000, so nothing is reached.
            m.CheckAchievement(999, AchievementType.Score, GameModes.Classic);
            // The same 1000 in Challenge mode does not count toward the Classic goal.
            m.CheckAchievement(1000, AchievementType.Score, GameModes.Challenge);
            // Combination goals match only exactly, so 5 here and 1000 below both miss the 4-combo
            // goal.
            m.CheckAchievement(5, AchievementType.Combination, GameModes.Classic);
            m.CheckAchievement(1000, AchievementType.Combination, GameModes.Classic);
        });
        Assert.DoesNotContain("reported", log);
        Assert.DoesNotContain(GUtility.Me.PProgress.Achievements, a => a.IsAchieved);
        log = Steps.Out(() =>
        {
            m.CheckAchievement(1000, AchievementType.Score, GameModes.Classic);
            m.CheckAchievement(4, AchievementType.Combination, GameModes.Classic);
        });
        Assert.Equal(1, Steps.Count(log, "achievement Achi_Classic_1000 reported"));
        Assert.Equal(1, Steps.Count(log, "achievement Achi_Classic_Combo_4 reported"));
        // The saved achieved time is kept so the repeat check below can show it was not rewritten.
        var stamp = Steps.Saved("Achi_Classic_Combo_4").AchievedTime;
        // A frame passes first, so any rewrite would give a different time.
        Host.Frames(1);
        log = Steps.Out(() => m.CheckAchievement(4, AchievementType.Combination, GameModes.Classic));
        Assert.DoesNotContain("reported", log);
        Assert.Equal(stamp, Steps.Saved("Achi_Classic_Combo_4").AchievedTime);
        // An achievement of another kind stays untouched by all of these checks.
        Assert.False(Steps.Saved("Achi_Social_Facebook").IsAchieved);
    }

    [Fact] // after Never the rate counter stays frozen at -1, across a relaunch too
    public void RateCounterFrozenAfterNever()
    {
        string data = Game.StartOnMainMenu();
        RateMePopup.Me.ShowScreen("MainMenu");
        Host.Frames(30);
        // Never stores -1 in the counter, and the reports below must leave it there instead of
        // counting up.
        Assert.True(Host.Tap("RateMePopupNever"));
        Host.Frames(60);
        RateMePopup.ReportHighscore();
        RateMePopup.ReportHighscore();
        RateMePopup.ReportHighscore();
        Assert.Equal(-1, RateMePopup.actHighscores);
        Assert.False(RateMePopup.Me.ShouldShowPopup());
        Host.Run("quit");
        // Relaunching on the same data folder reloads the -1, so the freeze survives a restart.
        Game.Start(data);
        RateMePopup.ReportHighscore();
        RateMePopup.ReportHighscore();
        Assert.Equal(-1, RateMePopup.actHighscores);
        // Showing the main menu is where the popup could appear, and its content must stay hidden.
        SingletonAuto<NotificationCentre>.Me.PostNotification(GUtility.Me, "ShowMainMenu");
        Host.Frames(30);
        Assert.False(RateMePopup.Me.content.activeSelf);
    }

    [Fact] // a pool hands out its copies, takes them back for reuse, grows by its start count, ignores strangers
    public void PrefabsFactoryPoolGrowsAndReuses()
    {
        Game.StartOnMainMenu();
        GameObject sample = Host.Find("ClassicMode");
        // The first request makes a pool of 2 copies under a warehouse named after the sample plus
        // _Warehouse.
        GameObject a = PrefabsFactory.Instantiate(sample, 2);
        // A later start count of 5 is ignored because the pool already exists, so the warehouse
        // still holds 2.
        GameObject b = PrefabsFactory.Instantiate(sample, 5);
        Transform warehouse = a.transform.parent;
        Assert.Equal("ClassicMode_Warehouse", warehouse.name);
        Assert.NotSame(a, b);
        Assert.True(a.activeSelf && b.activeSelf);
        Assert.Equal(2, Copies(warehouse));
        // The copy is scaled and set moving before it is returned, so the checks below show that
        // Destroy resets scale to one and that the reused copy does not keep moving.
        a.transform.localScale = new Vector3(3, 3, 3);
        GUtility.Me.MoveY(a, 4f, 1f);
        PrefabsFactory.Destroy(a);
        Host.Frames(30);
        Assert.False(a.activeSelf);
        Assert.Equal(Vector3.one, a.transform.localScale);
        // The freed copy is handed out again instead of a new one.
        Assert.Same(a, PrefabsFactory.Instantiate(sample));
        Host.Frames(30);
        Assert.Equal(Vector3.zero, a.transform.localPosition);
        // Both copies are in use, so this request grows the pool by the first start count, from 2
        // to 4. It also places the copy at the given position.
        GameObject c = PrefabsFactory.Instantiate(sample, Vector3.one);
        Assert.Equal(4, Copies(warehouse));
        Assert.Equal(Vector3.one, c.transform.position);
        // The sample is not a pooled copy, so Destroy leaves it active.
        PrefabsFactory.Destroy(sample);
        Assert.True(sample.activeSelf);
        // For a delayed return, 24 frames are too few for the 0.5 s delay and 36 are enough.
        PrefabsFactory.Destroy(c, 0.5f);
        Host.Frames(24);
        Assert.True(c.activeSelf);
        Host.Frames(12);
        Assert.False(c.activeSelf);
    }

    /// <summary>
    /// Counts scene objects parented directly to the warehouse, idle ones included, as the count of
    /// 4 with one copy still unused shows.
    /// </summary>
    static int Copies(Transform warehouse)
    {
        return EngineHost.Objects.Count(o => o.transform.parent == warehouse);
    }

    [Fact] // inserts fill {i} or their own placeholder, null inserts nothing, a missing key shows the key
    public void TranslatorInserts()
    {
        Game.StartOnMainMenu();
        var go = new GameObject("T2Text");
        TextMesh tm = go.AddComponent<TextMesh>();
        TextTranslator tt = go.AddComponent<TextTranslator>();
        tt.key = "highscore";
        // The insert fills the {0} slot of the translated text.
        tt.textToInsert = new[] { "77" };
        tt.Refresh();
        Assert.Equal(GarviZoTranslator.Translator.Translate("highscore").Replace("{0}", "77"), tm.text);
        Assert.DoesNotContain("{0}", tm.text);
        // With a placeholder listed, the insert replaces that word instead of {0}. The text then
        // starts with 77:, so the translation is expected to begin with the placeholder.
        tt.textToReplace = new[] { "Best" };
        tt.Refresh();
        Assert.StartsWith("77:", tm.text);
        tt.textToReplace = new string[0];
        // A null insert fills its slot with nothing rather than failing.
        tt.textToInsert = new string[] { null };
        tt.Refresh();
        Assert.Equal(GarviZoTranslator.Translator.Translate("highscore").Replace("{0}", ""), tm.text);
        // An insert passed to Refresh lands at the end of this text.
        tt.Refresh("5");
        Assert.EndsWith("5", tm.text);
        // An unknown key falls back to showing the key itself.
        tt.key = "noSuchKey";
        tt.Refresh();
        Assert.Equal("noSuchKey", tm.text);
        tm.text = "kept";
        // An empty key makes Refresh leave the text as it was.
        tt.key = string.Empty;
        tt.Refresh();
        Assert.Equal("kept", tm.text);
    }

    [Fact] // methods get the data or none, IEnumerator ones run as coroutines, removed observers are skipped
    public void NotificationDispatch()
    {
        Game.StartOnMainMenu();
        NotificationCentre nc = SingletonAuto<NotificationCentre>.Me;
        GameObject target = Host.Find("ClassicMode");
        // The data string 0.5 becomes the target scale, and 10 frames let the effect finish.
        nc.PostNotification(new Notification(GUtility.Me, "HoverInPopEffect", new ButtonEventArgs { Data = "0.5", ExtraGameObject = target }));
        Host.Frames(10);
        Assert.Equal(0.5f, target.transform.localScale.x, 2);
        // ShowSettingMenu(ButtonEventArgs) answers a post without data; GPLoginLogou() takes none
        nc.PostNotification(GUtility.Me, "ShowSettingMenu");
        Assert.Equal("Settings", GameEngine.CurrentLayer);
        Assert.Contains("sign-in failed", Steps.Out(() => nc.PostNotification(GUtility.Me, "GPLoginLogou")));
        // The HighScore handler shows the Wait layer first, then returns to Settings within the 30
        // frames below.
        nc.PostNotification(new Notification(GUtility.Me, "HighScore", new ButtonEventArgs(GUtility.Me, "classic", null)));
        Assert.Equal("Wait", GameEngine.CurrentLayer);
        Host.Frames(30);
        Assert.Equal("Settings", GameEngine.CurrentLayer);
        // Once removed, GUtility no longer receives this notification, so GoToMenu stays empty
        // until the observer is added again.
        nc.RemoveObserver(GUtility.Me, "ChangeToMultiplayer");
        nc.PostNotification(new Notification(GUtility.Me, "ChangeToMultiplayer", new ButtonEventArgs()));
        Host.Frames(10);
        Assert.Equal(string.Empty, GUtility.Me.GoToMenu);
        nc.AddObserver(GUtility.Me, "ChangeToMultiplayer");
        nc.PostNotification(new Notification(GUtility.Me, "ChangeToMultiplayer", new ButtonEventArgs()));
        Host.Frames(10);
        Assert.Equal("Multiplayer", GUtility.Me.GoToMenu);
    }

    [Fact] // chooser buttons: release on another button or a slide past sensivity cancels
    public void InputRules()
    {
        Game.StartOnMainMenu();
        GameObject right = Host.Find("rightArrow");
        Vector3 p = Host.ScreenPoint(right);
        // pressed on the right arrow, released on Play: neither fires
        Press(p, true);
        Press(Host.ScreenPoint(Host.Find("Play")), false);
        Host.Frames(60);
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.Equal(Translate("classic"), Game.Text("ModeTitle"));
        // a 42 px slide (over sensivity 36) still inside the 77 px collider cancels; 21 px does not
        right.GetComponent<ModeChooserButton>().unselectOnSlide = true;
        // Offsets of (30,30) and (15,15) are diagonal slides of about 42.4 and 21.2 px, one on
        // each side of the 36 px sensivity.
        Vector3 far = p + new Vector3(30, 30, 0), near = p + new Vector3(15, 15, 0);
        Press(p, true);
        Press(far, true);
        Press(far, false);
        Host.Frames(60);
        Assert.Equal(Translate("classic"), Game.Text("ModeTitle"));
        Press(p, true);
        Press(near, true);
        Press(near, false);
        Host.Frames(60);
        Assert.Equal(Translate("extreme"), Game.Text("ModeTitle"));
    }

    static string Translate(string key)
    {
        return GarviZoTranslator.Translator.Translate(key);
    }

    /// <summary>
    /// Sets the mouse and runs exactly one frame, so each press or release is seen as its own input
    /// state.
    /// </summary>
    static void Press(Vector3 point, bool held)
    {
        EngineHost.SetMouse(point, held);
        EngineHost.Frame();
    }
}
