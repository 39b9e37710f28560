// Stand-in for the third-party plugin manager (ads, billing, sign-in, leaderboards, remote settings),
// written for this project's scripts. Plain: billing answers unpaid, sign-in is never signed in, videos
// are available and play to the end, and everything else prints what it would do.
using System.IO;
using UnityEngine;

public delegate void PMAction();
public delegate void PMActionString(string value);
public delegate void PMActionInt(int value);
public delegate void PMActionReward(string itemName, int reward);

public enum PMFunctionality { banners, interestitials, videos, more_games }
public enum BannerPosition { bottom_center }
public enum LeaderboardTimeScope { all }
public enum PMGameState { gameplay }

public class PluginManager
{
    static PluginManager instance;

    public static PluginManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PluginManager();
            }
            return instance;
        }
    }

    public static bool IsPluginManagerReady { get; private set; }

    public static event PMAction PluginManagerIsReadyEvent;
    public static event PMAction InitInappsSuccessfullEvent;
    public static event PMActionString PurchaseInappSucesfullEvent;
    public static event PMActionString PurchaseInappFailEvent;
    public static event PMAction RestoreInappsSuccessfullEvent;
    public static event PMAction RestoreInappsFailEvent;
    public static event PMActionInt VideoWatchedWithSuccessEvent;
    public static event PMAction FailWhileWathchingVideoEvent;
    public static event PMAction VideoWatchingCancelledEvent;
    public static event PMActionInt EarnPointsByOfferWallEvent;
    public static event PMAction RateThisAppWasOpenEvent;
    public static event PMAction RateThisAppSuccessEvent;
    public static event PMAction RateThisAppFailEvent;
    public static event PMAction EnableAllTouchesEvent;
    public static event PMAction DisableAllTouchesEvent;
    public static event PMAction FacebookShareCompletedEvent;
    public static event PMAction FacebookShareFailEvent;
    public static event PMAction EndOfAdEvent;
    public static event PMAction LoginInGCSuccessfullEvent;
    public static event PMAction LoginInGCFailEvent;
    public static event PMActionString StartWithShortcutItemEvent;
    public static event PMActionReward GetRewardSuccessEvent;

    static void Log(string what)
    {
        Debug.Log("[PluginManager] " + what);
    }

    /// <summary>Reads key=value lines from parameters.txt in the data folder; null when absent.</summary>
    static string ReadParameter(string key)
    {
        string value;
        return KeyValueFile.Read(Path.Combine(Application.persistentDataPath, "parameters.txt")).TryGetValue(key, out value) ? value : null;
    }

    public static string GetRemoteParameter(string key)
    {
        return ReadParameter(key);
    }

    public static string GetLocalParameter(string key)
    {
        return ReadParameter(key);
    }

    public static void StartPluginManager()
    {
        IsPluginManagerReady = true;
        Log("started");
        if (PluginManagerIsReadyEvent != null) PluginManagerIsReadyEvent();
    }

    public static bool IsFunctionalityEnable(PMFunctionality functionality)
    {
        return true;
    }

    public static bool IsInReview()
    {
        return false;
    }

    public static void SetGameState(PMGameState state)
    {
        Log("game state " + state);
    }

    public static void LogEvent(string name)
    {
        Log("event logged: " + name);
    }

    // Billing: answers unpaid.

    public static void InitInapps(string[] keys)
    {
        Log("in-apps set up: " + string.Join(", ", keys));
        if (InitInappsSuccessfullEvent != null) InitInappsSuccessfullEvent();
    }

    public static void BuyInapp(string key, bool consumable = false)
    {
        Log("purchase of " + key + " not paid");
        if (PurchaseInappFailEvent != null) PurchaseInappFailEvent(key);
    }

    /// <summary>Test hook only (nothing in the program calls it): completes a paid purchase of sku.</summary>
    public static void CompletePaidPurchaseForTest(string sku)
    {
        Log("purchase of " + sku + " paid");
        if (PurchaseInappSucesfullEvent != null) PurchaseInappSucesfullEvent(sku);
    }

    public static void RestoreInapps()
    {
        Log("nothing to restore");
        if (RestoreInappsFailEvent != null) RestoreInappsFailEvent();
    }

    public static void BlockAdsAfterBuyingInapp()
    {
        Log("ads blocked");
    }

    // Ads.

    public static void CacheAdWithVariant(string variant)
    {
        Log("ad cached: " + variant);
    }

    public static void ShowCachedAdWithVariant(string variant)
    {
        Log("ad shown: " + variant);
    }

    public static void ShowBannerWithVariant(string variant, BannerPosition position)
    {
        Log("banner shown: " + variant + " at " + position);
    }

    public static bool IsAnyVideoAdAvaileable(string adsType)
    {
        return true;
    }

    public static void ShowVideoForCoin(string adsType)
    {
        Log("video shown to the end: " + adsType);
        if (VideoWatchedWithSuccessEvent != null) VideoWatchedWithSuccessEvent(0);
    }

    public static void ShowMoreGames()
    {
        Log("more games shown");
        // The screen closes at once; the plugin ends it with its end-of-ad event.
        if (EndOfAdEvent != null) EndOfAdEvent();
    }

    public static void ShowPopup(string title, string message, string[] buttons)
    {
        Log("popup: " + title + " - " + message + " [" + string.Join(", ", buttons) + "]");
    }

    public static void ShowRateThisApp()
    {
        Log("rate-this-app shown");
    }

    public static void DisplayAppReviewPage(string appId)
    {
        Log("review page opened for " + appId);
    }

    // Sign-in, leaderboards and achievements: never signed in.

    public static bool GameCenterIsSignedIn()
    {
        return false;
    }

    public void GameCenterLogIn()
    {
        Log("sign-in failed");
        if (LoginInGCFailEvent != null) LoginInGCFailEvent();
    }

    public void GameCenterLogOut()
    {
        Log("signed out");
    }

    public static void ReportScore(int score, string leaderboard)
    {
        Log("score " + score + " reported to " + leaderboard);
    }

    public static void ReportAchievement(string id, float percent)
    {
        Log("achievement " + id + " reported at " + percent + "%");
    }

    public static void ShowLeaderboards(LeaderboardTimeScope scope)
    {
        Log("leaderboards shown (" + scope + ")");
    }

    public static void ShowAchievements()
    {
        Log("achievements shown");
    }
}
