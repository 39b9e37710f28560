using UnityEngine;
using IxlaVel.Gaming.Engine;

/// <summary>
/// The settings menu, on the "Settings" layer. "HideSettingMenu" only hides it (the language menu
/// and the challenge screen take over the layer); "CloseSettingMenu" hides it and returns to the
/// layer it was opened from.
/// </summary>
public class SettingMenu : MonoBehaviour {

	public static SettingMenu ins = null;

	public GameObject content;
	public GameObject RemoveAdsButton;
	/// <summary>
	/// The coin offers on the like and follow buttons, shown until the reward is granted.
	/// </summary>
	public GameObject FBBribe;
	public GameObject TwitterBribe;

	public string layerToExit = "MainMenu";
	private Menus lastMenu;

	void Awake () {
		ins = this;
	}

	void Start () {
		SingletonAuto<NotificationCentre>.Me.AddObserver (this, "ShowSettingMenu");
		SingletonAuto<NotificationCentre>.Me.AddObserver (this, "HideSettingMenu");
		SingletonAuto<NotificationCentre>.Me.AddObserver (this, "CloseSettingMenu");
		SingletonAuto<NotificationCentre>.Me.AddObserver (this, "AdsChange");
		SingletonAuto<NotificationCentre>.Me.AddObserver (this, "SetFBBribe");
		SingletonAuto<NotificationCentre>.Me.AddObserver (this, "SetTwitterBribe");
		content.SetActive (false);
	}

	void OnDestroy () {
		SingletonAuto<NotificationCentre>.Me.RemoveObserver (this, "ShowSettingMenu");
		SingletonAuto<NotificationCentre>.Me.RemoveObserver (this, "HideSettingMenu");
		SingletonAuto<NotificationCentre>.Me.RemoveObserver (this, "CloseSettingMenu");
		SingletonAuto<NotificationCentre>.Me.RemoveObserver (this, "AdsChange");
		SingletonAuto<NotificationCentre>.Me.RemoveObserver (this, "SetFBBribe");
		SingletonAuto<NotificationCentre>.Me.RemoveObserver (this, "SetTwitterBribe");
	}

	/// <summary>
	/// The layer to return to is taken only from a real layer, not from "Wait" or "Settings", so
	/// coming back from the language menu or the challenge screen keeps the first one.
	/// </summary>
	public void ShowSettingMenu (ButtonEventArgs args) {
		if (!GameEngine.CurrentLayer.Equals ("Wait") && !GameEngine.CurrentLayer.Equals ("Settings")) {
			layerToExit = GameEngine.CurrentLayer;
			lastMenu = Singleton<GUtility>.Me.CurMenu;
		}
		content.SetActive (true);
		foreach (GarviZoTranslator.TextTranslator tt in content.GetComponentsInChildren<GarviZoTranslator.TextTranslator> ()) {
			tt.Refresh ();
		}
		AdsChange ();
		SetFBBribe ();
		SetTwitterBribe ();
		Singleton<GUtility>.Me.CurMenu = Menus.Settings;
		GameEngine.CurrentLayer = "Settings";
	}

	public void HideSettingMenu (ButtonEventArgs args) {
		content.SetActive (false);
	}

	public void CloseSettingMenu (ButtonEventArgs args) {
		content.SetActive (false);
		Singleton<GUtility>.Me.CurMenu = lastMenu;
		GameEngine.CurrentLayer = layerToExit;
	}

	public void AdsChange () {
		RemoveAdsButton.SetActive (!Singleton<GUtility>.Me.PProgress.IsRemoveAds);
	}

	public void SetFBBribe () {
		FBBribe.SetActive (!Singleton<GUtility>.Me.PProgress.IsAppLikedOnFacebook);
	}

	public void SetTwitterBribe () {
		TwitterBribe.SetActive (!Singleton<GUtility>.Me.PProgress.IsAppFollowedOnTwitter);
	}
}
