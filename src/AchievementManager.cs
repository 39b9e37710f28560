/*
 * Records achievement unlocks and shows a banner for them. FetchStatus loads each achievement's
 * unlocked flag from PlayerPrefs. CheckAchievement collects the IDs that a score or combination
 * qualifies for in the given mode. FindReportAchievement reports each ID not yet unlocked to the
 * plugin, marks and saves it, and stores its message. The field msg links reporting to display, so
 * ShowMessage has nothing to show until a report has set it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using IxlaVel.Gaming.Engine;

public class AchievementManager : Singleton<AchievementManager>
{
    string msg = string.Empty;

    [SerializeField]
    TextMesh AchievementMsg;

    void Awake()
    {

        // Makes this component the instance reached through Me as soon as the object wakes.
        Me = this;
    }

    public void FetchStatus()
    {
        foreach (Achievement achi in Singleton<GUtility>.Me.Achievements)
        {
            // A stored 1 means unlocked; a missing key reads as 0, so the achievement counts as
            // locked.
            achi.IsAchieved = PlayerPrefs.GetInt(achi.PrefKey , 0) == 1;
        }
    }

    List<string> achivements;

    List<Achievement> tmp;

    public void CheckAchievement(int score, AchievementType AType, GameModes mode)
    {
        achivements = new List<string>();
        string achID = string.Empty;

        switch (AType)
        {
            case AchievementType.Score:
                // Score achievements act as thresholds: a score of 1200 in a mode with 500 and
                // 1000 entries adds both IDs, found from the last entry down.
                for (int i = Singleton<GUtility>.Me.Achievements.Count - 1; i >= 0; i--)
                {
                    if (score >= Singleton<GUtility>.Me.Achievements[i].AchiValue
                        && Singleton<GUtility>.Me.Achievements[i].AType == AType
                        && Singleton<GUtility>.Me.Achievements[i].Mode.Equals(mode))
                    {
                        achID = Singleton<GUtility>.Me.Achievements[i].IOSID;
                        achivements.Add(achID);
                    }
                }
                break;
            case AchievementType.Combination:
                // Combination achievements need the value to match exactly, not just be reached.
                for (int i = 0; i < Singleton<GUtility>.Me.Achievements.Count; i++)
                {
                    if (score == Singleton<GUtility>.Me.Achievements[i].AchiValue
                        && Singleton<GUtility>.Me.Achievements[i].AType == AType
                        && Singleton<GUtility>.Me.Achievements[i].Mode.Equals(mode))
                    {
                        achID = Singleton<GUtility>.Me.Achievements[i].IOSID;
                        achivements.Add(achID);
                    }
                }
                break;
            default:
                achID = string.Empty;
                break;
        }

        foreach (string achi in achivements)
        {
            // Empty IDs are skipped so nothing blank is reported.
            if (string.IsNullOrEmpty(achi))
            {
                continue;
            }

            FindReportAchievement(achi);
        }     

    }

    public void FindReportAchievement(string achID)
    {
        Achievement achi = null;
        // Searches the saved progress list from the end; an ID not found there returns without
        // reporting.
        for (int i = Singleton<GUtility>.Me.PProgress.Achievements.Count - 1; i >= 0; i--)
        {
            if (Singleton<GUtility>.Me.PProgress.Achievements[i].IOSID.Equals(achID))
            {
                achi = Singleton<GUtility>.Me.PProgress.Achievements[i];
                break;
            }
        }

        if (achi == null)
        {          
            return;
        }

        // Skips achievements already unlocked, so checking again reports nothing twice.
        if (achi.IsAchieved)
        {
            return;
        }

        // Report the Achievement to Plugin
        PluginManager.ReportAchievement(achID, 100.0f);

        achi.AchievedTime = System.DateTime.UtcNow;
        achi.IsAchieved = true;
        PlayerPrefs.SetInt(achi.PrefKey, 1);
        // Only the message of the most recent unlock is kept for ShowMessage.
        msg = achi.Message;

        Singleton<GUtility>.Me.SavePProgres(false);
    }

    private void ReportAchievement(string achievementID)
    {
        PlayGameServices.unlockAchievement(achievementID, true);
    }

    public void ShowMessage()
    {
        if (string.IsNullOrEmpty(msg))
        {
            return;
        }

        StartCoroutine("ShowAchievement", msg);
    }

    IEnumerator ShowAchievement(string msg)
    {
        AchievementMsg.text = msg;
        // Slides in to y 0 over half a second, stays 2.5 seconds, then slides back out to y 5.
        iTween.MoveTo(gameObject, iTween.Hash("y", 0, "time", 0.5f, "easeType", iTween.EaseType.easeInOutCubic));

        yield return StartCoroutine(GameEngine.Wait(2.5f));

        iTween.MoveTo(gameObject, iTween.Hash("y", 5, "time", 0.5f, "easeType", iTween.EaseType.easeInOutCubic));
    }

}
