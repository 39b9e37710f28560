using System;
using System.Collections.Generic;

/// <summary>
/// The player's saved progress, written as XML by GUtility.SavePProgres. A new instance is what a
/// new player starts with: no coins, still in the tutorial.
/// </summary>
[Serializable]
public class PlayerPrefrence {
	public int Coins;
	public List<Mode> Modes = new List<Mode> ();
	public List<Achievement> Achievements = new List<Achievement> ();
	/// <summary>
	/// A player still in the tutorial goes straight into mode 0 at launch.
	/// </summary>
	public bool IsTutorial = true;
	public float AppVersion;
	public bool IsRated;
	public bool IsNeverReview;
	public bool IsMute;
	public bool IsRemoveAds;
	public bool IsAppLikedOnFacebook;
	public bool IsAppFollowedOnTwitter;
	public bool IsReplayKitOn;
	public FBInfo MyFBInfo = new FBInfo ();
}
