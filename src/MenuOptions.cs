using UnityEngine;

/// <summary>
/// The in-game menu of the "GamePlay_" scenes: the regular buttons shown during a round, hidden
/// when the round ends. "ChangeMode" switches to the mode whose index is its data.
/// </summary>
public class MenuOptions : Singleton<MenuOptions> {

	public GameObject Content;
	/// <summary>
	/// Shown on the extreme mode's button while that mode is locked.
	/// </summary>
	public GameObject ExtremeLockIcon;

	void Start () {
		SingletonAuto<NotificationCentre>.Me.AddObserver (this, "ChangeMode");
		SingletonAuto<NotificationCentre>.Me.AddObserver (this, "OutAllGPMenu");
		SingletonAuto<NotificationCentre>.Me.AddObserver (this, "SetExtremeLockIcon");
		SetExtremeLockIcon ();
	}

	void OnDestroy () {
		SingletonAuto<NotificationCentre>.Me.RemoveObserver (this, "ChangeMode");
		SingletonAuto<NotificationCentre>.Me.RemoveObserver (this, "OutAllGPMenu");
		SingletonAuto<NotificationCentre>.Me.RemoveObserver (this, "SetExtremeLockIcon");
	}

	public void InRegularMenu () {
		Content.SetActive (true);
	}

	public void OutAllGPMenu () {
		Content.SetActive (false);
	}

	public void ChangeMode (ButtonEventArgs args) {
		Singleton<GUtility>.Me.StartGame (args);
	}

	public void SetExtremeLockIcon () {
		ExtremeLockIcon.SetActive (!ModeManager.IsExtremeModeUnlocked);
	}
}
