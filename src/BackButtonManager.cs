using UnityEngine;

/// <summary>
/// Holds the back button while a screen is being built; the game over screen frees it once it is
/// shown. Created on first use.
/// </summary>
public class BackButtonManager : MonoBehaviour {

	public static BackButtonManager Instance {
		get {
			return SingletonAuto<BackButtonManager>.Me;
		}
	}

	[HideInInspector]
	public bool IsLocked = false;

	public void LockFree () {
		IsLocked = false;
	}
}
