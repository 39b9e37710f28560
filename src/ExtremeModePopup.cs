using UnityEngine;

/// <summary>
/// Counts the classic rounds played until the player tries the extreme mode, in the manner of the
/// rate-me counter: the count is kept under "ExtremeModePopupState", and -1 stops it for good.
/// </summary>
public class ExtremeModePopup : MonoBehaviour {

	private static bool isLoaded = false;
	private static int state = 0;

	/// <summary>
	/// Read from the store on first use, so no scene object is needed for it.
	/// </summary>
	public static int ExtremeModePopupState {
		get {
			if (!isLoaded) {
				state = AppleTVPrefs.GetInt ("ExtremeModePopupState", 0);
				isLoaded = true;
			}
			return state;
		}
		set {
			state = value;
			isLoaded = true;
		}
	}

	public static void ReportClassicGame () {
		if (ExtremeModePopupState >= 0) {
			ExtremeModePopupState++;
			AppleTVPrefs.SetInt ("ExtremeModePopupState", ExtremeModePopupState);
		}
	}

	public static void ReportExtremeGame () {
		ExtremeModePopupState = -1;
		AppleTVPrefs.SetInt ("ExtremeModePopupState", ExtremeModePopupState);
	}
}
