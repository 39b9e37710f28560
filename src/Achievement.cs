using System;

/// <summary>
/// One achievement goal. GUtility.Achievements holds the configured goals; the player's progress
/// keeps copies of them, which AchievementManager stamps once they are reached.
/// </summary>
[Serializable]
public class Achievement {
	public string IOSID;
	public string PrefKey;
	public bool IsAchieved;
	public int AchiValue;
	public AchievementType AType;
	public GameModes Mode;
	public DateTime AchievedTime;
	public string SwarmID;
	public string GPGID;
	public string Message;
	public string AnalyticValue;

	public Achievement Copy () {
		return (Achievement)MemberwiseClone ();
	}
}
