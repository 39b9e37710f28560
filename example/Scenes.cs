// The host's scenes: what the game's scenes hold, built in code the way Unity would load them.
using System;
using System.Collections.Generic;
using System.Reflection;
using GarviZoTranslator;
using UnityEngine;

/// <summary>
/// Builds each scene's object tree in code. EngineHost calls the registered builders, and Boot
/// builds the persistent part under CompositeManager. Every button gets a grid cell from the shared
/// slot counter.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The next free button cell for Place. It keeps growing across every scene built after
    /// Register, so buttons of a scene loaded later never share a cell with earlier ones.
    /// </summary>
    static int slot;

    public static void Register()
    {
        // Back to the first cell before the builders are registered, so a fresh Start lays buttons
        // out from the top-left again.
        slot = 0;
        EngineHost.RegisterScene("MainMenu", MainMenuScene);
        // Both gameplay levels share one builder, so they hold the same objects.
        EngineHost.RegisterScene("GamePlay_Classic", GamePlayScene);
        EngineHost.RegisterScene("GamePlay_Challenge", GamePlayScene);
    }

    /// <summary>
    /// The boot scene: the persistent managers under CompositeManager, the GUI camera and the popups.
    /// </summary>
    public static void Boot()
    {
        // Every boot object is parented under this root, directly or through GUtility.
        GameObject root = Obj("CompositeManager", null);
        root.AddComponent<CompositeManager>();

        GameObject camObj = Obj("GUICamera", root.transform);
        // Placed at z -10, so the camera, facing along +z by default, sees the objects at z 0 in
        // front of it.
        camObj.transform.position = new Vector3(0, 0, -10);
        Camera cam = camObj.AddComponent<Camera>();
        // InputHandler is given the same camera that Camera.main and the tap ray use here.
        camObj.AddComponent<InputHandler>().guiCam = cam;

        GameObject splash = Obj("Splash", root.transform);
        splash.AddComponent<SplashFade>().listSplashes = new List<UnityEngine.UI.Image> { splash.AddComponent<UnityEngine.UI.Image>() };

        // The three popups are built inactive, so Host.Find and the visibility check skip them
        // until the game shows them.
        GUtility g = Obj("GUtility", root.transform).AddComponent<GUtility>();
        Transform popup = Hidden("CustomPoupup", g.transform);
        Transform mmes = Hidden("MenuMessges", g.transform);
        Transform notif = Hidden("TopNotification", g.transform);
        g.CustomPoupup = popup.gameObject;
        g.MenuMessges = mmes.gameObject;
        g.TopNotification = notif.gameObject;
        g.TopNofiYPos = new Vector2(4.5f, 6f);
        g.FakeTint = Obj("FakeTint", g.transform);
        Obj("Tint", g.FakeTint.transform).AddComponent<SpriteRenderer>();
        // All three answers post the same notification on the "Custom Popup" layer. Only their
        // Data ("OK", "Yes", "No") and object names differ, and the distinct names let a tap
        // command reach each one.
        g.BtnOK = Btn("HideCustomPopupMessage", "Custom Popup", popup, "OK", "BtnOK").gameObject;
        g.BtnYes = Btn("HideCustomPopupMessage", "Custom Popup", popup, "Yes", "BtnYes").gameObject;
        g.BtnNo = Btn("HideCustomPopupMessage", "Custom Popup", popup, "No", "BtnNo").gameObject;
        // The labels are children of their buttons and carry only a translation key.
        g.BtnOKTT = Text("ok", g.BtnOK.transform);
        g.BtnYesTT = Text("yes", g.BtnYes.transform);
        g.BtnNoTT = Text("no", g.BtnNo.transform);
        g.MMesButton = Btn("HideMMes", "MMes", mmes).gameObject;
        g.MMesButtonTTrans = Text("ok", g.MMesButton.transform);
        // A null key with an explicit name gives a text whose content the game fills in later. The
        // name keeps these objects apart.
        g.CustPopupTitleTT = Text(null, popup, "CustPopupTitle");
        g.CustPopupMsgTT = Text(null, popup, "CustPopupMsg");
        g.CustPopupQuestionTT = Text(null, popup, "CustPopupQuestion");
        // Text puts a TextMesh beside each TextTranslator, so these lookups find one.
        g.CustPopupTitleTM = g.CustPopupTitleTT.GetComponent<TextMesh>();
        g.CustPopupMsgTM = g.CustPopupMsgTT.GetComponent<TextMesh>();
        g.CustPopupQuestionTM = g.CustPopupQuestionTT.GetComponent<TextMesh>();
        g.MMesTitleTTrans = Text(null, mmes, "MMesTitle");
        g.MMesDataTTrans = Text(null, mmes, "MMesData");
        g.MMesTitle = g.MMesTitleTTrans.GetComponent<TextMesh>();
        g.MMesData = g.MMesDataTTrans.GetComponent<TextMesh>();
        g.TopNotifTTrans = Text(null, notif, "TopNotifText");
        // The list order matters: index 0 is Classic and index 1 is Challenge, matching the two
        // best-score slots that Show prints.
        g.EMode = new List<Mode>
        {
            new Mode { ModeName = GameModes.Classic, PowerCost = 100, UndoCost = 50 },
            new Mode { ModeName = GameModes.Challenge, PowerCost = 200, UndoCost = 100 },
        };
        g.Achievements = new List<Achievement>
        {
            new Achievement { IOSID = "Achi_Classic_1000", PrefKey = "Achi_Classic_1000", AType = AchievementType.Score, AchiValue = 1000, Mode = GameModes.Classic, Message = "Classic: 1000 points" },
            new Achievement { IOSID = "Achi_Classic_Combo_4", PrefKey = "Achi_Classic_Combo_4", AType = AchievementType.Combination, AchiValue = 4, Mode = GameModes.Classic },
            new Achievement { IOSID = "Achi_Social_Facebook", PrefKey = "Achi_Social_Facebook", AType = AchievementType.Social, AchiValue = 0, Mode = GameModes.Classic },
            new Achievement { IOSID = "Achi_Social_Twitter", PrefKey = "Achi_Social_Twitter", AType = AchievementType.Social, AchiValue = 0, Mode = GameModes.Classic },
        };
        g.PColors = new[] { Color.white, new Color(1, 0.5f, 0, 1), new Color(0.3f, 0.4f, 1, 1) };
        g.Particle56Tile = Obj("Particle56Tile", g.transform);
        // Built inactive, so it stays out of view until the game turns it on.
        g.Particle56Tile.SetActive(false);
        g.IOSReplyKitIndicator = Hidden("IOSReplyKitIndicator", g.transform).gameObject;
        // Wire runs after the explicit assignments because it fills only fields still unset. Run
        // earlier, it would make placeholder children that these assignments then orphan.
        Wire(g);

        Obj("ModeManager", root.transform).AddComponent<ModeManager>();
        // Only some managers are wired. The others get no placeholder fields from this builder.
        Wire(Obj("AchievementManager", root.transform).AddComponent<AchievementManager>());
        Obj("PrefabsFactory", root.transform).AddComponent<PrefabsFactory>();
        Obj("InAppsRefresh", root.transform).AddComponent<InAppsRefresh>();
        Obj("PhotonClient", root.transform).AddComponent<PhotonClient>();
        Obj("FBService", root.transform).AddComponent<FBService>();
        Wire(Obj("SFX", root.transform).AddComponent<SFX>());
        Wire(Obj("BGSound", root.transform).AddComponent<BGSound>());
    }

    /// <summary>
    /// The main menu: the mode chooser, settings, languages, store, the extreme unlock screen and
    /// the rate-me popup.
    /// </summary>
    public static void MainMenuScene()
    {
        // Each scene gets its own root with no parent, apart from CompositeManager's tree.
        Transform scene = Obj("MainMenuScene", null).transform;

        MainMenu menu = Obj("MainMenu", scene).AddComponent<MainMenu>();
        // content is not set here, so Wire must run before menu.content is read below, or that
        // read would fail on null.
        Wire(menu);
        Transform menuContent = menu.content.transform;
        // Each of these buttons is named after its notification and answers only while the layer
        // is "MainMenu".
        foreach (string name in new[] { "ShowSettingMenu", "OpenStore", "HighScoreGC", "ShowAchievements", "ShareButton", "MoreGames", "ChangeToMultiplayer", "ShowRewardAd" })
        {
            Btn(name, "MainMenu", menuContent);
        }

        ModeChooser chooser = Obj("ModeChooser", scene).AddComponent<ModeChooser>();
        // Read while the scene is built, so the boot scene's camera must already exist.
        chooser.orthoCam = Camera.main;
        // Index 0 is the classic mode and index 1 the extreme mode. The locked and unlocked views
        // hang under the extreme one.
        chooser.modes = new[] { Obj("ClassicMode", chooser.transform), Obj("ExtremeMode", chooser.transform) };
        chooser.dots = new[] { Obj("ClassicDot", chooser.transform), Obj("ExtremeDot", chooser.transform) };
        chooser.lockedExtreme = Obj("lockedExtreme", chooser.modes[1].transform);
        chooser.unlockedExtreme = Obj("unlockedExtreme", chooser.modes[1].transform);
        chooser.titleTT = Text(null, chooser.transform, "ModeTitle");
        // One insert slot each, for the value put into the translated text.
        chooser.highscoreClassicModeTT = Text("highscore", chooser.modes[0].transform, "ClassicBest", 1);
        chooser.highScoreExtremeModeTT = Text("highscore", chooser.unlockedExtreme.transform, "ExtremeBest", 1);
        chooser.reachXTT = Text("reachToUnlock", chooser.lockedExtreme.transform, "ReachToUnlock", 1);
        // Play selects with no offset. The arrows target the mode before (-1) or after (+1).
        ModeChooserButton play = ChooserBtn("Play", chooser.transform, ModeChooserButton.ModeChooserButtonType.SelectChar, 0);
        ModeChooserButton left = ChooserBtn("leftArrow", chooser.transform, ModeChooserButton.ModeChooserButtonType.TargetChar, -1);
        ModeChooserButton right = ChooserBtn("rightArrow", chooser.transform, ModeChooserButton.ModeChooserButtonType.TargetChar, 1);
        chooser.leftArrow = left.gameObject;
        chooser.rightArrow = right.gameObject;
        chooser.targetButtons = new[] { play, left, right };

        SettingMenu settings = Obj("SettingMenu", scene).AddComponent<SettingMenu>();
        Wire(settings);
        Transform settingsContent = settings.content.transform;
        foreach (string name in new[] { "ShowLangMenu", "HelpOption", "UserChangeReplyKit", "RestorePurchase", "FBLike", "Tweet", "RateNow", "ShareVideo", "CloseSettingMenu" })
        {
            Btn(name, "Settings", settingsContent);
        }
        // Data carries the argument: a mode name, an index or a network name as a string.
        Btn("HighScore", "Settings", settingsContent, "classic");
        Btn("BestGames", "Settings", settingsContent, "1");
        Btn("ShareGame", "Settings", settingsContent, "Facebook");
        Button login = Btn("GPLoginLogou", "Settings", settingsContent);
        GooglePlayLoginButton loginButton = login.gameObject.AddComponent<GooglePlayLoginButton>();
        // Both labels sit under the login button, and the component switches between them.
        loginButton.loginText = Text("login", login.transform, "LoginText").GetComponent<TextMesh>();
        loginButton.logoutText = Text("logout", login.transform, "LogoutText").GetComponent<TextMesh>();

        LangMenu lang = Obj("LangMenu", scene).AddComponent<LangMenu>();
        lang.LangMenuParentObj = Obj("LangMenuParentObj", lang.transform);
        // The language menu starts hidden, and its flag lives in the settings content instead.
        lang.LangMenuParentObj.SetActive(false);
        lang.LangFlag = Obj("LangFlag", settingsContent).AddComponent<SpriteRenderer>();
        Text("language", lang.LangMenuParentObj.transform, "LanguageTitle");
        // Data is null here: the two buttons differ only by object name. That name reaches
        // listeners through the game object in ButtonEventArgs.
        Btn("ChangeLang", "Localization", lang.LangMenuParentObj.transform, null, "English");
        Btn("ChangeLang", "Localization", lang.LangMenuParentObj.transform, null, "Spanish");
        Btn("CloseLangMenu", "Localization", lang.LangMenuParentObj.transform);
        lang.PumpObjects = new List<GameObject> { lang.LangMenuParentObj };

        StoreMenu store = Obj("StoreMenu", scene).AddComponent<StoreMenu>();
        // Wire fills store.content before StoreButtons reads it.
        Wire(store);
        StoreButtons(store);

        ExtremeScreen(scene);
        RatePopup(scene);
    }

    /// <summary>
    /// A gameplay scene: the board with its in-game menu, game over, power-ups, pause, tutorial
    /// end, the extreme unlock screen, the rate-me popup and the store.
    /// </summary>
    public static void GamePlayScene()
    {
        Transform scene = Obj("GamePlayScene", null).transform;

        BoardBehaviour board = Obj("BoardBehaviour", scene).AddComponent<BoardBehaviour>();
        // The board's and menu's unset fields get placeholder children under their own objects.
        Wire(board);
        MenuOptions options = Obj("MenuOptions", scene).AddComponent<MenuOptions>();
        Wire(options);

        GameObject overObj = Obj("GameOverMenu", scene);
        overObj.AddComponent<AudioSource>();
        GameOverMenu over = overObj.AddComponent<GameOverMenu>();
        over.GameOverParentObj = Obj("GameOverParentObj", over.transform);
        // The game over content starts hidden, along with every button and text placed under it.
        over.GameOverParentObj.SetActive(false);
        Transform overContent = over.GameOverParentObj.transform;
        over.RestartButton = Btn("ReplyGame", "Game Over", overContent);
        Btn("GoToHome", "Game Over", overContent);
        Btn("ShareScoreButton", "Game Over", overContent);
        Btn("HighScore", "Game Over", overContent, "classic");
        over.SPGameOverTitleTT = Text("Score", overContent, "GameOverTitle");
        over.HighscoreTT = Text("highscore", overContent, "Highscore", 1);
        over.Score = Text(null, overContent, "Score").GetComponent<TextMesh>();
        over.Coins = Text(null, overContent, "Coins").GetComponent<TextMesh>();
        over.EarnedCoinTT = Text("earnedCoins", overContent, "EarnedCoins", 1);
        over.EarnedCoinTM = over.EarnedCoinTT.GetComponent<TextMesh>();
        over.MatchWonTT = Text("matchWon", overContent, "MWon");
        over.MWon = over.MatchWonTT.GetComponent<TextMesh>();
        over.MatchLostTT = Text("matchLost", overContent, "MLost");
        over.MLost = over.MatchLostTT.GetComponent<TextMesh>();
        // Set to an empty list up front, so Wire finds it already set.
        over.PunchInOutObjects = new List<GameObject>();
        // Placeholders go under the hidden content rather than the component's own object, so they
        // stay hidden with it.
        Wire(over, overContent);

        ScreenPowerUps power = Obj("ScreenPowerUps", scene).AddComponent<ScreenPowerUps>();
        // Hidden parent for the power-up screen. Wire below puts its placeholders here as well.
        power.Content = Hidden("PowerUpsContent", power.transform).gameObject;
        Btn("NoThanksPowerUpsButton", "EndGamePowerUps", power.Content.transform);
        Wire(power, power.Content.transform);

        PauseBoard pause = Obj("PauseBoard", scene).AddComponent<PauseBoard>();
        pause.backgroundSR = Obj("PauseBackground", pause.transform).AddComponent<SpriteRenderer>();
        // The resume prompt sits under the pause object itself, so it is visible whenever
        // PauseBoard is.
        pause.resumeTM = Text("tapToResume", pause.transform, "Resume").GetComponent<TextMesh>();

        TutorialEndPopup tutorial = Obj("TutorialEndPopup", scene).AddComponent<TutorialEndPopup>();
        // Starts hidden, so its close button cannot be tapped until the popup is shown.
        tutorial.content = Hidden("TutorialEndContent", tutorial.transform).gameObject;
        tutorial.titleGT = Text("tutorialEndTitle", tutorial.content.transform, "TutorialEndTitle");
        tutorial.messageGT = Text("tutorialEndMessage", tutorial.content.transform, "TutorialEndMessage");
        Btn("TutorialEndPopupClose", "TutorialEndPopup", tutorial.content.transform);

        StoreMenu store = Obj("StoreMenu", scene).AddComponent<StoreMenu>();
        Wire(store);
        // The gameplay store holds the same buttons as the menu's, laid out in new grid cells.
        StoreButtons(store);

        ExtremeScreen(scene);
        RatePopup(scene);
    }

    static void StoreButtons(StoreMenu store)
    {
        Transform content = store.content.transform;
        // One purchase button for each in-app key. Data is the key's index as a string ("0", "1",
        // ...), and each is named PurchaseItem plus that index.
        for (int i = 0; i < GUtility.InAppKeys.Length; i++)
        {
            Btn("PurchaseItem", StoreMenu.Layer, content, i.ToString(), "PurchaseItem" + i);
        }
        // Named apart from the main menu's ShowRewardAd button, so Host.Find can reach this one on
        // its own.
        Btn("ShowRewardAd", StoreMenu.Layer, content, null, "StoreRewardAd");
        Btn("CloseStore", StoreMenu.Layer, content);
    }

    /// <summary>
    /// Shared by both scene builders. Everything under the hidden content stays inactive until the
    /// screen shows it.
    /// </summary>
    static void ExtremeScreen(Transform scene)
    {
        ScreenExtremeMode extreme = Obj("ScreenExtremeMode", scene).AddComponent<ScreenExtremeMode>();
        extreme.content = Hidden("ExtremeContent", extreme.transform).gameObject;
        Transform content = extreme.content.transform;
        extreme.videoButton = Btn("ExtremeModeScreenVideo", "UnlockExtreme", content).gameObject;
        Btn("ExtremeModeScreenUseCoins", "UnlockExtreme", content);
        Btn("NoThanksExtremeModeScreen", "UnlockExtreme", content);
        extreme.titleGT = Text("unlockExtremeTitle", content, "ExtremeTitle");
        // One insert slot, for the value put into the unlock message.
        extreme.messageGT = Text("unlockExtremeMessage", content, "ExtremeMessage", 1);
        extreme.unlock1GT = Text("useCoins", content, "ExtremeUseCoins");
        extreme.unlock2GT = Text("watchVideo", content, "ExtremeWatchVideo");
        extreme.noThanksGT = Text("noThanks", content, "ExtremeNoThanks");
        extreme.coinsTM = Text(null, content, "ExtremeCoins").GetComponent<TextMesh>();
        extreme.unlockCoinsTM = Text(null, content, "ExtremeUnlockCoins").GetComponent<TextMesh>();
    }

    /// <summary>
    /// Three answers, each posting its own notification on the "RateMePopup" layer, under hidden
    /// content.
    /// </summary>
    static void RatePopup(Transform scene)
    {
        RateMePopup rate = Obj("RateMePopup", scene).AddComponent<RateMePopup>();
        rate.content = Hidden("RateMeContent", rate.transform).gameObject;
        rate.titleGT = Text("rateMeTitle", rate.content.transform, "RateMeTitle");
        rate.messageGT = Text("rateMeMessage", rate.content.transform, "RateMeMessage");
        Btn("RateMePopupYes", "RateMePopup", rate.content.transform);
        Btn("RateMePopupNotNow", "RateMePopup", rate.content.transform);
        Btn("RateMePopupNever", "RateMePopup", rate.content.transform);
    }

    public static GameObject Obj(string name, Transform parent)
    {
        // A null parent leaves the object at the scene root.
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent);
        }
        return go;
    }

    static Transform Hidden(string name, Transform parent)
    {
        GameObject go = Obj(name, parent);
        // Deactivating the parent makes every child inactive in the hierarchy as well, whatever
        // its own active flag.
        go.SetActive(false);
        return go.transform;
    }

    /// <summary>
    /// A translated text: a TextMesh with its TextTranslator, and slots for the values put in.
    /// </summary>
    static TextTranslator Text(string key, Transform parent, string name = null, int inserts = 0)
    {
        // The object is named by name when given and by the key otherwise.
        GameObject go = Obj(name ?? key, parent);
        go.AddComponent<TextMesh>();
        TextTranslator tt = go.AddComponent<TextTranslator>();
        tt.key = key;
        // inserts sets how many values the text takes. Each slot starts as null.
        tt.textToInsert = new string[inserts];
        return tt;
    }

    /// <summary>
    /// A button on the UI layer in a place of its own, posting notification with data while its
    /// screen's layer is current.
    /// </summary>
    public static Button Btn(string notification, string layer, Transform parent, string data = null, string name = null)
    {
        // The name defaults to the notification, so buttons that share a notification need an
        // explicit name to be told apart by Host.Find.
        GameObject go = Place(Obj(name ?? notification, parent));
        Button button = go.AddComponent<Button>();
        button.NotificationName = notification;
        button.LayerName = layer;
        button.Data = data;
        return button;
    }

    static ModeChooserButton ChooserBtn(string name, Transform parent, ModeChooserButton.ModeChooserButtonType type, int delta)
    {
        GameObject go = Place(Obj(name, parent));
        ModeChooserButton button = go.AddComponent<ModeChooserButton>();
        button.modeChooserType = type;
        button.intParam1 = delta;
        // The button scales its own transform, between the min and max sizes over the duration,
        // with the same values for all three buttons.
        button.scalingTransform = go.transform;
        button.maxSize = Vector3.one;
        button.minSize = new Vector3(0.9f, 0.9f, 1);
        button.scalingDuration = 0.1f;
        return button;
    }

    /// <summary>
    /// Gives each button a 0.4 x 0.4 collider in a grid cell of its own, so that none overlaps
    /// another and none covers the middle of the screen where swipes start.
    /// </summary>
    static GameObject Place(GameObject go)
    {
        // On the layer named "UI". The raycasts in Tap and Button use mask -1, so every layer is
        // hit either way.
        go.layer = LayerMask.NameToLayer("UI");
        // Eleven columns 0.5 apart from x -2.55, and rows 0.45 lower each time from y 4.7. Slot 0
        // sits at (-2.55, 4.7), slot 10 at (2.45, 4.7) and slot 12 at (-2.05, 4.25). Row 10 (slots
        // 110 to 120) sits at y 0.2, with its collider reaching down to y 0.
        go.transform.position = new Vector3(-2.55f + (slot % 11) * 0.5f, 4.7f - (slot / 11) * 0.45f, 0);
        // 0.4 is less than both spacings (0.5 and 0.45), so neighbouring colliders never touch.
        go.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.1f);
        slot++;
        return go;
    }

    /// <summary>
    /// As a scene would: a child object for each unset public or [SerializeField] object field of
    /// the component (under parent when given), an empty list or array for each unset collection,
    /// and a new value for each unset [Serializable] class.
    /// </summary>
    public static void Wire(Component c, Transform parent = null)
    {
        // Private fields are read too, but only public or [SerializeField] ones are filled.
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
        {
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
            {
                continue;
            }
            Type t = f.FieldType;
            object value = f.GetValue(c);
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                // The cast makes the comparison use UnityEngine.Object's equality, so a destroyed
                // object counts as unset and is replaced as well.
                if (value as UnityEngine.Object != null)
                {
                    continue;
                }
                // The placeholder is named after the field and goes under parent when given, else
                // under the component's own object.
                GameObject go = Obj(f.Name, parent ?? c.transform);
                if (t == typeof(GameObject))
                {
                    f.SetValue(c, go);
                }
                else if (t == typeof(Transform))
                {
                    f.SetValue(c, go.transform);
                }
                else
                {
                    if (t == typeof(TextTranslator))
                    {
                        // Matches Text: a TextTranslator always gets a TextMesh on the same
                        // object.
                        go.AddComponent<TextMesh>();
                    }
                    // A Renderer field gets a SpriteRenderer. Every other component type is added
                    // as declared.
                    f.SetValue(c, go.AddComponent(t == typeof(Renderer) ? typeof(SpriteRenderer) : t));
                }
            }
            else if (value == null && t.IsArray)
            {
                // A null array becomes an empty one of its element type, for example an
                // AudioClip[] of length 0. An array that is already set is left as it is.
                f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
            }
            else if (value == null && t.IsClass && t != typeof(string) && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null)
            {
                // A null field of a [Serializable] class with a parameterless constructor,
                // Achievement for example, gets a new instance. Strings are excluded although they
                // are classes.
                f.SetValue(c, Activator.CreateInstance(t));
            }
        }
    }
}
