using UnityEngine;
using IxlaVel.Gaming.Engine;

/// <summary>
/// The main menu of the "MainMenu" scene, shown when the scene starts and again on "ShowMainMenu".
/// The rate-me popup comes up with it once it is due.
/// </summary>
public class MainMenu : MonoBehaviour {

	public static MainMenu ins = null;

	public GameObject content;

	[HideInInspector]
	public bool isShowed = false;

	void Awake () {
		ins = this;
	}

	void Start () {
		SingletonAuto<NotificationCentre>.Me.AddObserver (this, "ShowMainMenu");
		ShowMainMenu ();
	}

	void OnDestroy () {
		SingletonAuto<NotificationCentre>.Me.RemoveObserver (this, "ShowMainMenu");
	}

	public void ShowMainMenu () {
		Singleton<GUtility>.Me.HideProgessDialog ();
		content.SetActive (true);
		// Texts are refreshed on every showing, so a language picked meanwhile applies.
		foreach (GarviZoTranslator.TextTranslator tt in content.GetComponentsInChildren<GarviZoTranslator.TextTranslator> ()) {
			tt.Refresh ();
		}
		isShowed = true;
		Singleton<GUtility>.Me.GameStatus = GamePlayState.MainMenu;
		Singleton<GUtility>.Me.CurMenu = Menus.MainMenu;
		GameEngine.CurrentLayer = "MainMenu";
		if (RateMePopup.Me != null && RateMePopup.Me.ShouldShowPopup ()) {
			RateMePopup.Me.ShowScreen ("MainMenu");
		}
	}
}
