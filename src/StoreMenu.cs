using UnityEngine;
using System.Collections;
using IxlaVel.Gaming.Engine;

/// <summary>
/// The coin and remove-ads store, on the "Store" layer. "CloseStore" returns to the layer it was
/// opened from.
/// </summary>
public class StoreMenu : MonoBehaviour {

	public static StoreMenu ins = null;

	public const string Layer = "Store";

	public GameObject content;
	public GameObject RemoveAdsButton;

	public string layerToExit = "MainMenu";
	private Menus lastMenu;

	void Awake () {
		ins = this;
	}

	void Start () {
		SingletonAuto<NotificationCentre>.Me.AddObserver (this, "OpenStore");
		SingletonAuto<NotificationCentre>.Me.AddObserver (this, "CloseStore");
		SingletonAuto<NotificationCentre>.Me.AddObserver (this, "AdsChange");
		content.SetActive (false);
	}

	void OnDestroy () {
		SingletonAuto<NotificationCentre>.Me.RemoveObserver (this, "OpenStore");
		SingletonAuto<NotificationCentre>.Me.RemoveObserver (this, "CloseStore");
		SingletonAuto<NotificationCentre>.Me.RemoveObserver (this, "AdsChange");
	}

	/// <summary>
	/// The layer is taken after 0.2 s: when opened from a popup's Yes, PopUpClicked sets the
	/// popup's previous layer back after posting this.
	/// </summary>
	public IEnumerator OpenStore (ButtonEventArgs args) {
		content.SetActive (true);
		AdsChange ();
		yield return StartCoroutine (GameEngine.Wait (0.2f));
		if (!GameEngine.CurrentLayer.Equals ("Wait") && !GameEngine.CurrentLayer.Equals (Layer)) {
			layerToExit = GameEngine.CurrentLayer;
			lastMenu = Singleton<GUtility>.Me.CurMenu;
		}
		Singleton<GUtility>.Me.CurMenu = Menus.Store;
		GameEngine.CurrentLayer = Layer;
	}

	public void CloseStore (ButtonEventArgs args) {
		content.SetActive (false);
		Singleton<GUtility>.Me.CurMenu = lastMenu;
		GameEngine.CurrentLayer = layerToExit;
	}

	public void AdsChange () {
		RemoveAdsButton.SetActive (!Singleton<GUtility>.Me.PProgress.IsRemoveAds);
	}
}
