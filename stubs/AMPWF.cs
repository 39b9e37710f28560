// Stand-in for the third-party multiplayer and challenge framework (AMPWF, AMPWFHandler, AMPWFSingleton,
// AMPWFAchievementType), written for this project's scripts. Nothing is online: calls print what they
// would do, and the challenge screen closes again on a later frame.
using System;
using UnityEngine;

namespace AMPWF
{
    public enum ChallengeRankingType { Highscore }

    public static class PlayerProfile
    {
        public static string myNickname = "Guest";
        public static string guestId = "guest";
    }

    /// <summary>The challenge screen. While shown, it closes itself on a later frame.</summary>
    public class ScreenControl : MonoBehaviour
    {
        CareerWindowControl career;
        bool shown;
        bool frameWaited;

        public CareerWindowControl careerWindowControl
        {
            get
            {
                if (career == null)
                {
                    var title = new GameObject("title2");
                    title.transform.SetParent(transform);
                    title.AddComponent<UnityEngine.UI.Text>();
                    career = new CareerWindowControl();
                    career.regularCareerWindowView.title2 = title.AddComponent<LocalizedText>();
                }
                return career;
            }
        }

        public void Show()
        {
            shown = true;
            frameWaited = false;
        }

        void Update()
        {
            if (!shown)
            {
                return;
            }
            if (!frameWaited)
            {
                frameWaited = true;
                return;
            }
            shown = false;
            Debug.Log("[AMPWF] challenge screen closed");
            AMPWFHandler.RaiseScreenClosed();
        }
    }

    public class CareerWindowControl
    {
        public RegularCareerWindowView regularCareerWindowView = new RegularCareerWindowView();
    }

    public class RegularCareerWindowView
    {
        public LocalizedText title2;
    }

    /// <summary>A label showing its key in the Text beside it.</summary>
    public class LocalizedText : MonoBehaviour
    {
        public string key;

        public void Refresh()
        {
            GetComponent<UnityEngine.UI.Text>().text = key;
        }
    }
}

public enum AMPWFAchievementType
{
    FacebookLogin,
    InvitedFriends,
    PlayInvitedGame,
    PlayWithYourself,
    RandomBattlesOpened,
    RoundsPlayedWithFriends,
    RoundsWon
}

/// <summary>The framework's singleton access: the component, created on first use and kept across scene loads.</summary>
public static class AMPWFSingleton<T> where T : MonoBehaviour
{
    public static T Instance
    {
        get { return SingletonAuto<T>.Me; }
    }
}

public static class AMPWFHandler
{
    public delegate void PlayChallengeHandler(bool isChallenged, string primaryData, byte[] additionalData, float? score, string opponentName, Sprite profilePicture);

    public static event Action AMPWFInitializedEvent;
    public static event Action<int> RewardEvent;
    public static event Action<AMPWFAchievementType, int> AchievementEvent;
    public static event Action DisableTouchesInGame;
    public static event Action EnableTouchesInGame;
    public static event Action CloseLeaderboardChasingLikeRankingEvent;
    public static event Action<string> ShoppingDataUpdated;
    public static event Action LoggedOut;
    public static event Action LoggedIn;

    public static void StartAMPWFManager(PlayChallengeHandler playChallenge, Action backFromBattleScreen)
    {
        Debug.Log("[AMPWF] started (offline)");
    }

    public static void ShowChallengeScreen(AMPWF.ChallengeRankingType rankingType, string mode)
    {
        Debug.Log("[AMPWF] challenge screen shown: " + rankingType + " " + (mode ?? "classic"));
        AMPWFSingleton<AMPWF.ScreenControl>.Instance.Show();
    }

    public static void ReportScore(float score, string primaryData, byte[] additionalData, string opponentName, string mode)
    {
        Debug.Log("[AMPWF] score " + score + " reported (" + (mode ?? "classic") + ")");
    }

    public static void ReportAdditiveHighscore(float score)
    {
        Debug.Log("[AMPWF] additive score " + score + " reported");
    }

    internal static void RaiseScreenClosed()
    {
        if (CloseLeaderboardChasingLikeRankingEvent != null) CloseLeaderboardChasingLikeRankingEvent();
    }
}
