/*
 * Acts as the game's long-lived hub: it holds the persisted player progress, reacts to plugin,
 * purchase, ad, social and multiplayer callbacks, and supplies shared UI helpers such as popups,
 * message panels, tweens and particles. Awake registers the handler names with NotificationCentre
 * and sets up rendering. Start loads the saved progress, merges the inspector mode and achievement
 * definitions into it, reconciles it with the cloud copy, and then opens either the tutorial game
 * or the main menu. OnEnable and OnDisable attach and detach every external event handler as a
 * pair. Most screens share GameEngine.CurrentLayer, which the popup and overlay code saves into a
 * *LastLayer field and restores afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IxlaVel.Gaming.Engine;
using IOSReplayKit;
using UnityEngine;
using File = IxlaVel.Gaming.Engine.IO.File;

// ReSharper disable once CheckNamespace
public class GUtility : Singleton<GUtility>
{
    #region PUBLIC_CONST
    /// <summary>
    /// Store and social link constants. BEST_SELLER_1 and BEST_SELLER_2 are opened by BestGames for
    /// button data "1" and "2", and APPITUNESURLLONG is the link attached to Facebook shares.
    /// </summary>
    public const string APP_FB_IMAGE_SHORT_URL = "https://goo.gl/ugQRxf";
    public const string FB_PAGE_URL = "https://www.facebook.com/celltrap";
    public const string FB_APP_LINK = "https://fb.me/FB_APP_ID";
    public const string APPNAME = "Cell Connect";
    public const string APPITUNESURL = "https://goo.gl/ZLMh4H";
    public const string APPITUNESURLLONG = "https://play.google.com/store/apps/details?id=com.altanor.supercell";
    public const string BEST_SELLER_1 = "market://details?id=com.altanor.crossword";
    public const string BEST_SELLER_2 = "market://details?id=com.altanor.bankit";
    /// <summary>
    /// Format string with a single placeholder for a best-score value.
    /// </summary>
    public const string BEST_SCORE_FMT = "{0}";

    public const string REVIEW_TITLE = "Get free coins!";
    public const string REVIEW_TEXT = "Please Review the game as you like and get 200 coins free";

    /// <summary>
    /// Turn messages are built with "\n" line breaks. TIMES_UP has a {0} placeholder that the
    /// caller fills with string.Format.
    /// </summary>
    public const string YOUR_TURN = "Your turn"+ "\n" + "Let's rock.";
    public const string TIMES_UP = "Time's up!" + "\n" + " It's {0}'s turn.";

    /// <summary>
    /// Multi-line message texts. ShowMMes writes CHECK_NET_SPEED and LOW_NET_SPEED straight into
    /// the message panel and clears the translator key for that field.
    /// </summary>
    public const string WAIT_FRIEND_STATUS = "Please wait. We are checking" + "\n" + "out your friends status." + "\n" + "\n" + "It'll take few moments";
    public const string FRIEND_BUSY = "Your friend is either offline" + "\n" + "or busy in other game." + "\n" + "\n" + "Challenge him later!!";
    public const string GAME_UPDATE = "Please update the game." + "\n" + "In order to play multiplayer";
    public const string YOU_HAS_OLDER = "You are still using an older" + "\n" + "version of the game, Please" + "\n" + "update the game to play" + "\n" + "with your friend.";
    public const string FRIEND_HAS_OLDER = "Your friend is still using an" + "\n" + "older version. Please ask" + "\n" + "your friend to update" + "\n" + "the game.";
    public const string LOW_NET_SPEED = "Your internet speed is low." + "\n" + "\n" + "You might won't get" + "\n" + "100% game experince.";
    public const string CHECK_NET_SPEED = "Checking your internet speed." + "\n" + "\n" + "It will take a few moments.";

    public const float MP_VERSION = 3.00f;
    #endregion

    #region VARIABLE_DECLATION

    /// <summary>
    /// Built once per instance at construction. The spaces are stripped from APPNAME to make a
    /// hashtag, so "Cell Connect" becomes "#CellConnect".
    /// </summary>
    public readonly string SHARE_TEXT = "Download #" + APPNAME.Replace(" ", string.Empty) +
                                        "\n!!! CAUTION: Don't Download Unless You Want Your Life Sucked Away In Numbers !!!";

    public readonly string HS_SHARE_TEXT = "I just scored \"{0}\" in #" +
                                           APPNAME.Replace(" ", string.Empty) +
                                           " became a count, can you beat my score?";
    /// <summary>
    /// Set to Game or Highscore by ShareGame and ShareHighscore before the text is handed to
    /// FBService.
    /// </summary>
    [HideInInspector] public ShareMode CShareMode = ShareMode.None;

    [HideInInspector] public Menus CurMenu;
    /// <summary>
    /// Set by StartGame(int) by casting the mode index to GameModes. It selects CurEMode and
    /// CurPMode and forms the gameplay scene name.
    /// </summary>
    private GameModes curMode;
    /// <summary>
    /// Set to "Multiplayer" or "MainMenu" just before the MainMenu scene loads. Start3DTouchItem
    /// clears it.
    /// </summary>
    [HideInInspector] public string GoToMenu = string.Empty;
    /// <summary>
    /// CheckFailInAppOrNoInternet4ExtremePurchase compares this with "Game Play" and "Game Over" to
    /// decide which screen to restore after a failed extreme-mode purchase.
    /// </summary>
    [HideInInspector] public string LastLayer = string.Empty;
    [HideInInspector] public string LastMenu = string.Empty;
    /// <summary>
    /// The layer that ShowMMes was opened from and that HideMMes returns to. ShowMMes never stores
    /// "Wait" or "MMes" here, so a second message opened over the first keeps the original return
    /// layer.
    /// </summary>
    [HideInInspector] public string MMLastLayer = string.Empty;
    /// <summary>
    /// The layer to return to after the custom popup closes. ShowCustPopupMessage saves it unless
    /// the current layer is already "Wait". PopUpClicked or HideCustomPopupMessage restores it and
    /// then empties it.
    /// </summary>
    [HideInInspector] public string ShowMsgLastLayer;
    /// <summary>
    /// Guards ShowCustPopupMessage. A popup request made while one is already up is dropped, not
    /// queued. HideCustomPopupMessage clears the guard at the end of its hide animation.
    /// </summary>
    [HideInInspector] public bool IsCustPopupOn;
    public bool popUpShowed;
    /// <summary>
    /// AskForReview passes its guard only when this count is a multiple of 3 (0, 3, 6 and so on).
    /// </summary>
    [HideInInspector] public int GameOverCount = 0;
    [HideInInspector] public int CoinEarned;
    [HideInInspector] public int Score;
    [HideInInspector] public bool IsMyImageFirstTime = true;
    [HideInInspector] public bool IsFriendListFirstTime = true;
    [HideInInspector] public AlertType Alert = AlertType.None;
    [HideInInspector] public GamePlayState GameStatus = GamePlayState.MainMenu;

    /// <summary>
    /// Last measured download speed in kilobytes per second, written by CheckInternetSpeed. It
    /// stays 0 until the first measurement.
    /// </summary>
    [HideInInspector] public double NetSpeedKBps = 0;

    // ReSharper disable once InconsistentNaming
    [HideInInspector] public PlayerPrefrence PProgress;

    /// <summary>
    /// CurEMode is the inspector definition of the active mode, taken from EMode. CurPMode is the
    /// matching persisted entry in PProgress.Modes, and its win/loss counters are what
    /// SetGameStatstict updates.
    /// </summary>
    [HideInInspector] public Mode CurEMode;
    [HideInInspector] public Mode CurPMode;
    [HideInInspector] public PlayerStates PlayerState;
    /// <summary>
    /// Start fills these from the Android inspector values, AndVideoReward and AndVideoRewardTime.
    /// </summary>
    [HideInInspector] public int VideoReward;
    [HideInInspector] public int VideoRewardTime;
    [HideInInspector] public StoreOrigan StoreVia;
    [HideInInspector] public bool IsTutorailFromOption;
    [HideInInspector] public List<string> FunlinersData;
    [HideInInspector] public bool IsBotPlay;
    [HideInInspector] public bool IsTime4BM;
    [HideInInspector] public int MoveCount4BM;
    /// <summary>
    /// When true, SavePProgres encrypts the serialized XML with EncryptionKey. LoadPProgres
    /// decrypts any stored data that does not start with "&lt;?xml", whatever this flag says. Files
    /// written with the flag on or off both load, provided the key is unchanged.
    /// </summary>
    public bool IsEncryptDataFile;
    /// <summary>
    /// Must match the key that wrote any existing encrypted save, because LoadPProgres uses it to
    /// decrypt that save.
    /// </summary>
    public string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
    /// <summary>
    /// The inspector limits this to 40–100. CheckInternetSpeed hides the speed message only when
    /// the measured value is strictly greater than this threshold.
    /// </summary>
    [Range(40, 100)]
    public double MinNetSpeedKBps = 48;
    /// <summary>
    /// Turned off by HideMMes.
    /// </summary>
    public GameObject LoadingIcon;
    /// <summary>
    /// ReplayKit recording indicator objects. UpdateReplyKitIndicator shows, hides and positions
    /// IOSReplyKitIndicator.
    /// </summary>
    public GameObject IOSReplyKitIndicator;
    public SpriteRenderer IndicatorSR;
    public Sprite RecOn;
    public Sprite RecOff;
    public GameObject IOSReplyKitTick;

    public FadeGroup FadeObject;

    [Space(10)]
    public GameObject MenuMessges;
    public TextMesh MMesTitle;
    public TextMesh MMesData;
    public GameObject MMesButton;
    public GarviZoTranslator.TextTranslator MMesTitleTTrans;
    public GarviZoTranslator.TextTranslator MMesDataTTrans;
    public GarviZoTranslator.TextTranslator MMesButtonTTrans;

    [Space(5)]
    public GameObject AnimTextMesh;
    public GameObject Particle56Tile;
    public GameObject Particle7Tile;
    public GameObject ScoreStarSmall;
    public GameObject WinRibbons;
    public GameObject HighScoreParticle;

    [Space(5)]
    public LineRenderer LineRend;
    public Transform BlockImage;
    public Transform SelectedTile;

    [Space(5)]
    public int FBShareCoin;
    public int TWShareCoin;
    public int NativeShareCoin;
    public int MPMaxScore = 9999;
    public int IOSVideoReward;
    public int IOSVideoRewardTime;
    public int AndVideoReward;
    public int AndVideoRewardTime;
    [Space(5)] public int ReviewCoin;
    public int FBPageCoin;

    [Space(10)]
    public GameObject TopNotification;
    public GameObject TopNotifBG;
    public TextMesh TopNotifText;
    public GarviZoTranslator.TextTranslator TopNotifTTrans;
    /// <summary>
    /// Packs two heights into one vector: x is the shown y position and y is the hidden y position.
    /// Both are used with MoveY.
    /// </summary>
    public Vector2 TopNofiYPos;

    [Space(5)]
    public GameObject FakeTint;
    private Material FakeTintMaterial;

    [Space(5)]
    public GameObject CustomPoupup;
    public SpriteRenderer MainCellBG;
    public SpriteRenderer MainCellShadow;
    public GameObject BtnOK;
    public SpriteRenderer BtnOKBG;
    public SpriteRenderer BtnOKShadow;
    public GarviZoTranslator.TextTranslator BtnOKTT;
    public GameObject BtnNo;
    public SpriteRenderer BtnNoBG;
    public SpriteRenderer BtnNoShadow;
    public GarviZoTranslator.TextTranslator BtnNoTT;
    public GameObject BtnYes;
    public SpriteRenderer BtnYesBG;
    public SpriteRenderer BtnYesShadow;
    public GarviZoTranslator.TextTranslator BtnYesTT;
    public TextMesh CustPopupTitleTM;
    public TextMesh CustPopupMsgTM;
    public TextMesh CustPopupQuestionTM;
    public GarviZoTranslator.TextTranslator CustPopupTitleTT;
    public GarviZoTranslator.TextTranslator CustPopupMsgTT;
    public GarviZoTranslator.TextTranslator CustPopupQuestionTT;
    /// <summary>
    /// InAppSucessEvent is raised with the purchased SKU near the end of PurchaseSuccessful.
    /// CustomPoupupClickedEvent is raised with the button data by HideCustomPopupMessage, and
    /// PopUpClicked on this object is one of its subscribers.
    /// </summary>
    public event SingleIDEvent InAppFailEvent;
    public event SingleIDEvent InAppSucessEvent;
    public event SingleIDEvent CustomPoupupClickedEvent;
    /// <summary>
    /// Raised through OnScreenChange with a screen name and a status string.
    /// </summary>
    public event ScreenChangeEventHandler ScreenChangeEvent;

    /// <summary>
    /// An event with no subscribers is null, so each raiser checks before invoking; invoking a null
    /// event would throw a NullReferenceException.
    /// </summary>
    void OnInAppFail(string sku)
    {
        if (InAppFailEvent != null)
        {
            InAppFailEvent(sku);
        }
    }

    void OnInAppSucess(string sku)
    {
        if (InAppSucessEvent != null)
        {
            InAppSucessEvent(sku);
        }
    }

    /// <summary>
    /// Forwards the clicked button's data ("Yes", "No", "OK" and so on) to every subscriber,
    /// including PopUpClicked.
    /// </summary>
    void OnCustomPoupupClicked(string dataID)
    {
        if (CustomPoupupClickedEvent != null)
        {
            CustomPoupupClickedEvent(dataID);
        }
    }

    [Space(10)]
    public Color[] PColors;
    public Color[] PShadowColors;
    public Texture2D[] DefaultProPoc;

    [Space(5)]
    public List<BotLevel> BotTypes;

    [Space(5)]
    public List<Mode> EMode;

    [Space(5)]
    public List<Achievement> Achievements;//This is main source to bind achievement.

    /// <summary>
    /// Coin rewards for the Facebook and Twitter follow-ups, parsed from remote parameters in
    /// FBLike and Tweet. While the app is in review they are not re-read and keep their previous
    /// value.
    /// </summary>
    private int fbReward;
    private int twReward;
    /// <summary>
    /// Shared with OnApplicationPause to detect the return from a social page. A check flag is set
    /// and checkStartTime stamped when the page opens, and the resume handler compares the time
    /// spent away.
    /// </summary>
    private bool leftApp;
    private bool checkTwitterRetrive;
    private float checkStartTime;
    private bool checkFacebookRetrive;
    private AppleTVPrefs CloudPrefs;
    /// <summary>
    /// Set true by the plugin's DisableAllTouches event. Nearly every purchase, video, rate and
    /// restore completion or failure callback clears it, as does PopUpClicked.
    /// </summary>
    public bool PMDisableTouches;

    [HideInInspector]
    public string InterstitialVariant = string.Empty;
    public string BannerVariant = string.Empty;

    /// <summary>
    /// PurchaseProduct indexes this array, so PurchaseItem's button data "0" to "5" selects these
    /// keys in this order. PMInitialized passes the whole array to InitInapps, so reordering
    /// changes which button buys what.
    /// </summary>
    public static string[] InAppKeys = new string[] {
        "INAPP_REMOVE_ADS",
        "INAPP_COINS_MINI",
        "INAPP_COINS_SMALL",
        "INAPP_COINS_MEDIUM",
        "INAPP_COINS_BIG",
        "INAPP_COINS_HUGE"
    };

    /// <summary>
    /// ReportHighScore indexes this array with leaderBoardIndex: 0 multiplayer, 1 classic, 2
    /// extreme. Any other index throws IndexOutOfRangeException.
    /// </summary>
    public static string[] LeaderboardKeys = new string[] {
        "GC_LEADERBOARD_MULTIPLAYER",
        "GC_LEADERBOARD_CLASSIC",
        "GC_LEADERBOARD_EXTREME"
    };

    /// <summary>
    /// A point on the Time.timeSinceLevelLoad clock before which IsInterstitialAllow returns false.
    /// VideoWatchedWithSuccessEvent sets it after a rewarded video.
    /// </summary>
    public static float delayAdAfterVideo = 0;
    /// <summary>
    /// Both kinds of video use the same COINS ad type, so these flags record why a video was shown.
    /// VideoWatchedWithSuccessEvent grants coins or a temporary extreme unlock accordingly, and
    /// every end-of-video callback clears both flags.
    /// </summary>
    public bool IsRewardVideoCalled = false;
    public bool IsUnlockExtremeVideoCalled = false;
    /// <summary>
    /// Marks an extreme-mode start that came from a home-screen shortcut. On a failed or offline
    /// purchase, CheckFailInAppOrNoInternet4ExtremePurchase then reloads MainMenu instead of
    /// restoring a game screen.
    /// </summary>
    private bool isExtremeCallFrom3DTouch = false;
    private static bool IsInAppInitialized = false;
    /// <summary>
    /// Throttle shared by all instances. A non-forced SavePProgres sets it, and
    /// ClearSavingSemaphore clears it two real-time seconds later. Non-forced saves that arrive in
    /// between are skipped.
    /// </summary>
    private static bool savingSemaphore = false;
    /// <summary>
    /// Flags and the saved layer for overlay screens. HighScore and MoreGames store the current
    /// layer in amwpfLastLayer, and the matching close handlers restore it and reset the flag.
    /// </summary>
    public bool isAMWPFSPChallengeScreen = false;
    public bool isAMWPFMPChallengeScreen = false;
    public bool isMoreGamesScreen = false;
    private string amwpfLastLayer = string.Empty;
    /// <summary>
    /// Set to the UTC time at which HighScore opens the single-player challenge screen.
    /// </summary>
    DateTime AMWPF_SP_ChallengeScreenStart;

    /// <summary>
    /// Results of the last CheckInternetSpeed run. bps is the raw speed, and kBps and mBps are
    /// derived from it by dividing by 1024 once and twice.
    /// </summary>
    private static IxlaVel.Gaming.Engine.SpeedCheckResult scr;
    double bps, kBps, mBps;
    /// <summary>
    /// Consulted by PurchaseSuccessful and CheckFailInAppOrNoInternet4ExtremePurchase. Both reset
    /// it to false once they have handled a purchase result.
    /// </summary>
    private bool isInAppCalledForExtremeModePurchase;

    /// <summary>
    /// Set to 1.3 in Awake. Start compares it with the stored version and calls UpdateVersion when
    /// they differ.
    /// </summary>
    public float AppVersion { get; private set; }

    public string Platform { get; private set; }

    // ReSharper disable once UnusedMember.Local
    void Awake()
    {
        // Me is assigned first so that the calls through Me in this method and in later handlers
        // reach this instance.
        Me = this;
        AppVersion = 1.3f;
        Platform = "Android";
        PProgress = new PlayerPrefrence();
        // Registers this object for the named notifications. Each name is identical to a method in
        // this class, so renaming one of those methods means changing its string here as well.
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "HoverInPopEffect");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "HoverOutPopEffect");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "StartGame");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "ShareGame");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "ShareHighscore");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "HighScore");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "HighScoreGC");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "RemoveAds");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "BestGames");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "FacebookPage");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "RotateObjConti");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "StopRotatingObj");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "ResetRotatingObj");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "RotateToObjPartial");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "RotateByObjPartial");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "RotateByObjAsSyncEffect");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "GoToHome");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "GoToHomeMP");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "ChangeToMultiplayer");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "HideMMes");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "HideCustomPopupMessage");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "RateNow");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "ShareButton");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "FBLike");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "Tweet");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "MoreGames");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "ShareVideo");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "ShowRewardAd");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "RestorePurchase");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "PurchaseItem");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "FacebookSetting");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "HelpOption");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "ShowLanguages");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "UserChangeReplyKit");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "ShowAchievements");
        SingletonAuto<NotificationCentre>.Me.AddObserver(this, "GPLoginLogou");

        // Renderer.material gives this renderer its own material instance. It is cached once so
        // SetFakeTintColor can recolor it without fetching it each time.
        FakeTintMaterial = FakeTint.GetComponentInChildren<Renderer>().material;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Set to -1 here, but SetQuality on the next line sets it to 60. That call has to stay
        // after this assignment for 60 to take effect.
        Application.targetFrameRate = -1;
        SetQuality();
        Translator.Init();
        GarviZoTranslator.Translator.Init();
        AppleTVPrefs.Synchronize();
    }

    // ReSharper disable once UnusedMember.Local
    IEnumerator Start()
    {
        // Caches the game-over interstitial as early as possible so it can be ready when the first
        // game ends.
        PluginManager.CacheAdWithVariant("GAMEOVER_AD");
        GameStatus = GamePlayState.Splash;
        // Progress has to be loaded before the next two calls, because they merge definitions into
        // PProgress; merging first would be overwritten by the load.
        LoadPProgres();
        UpdateModeInfo();
        UpdateAchievemetns();
        // Only the Android reward values are applied here.
        VideoReward = AndVideoReward;
        VideoRewardTime = AndVideoRewardTime;
        // A stored "AppVersion" PlayerPrefs entry overrides the version read from the save. When
        // the result differs from AppVersion, UpdateVersion resets the review flags and records
        // the new version.
        if (PlayerPrefs.HasKey("AppVersion"))
        {
            PProgress.AppVersion = PlayerPrefs.GetInt("AppVersion", 0);
        }
        if (PProgress.AppVersion.Equals(AppVersion) == false)
        {
            UpdateVersion();
        }
        // Loads the fun-liner lines from the Config/FunLiners resource.
        FunlinersData = File.ReadRecordsFromResources("Config/FunLiners");
        Singleton<BGSound>.Me.AudioPlayBG(0);
        yield return StartCoroutine(GameEngine.Wait(0f));
        CloudPrefs = new AppleTVPrefs();
        if (AppleTVPrefs.isAvailable)
        {
            AppleTVPrefs.Synchronize();
        }
        // Merges cloud and local values into PProgress and writes them back. CloudSave.isReady is
        // raised only after that merge.
        SyncDataToiCloud();
        CloudSave.isReady = true;

        // A player still in the tutorial goes straight into mode 0 and skips the menu.
        if (PProgress.IsTutorial)
        {
            StartGame(new ButtonEventArgs(this, "0", gameObject));
        }
        else
        {
            Application.LoadLevel("MainMenu");
        }
    }
    #endregion

    #region MLS
    void OnEnable()
    {
        // Every subscription here has a matching removal in OnDisable. Add new handlers in both
        // places, or a re-enabled object will get duplicate calls. Removing a newly created
        // delegate works because delegates compare equal by target and method.
        CustomPoupupClickedEvent += new SingleIDEvent(PopUpClicked);

        PluginManager.PluginManagerIsReadyEvent += new PMAction(PMInitialized);
        PluginManager.InitInappsSuccessfullEvent += new PMAction(PMInAppInitialized);
        PluginManager.PurchaseInappSucesfullEvent += new PMActionString(PurchaseSuccessful);
        PluginManager.PurchaseInappFailEvent += new PMActionString(PurchaseFail);

        PluginManager.VideoWatchedWithSuccessEvent += new PMActionInt(VideoWatchedWithSuccessEvent);
        PluginManager.FailWhileWathchingVideoEvent += new PMAction(VideoFailWathchingEvent);
        PluginManager.VideoWatchingCancelledEvent += new PMAction(VideoWatchingCaneceledEvent);

        PluginManager.EarnPointsByOfferWallEvent += new PMActionInt(OfferWallSucceededEvent);

        PluginManager.RateThisAppWasOpenEvent += new PMAction(RateThisAppWasOpenEvent);
        PluginManager.RateThisAppSuccessEvent += new PMAction(HandleRateThisAppSuccessEvent);
        PluginManager.RateThisAppFailEvent += new PMAction(HandleRateThisAppFailEvent);

        PluginManager.EnableAllTouchesEvent += new PMAction(HandleEnableAllTouchesEvent);
        PluginManager.DisableAllTouchesEvent += new PMAction(HandleDisableAllTouchesEvent);

        PluginManager.RestoreInappsSuccessfullEvent += new PMAction(HandleRestoreSuccessfulEvent);
        PluginManager.RestoreInappsFailEvent += new PMAction(HandleRestoreFailEvent);

        PluginManager.FacebookShareCompletedEvent += new PMAction(FacebookShareComplete);
        PluginManager.FacebookShareFailEvent += new PMAction(FacebookShareFail);

        PluginManager.EndOfAdEvent += new PMAction(EndOfAdEvent);

        PluginManager.LoginInGCSuccessfullEvent += new PMAction(HandleLoginInGCSuccessfullEvent);
        PluginManager.StartWithShortcutItemEvent += new PMActionString(Start3DTouchItem);
        PluginManager.GetRewardSuccessEvent += PluginManager_GetRewardSuccessEvent;

        AndroidSave.LoadCompleteHandler += LoadCompleteHandler;

        AMPWFHandler.AMPWFInitializedEvent += MultiPlayerInitialized;
        AMPWFHandler.RewardEvent += GetMultiplayerReward;
        AMPWFHandler.AchievementEvent += OnAMPWFAchievement;

        AMPWFHandler.DisableTouchesInGame += HandleDisableAllTouchesEventMP;
        AMPWFHandler.EnableTouchesInGame += HandleEnableAllTouchesEventMP;
        AMPWFHandler.CloseLeaderboardChasingLikeRankingEvent += HandleCloseLeaderboardChasingLikeRankingEvent;
        AMPWFHandler.ShoppingDataUpdated += ShoppingDataUpdated;
        AMPWFHandler.LoggedOut += FbLLogoutEvent;
        AMPWFHandler.LoggedIn += FbLLoginEvent;
        // Passes PlayChallenge and BackFromBattleScreen as the callbacks for starting a challenge
        // and for returning from the battle screen.
        AMPWFHandler.StartAMPWFManager(PlayChallenge, BackFromBattleScreen);

        ReplayKit.onFailedToStartRecording += OnFailedStartRecording;
        ReplayKit.onChangeAvalibility += OnReplayKitChangeAvailability;

        // ReplayKit is initialized only when the device reports it as available.
        // OnReplayKitChangeAvailability handles later changes.
        if (ReplayKit.isAvalible)
        {
            ReplayKit.Initialize();
        }

        // Started only after all handlers are attached, so readiness and purchase events raised by
        // the start already reach PMInitialized and the other handlers.
        PluginManager.StartPluginManager();
    }

    void HandleLoginInGCSuccessfullEvent()
    {
        AppleTVPrefs.Synchronize();
    }

    /// <summary>
    /// Item names are compared case-insensitively. Score items replace the stored best score, while
    /// "COINS" adds to the balance: a reward of 100 on 500 coins gives 600. Any non-empty name,
    /// including an unknown one, still triggers a cloud write and a local save.
    /// </summary>
    void PluginManager_GetRewardSuccessEvent(string itemName, int reward)
    {
        if (!string.IsNullOrEmpty(itemName))
        {
            if (itemName.ToUpper() == "SCORE_CLASSIC")
            {
                PProgress.Modes[0].BestScore = reward;
            }
            else if (itemName.ToUpper() == "SCORE_EXTREME")
            {
                PProgress.Modes[1].BestScore = reward;
            }
            else if (itemName.ToUpper() == "COINS")
            {
                PProgress.Coins += reward;
            }
            SetDataToiCould();
            SavePProgres();
        }
    }

    /// <summary>
    /// Mirrors OnEnable by detaching the same handlers.
    /// </summary>
    void OnDisable()
    {
        CustomPoupupClickedEvent -= new SingleIDEvent(PopUpClicked);

        PluginManager.PluginManagerIsReadyEvent -= new PMAction(PMInitialized);
        PluginManager.InitInappsSuccessfullEvent -= new PMAction(PMInAppInitialized);
        PluginManager.PurchaseInappSucesfullEvent -= new PMActionString(PurchaseSuccessful);
        PluginManager.PurchaseInappFailEvent -= new PMActionString(PurchaseFail);

        PluginManager.VideoWatchedWithSuccessEvent -= new PMActionInt(VideoWatchedWithSuccessEvent);
        PluginManager.FailWhileWathchingVideoEvent -= new PMAction(VideoFailWathchingEvent);
        PluginManager.VideoWatchingCancelledEvent -= new PMAction(VideoWatchingCaneceledEvent);

        PluginManager.EarnPointsByOfferWallEvent -= new PMActionInt(OfferWallSucceededEvent);

        PluginManager.RateThisAppWasOpenEvent -= new PMAction(RateThisAppWasOpenEvent);
        PluginManager.RateThisAppSuccessEvent -= new PMAction(HandleRateThisAppSuccessEvent);
        PluginManager.RateThisAppFailEvent -= new PMAction(HandleRateThisAppFailEvent);

        PluginManager.EnableAllTouchesEvent -= new PMAction(HandleEnableAllTouchesEvent);
        PluginManager.DisableAllTouchesEvent -= new PMAction(HandleDisableAllTouchesEvent);

        PluginManager.RestoreInappsSuccessfullEvent -= new PMAction(HandleRestoreSuccessfulEvent);
        PluginManager.RestoreInappsFailEvent -= new PMAction(HandleRestoreFailEvent);

        PluginManager.FacebookShareCompletedEvent -= new PMAction(FacebookShareComplete);
        PluginManager.FacebookShareFailEvent -= new PMAction(FacebookShareFail);

        PluginManager.LoginInGCSuccessfullEvent -= new PMAction(HandleLoginInGCSuccessfullEvent);
        PluginManager.EndOfAdEvent -= new PMAction(EndOfAdEvent);

        AndroidSave.LoadCompleteHandler -= LoadCompleteHandler;

        PluginManager.GetRewardSuccessEvent -= PluginManager_GetRewardSuccessEvent;
        PluginManager.StartWithShortcutItemEvent -= new PMActionString(Start3DTouchItem);
        AMPWFHandler.AMPWFInitializedEvent -= MultiPlayerInitialized;
        AMPWFHandler.RewardEvent -= GetMultiplayerReward;
        AMPWFHandler.AchievementEvent -= OnAMPWFAchievement;
        AMPWFHandler.DisableTouchesInGame -= HandleDisableAllTouchesEventMP;
        AMPWFHandler.EnableTouchesInGame -= HandleEnableAllTouchesEventMP;
        AMPWFHandler.CloseLeaderboardChasingLikeRankingEvent -= HandleCloseLeaderboardChasingLikeRankingEvent;
        AMPWFHandler.ShoppingDataUpdated -= ShoppingDataUpdated;
        AMPWFHandler.LoggedOut -= FbLLogoutEvent;
        AMPWFHandler.LoggedIn -= FbLLoginEvent;

        ReplayKit.onFailedToStartRecording -= OnFailedStartRecording;
        ReplayKit.onChangeAvalibility -= OnReplayKitChangeAvailability;
    }

    /// <summary>
    /// Toggles platform sign-in. Being offline shows a popup, but the toggle still proceeds.
    /// GPGS_ENABLED is set to 1 when a login is requested and to 0 on logout.
    /// </summary>
    private void GPLoginLogou()
    {
        ShowInternetConnection();
        if (!PluginManager.GameCenterIsSignedIn())
        {
            PluginManager.Instance.GameCenterLogIn();
            PlayerPrefs.SetInt("GPGS_ENABLED", 1);
        }
        else if (PluginManager.GameCenterIsSignedIn())
        {
            PlayerPrefs.SetInt("GPGS_ENABLED", 0);
            // Progress is pushed to the cloud while still signed in, before the logout call.
            if (AppleTVPrefs.isAvailable)
            {
                Me.SetDataToiCould();
            }
            PluginManager.Instance.GameCenterLogOut();
        }
    }

    void ShowAchievements()
    {
        // Does nothing while the extreme-mode screen is showing.
        if (ScreenExtremeMode.Me != null && ScreenExtremeMode.Me.isShowed)
        {
            return;
        }
        ShowInternetConnection();
        PluginManager.ShowAchievements();
    }

    public void saveCoinTOPPref()
    {
    }

    void OnApplicationQuit()
    {
        // Saves on quit unless the state is None. A live board in any state other than Gameover
        // saves through GenData2Save. Otherwise progress is written with force=true so the
        // two-second save throttle cannot skip it.
        if (GameStatus != GamePlayState.None)
        {
            if (Singleton<BoardBehaviour>.Me != null && GameStatus != GamePlayState.Gameover)
            {
                Singleton<BoardBehaviour>.Me.GenData2Save(true);
            }
            else
            {
                SavePProgres(true);
            }
        }
    }

    void OnApplicationPause(bool pause)
    {
        // On resume, checks whether the player came back from the Facebook or Twitter page opened
        // by FBLike or Tweet.
        if (!pause)
        {
            if (checkFacebookRetrive || checkTwitterRetrive)
            {
                leftApp = true;
                // The reward needs at least 10 real-time seconds away. A page opened at 100 s
                // earns the reward on a resume at 112 s but not at 108 s. The Facebook check runs
                // first, and its flags make each reward one-time.
                if (checkStartTime <= Time.realtimeSinceStartup - 10)
                {
                    if (checkFacebookRetrive && !PProgress.IsAppLikedOnFacebook && Application.internetReachability != NetworkReachability.NotReachable)
                    {
                        PProgress.IsAppLikedOnFacebook = true;
                        SingletonAuto<NotificationCentre>.Me.PostNotification(this, "SetFBBribe");
                        Singleton<AchievementManager>.Me.FindReportAchievement("Achi_Social_Facebook");
                        if (fbReward > 0)
                        {
                            PProgress.Coins += fbReward;
                            SetDataToiCould();
                        }
                    }
                    else if (checkTwitterRetrive && !PProgress.IsAppFollowedOnTwitter && Application.internetReachability != NetworkReachability.NotReachable)
                    {
                        PProgress.IsAppFollowedOnTwitter = true;
                        SingletonAuto<NotificationCentre>.Me.PostNotification(this, "SetTwitterBribe");
                        Singleton<AchievementManager>.Me.FindReportAchievement("Achi_Social_Twitter");
                        if (twReward > 0)
                        {
                            PProgress.Coins += twReward;
                            SetDataToiCould();
                        }
                    }
                }
                // Both check flags are cleared on any resume, including one that came too early,
                // so leaving the page quickly forfeits that attempt.
                checkFacebookRetrive = false;
                checkTwitterRetrive = false;
            }
        }
        // Going to the background saves the same way OnApplicationQuit does.
        if (GameStatus != GamePlayState.None && pause)
        {
            if (Singleton<BoardBehaviour>.Me != null && GameStatus != GamePlayState.Gameover)
            {
                Singleton<BoardBehaviour>.Me.GenData2Save(true);
            }
            else
            {
                SavePProgres(true);
            }
        }
    }

    public void RateNow(ButtonEventArgs args)
    {
        // ShowInternetConnection has already shown the offline popup when it returns false.
        if (!Me.ShowInternetConnection())
        {
            return;
        }
        PluginManager.DisplayAppReviewPage(PluginManager.GetLocalParameter("appId"));
        PluginManager.LogEvent("click_GP_rate_button");
    }

    public void ShareButton(ButtonEventArgs args)
    {
        if (!Me.ShowInternetConnection())
        {
            return;
        }
        ShareManager.Instance.Share(GShareType.FB_TW_S);
        PluginManager.LogEvent("click_share_button");
    }

    public void FBLike(ButtonEventArgs args)
    {
        if (!Me.ShowInternetConnection())
        {
            return;
        }
        // In review the remote reward is not read. int.TryParse writes 0 when the parameter is
        // empty or not a number.
        if (!PluginManager.IsInReview())
        {
            var facebookReward = Me.GetAidemRemoteParameter("GAME_REWARD_FACEBOOK");
            int.TryParse(facebookReward, out fbReward);
        }
        // The string-based StopCoroutine only stops coroutines started by name, which is why the
        // start on the next line also uses the name.
        StopCoroutine("OpenFacebookPage");
        StartCoroutine("OpenFacebookPage");
        PluginManager.LogEvent("click_facebook_button");
    }

    public void Tweet(ButtonEventArgs args)
    {
        if (!Me.ShowInternetConnection())
        {
            return;
        }
        if (!PluginManager.IsInReview())
        {
            var twitterReward = Me.GetAidemRemoteParameter("GAME_REWARD_TWITTER");
            int.TryParse(twitterReward, out twReward);
        }
        StopCoroutine("OpenTwitterPage");
        StartCoroutine("OpenTwitterPage");
        PluginManager.LogEvent("click_twitter_button");
    }

    /// <summary>
    /// Stamps checkStartTime and sets checkTwitterRetrive before opening the page, so
    /// OnApplicationPause can measure the time away when the app resumes.
    /// </summary>
    IEnumerator OpenTwitterPage()
    {
        checkStartTime = Time.realtimeSinceStartup;
        leftApp = false;
        checkTwitterRetrive = true;
        checkStartTime = Time.realtimeSinceStartup;

        if (leftApp)
        {
            leftApp = false;
        }
        else
        {
            checkTwitterRetrive = true;
            checkStartTime = Time.realtimeSinceStartup;
            Application.OpenURL("https://twitter.com/intent/follow?screen_name=valtarogames");
        }
        yield return new WaitForFixedUpdate();
    }

    /// <summary>
    /// Same arrangement as OpenTwitterPage, but it sets checkFacebookRetrive, which
    /// OnApplicationPause checks first.
    /// </summary>
    IEnumerator OpenFacebookPage()
    {
        checkStartTime = Time.realtimeSinceStartup;
        leftApp = false;
        checkFacebookRetrive = true;
        checkStartTime = Time.realtimeSinceStartup;
        if (leftApp)
        {
            leftApp = false;
        }
        else
        {
            checkFacebookRetrive = true;
            checkStartTime = Time.realtimeSinceStartup;
            Application.OpenURL("http://www.facebook.com/valtarogames");
        }
        yield return new WaitForFixedUpdate();
    }

    public void MoreGames(ButtonEventArgs args)
    {
        // The current layer is saved and replaced with "Wait" while the more-games screen is up.
        // EndOfAdEvent restores it because isMoreGamesScreen is set.
        if (IsAidemMoreGameAvail())
        {
            isMoreGamesScreen = true;
            amwpfLastLayer = GameEngine.CurrentLayer;
            GameEngine.CurrentLayer = "Wait";
            PluginManager.ShowMoreGames();
        }
    }

    public void ShareVideo(ButtonEventArgs args)
    {
        ShareRecordedVideo();
    }

    public void ShowRewardAd(ButtonEventArgs args)
    {
        if (!Me.ShowInternetConnection())
        {
            return;
        }
        if (IsAidemVideoAdsOn() && PluginManager.IsAnyVideoAdAvaileable(GCoinsAdTypes.COINS.ToString()))
        {
            // Marks the video as a coin reward so VideoWatchedWithSuccessEvent grants
            // GAME_REWARD_VIDEO coins.
            IsRewardVideoCalled = true;
            PluginManager.ShowVideoForCoin(GCoinsAdTypes.COINS.ToString());
            PluginManager.LogEvent("ads_show_video");
        }
        else
        {
            ShowCustMessage("oops", "noVideoAvailable2", string.Empty, MessageButtonStyle.OK);
        }
    }

    /// <summary>
    /// Uses the same COINS video as ShowRewardAd, but sets IsUnlockExtremeVideoCalled so a
    /// completed view grants the temporary extreme unlock. Unlike ShowRewardAd, it does not check
    /// the connection first.
    /// </summary>
    public void ShowUnlockExtremeAd()
    {
        if (IsAidemVideoAdsOn() && PluginManager.IsAnyVideoAdAvaileable(GCoinsAdTypes.COINS.ToString()))
        {
            IsUnlockExtremeVideoCalled = true;
            PluginManager.ShowVideoForCoin(GCoinsAdTypes.COINS.ToString());
            PluginManager.LogEvent("ads_show_extreme_video");
        }
        else
        {
            ShowCustMessage("oops", "noVideoAvailable2", string.Empty, MessageButtonStyle.OK);
        }
    }

    public void RestorePurchase(ButtonEventArgs args)
    {
        if (!Me.ShowInternetConnection())
        {
            return;
        }
        PluginManager.RestoreInapps();
    }

    /// <summary>
    /// Button data selects an index into InAppKeys: "3" buys INAPP_COINS_MEDIUM. Data that does not
    /// parse becomes 0, which is INAPP_REMOVE_ADS.
    /// </summary>
    public void PurchaseItem(ButtonEventArgs args)
    {
        int shopKey = 0;
        int.TryParse(args.Data, out shopKey);
        PurchaseProduct(shopKey);
    }

    public void FacebookSetting(ButtonEventArgs args)
    {
    }

    public void HelpOption(ButtonEventArgs args)
    {
        // Flagged before starting mode 0 so that UpdateReplyKitIndicator, for one, can tell a
        // tutorial replay opened from the options.
        IsTutorailFromOption = true;
        StartGame(0);
    }

    public void CallAppleTV(ButtonEventArgs args)
    {
    }

    public void ShowInterstitial()
    {
        // Requires both that the post-video delay has passed and that the plugin allows
        // interstitials. The variant is recorded so EndOfAdEvent can cache it again.
        if (IsInterstitialAllow() && IsAidemInterstitialOn())
        {
            PluginManager.ShowCachedAdWithVariant("GAMEOVER_AD");
            InterstitialVariant = "GAMEOVER_AD";
            PluginManager.LogEvent("ads_show_interstitial");
        }
    }

    public void ShowBannerMenu()
    {
        if (IsAidemBannerOn())
        {
            PluginManager.ShowBannerWithVariant("MENU", BannerPosition.bottom_center);
            PluginManager.LogEvent("ads_show_banner");
        }
    }

    public bool IsAidemBannerOn()
    {
        return PluginManager.IsPluginManagerReady && PluginManager.IsFunctionalityEnable(PMFunctionality.banners);
    }

    /// <summary>
    /// Returns false until the level clock reaches delayAdAfterVideo. With a value of 130, the
    /// result is false at 100 s and true at 131 s.
    /// </summary>
    public bool IsInterstitialAllow()
    {
        if (delayAdAfterVideo > Time.timeSinceLevelLoad)
        {
            return false;
        }
        return true;
    }

    public bool IsAidemInterstitialOn()
    {
        return PluginManager.IsPluginManagerReady && PluginManager.IsFunctionalityEnable(PMFunctionality.interestitials);
    }

    public bool IsAidemVideoAdsOn()
    {
        return PluginManager.IsPluginManagerReady && PluginManager.IsFunctionalityEnable(PMFunctionality.videos);
    }

    /// <summary>
    /// Gameplay banners need the general banner switch and a GAME_BANNER_GAMEPLAY_ON value of
    /// "true" in any letter case.
    /// </summary>
    public bool IsAidemBannerGamePlayOn()
    {
        if (!IsAidemBannerOn())
        {
            return false;
        }
        var adBannerGp = GetAidemRemoteParameter("GAME_BANNER_GAMEPLAY_ON");
        if (!string.IsNullOrEmpty(adBannerGp) && adBannerGp.ToUpper() == "TRUE")
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Turns a null or missing remote value into an empty string, so callers can use ToUpper or
    /// TryParse without checking for null.
    /// </summary>
    public string GetAidemRemoteParameter(string key)
    {
        var value = PluginManager.GetRemoteParameter(key);
        if (string.IsNullOrEmpty(value))
        {
            value = string.Empty;
        }
        return value;
    }

    /// <summary>
    /// Allowed by default. Only an explicit "false", in any case, turns the popup off; a missing
    /// parameter allows it.
    /// </summary>
    public bool IsEndScreenPowerUpPopupAllow()
    {
        var value = GetAidemRemoteParameter("GAME_SHOW_END_SCREEN_POWERUP_POPUP");
        if (!string.IsNullOrEmpty(value) && value.ToUpper() == "FALSE")
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// True only when the manager is ready, video functionality is enabled, and a video of the
    /// given type is available.
    /// </summary>
    public bool IsAidemVideoAvail(string adsType)
    {
        bool avail = PluginManager.IsPluginManagerReady ? PluginManager.IsAnyVideoAdAvaileable(adsType) : false;
        avail = avail ? PluginManager.IsFunctionalityEnable(PMFunctionality.videos) : false;
        avail = avail ? PluginManager.IsAnyVideoAdAvaileable(adsType) : false;
        return avail;
    }

    /// <summary>
    /// Needs the manager ready with more-games enabled, an internet connection, and the app not in
    /// review. Each step short-circuits to false.
    /// </summary>
    public bool IsAidemMoreGameAvail()
    {
        bool avail = PluginManager.IsPluginManagerReady ? PluginManager.IsFunctionalityEnable(PMFunctionality.more_games) : false;
        avail = avail ? GameEngine.IsInternetConnection() : false;
        avail = avail ? !PluginManager.IsInReview() : false;
        return avail;
    }

    /// <summary>
    /// Coin videos count as available only when GAME_REWARD_VIDEO parses to a positive number. "0",
    /// an empty value or non-numeric text give false even when a video is loaded.
    /// </summary>
    public bool IsVideoCoinsAvail()
    {
        int reward = 0;
        var value = GetAidemRemoteParameter("GAME_REWARD_VIDEO");
        int.TryParse(value, out reward);
        if (IsAidemVideoAvail(GCoinsAdTypes.COINS.ToString()) && reward > 0)
        {
            return true;
        }
        return false;
    }

    public void PurchaseProduct(int productIndex)
    {
        // When offline, CheckFailInAppOrNoInternet4ExtremePurchase first returns the screens to
        // the state they had before an extreme-mode purchase attempt.
        if (!Me.ShowInternetConnection())
        {
            CheckFailInAppOrNoInternet4ExtremePurchase();
            return;
        }
        // Indexes at or beyond the key count are ignored silently. The remove-ads key uses the
        // single-argument buy call; every coin pack passes true as the extra argument.
        if (productIndex < InAppKeys.Length)
        {
            if (InAppKeys[productIndex] == "INAPP_REMOVE_ADS")
            {
                PluginManager.BuyInapp(InAppKeys[productIndex]);
            }
            else
            {
                PluginManager.BuyInapp(InAppKeys[productIndex], true);
            }
        }
    }

    public void ReportHighScore(int score, int leaderBoardIndex)
    {
        PluginManager.ReportScore(score, LeaderboardKeys[leaderBoardIndex]);
    }

    /// <summary>
    /// score + 0f turns the int into the float value the call expects, and the same score is also
    /// passed as text.
    /// </summary>
    public void ReportAMPWFHighScore(int score, string mode = null)
    {
        AMPWFHandler.ReportScore(score + 0f, score.ToString(), null, null, mode);
    }

    public void ReportMPAMPWFHighScore(int score)
    {
        AMPWFHandler.ReportAdditiveHighscore(score);
    }

    public void OpenLeaderBoards()
    {
        PluginManager.ShowLeaderboards(LeaderboardTimeScope.all);
    }

    /// <summary>
    /// Reconciles cloud and local values. Coins, best scores and the unlock flag take the larger of
    /// the two sources, while the popup counters take the smaller. PProgress values are only ever
    /// raised: with cloud coins 800, local 500 and PProgress 650, coins become 800. The merged
    /// state is then written back through SetDataToiCould.
    /// </summary>
    public void SyncDataToiCloud()
    {
        int coins = Mathf.Max(AppleTVPrefs.GetInt("CC_Coins"), PlayerPrefs.GetInt("CC_Coins"));
        int classicBestScore = Mathf.Max(AppleTVPrefs.GetInt("ClassicBestScore"), PlayerPrefs.GetInt("ClassicBestScore"));
        int extremeBestScore = Mathf.Max(AppleTVPrefs.GetInt("ExtremeBestScore"), PlayerPrefs.GetInt("ExtremeBestScore"));
        int isExtremeModeForUsers = Mathf.Max(AppleTVPrefs.GetInt("ExtremeModeUnlocked"), PlayerPrefs.GetInt("ExtremeModeUnlocked"));
        int extremeModePopupState = Mathf.Min(AppleTVPrefs.GetInt("ExtremeModePopupState"), PlayerPrefs.GetInt("ExtremeModePopupState"));
        int rateMePopupState = Mathf.Min(AppleTVPrefs.GetInt("RateMePopupCounter"), PlayerPrefs.GetInt("RateMePopupCounter"));
        if (coins > PProgress.Coins)
        {
            PProgress.Coins = coins;
        }
        if (classicBestScore > PProgress.Modes[0].BestScore)
        {
            // A higher classic best score from either store is also passed to
            // ModeManager.UnlockExtremeMode when that manager exists.
            PProgress.Modes[0].BestScore = classicBestScore;
            if (ModeManager.Me != null)
            {
                ModeManager.Me.UnlockExtremeMode(classicBestScore);
            }
        }
        if (extremeBestScore > PProgress.Modes[1].BestScore)
        {
            PProgress.Modes[1].BestScore = extremeBestScore;
        }
        // The popup counters move only downward. With cloud 2, local 3 and a current value of 3,
        // the counter becomes 2, and that value is written back to AppleTVPrefs.
        if (extremeModePopupState < ExtremeModePopup.ExtremeModePopupState)
        {
            ExtremeModePopup.ExtremeModePopupState = extremeModePopupState;
            AppleTVPrefs.SetInt("ExtremeModePopupState", extremeModePopupState);
        }
        if (rateMePopupState < RateMePopup.actHighscores)
        {
            RateMePopup.actHighscores = rateMePopupState;
            AppleTVPrefs.SetInt("RateMePopupCounter", rateMePopupState);
        }
        SetDataToiCould();
    }

    /// <summary>
    /// Runs after an AndroidSave load completes. It applies the same max/min merge as
    /// SyncDataToiCloud and also applies the extreme unlock flag, but it does not call
    /// SetDataToiCould afterwards.
    /// </summary>
    private void LoadCompleteHandler()
    {
        int coins = Mathf.Max(AppleTVPrefs.GetInt("CC_Coins"), PlayerPrefs.GetInt("CC_Coins"));
        int classicBestScore = Mathf.Max(AppleTVPrefs.GetInt("ClassicBestScore"), PlayerPrefs.GetInt("ClassicBestScore"));
        int extremeBestScore = Mathf.Max(AppleTVPrefs.GetInt("ExtremeBestScore"), PlayerPrefs.GetInt("ExtremeBestScore"));
        int isExtremeMode = Mathf.Max(AppleTVPrefs.GetInt("ExtremeModeUnlocked"), PlayerPrefs.GetInt("ExtremeModeUnlocked"));
        int extremeModePopupState = Mathf.Min(AppleTVPrefs.GetInt("ExtremeModePopupState"), PlayerPrefs.GetInt("ExtremeModePopupState"));
        int rateMePopupState = Mathf.Min(AppleTVPrefs.GetInt("RateMePopupCounter"), PlayerPrefs.GetInt("RateMePopupCounter"));
        if (coins > PProgress.Coins)
        {
            PProgress.Coins = coins;
        }
        if (classicBestScore > PProgress.Modes[0].BestScore)
        {
            PProgress.Modes[0].BestScore = classicBestScore;
            if (ModeManager.Me != null)
            {
                ModeManager.Me.UnlockExtremeMode(classicBestScore);
            }
        }
        if (extremeBestScore > PProgress.Modes[1].BestScore)
        {
            PProgress.Modes[1].BestScore = extremeBestScore;
        }
        // Any positive stored unlock value counts as unlocked. The code writes 5 wherever it
        // records the unlock.
        if (isExtremeMode > 0)
        {
            ModeManager.IsExtremePersistentUnlocked = true;
            AppleTVPrefs.SetInt("ExtremeModeUnlocked", 5);
        }
        if (extremeModePopupState < ExtremeModePopup.ExtremeModePopupState)
        {
            ExtremeModePopup.ExtremeModePopupState = extremeModePopupState;
            AppleTVPrefs.SetInt("ExtremeModePopupState", extremeModePopupState);
        }
        if (rateMePopupState < RateMePopup.actHighscores)
        {
            RateMePopup.actHighscores = rateMePopupState;
            AppleTVPrefs.SetInt("RateMePopupCounter", rateMePopupState);
        }
    }

    /// <summary>
    /// Writes the progress mirror to exactly one store. With cloud prefs available it writes
    /// AppleTVPrefs and starts AndroidSave.CloudSave; otherwise it writes PlayerPrefs. The Count
    /// checks skip best scores for modes that do not exist, and the unlock flag is only ever set,
    /// never cleared.
    /// </summary>
    public void SetDataToiCould()
    {
        if (AppleTVPrefs.isAvailable)
        {
            AppleTVPrefs.SetInt("CC_Coins", PProgress.Coins);
            if (PProgress.Modes.Count > 0)
            {
                AppleTVPrefs.SetInt("ClassicBestScore", PProgress.Modes[0].BestScore);
            }
            if (PProgress.Modes.Count > 1)
            {
                AppleTVPrefs.SetInt("ExtremeBestScore", PProgress.Modes[1].BestScore);
            }
            if (ModeManager.IsExtremePersistentUnlocked)
            {
                AppleTVPrefs.SetInt("ExtremeModeUnlocked", 5);
            }
            AppleTVPrefs.SetInt("ExtremeModePopupState", ExtremeModePopup.ExtremeModePopupState);
            AppleTVPrefs.SetInt("RateMePopupCounter", RateMePopup.actHighscores);
            AndroidSave.CloudSave(null);
        }
        else
        {
            PlayerPrefs.SetInt("CC_Coins", PProgress.Coins);
            if (PProgress.Modes.Count > 0)
            {
                PlayerPrefs.SetInt("ClassicBestScore", PProgress.Modes[0].BestScore);
            }
            if (PProgress.Modes.Count > 1)
            {
                PlayerPrefs.SetInt("ExtremeBestScore", PProgress.Modes[1].BestScore);
            }
            if (ModeManager.IsExtremePersistentUnlocked)
            {
                PlayerPrefs.SetInt("ExtremeModeUnlocked", 5);
            }
            PlayerPrefs.SetInt("ExtremeModePopupState", ExtremeModePopup.ExtremeModePopupState);
            PlayerPrefs.SetInt("RateMePopupCounter", RateMePopup.actHighscores);
        }
    }

    #region MPM

    void MultiPlayerInitialized()
    {
    }

    void GetMultiplayerReward(int reward)
    {
    }
    #endregion

    /// <summary>
    /// Of these achievement types, only a Facebook login reports an achievement here.
    /// </summary>
    void OnAMPWFAchievement(AMPWFAchievementType type, int i)
    {
        switch (type)
        {
            case AMPWFAchievementType.FacebookLogin:
                Singleton<AchievementManager>.Me.FindReportAchievement("Achi_Social_Facebook");
                break;
            case AMPWFAchievementType.InvitedFriends:
                break;
            case AMPWFAchievementType.PlayInvitedGame:
                break;
            case AMPWFAchievementType.PlayWithYourself:
                break;
            case AMPWFAchievementType.RandomBattlesOpened:
                break;
            case AMPWFAchievementType.RoundsPlayedWithFriends:
                break;
            case AMPWFAchievementType.RoundsWon:
                break;
        }
    }

    /// <summary>
    /// Closes the single-player challenge screen opened by HighScore. It restores the saved layer
    /// and re-shows the Settings menu or the Game Over screen that HighScore hid.
    /// </summary>
    void HandleCloseLeaderboardChasingLikeRankingEvent()
    {
        if (isAMWPFSPChallengeScreen == true)
        {
            GameEngine.CurrentLayer = amwpfLastLayer;
            amwpfLastLayer = string.Empty;
            isAMWPFSPChallengeScreen = false;

            if (GameEngine.CurrentLayer.Equals("Settings"))
            {
                SingletonAuto<NotificationCentre>.Me.PostNotification(new IxlaVel.Gaming.Engine.Notification(this, "ShowSettingMenu", new ButtonEventArgs())); //To show Setting Menu
            }
            else if (GameEngine.CurrentLayer.Equals("Game Over"))
            {
                SingletonAuto<NotificationCentre>.Me.PostNotification(new IxlaVel.Gaming.Engine.Notification(this, "BackToGameOver", true));
            }
        }
    }

    /// <summary>
    /// If a custom popup opened while the multiplayer challenge screen was up, the popup stays in
    /// front and "Multiplayer" becomes its return layer. The flag is cleared in every case.
    /// </summary>
    void HandleEnableAllTouchesEventMP()
    {
        if (isAMWPFMPChallengeScreen == true)
        {
            if (Me.IsCustPopupOn)
            {
                Me.ShowMsgLastLayer = "Multiplayer";
                GameEngine.CurrentLayer = "Custom Popup";
            }
            else
            {
                GameEngine.CurrentLayer = "Multiplayer";
            }
        }
        isAMWPFMPChallengeScreen = false;
    }

    /// <summary>
    /// Blocks the multiplayer screen behind the "Wait" layer only while the multiplayer challenge
    /// screen flag is set.
    /// </summary>
    void HandleDisableAllTouchesEventMP()
    {
        if (isAMWPFMPChallengeScreen == true)
        {
            GameEngine.CurrentLayer = "Wait";
        }
    }

    void ShoppingDataUpdated(string data)
    {
    }

    void FbLLogoutEvent()
    {
    }

    void FbLLoginEvent()
    {
        Singleton<AchievementManager>.Me.FindReportAchievement("Achi_Social_Facebook");
    }

    public void PlayChallenge(bool isChallenged, string primaryData = null, byte[] additionalData = null, float? score = null, string opponentName = null, Sprite profilePicture = null)
    {
    }

    public void BackFromBattleScreen()
    {
    }
    #endregion

    /// <summary>
    /// The in-app product list can only be registered after the plugin manager reports that it is
    /// ready.
    /// </summary>
    void PMInitialized()
    {
        PluginManager.InitInapps(InAppKeys);
        AppleTVPrefs.Synchronize();
    }

    void PMInAppInitialized()
    {
        IsInAppInitialized = true;
    }

    /// <summary>
    /// Caches the ad variants.
    /// </summary>
    public void CacheAdVariants()
    {
        if (IsAidemInterstitialOn())
        {
            PluginManager.CacheAdWithVariant("GAMEOVER_AD");
        }
        if (IsAidemVideoAdsOn())
        {
            PluginManager.IsAnyVideoAdAvaileable(GCoinsAdTypes.COINS.ToString());
        }
    }

    /// <summary>
    /// Also used as the close signal for the more-games screen. It restores the layer that
    /// MoreGames saved and caches the last interstitial variant again.
    /// </summary>
    public void EndOfAdEvent()
    {
        if (isMoreGamesScreen)
        {
            isMoreGamesScreen = false;
            GameEngine.CurrentLayer = amwpfLastLayer;
            amwpfLastLayer = string.Empty;
        }
        if (IsAidemInterstitialOn() && !string.IsNullOrEmpty(InterstitialVariant))
        {
            PluginManager.CacheAdWithVariant(InterstitialVariant);
        }
    }

    void PurchaseSuccessful(string key)
    {
        // The popup delay comes from GAME_INAPP_POPUP_DELAY_ON_START. A missing, non-numeric or
        // below-1 value becomes 30: "0.5" gives 30 and "45" gives 45.
        string _adsPopupDelayStr = PluginManager.GetRemoteParameter("GAME_INAPP_POPUP_DELAY_ON_START");
        float _adsPopupDelay = 30;
        if (!float.TryParse(_adsPopupDelayStr, out _adsPopupDelay))
        {
            _adsPopupDelay = 30;
        }
        if (_adsPopupDelay < 1)
        {
            _adsPopupDelay = 30;
        }
        switch (key)
        {
            case "INAPP_REMOVE_ADS":
                PluginManager.BlockAdsAfterBuyingInapp();
                // Confirmation popups and notifications appear only after the delay since the
                // level loaded, so purchase results that arrive within the first seconds of a
                // scene stay silent.
                if (Time.timeSinceLevelLoad > _adsPopupDelay)
                {
                    Me.ShowCustMessage("successfull", "adsRemovedSuccess", string.Empty, MessageButtonStyle.OK);
                }
                PProgress.IsRemoveAds = true;
                if (SettingMenu.ins != null)
                {
                    SettingMenu.ins.AdsChange();
                }
                if (StoreMenu.ins != null)
                {
                    StoreMenu.ins.AdsChange();
                }
                break;
            case "INAPP_COINS_MINI":
                // Fixed coin amounts per pack: 500, 3000, 6000, 20000 and 50000. AddInCoin already
                // saves locally and updates the cloud mirror.
                AddInCoin(500);
                break;
            case "INAPP_COINS_SMALL":
                AddInCoin(3000);
                break;
            case "INAPP_COINS_MEDIUM":
                AddInCoin(6000);
                break;
            case "INAPP_COINS_BIG":
                AddInCoin(20000);
                break;
            case "INAPP_COINS_HUGE":
                AddInCoin(50000);
                break;
        }
        // Subscribers are told after the purchase has been applied to PProgress.
        OnInAppSucess(key);
        PMDisableTouches = false;
        if (Time.timeSinceLevelLoad > _adsPopupDelay)
        {
            SingletonAuto<NotificationCentre>.Me.PostNotification(this, "AdsChange");
        }
        // For coin packs AddInCoin has just saved, so this save may be skipped by the two-second
        // throttle without losing data. For remove-ads, this is the save that persists
        // IsRemoveAds.
        SavePProgres();
        if (AppleTVPrefs.isAvailable)
        {
            AppleTVPrefs.Synchronize();
            SetDataToiCould();
        }
        // An extreme-mode purchase made from the extreme prompt refreshes the lock icon and starts
        // mode 1, but only after the popup delay.
        if (key.Equals("INAPP_EXTREME_MODE") && isInAppCalledForExtremeModePurchase)
        {
            if (Time.timeSinceLevelLoad > _adsPopupDelay)
            {
                SingletonAuto<NotificationCentre>.Me.PostNotification(this, "SetExtremeLockIcon");
                StartGame(1);
            }
        }
        // Both extreme-purchase flags are reset whatever key was bought.
        isExtremeCallFrom3DTouch = false;
        isInAppCalledForExtremeModePurchase = false;
    }

    void PurchaseFail(string key)
    {
        PMDisableTouches = false;
        CheckFailInAppOrNoInternet4ExtremePurchase();
        Me.ShowCustMessage("oops", "purchaseFail", string.Empty, MessageButtonStyle.OK);
    }

    void HandleRestoreSuccessfulEvent()
    {
        PMDisableTouches = false;
        Me.ShowCustMessage(String.Empty, "restoreSuccessfull", string.Empty, MessageButtonStyle.OK);
    }

    void HandleRestoreFailEvent()
    {
        PMDisableTouches = false;
        Me.ShowCustMessage(String.Empty, "restoreFail", string.Empty, MessageButtonStyle.OK);
    }

    /// <summary>
    /// Puts the screen back after an extreme-mode purchase fails or cannot start. A purchase
    /// started from a shortcut reloads MainMenu. Otherwise it returns to gameplay or to Game Over,
    /// depending on LastLayer.
    /// </summary>
    void CheckFailInAppOrNoInternet4ExtremePurchase()
    {
        if (isInAppCalledForExtremeModePurchase)
        {
            if (isExtremeCallFrom3DTouch)
            {
                Application.LoadLevel("MainMenu");
            }
            else
            {
                if (Me.LastLayer.Equals("Game Play"))
                {
                    Singleton<BoardBehaviour>.Me.OffSelectedTile();
                    Singleton<MenuOptions>.Me.InRegularMenu();
                    Singleton<BoardBehaviour>.Me.FadeInCells();
                    GameEngine.CurrentLayer = "Game Play";
                }
                else if (Me.LastLayer.Equals("Game Over"))
                {
                    SingletonAuto<NotificationCentre>.Me.PostNotification(new IxlaVel.Gaming.Engine.Notification(this, "BackToGameOver", true));
                }
            }
        }
        isInAppCalledForExtremeModePurchase = false;
        isExtremeCallFrom3DTouch = false;
    }

    /// <summary>
    /// Acts on the Alert that the caller set before showing the popup; GoToHomeMP, for example,
    /// sets MPLeave. For NotEnoughCoin, Continue4Power and Continue4Bet it returns at once, leaving
    /// Alert, the saved layer and the touch flag to other handlers.
    /// </summary>
    void PopUpClicked(string text)
    {
        switch (Alert)
        {
            case AlertType.MPLeave:
                if (text.Equals("Yes"))
                {
                    // Before leaving a multiplayer game, the selected-tile marker is moved under
                    // this object and hidden, the server connection is closed, and the game is
                    // counted as a loss.
                    SelectedTile.SetParent(this.transform);
                    SelectedTile.gameObject.SetActive(false);
                    Singleton<PhotonClient>.Me.DisconnectFromServer(true, true);
                    SetGameStatstict("lose");
                    StopReplyKitRecording();
                    Application.LoadLevel("MainMenu");
                }
                break;
            case AlertType.InAppWindow:
                if (text.Equals("Yes"))
                {
                    GameEngine.CurrentLayer = "UnlockExtreme";
                    SingletonAuto<NotificationCentre>.Me.PostNotification(new IxlaVel.Gaming.Engine.Notification(this, "OpenStore", new ButtonEventArgs()));
                }
                break;
            case AlertType.NotEnoughCoin:
            case AlertType.Continue4Power:
            case AlertType.Continue4Bet:
                return;
        }
        // Every alert not handled by the early return ends here, restoring the popup's return
        // layer and clearing Alert and the touch block.
        if (!string.IsNullOrEmpty(ShowMsgLastLayer))
        {
            GameEngine.CurrentLayer = ShowMsgLastLayer;
            ShowMsgLastLayer = string.Empty;
        }
        Alert = AlertType.None;
        PMDisableTouches = false;
    }

    #region UTILITIES
    /// <summary>
    /// Returns 0 when GAME_DELAY_AD_AFTER_VIDEO is missing or does not parse.
    /// </summary>
    private float GetDelayBetweendAdsAfterVideo()
    {
        var delay = 0f;
        var delayStr = Me.GetAidemRemoteParameter("GAME_DELAY_AD_AFTER_VIDEO");
        if (!string.IsNullOrEmpty(delayStr))
        {
            float.TryParse(delayStr, out delay);
        }
        return delay;
    }
    #endregion

    /// <summary>
    /// Grants GAME_REWARD_VIDEO coins (0 if unparsable) and blocks interstitials for the remote
    /// delay. At 50 s on the level clock with a delay of "30", delayAdAfterVideo becomes 80.
    /// </summary>
    void VideoWatchedWithSuccessEvent(int value)
    {
        if (IsRewardVideoCalled)
        {
            int rewVideo = 0;
            var value4Reward = GetAidemRemoteParameter("GAME_REWARD_VIDEO");
            int.TryParse(value4Reward, out rewVideo);
            PProgress.Coins += rewVideo;
            SetDataToiCould();
            SavePProgres();
            delayAdAfterVideo = Time.timeSinceLevelLoad + GetDelayBetweendAdsAfterVideo();
        }
        if (IsUnlockExtremeVideoCalled)
        {
            // The temporary unlock is set on ModeManager first, and then the extreme screen, if
            // open, is told the video finished.
            ModeManager.IsExtremeTemporaryUnlocked = true;
            if (ScreenExtremeMode.Me != null)
            {
                ScreenExtremeMode.Me.VideoWatched();
            }
        }
        // Both flags and the touch block are cleared after any completed video, so the next video
        // starts from a clean state.
        IsUnlockExtremeVideoCalled = false;
        IsRewardVideoCalled = false;
        PMDisableTouches = false;
    }

    void VideoWatchingCaneceledEvent()
    {
        PMDisableTouches = false;
        IsRewardVideoCalled = false;
        IsUnlockExtremeVideoCalled = false;
    }

    /// <summary>
    /// Shows a native popup and clears the same flags as a cancel.
    /// </summary>
    void VideoFailWathchingEvent()
    {
        PluginManager.ShowPopup("No Video Available!", "No video is available at this time. Please try again later.", new string[] { "Continue" });
        IsRewardVideoCalled = false;
        PMDisableTouches = false;
        IsUnlockExtremeVideoCalled = false;
    }

    void OfferWallSucceededEvent(int value)
    {
        PMDisableTouches = false;
    }

    void RateThisAppWasOpenEvent()
    {
        PMDisableTouches = false;
    }

    void HandleRateThisAppSuccessEvent()
    {
        PMDisableTouches = false;
    }

    void HandleRateThisAppFailEvent()
    {
        PMDisableTouches = false;
    }

    void HandleEnableAllTouchesEvent()
    {
        PMDisableTouches = false;
    }

    void HandleDisableAllTouchesEvent()
    {
        PMDisableTouches = true;
    }

    void FacebookInitialized()
    {
    }

    void FacebookShareComplete()
    {
    }

    void FacebookShareFail()
    {
    }

    /// <summary>
    /// Adds the remote Twitter reward, which is 0 if it does not parse, and then writes the cloud
    /// mirror and the local save.
    /// </summary>
    void TwitterFollowSuccess()
    {
        int twitterReward = 0;
        var twitterRewardStr = GetAidemRemoteParameter("GAME_REWARD_TWITTER");
        int.TryParse(twitterRewardStr, out twitterReward);
        PProgress.Coins += twitterReward;
        SetDataToiCould();
        SavePProgres();
    }

    void TwitterFollowFail()
    {
    }

    #region IOS FEATURES
    /// <summary>
    /// Listen Events of 3D touch in application.
    /// </summary>
    /// <param name="shortcut">What is action? which menu open or other?</param>
    void Start3DTouchItem(string shortcut)
    {
        // GoToMenu is cleared first. Shortcuts are ignored during the tutorial, and a shortcut
        // taken from a gameplay scene first disconnects from the multiplayer server.
        GoToMenu = string.Empty;
        if (PProgress.IsTutorial)
        {
            return;
        }
        if (Application.loadedLevelName.Contains("GamePlay"))
        {
            Singleton<PhotonClient>.Me.DisconnectFromServer(true, true);
        }
        switch (shortcut)
        {
            case "classic":
                StartGame(0);
                break;
            case "extreme":
                // Marks the extreme start as coming from a shortcut, so a failed unlock purchase
                // reloads MainMenu.
                isExtremeCallFrom3DTouch = true;
                StartGame(1);
                break;
            case "multiplayer":
                StartCoroutine(ChangeToMultiplayer(new ButtonEventArgs()));
                break;
        }
    }

    /// <summary>
    /// Flips the recording preference and persists it. Turning it on starts recording at once only
    /// when a "GamePlay_" scene is loaded.
    /// </summary>
    public void UserChangeReplyKit(ButtonEventArgs args)
    {
        PProgress.IsReplayKitOn = !PProgress.IsReplayKitOn;
        if (!PProgress.IsReplayKitOn)
        {
            StopReplyKitRecording();
        }
        else
        {
            if (Application.loadedLevelName.Contains("GamePlay_"))
            {
                StartReplyKitRecording();
            }
        }
        SavePProgres();
    }

    public void UpdateReplyKitIndicator()
    {
        UpdateReplyKitTick();
        IOSReplyKitIndicator.SetActive(false);
        // The indicator shows only in a gameplay scene, outside any tutorial, on the "Game Play"
        // layer and with ReplayKit available. Its x position is -2.9 in single-player modes and
        // -2.35 in multiplayer modes.
        if (Application.loadedLevelName.Contains("GamePlay_") && !PProgress.IsTutorial && !IsTutorailFromOption && GameEngine.CurrentLayer.Equals("Game Play") && ReplayKit.isAvalible)
        {
            IOSReplyKitIndicator.SetActive(true);
        }
        IOSReplyKitIndicator.transform.localPosition = !CurEMode.IsMultiplyer ? new Vector3(-2.9f, 7.32f, 9f) : new Vector3(-2.35f, 7.32f, 9f);
    }

    public void UpdateReplyKitTick()
    {
    }

    public void StartReplyKitRecording()
    {
    }

    public void StopReplyKitRecording()
    {
    }

    public bool IsVideoRecorded()
    {
        return ReplayKit.isPreviewAvalible;
    }

    /// <summary>
    /// The share window opens only when ReplayKit reports a preview of a finished recording.
    /// </summary>
    public void ShareRecordedVideo()
    {
        if (IsVideoRecorded())
        {
            ReplayKit.DisplayShareWindow();
        }
    }

    void OnFailedStartRecording()
    {
        StopReplyKitRecording();
    }

    /// <summary>
    /// Stops recording when ReplayKit becomes unavailable in the middle of a recording. Starts
    /// recording when it becomes available in a gameplay scene. The indicator is refreshed in both
    /// cases.
    /// </summary>
    void OnReplayKitChangeAvailability()
    {
        if (!ReplayKit.isAvalible && ReplayKit.isRecording)
        {
            StopReplyKitRecording();
        }
        else if (ReplayKit.isAvalible && !ReplayKit.isRecording && Application.loadedLevelName.Contains("GamePlay_"))
        {
            StartReplyKitRecording();
        }
        UpdateReplyKitIndicator();
    }
    #endregion

    #region UTILITIES

    /// <summary>
    /// Resets the rating flags so the review prompts can appear again for the new version, and
    /// records the current version in the progress.
    /// </summary>
    private void UpdateVersion()
    {
        PProgress.IsNeverReview = false;
        PProgress.IsRated = false;
        Me.PProgress.AppVersion = AppVersion;
    }

    /// <summary>
    /// Serializes PProgress to XML, encrypts it if configured, and stores it under "Settings".
    /// Non-forced calls are throttled: after a save at 0 s, a call at 1 s returns false without
    /// writing, and calls after about 2 s go through. force=true skips the throttle and leaves its
    /// state untouched. Returns false when skipped or failed.
    /// </summary>
    public bool SavePProgres(bool force = false)
    {
        if (!force)
        {
            if (savingSemaphore)
            {
                return false;
            }
            savingSemaphore = true;
        }
        bool save = false;
        try
        {
            string jString = GameEngine.Serialize(typeof(PlayerPrefrence), PProgress, SerializationType.XML);
            if (IsEncryptDataFile)
            {
                jString = Encryption.Encrypt(jString, EncryptionKey);
            }
            save = GameEngine.SavePlayerData("Settings", jString);
        }
        catch (Exception)
        {
            save = false;
            // A serialization or storage exception quits the application.
            Application.Quit();
        }
        if (!force)
        {
            StartCoroutine(ClearSavingSemaphore());
        }
        return save;
    }

    IEnumerator ClearSavingSemaphore()
    {
        // WaitForSecondsRealtime is used so the throttle still clears while Time.timeScale is 0.
        yield return new WaitForSecondsRealtime(2f);
        savingSemaphore = false;
    }

    /// <summary>
    /// Returns true only when stored data was read and deserialized into PProgress. No data, empty
    /// data, a null result or an exception all fall back to GeDefaultProgress, which also saves the
    /// fresh default over the stored data.
    /// </summary>
    public bool LoadPProgres()
    {
        bool load = false;
        bool encryptOrWasEncrypted = false;
        string jString = string.Empty;
        try
        {
            load = GameEngine.LoadPlayerData("Settings", ref jString);
            // Encryption is detected by content, not by IsEncryptDataFile: data without an XML
            // declaration at the start is treated as encrypted.
            if (load && !jString.StartsWith("<?xml"))
            {
                encryptOrWasEncrypted = true;
            }
            if (!string.IsNullOrEmpty(jString) && encryptOrWasEncrypted)
            {
                jString = Encryption.Decrypt(jString, EncryptionKey);
            }
            if (load && !string.IsNullOrEmpty(jString))
            {
                PlayerPrefrence jPProgress = (PlayerPrefrence)GameEngine.Deserialize(typeof(PlayerPrefrence), jString, SerializationType.XML);
                if (jPProgress != null)
                {
                    PProgress = jPProgress;
                    jString = string.Empty;
                    load = true;
                }
                else
                {
                    GeDefaultProgress();
                }
            }
            else
            {
                GeDefaultProgress();
            }
        }
        catch (Exception)
        {
            GeDefaultProgress();
            load = false;
        }
        return load;
    }

    /// <summary>
    /// Matches by IOSID and appends a copy of each definition not yet in the progress. Achievements
    /// already saved keep all their saved fields.
    /// </summary>
    private void UpdateAchievemetns()
    {
        foreach (var r in Achievements)
        {
            var hasKey = false;
            foreach (var o in PProgress.Achievements)
            {
                if (r.IOSID.Equals(o.IOSID))
                {
                    hasKey = true;
                }
            }
            if (!hasKey)
            {
                Achievement o = r.Copy();
                PProgress.Achievements.Add(o);
            }
        }
    }

    /// <summary>
    /// Creates the Modes list if it is missing. A saved mode is matched by ModeName; its
    /// achievements, matched by IOSID, get their definition fields (type, target value, platform
    /// ids, message, analytic value, pref key) refreshed from the inspector while keeping their
    /// other saved fields. Missing achievements and missing modes are appended as copies.
    /// </summary>
    private void UpdateModeInfo()
    {
        if (PProgress.Modes == null)
        {
            PProgress.Modes = new List<Mode>();
        }
        foreach (var r in Me.EMode)
        {
            var hasKey = false;
            foreach (var mode in PProgress.Modes)
            {
                if (mode.ModeName == r.ModeName)
                {
                    hasKey = true;
                    foreach (var a in r.Achievements)
                    {
                        var hasAchi = false;
                        foreach (var A in mode.Achievements)
                        {
                            if (A.IOSID != a.IOSID)
                            {
                                continue;
                            }
                            hasAchi = true;
                            A.AType = a.AType;
                            A.AchiValue = a.AchiValue;
                            A.SwarmID = a.SwarmID;
                            A.GPGID = a.GPGID;
                            A.Message = a.Message;
                            A.AnalyticValue = a.AnalyticValue;
                            A.PrefKey = a.PrefKey;
                        }
                        if (hasAchi)
                        {
                            continue;
                        }
                        Achievement o = a.Copy();
                        mode.Achievements.Add(o);
                    }
                }
            }

            if (hasKey) continue;

            PProgress.Modes.Add(r.Copy());
        }
    }

    /// <summary>
    /// Starts with an empty Modes list, which UpdateModeInfo fills in Start. The save here is
    /// non-forced, so the throttle can skip it.
    /// </summary>
    private void GeDefaultProgress()
    {
        PProgress = new PlayerPrefrence();
        PProgress.Modes = new List<Mode>();
        SavePProgres();
    }

    public void OnScreenChange(string screenName, string status)
    {
        if (ScreenChangeEvent != null)
        {
            ScreenChangeEvent(screenName, status);
        }
    }

    /// <summary>
    /// Bests the games.
    /// </summary>
    /// <param name="args">Arguments.</param>
    public void BestGames(ButtonEventArgs args)
    {
        // Only data "1" and "2" open a store page; any other value does nothing.
        if (args.Data.Equals("1"))
        {
            Application.OpenURL(BEST_SELLER_1);
        }
        else if (args.Data.Equals("2"))
        {
            Application.OpenURL(BEST_SELLER_2);
        }
    }

    /// <summary>
    /// Records the share mode in every case, but only the "Facebook" data actually posts.
    /// </summary>
    public void ShareGame(ButtonEventArgs args)
    {
        CShareMode = ShareMode.Game;
        if (args.Data.Equals("Facebook"))
        {
            Singleton<FBService>.Me.ShareTextOnFB(SHARE_TEXT, APPITUNESURLLONG);
        }
    }

    public void ShareHighscore(ButtonEventArgs args)
    {
        CShareMode = ShareMode.Highscore;
        string shareText = string.Format(HS_SHARE_TEXT, Score);
        if (args.Data.Equals("Facebook"))
        {
            Singleton<FBService>.Me.ShareTextOnFB(shareText, APPITUNESURLLONG);
        }
    }

    /// <summary>
    /// Highs the score GC.
    /// </summary>
    /// <param name="args">Arguments.</param>
    public void HighScoreGC(ButtonEventArgs args)
    {
        // Ignored while the extreme-mode screen is showing.
        if (ScreenExtremeMode.Me != null && ScreenExtremeMode.Me.isShowed)
        {
            return;
        }
        PluginManager.ShowLeaderboards(LeaderboardTimeScope.all);
        PluginManager.LogEvent("click_game_rank_button");
    }

    /// <summary>
    /// Saves the current layer, blocks input with "Wait", hides Settings or Game Over, and waits
    /// 0.2 s before showing the ranking screen for the chosen mode.
    /// HandleCloseLeaderboardChasingLikeRankingEvent later undoes these steps. The title is set to
    /// "extreme" in orange or "classic" in blue.
    /// </summary>
    public IEnumerator HighScore(ButtonEventArgs args)
    {
        isAMWPFSPChallengeScreen = true;
        amwpfLastLayer = GameEngine.CurrentLayer;
        GameEngine.CurrentLayer = "Wait";
        if (amwpfLastLayer.Equals("Settings"))
        {
            SingletonAuto<NotificationCentre>.Me.PostNotification(new IxlaVel.Gaming.Engine.Notification(this, "HideSettingMenu", new ButtonEventArgs())); //To hide Setting Menu
        }
        else if (amwpfLastLayer.Equals("Game Over"))
        {
            SingletonAuto<NotificationCentre>.Me.PostNotification(new IxlaVel.Gaming.Engine.Notification(this, "HideGameOver"));//To hide GameOverMenu
        }
        yield return StartCoroutine(GameEngine.Wait(0.2f));
        AMWPF_SP_ChallengeScreenStart = DateTime.UtcNow;
        if (args.Data == "extreme")
        {
            AMPWFHandler.ShowChallengeScreen(AMPWF.ChallengeRankingType.Highscore, "extreme");
            AMPWFSingleton<AMPWF.ScreenControl>.Instance.careerWindowControl.regularCareerWindowView.title2.key = "extreme";
            AMPWFSingleton<AMPWF.ScreenControl>.Instance.careerWindowControl.regularCareerWindowView.title2.Refresh();
            AMPWFSingleton<AMPWF.ScreenControl>.Instance.careerWindowControl.regularCareerWindowView.title2.GetComponent<UnityEngine.UI.Text>().color = new Color(1, 0.5f, 0, 1);
        }
        else
        {
            AMPWFHandler.ShowChallengeScreen(AMPWF.ChallengeRankingType.Highscore, null);
            AMPWFSingleton<AMPWF.ScreenControl>.Instance.careerWindowControl.regularCareerWindowView.title2.key = "classic";
            AMPWFSingleton<AMPWF.ScreenControl>.Instance.careerWindowControl.regularCareerWindowView.title2.Refresh();
            AMPWFSingleton<AMPWF.ScreenControl>.Instance.careerWindowControl.regularCareerWindowView.title2.GetComponent<UnityEngine.UI.Text>().color = new Color(0.313725488f, 0.407843143f, 1, 1);
        }
        ShowBannerMenu();
    }

    public string ConvertURL(string oldURL)
    {
        return oldURL;
    }

    /// <summary>
    /// Changes the cam.
    /// </summary>
    /// <param name="obj2ChngCam">Object to chng cam.</param>
    /// <param name="toCam">To cam.</param>
    public void ChangeCam(GameObject obj2ChngCam, Camera fromCam, Camera toCam)
    {
        Vector3 viewportPos = fromCam.WorldToViewportPoint(obj2ChngCam.transform.position);
        viewportPos = toCam.ViewportToWorldPoint(viewportPos);
        obj2ChngCam.transform.position = viewportPos;
        obj2ChngCam.layer = toCam.gameObject.layer;
        obj2ChngCam.GetComponentsInChildren<Transform>().ToList().ForEach(o => o.gameObject.layer = toCam.gameObject.layer);
    }

    /// <summary>
    /// Spawns the animated text object and puts it and all its children on the "8_GamePaly" layer.
    /// That layer must exist, because NameToLayer returns -1 for an unknown name. The object is
    /// placed 0.25 units lower on z than the given position.
    /// </summary>
    public GameObject GetMoveObj(Vector3 pos)
    {
        GameObject moveObj = PrefabsFactory.Instantiate(AnimTextMesh, 1);
        moveObj.layer = LayerMask.NameToLayer("8_GamePaly");
        moveObj.GetComponentsInChildren<Transform>().ToList().ForEach(o => o.gameObject.layer = LayerMask.NameToLayer("8_GamePaly"));
        moveObj.transform.localScale = new Vector3(1, 1, 1);
        moveObj.SetActive(true);
        pos.z -= 0.25f;
        moveObj.transform.position = pos;
        return moveObj;
    }

    /// <summary>
    /// Tweens the alpha of the object and all its children to toVal over the given time.
    /// </summary>
    public void Fade(GameObject menu, float toVal, float time = 1)
    {
        iTween.ColorTo(menu, iTween.Hash("a", toVal, "includechildren", true, "time", time));
    }
    public void FadeInFakeTint(float time = 1)
    {
        iTween.ColorTo(FakeTint, iTween.Hash("a", 1, "includechildren", true, "time", time));
    }
    public void FadeOutFakeTint(float time = 1)
    {
        iTween.ColorTo(FakeTint, iTween.Hash("a", 0, "includechildren", true, "time", time));
    }
    public void SetFakeTintColor(Color c)
    {
        FakeTintMaterial.color = c;
    }
    /// <summary>
    /// ignoretimescale lets these moves run while Time.timeScale is 0.
    /// </summary>
    public void MoveY(GameObject obj, float yPos, float moveTime)
    {
        iTween.MoveTo(obj, iTween.Hash(
            "y", yPos,
            "time", moveTime,
            "ignoretimescale", true,
            "easeType", iTween.EaseType.linear
            )
        );
    }
    public void MoveX(GameObject obj, float xPos, float moveTime)
    {
        iTween.MoveTo(obj, iTween.Hash(
            "x", xPos,
            "time", moveTime,
            "ignoretimescale", true,
            "easeType", iTween.EaseType.linear
            )
        );
    }
    /// <summary>
    /// Any running tween on the object is stopped first, and the new tween id is registered so a
    /// later Stop on the object cancels this tween.
    /// </summary>
    public void PunchObject(GameObject g, float x, float y, float time)
    {
        bTween.instance.Stop(g);
        int tweenId = bTween.instance.ScaleTo(
            g.transform,
            new Vector3(x, y, 1f),
            time,
            bTween.eLoopType.None,
            Ease.EaseOutBack,
            true);

        bTween.instance.RegisterID(g, tweenId);
    }
    public void ShowTopNotification(string text, float removeAfter = 1)
    {
        // The background is stretched to one unit of y scale per text line: "A\nB" gives a scale
        // of 2. The text is used as the translator key.
        float lineCount = text.Split('\n').Length;
        TopNotification.SetActive(true);
        StopCoroutine("HideTopNotification");
        Vector3 scaleVal = TopNotifBG.transform.localScale;
        scaleVal.y = lineCount;
        TopNotifBG.transform.localScale = scaleVal;
        TopNotifTTrans.key = text;
        TopNotifTTrans.Refresh();
        MoveY(TopNotification, TopNofiYPos.x, 0.1f);
        // The earlier hide is cancelled by name and restarted. The extra 0.14 s covers the 0.1 s
        // slide-in, so the banner stays fully visible for about removeAfter seconds.
        StartCoroutine("HideTopNotification", removeAfter + 0.14f);
    }

    /// <summary>
    /// Slides the banner to its hidden height and deactivates it once the 0.1 s move has had time
    /// to finish.
    /// </summary>
    public IEnumerator HideTopNotification(float hideAfter)
    {
        yield return StartCoroutine(GameEngine.Wait(hideAfter));
        MoveY(TopNotification, TopNofiYPos.y, 0.1f);
        yield return StartCoroutine(GameEngine.Wait(0.14f)); 
        TopNotification.SetActive(false);
    }

    /// <summary>
    /// Stops any iTween on each object and snaps it to full scale. Null entries are skipped.
    /// </summary>
    public void ScaleObjTo_1_1_1_forLang(List<GameObject> pumpObjs)
    {
        foreach (GameObject go in pumpObjs)
        {
            if (go == null)
            {
                continue;
            }
            iTween.Stop(go);
            go.transform.localScale = new Vector3(1, 1, 1);
        }
    }
    
    /// <summary>
    /// Same as ScaleObjTo_1_1_1_forLang but collapses x and y to 0, ready for a later punch-in.
    /// </summary>
    public void ScaleObjTo_0_0_1_forLang(List<GameObject> pumpObjs)
    {
        foreach (GameObject go in pumpObjs)
        {
            if (go == null)
            {
                continue;
            }
            iTween.Stop(go);
            go.transform.localScale = new Vector3(0, 0, 1);
        }
    }
    
    /// <summary>
    /// This overload passes wait=0, so the full version never pauses between objects and
    /// isRandomWait and the random range are never consulted.
    /// </summary>
    public IEnumerator PunchInObjects(List<GameObject> pumpObjs, bool isRandomWait)
    {
        yield return StartCoroutine(PunchInObjects(pumpObjs, 1, 0.2f, 0, isRandomWait));
    }

    public IEnumerator PunchInObjects(List<GameObject> pumpObjs, bool isRandomWait, float rndMin, float rndMax)
    {
        yield return StartCoroutine(PunchInObjects(pumpObjs, 1, 0.2f, 0, isRandomWait, rndMin, rndMax));
    }

    /// <summary>
    /// Scales each object to pumpTo with an overshoot ease. A pause follows each object only when
    /// wait &gt; 0: a fixed wait, or a random value between rndMin and rndMax when isRandomWait is
    /// set.
    /// </summary>
    public IEnumerator PunchInObjects(List<GameObject> pumpObjs, float pumpTo = 1, float time = 0.2f, float wait = 0, bool isRandomWait = false, float rndMin = 0, float rndMax = 0.05f)
    {
        foreach (GameObject go in pumpObjs)
        {
            if (go == null)
            {
                continue;
            }
            bTween.instance.Stop(go);
            int tweenId = bTween.instance.ScaleTo(
                go.transform,
                new Vector3(pumpTo, pumpTo, 1f),
                time,
                bTween.eLoopType.None,
                Ease.EaseOutBack,
                true);
            bTween.instance.RegisterID(go, tweenId);
            if (wait > 0)
            {
                if (isRandomWait)
                {
                    yield return StartCoroutine(GameEngine.Wait(UnityEngine.Random.Range(rndMin, rndMax)));
                }
                else
                {
                    yield return StartCoroutine(GameEngine.Wait(wait));
                }
            }
        }
    }

    /// <summary>
    /// Same sequencing as PunchInObjects, shrinking each object to pumpTo (0 by default) with an
    /// optional fixed pause after each.
    /// </summary>
    public IEnumerator PunchOutObjects(List<GameObject> pumpObjs, float pumpTo = 0, float time = 0.1f, float wait = 0)
    {
        foreach (GameObject go in pumpObjs)
        {
            if (go == null)
            {
                continue;
            }
            bTween.instance.Stop(go);
            int tweenId = bTween.instance.ScaleTo(
                go.transform,
                new Vector3(pumpTo, pumpTo, 1f),
                time,
                bTween.eLoopType.None,
                Ease.EaseOutBack,
                true);
            bTween.instance.RegisterID(go, tweenId);
            if (wait > 0)
            {
                yield return StartCoroutine(GameEngine.Wait(wait));
            }
        }
    }

    /// <summary>
    /// Loops the scale between its current value and 0.8 with ping-pong until StopPumpObject or
    /// another Stop call ends it.
    /// </summary>
    public void StartPumpObject(GameObject go)
    {
        bTween.instance.Stop(go);
        int tweenId = bTween.instance.ScaleTo(
            go.transform,
            new Vector3(.8f, .8f, 1f),
            0.5f,
            bTween.eLoopType.PingPong,
            Ease.Linear,
            true);
        bTween.instance.RegisterID(go, tweenId);
    }

    public void StopPumpObject(GameObject go)
    {
        bTween.instance.Stop(go);
        int tweenId = bTween.instance.ScaleTo(
            go.transform,
            new Vector3(1f, 1f, 1f),
            0.5f,
            bTween.eLoopType.None,
            Ease.Linear,
            true);
        bTween.instance.RegisterID(go, tweenId);
    }

    /// <summary>
    /// Moves the object over 0.5 s and destroys it after the same 0.5 s.
    /// </summary>
    public void FlyObjectEffect(GameObject aniGO, Vector3 pos)
    {
        bTween.instance.MoveTo(aniGO.transform, pos, 0.5f, false, bTween.eLoopType.None, Ease.Linear, true);
        PrefabsFactory.Destroy(aniGO, .5f);
    }

    public void RotateObjConti(ButtonEventArgs args)
    {
        // Button data is degrees per second for a looping local z rotation: "360" gives one turn
        // per second. Unparsable data gives 0.
        float zV = 0;
        float.TryParse(args.Data, out zV);
        iTween.Stop(args.Container);
        iTween.RotateBy(args.Container, iTween.Hash(
            "z", zV,
            "time", 1f,
            "ignoretimescale", true,
            "islocal", true,
            "easetype", iTween.EaseType.linear,
            "loopType", iTween.LoopType.loop
            )
        );
    }

    public void StopRotatingObj(ButtonEventArgs args)
    {
        iTween.Stop(args.Container);
    }

    public void ResetRotatingObj(ButtonEventArgs args)
    {
        iTween.Stop(args.Container);
        args.Container.transform.localEulerAngles = Vector3.zero;
    }

    /// <summary>
    /// Turns to the absolute local z angle from the button data over 0.25 s.
    /// </summary>
    public void RotateToObjPartial(ButtonEventArgs args)
    {
        float zV = 0;
        float.TryParse(args.Data, out zV);
        iTween.Stop(args.Container);
        iTween.RotateTo(args.Container, iTween.Hash(
            "z", zV,
            "time", 0.25f,
            "ignoretimescale", true,
            "islocal", true,
            "easetype", iTween.EaseType.linear
            )
        );
    }

    /// <summary>
    /// Rotates by the given amount only when it is positive; zero, negative or unparsable data just
    /// stops the object's current tween.
    /// </summary>
    public void RotateByObjPartial(ButtonEventArgs args)
    {
        float zV = 0;
        float.TryParse(args.Data, out zV);
        iTween.Stop(args.Container);
        if (zV > 0)
        {
            iTween.RotateBy(args.Container, iTween.Hash(
                "z", zV,
                "time", 0.25f,
                "ignoretimescale", true,
                "islocal", true,
                "easetype", iTween.EaseType.linear
                )
            );
        }
    }

    /// <summary>
    /// Swings to the given z angle and back over 0.5 s, in a ping-pong loop until stopped.
    /// </summary>
    public void RotateByObjAsSyncEffect(ButtonEventArgs args)
    {
        float zV = 0;
        float.TryParse(args.Data, out zV);
        iTween.Stop(args.Container);
        iTween.RotateTo(args.Container, iTween.Hash(
            "z", zV,
            "time", 0.5f,
            "ignoretimescale", true,
            "islocal", true,
            "easetype", iTween.EaseType.linear,
            "loopType", iTween.LoopType.pingPong
            )
        );
    }

    /// <summary>
    /// A hover shrinks the button to 0.9, and leaving it returns it to 1.0, unless the button data
    /// gives another scale.
    /// </summary>
    public void HoverInPopEffect(ButtonEventArgs args)
    {
        PopButton(args, 0.9f);
    }
    
    public void HoverOutPopEffect(ButtonEventArgs args)
    {
        PopButton(args, 1.0f);
    }

    /// <summary>
    /// Positive button data overrides the scale: "0.8" gives 0.8. Data that fails to parse or is
    /// not positive falls back to the passed scale. Buttons without an ExtraGameObject are ignored.
    /// </summary>
    void PopButton(ButtonEventArgs args, float scale)
    {
        if (args.ExtraGameObject == null)
        {
            return;
        }

        float zV = scale;
        if (!string.IsNullOrEmpty(args.Data))
        {
            float.TryParse(args.Data, out zV);
            if (zV <= 0)
            {
                zV = scale;
            }
        }

        bTween.instance.Stop(args.ExtraGameObject);
        int tweenId = bTween.instance.ScaleTo(
            args.ExtraGameObject.transform,
            new Vector3(zV, zV, 1f),
            0.02f,
            bTween.eLoopType.None,
            Ease.Linear,
            true);

        bTween.instance.RegisterID(args.ExtraGameObject, tweenId);
    }

    /// <summary>
    /// The particle spawners place the effect 1 unit lower on z than the target and destroy it
    /// after the prefab's lifetime: 1.04 s, 1.3 s, 3 s or 5 s.
    /// </summary>
    public void CreateStartBurst(Vector3 pos)
    {
        GameObject go = PrefabsFactory.Instantiate(Particle7Tile, 1);
        go.transform.position = pos - new Vector3(0, 0, 1);
        go.SetActive(true);
        PrefabsFactory.Destroy(go, 1.04f);
    }

    public void CreateScoreParticle(Vector3 pos)
    {
        GameObject go = PrefabsFactory.Instantiate(ScoreStarSmall, 1);
        go.transform.position = pos - new Vector3(0, 0, 1);
        go.SetActive(true);
        PrefabsFactory.Destroy(go, 1.04f);
    }

    public void CreateSmokeParticle(Transform targetTrans)
    {
        GameObject go = PrefabsFactory.Instantiate(Particle56Tile, 1);
        go.transform.position = targetTrans.position - new Vector3(0, 0, 1);
        go.SetActive(true);
        PrefabsFactory.Destroy(go, 1.3f);
    }

    public void CreatWinParticle()
    {
        GameObject go = PrefabsFactory.Instantiate(WinRibbons, 1);
        go.transform.position = new Vector3(0, 10f, -2);
        go.SetActive(true);
        PrefabsFactory.Destroy(go, 3f);
    }

    public void CreateBestScoreParticle()
    {
        GameObject go = PrefabsFactory.Instantiate(HighScoreParticle, 1);
        go.transform.position = new Vector3(0, 0, -6);
        go.SetActive(true);
        PrefabsFactory.Destroy(go, 5f);
    }

    /// <summary>
    /// Shows the checking message, waits 1 s, and then measures. With a speed of 51200 B/s, kBps is
    /// 50, which beats the default 48 and hides the message. A lower or zero speed shows the
    /// low-speed message instead.
    /// </summary>
    public IEnumerator CheckInternetSpeed()
    {
        ShowMMes(MMesType.CheckInternetSpeed);
        yield return StartCoroutine(GameEngine.Wait(1)); 
        
        scr = GameEngine.CheckSpeed(3);

        bps = scr.Speed;
        kBps = bps / 1024;
        mBps = kBps / 1024;

        Me.NetSpeedKBps = kBps;

        if (scr.Speed > 0)
        {
            string speedLog = string.Format("Speed in B/s: {0}, KB/s: {1}, MB/s: {2}, Class: {3}\n", bps, kBps, mBps, scr.Class);
            if (Me.NetSpeedKBps > MinNetSpeedKBps)
            {
                HideMMes(new ButtonEventArgs());
            }
            else
            {
                ShowMMes(MMesType.LowInternetSpeed);
            }
        }
        else
        {
            ShowMMes(MMesType.LowInternetSpeed);
        }
    }

    /// <summary>
    /// Devices with 512 MB of memory or less get quality level 0, and the rest get level 1; both
    /// run at 60 fps. The clamp keeps the level within the project's defined levels, so a project
    /// with only one level uses 0.
    /// </summary>
    public void SetQuality()
    {
        var quality = 3;
        if (SystemInfo.systemMemorySize <= 512)
        {
            quality = 0;
            Application.targetFrameRate = 60;
        }
        else
        {
            quality = 1;
            Application.targetFrameRate = 60;
        }
        quality = Mathf.Clamp(quality, 0, QualitySettings.names.Length - 1);
        QualitySettings.SetQualityLevel(quality);
    }

    /// <summary>
    /// Builds a digit string from the current UTC time, ordered second, minute, hour, day, month,
    /// year. Two calls within the same second return the same value.
    /// </summary>
    public string GetDummyID()
    {
        return string.Format("{0:ssmmHHddMMyyyy}", DateTime.UtcNow);
    }

    /// <summary>
    /// Clears the multiplayer client's player fields. It then falls back to the multiplayer
    /// nickname and guest id when no Facebook name or id is saved, and saves only if the stored
    /// values actually change.
    /// </summary>
    public void CheckFBIDnName()
    {
        Singleton<PhotonClient>.Me.APlayerID = string.Empty;
        Singleton<PhotonClient>.Me.APlayerFBPUrl = string.Empty;
        Singleton<PhotonClient>.Me.APlayerName = string.Empty;
        var name = string.IsNullOrEmpty(Me.PProgress.MyFBInfo.Name) ? AMPWF.PlayerProfile.myNickname : Me.PProgress.MyFBInfo.Name;
        var id = string.IsNullOrEmpty(Me.PProgress.MyFBInfo.ID) ? AMPWF.PlayerProfile.guestId: Me.PProgress.MyFBInfo.ID;
        if (Me.PProgress.MyFBInfo.Name == null || Me.PProgress.MyFBInfo.ID == null || Me.PProgress.MyFBInfo.Name.Equals(name) == false || Me.PProgress.MyFBInfo.ID.Equals(id) == false)
        {
            Me.PProgress.MyFBInfo.Name = name;
            Me.PProgress.MyFBInfo.ID = id;
            Me.SavePProgres();
        }
    }

    /// <summary>
    /// Shows the offline popup as a side effect and returns whether a connection exists, so callers
    /// can simply return when it is false.
    /// </summary>
    public bool ShowInternetConnection()
    {
        bool inetCon = GameEngine.IsInternetConnection();
        if (!inetCon)
        {
            ShowCustMessage("oops", "checkInternet", string.Empty, MessageButtonStyle.OK);
        }
        return inetCon;
    }

    /// <summary>
    /// Coins are added, mirrored to the cloud store or PlayerPrefs, and saved locally in that
    /// order.
    /// </summary>
    public void AddInCoin(int value)
    {
        Me.PProgress.Coins += value;
        SetDataToiCould();
        Me.SavePProgres();
    }
    public void StartClassicMode()
    {
        Me.StartGame(new ButtonEventArgs(this, "0", this.gameObject));
    }
    public void StartExtremeMode()
    {
        Me.StartGame(new ButtonEventArgs(this, "1", this.gameObject));
    }
    /// <summary>
    /// Button data that does not parse starts mode 0.
    /// </summary>
    public void StartGame(ButtonEventArgs args)
    {
        int modeIndex = 0;
        int.TryParse(args.Data, out modeIndex);
        StartGame(modeIndex);
    }
    /// <summary>
    /// Scans both lists, and the last matching entry wins. If a list has no entry for the mode,
    /// CurEMode or CurPMode keeps its previous value.
    /// </summary>
    public void StartGame(int modeIndex)
    {
        curMode = (GameModes)modeIndex;
        foreach (var mode in EMode)
        {
            if (mode.ModeName == curMode)
            {
                CurEMode = mode;
            }
        }
        foreach (var mode in PProgress.Modes)
        {
            if (mode.ModeName == curMode)
            {
                CurPMode = mode;
            }
        }
        Me.ShowProgessDialog();
        // The scene name is "GamePlay_" plus the enum name, so scene names must match the
        // GameModes names.
        Application.LoadLevel("GamePlay_" + curMode);
    }
    /// <summary>
    /// Unused assets are released before the menu scene loads. GoToMenu tells the menu to open the
    /// multiplayer screen.
    /// </summary>
    IEnumerator ChangeToMultiplayer(ButtonEventArgs args)
    {
        GoToMenu = "Multiplayer";
        Me.ShowProgessDialog();
        yield return Resources.UnloadUnusedAssets();
        Application.LoadLevel("MainMenu");
    }
    /// <summary>
    /// Leaves for the menu unless the game is in play and the board is moving. During play, the
    /// board state is saved before the scene changes.
    /// </summary>
    IEnumerator GoToHome(ButtonEventArgs args)
    {
        if ((GameStatus != GamePlayState.Gameplay || Singleton<BoardBehaviour>.Me.IsMoving == false))
        {
            SelectedTile.SetParent(this.transform);
            SelectedTile.gameObject.SetActive(false);
            Me.ShowProgessDialog();
            if (Singleton<BoardBehaviour>.Me != null)
            {
                Singleton<BoardBehaviour>.Me.DisableBlockEffects();
            }
            StopReplyKitRecording();
            GoToMenu = "MainMenu";
            if (GameStatus == GamePlayState.Gameplay)
            {
                Singleton<BoardBehaviour>.Me.GenData2Save(true);
            }
            Application.LoadLevel("MainMenu");
            yield break;
        }
    }
    /// <summary>
    /// Alert is set before the popup opens so that PopUpClicked handles a "Yes" by leaving the
    /// multiplayer game.
    /// </summary>
    void GoToHomeMP(ButtonEventArgs args)
    {
        Alert = AlertType.MPLeave;
        ShowCustMessage(string.Empty, "leaveGame", string.Empty, MessageButtonStyle.YesNo);
    }
    /// <summary>
    /// Matches status words case-insensitively, with "win" checked first. "Win" increments wins and
    /// the win streak and resets the loss streak. A status containing neither word resets both
    /// streaks.
    /// </summary>
    public void SetGameStatstict(string status)
    {
        if (status.ToLower().Contains("win"))
        {
            Me.CurPMode.MatchWon++;
            Me.CurPMode.ContiWon++;
            Me.CurPMode.ContiLost = 0;
        }
        else if (status.ToLower().Contains("lose"))
        {
            Me.CurPMode.MatchLost++;
            Me.CurPMode.ContiLost++;
            Me.CurPMode.ContiWon = 0;
        }
        else
        {
            Me.CurPMode.ContiWon = 0;
            Me.CurPMode.ContiLost = 0;
        }
        Me.SavePProgres();
    }
    public void ShowMMes(MMesType mType)
    {
        // Saves the layer to return to, skipping "Wait" and "MMes". Then the panel is placed
        // off-screen at x 20 before it bounces in.
        if (!string.IsNullOrEmpty(GameEngine.CurrentLayer) && GameEngine.CurrentLayer.Equals("Wait") == false && GameEngine.CurrentLayer.Equals("MMes") == false)
        {
            MMLastLayer = GameEngine.CurrentLayer;
        }
        CurMenu = Menus.MMes;
        GameEngine.CurrentLayer = "Wait";
        MenuMessges.SetActive(true);
        MMesButton.SetActive(false);
        MenuMessges.transform.localPosition = new Vector3(20, 0, 0);
        switch (mType)
        {
            case MMesType.CheckInternetSpeed:
                MMesTitle.text = "Wait";
                MMesData.text = CHECK_NET_SPEED;
                MMesTitleTTrans.key = string.Empty;
                MMesDataTTrans.key = string.Empty;
                break;
            case MMesType.FriendStatus:
                MMesTitleTTrans.key = "wait";
                MMesDataTTrans.key = "pleaseWaitCheckingFriends";
                break;
            case MMesType.FriendBusy:
                MMesButton.SetActive(true);
                MMesTitleTTrans.key = "oops";
                MMesDataTTrans.key = "friendOffline";
                break;
            case MMesType.LowInternetSpeed:
                MMesData.text = LOW_NET_SPEED;
                MMesDataTTrans.key = string.Empty;
                MMesTitleTTrans.key = "oops";
                MMesButton.SetActive(true);
                break;
            case MMesType.YouHasOlder:
                MMesButton.SetActive(true);
                MMesTitleTTrans.key = "oops";
                MMesDataTTrans.key = "olderVersion";
                MMesButtonTTrans.Refresh();
                break;
            case MMesType.FriendHasOlder:
                MMesButton.SetActive(true);
                MMesDataTTrans.key = "FriendUseOlderVersion";
                MMesTitleTTrans.key = "Sorry";
                MMesButtonTTrans.Refresh();
                break;
        }
        MMesTitleTTrans.Refresh();
        MMesDataTTrans.Refresh();
        MMesButtonTTrans.Refresh();
        iTween.MoveTo(MenuMessges, iTween.Hash("x", 0, "time", 0.15f, "ignoretimescale", true, "isLocal", true, "easeType", iTween.EaseType.easeOutBounce));
        // The layer switches to "MMes" after the slide-in starts, so input is routed to the
        // message panel.
        GameEngine.CurrentLayer = "MMes";
    }
    public void HideMMes(ButtonEventArgs args)
    {
        // Slides the panel out, hides the loading icon, and restores the saved layer unless it was
        // empty or "Wait".
        iTween.MoveTo(MenuMessges, iTween.Hash("x", -20, "time", 0.15f, "ignoretimescale", true, "isLocal", true, "easeType", iTween.EaseType.easeOutBounce, "oncomplete", "HideMMesDone"));
        LoadingIcon.SetActive(false);
        if (!string.IsNullOrEmpty(MMLastLayer) && MMLastLayer.Equals("Wait") == false)
        {
            GameEngine.CurrentLayer = MMLastLayer;
            MMLastLayer = string.Empty;
        }
        MMesButton.SetActive(false);
    }
    void HideMMesDone()
    {
        MMesTitle.text = string.Empty;
        MMesData.text = string.Empty;
        MMesButton.SetActive(false);
        MMesButton.SetActive(false);
    }
    /// <summary>
    /// Marks the alert as NotEnoughCoin, which PopUpClicked returns on immediately, and shows the
    /// out-of-coins Yes/No popup.
    /// </summary>
    public void NotEnoughCoin(string continueButtonText)
    {
        Me.Alert = AlertType.NotEnoughCoin;
        ShowCustMessage("oops", "outOfCoins", string.Empty, MessageButtonStyle.YesNo);
    }
    /// <summary>
    /// Both overloads start the same popup coroutine, which returns at once if a popup is already
    /// showing.
    /// </summary>
    public void ShowCustMessage(string titleKey, string msgKey, string quesKey, MessageButtonStyle msgBtnStyle)
    {
        StartCoroutine(ShowCustPopupMessage(titleKey, msgKey, quesKey, msgBtnStyle, null, null));
    }
    public void ShowCustMessage(string titleKey, string msgKey, string quesKey, MessageButtonStyle msgBtnStyle, string[] textToInsert, string[] textToReplace)
    {
        StartCoroutine(ShowCustPopupMessage(titleKey, msgKey, quesKey, msgBtnStyle, textToInsert, textToReplace));
    }

    /// <summary>
    /// Saves the return layer, blocks input, resets all texts and buttons, and shows only the
    /// buttons for the requested style. After 0.1 s it bounces the popup in and then sets the
    /// "Custom Popup" layer. Insert and replace texts apply only when both arrays are given.
    /// </summary>
    IEnumerator ShowCustPopupMessage(string titleKey, string msgKey, string quesKey, MessageButtonStyle msgBtnStyle, string[] textToInsert, string[] textToReplace)
    {
        if (IsCustPopupOn)
        {
            yield break;
        }
        IsCustPopupOn = true;
        if (GameEngine.CurrentLayer.Equals("Wait") == false)
        {
            ShowMsgLastLayer = GameEngine.CurrentLayer;
        }
        GameEngine.CurrentLayer = "Wait";
        InputHandler.inputsEnabled = false;
        CustomPoupup.SetActive(true);
        iTween.Stop(CustomPoupup);
        CustomPoupup.transform.localPosition = new Vector3(20, 0, 0);
        CustomPoupup.transform.localScale = new Vector3(1, 1, 1);
        CustPopupTitleTM.text = string.Empty;
        CustPopupTitleTT.key = string.Empty;
        CustPopupMsgTM.text = string.Empty;
        CustPopupMsgTT.key = string.Empty;
        CustPopupQuestionTM.text = string.Empty;
        CustPopupQuestionTT.key = string.Empty;
        BtnOK.SetActive(false);
        BtnNo.SetActive(false);
        BtnYes.SetActive(false);
        switch (msgBtnStyle)
        {
            case MessageButtonStyle.OK:
                BtnOK.SetActive(true);
                break;
            case MessageButtonStyle.YesNo:
                BtnYes.SetActive(true);
                BtnNo.SetActive(true);
                break;
        }
        CustPopupMsgTT.textToInsert = new string[0];
        CustPopupMsgTT.textToReplace = new string[0];
        if (textToInsert != null && textToReplace != null)
        {
            CustPopupMsgTT.textToInsert = textToInsert;
            CustPopupMsgTT.textToReplace = textToReplace;
        }
        CustPopupTitleTT.key = titleKey;
        CustPopupMsgTT.key = msgKey;
        CustPopupQuestionTT.key = quesKey;
        CustPopupTitleTT.Refresh();
        CustPopupMsgTT.Refresh();
        CustPopupQuestionTT.Refresh();
        BtnOKTT.Refresh();
        BtnNoTT.Refresh();
        BtnYesTT.Refresh();
        yield return StartCoroutine(GameEngine.Wait(0.1f));
        CustomPoupup.transform.localScale = new Vector3(0, 0, 1);
        CustomPoupup.transform.localPosition = new Vector3(0, 0, 0);
        iTween.Stop(CustomPoupup);
        iTween.ScaleTo(CustomPoupup, iTween.Hash("x", 1f, "y", 1f, "time", 0.5f, "islocal", true, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutBounce));
        GameEngine.CurrentLayer = "Custom Popup";
        yield return StartCoroutine(GameEngine.Wait(0.01f));
        popUpShowed = true;
    }
    /// <summary>
    /// The click event is raised first, so PopUpClicked can act and possibly restore the layer
    /// while this coroutine is still hiding the popup. After 0.14 s, non-Yes answers restore any
    /// layer still saved. A "No" on a Yes/No popup also gives the power-up screen a chance to
    /// reappear. Input is re-enabled and the guard cleared at the end.
    /// </summary>
    IEnumerator HideCustomPopupMessage(ButtonEventArgs args)
    {
        GameEngine.CurrentLayer = "Wait";
        OnCustomPoupupClicked(args.Data);
        iTween.ScaleTo(CustomPoupup, iTween.Hash("x", 0f, "y", 0f, "time", 0.1f, "islocal", true, "ignoretimescale", true, "easetype", iTween.EaseType.linear));
        popUpShowed = false;
        yield return StartCoroutine(GameEngine.Wait(0.14f));
        CustomPoupup.transform.localPosition = new Vector3(20, 0, 0);
        CustomPoupup.transform.localScale = new Vector3(1, 1, 1);
        if (!args.Data.Equals("Yes"))
        {
            if (!string.IsNullOrEmpty(ShowMsgLastLayer))
            {
                GameEngine.CurrentLayer = ShowMsgLastLayer;
                ShowMsgLastLayer = string.Empty;
            }
            if (!args.Data.Equals("OK") && BtnOK.gameObject.activeInHierarchy == false)
            {
                if (Singleton<ScreenPowerUps>.Me != null)
                {
                    Singleton<ScreenPowerUps>.Me.ShowScreenIfActivated();
                }
            }
        }
        InputHandler.inputsEnabled = true;
        CustomPoupup.SetActive(false);
        IsCustPopupOn = false;
    }
    public void AskForReview(ButtonEventArgs args)
    {
        // Passes only on every third game-over count (0, 3, 6 and so on), and only when the game
        // is neither rated nor marked never-review.
        if ((GameOverCount % 3 != 0 || PProgress.IsRated || PProgress.IsNeverReview))
        {
            return;
        }
    }
    public void ShowProgessDialog(string title = "", string message = "")
    {
    }
    public void HideProgessDialog()
    {
    }
    #endregion
}
