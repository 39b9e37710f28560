using UnityEngine;

public class ModeManager : MonoBehaviour {

	public static ModeManager Me = null;
	
	public static bool IsExtremePersistentUnlocked = false;
	public static bool IsExtremeTemporaryUnlocked = false;
	
	void Awake () {
		Me = this;
		DontDestroyOnLoad(this.gameObject);
	}
	
	/// <summary>
	/// Read from remote configuration each time it is accessed; a missing or non-numeric value
	/// falls back to 10000.
	/// </summary>
	public int ScoreToUnlockExtreme {
		get {
			string configuration = GUtility.Me.GetAidemRemoteParameter("GAME_SCORE_TO_UNLOCK_EXTREME");
			
			if (!string.IsNullOrEmpty (configuration)) {
				
				int val;
				if (!int.TryParse (configuration, out val)) {
					val = 10000;
				}
				return val;
				
			} else {
				return 10000;
			}
		}
	}
	
	/// <summary>
	/// Same fallback rule as the score threshold, with a default of 300.
	/// </summary>
	public int CoinsToUnlockExtreme {
		get {
			string configuration = GUtility.Me.GetAidemRemoteParameter("GAME_COINS_TO_UNLOCK_EXTREME");
			
			if (!string.IsNullOrEmpty (configuration)) {
				int val;
				if (!int.TryParse (configuration, out val)) {
					val = 300;
				}
				
				return val;
				
			} else {
				return 300;
			}
		}
	}
	
	public static bool IsExtremeModeUnlocked {
		get {
			return IsExtremePersistentUnlocked || IsExtremeTemporaryUnlocked;	
		}
	}



	/// <summary>
	/// Unlocks for good when the score reaches the threshold and the mode is not already unlocked
	/// for good; a temporary unlock does not stop the persistent save.
	/// </summary>
	public void UnlockExtremeMode (int score) {
		
		// first check if its already
		
		if (ScoreToUnlockExtreme <= score) {
			if(!IsExtremePersistentUnlocked) {
				IsExtremePersistentUnlocked = true;
				
				AppleTVPrefs.SetInt ("ExtremeModeUnlocked", 5);
			}
		}
	}
}
