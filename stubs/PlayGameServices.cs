// Stand-in for the third-party Google Play games plugin (PlayGameServices), written for this project's scripts.
using UnityEngine;

public static class PlayGameServices
{
    public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
    {
        Debug.Log("[PlayGameServices] achievement unlocked: " + achievementId);
    }
}
