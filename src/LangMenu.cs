/*
 * Runs the language picker. ShowLangMenu hides the settings menu, fades in and pops up the picker
 * with freshly translated labels. ChangeLang applies the tapped language, saves it, swaps the flag
 * sprite and closes back to settings. Hiding stores the current layer as the last menu, and
 * closing then marks "Localization" as the last layer before reopening settings.
 */
using UnityEngine;
using System.Collections;
using IxlaVel.Gaming.Engine;
using System.Collections.Generic;

public class LangMenu : MonoBehaviour {
	#region Variable declaration
	GarviZoTranslator.TextTranslator[] LangMenuTTrans;
	public SpriteRenderer LangFlag;
	public GameObject LangMenuParentObj;
	public List<GameObject> PumpObjects;
	#endregion

	void Awake () {
		SingletonAuto<NotificationCentre>.Me.AddObserver (this, "ShowLangMenu");
		SingletonAuto<NotificationCentre>.Me.AddObserver (this, "CloseLangMenu");
		SingletonAuto<NotificationCentre>.Me.AddObserver (this, "HideLangMenu");
		SingletonAuto<NotificationCentre>.Me.AddObserver (this, "ChangeLang");
	}

	public void ChangeLang (ButtonEventArgs args) {
		// The tapped button's object name serves as the language name for both translators, so it
		// must match a language they know.
		string langName = args.Container.name;
		GarviZoTranslator.Translator.UseLanguage (langName);
		Translator.UseLanguage (langName);
		Singleton<GUtility>.Me.SavePProgres ();

		ChangeFlag ();
		StartCoroutine (CloseLangMenu (new ButtonEventArgs ()));
	}

	public void ChangeFlag () {
		// Flag sprites are loaded from Resources under LangFlag by language name. Resources.Load
		// returns null when none exists, which leaves the flag with no sprite.
		string val = "LangFlag/" + GarviZoTranslator.Translator.usedLanguage;

		Sprite sprite = Resources.Load <Sprite> (val);
		LangFlag.sprite = sprite;
	}

	public IEnumerator ShowLangMenu (ButtonEventArgs args) {
		SingletonAuto<NotificationCentre>.Me.PostNotification (new Notification (this, "HideSettingMenu", new ButtonEventArgs ()));
		yield return StartCoroutine (GameEngine.Wait (0.09f));
		Singleton<GUtility>.Me.FadeInFakeTint (0.05f);
		yield return StartCoroutine (GameEngine.Wait (0.09f));
		Singleton<GUtility>.Me.ScaleObjTo_1_1_1_forLang (PumpObjects);
		LangMenuParentObj.SetActive (true);

		// Translators are collected only after the parent is activated, because
		// GetComponentsInChildren skips inactive objects by default.
		LangMenuTTrans = LangMenuParentObj.transform.GetComponentsInChildren <GarviZoTranslator.TextTranslator> ();
		foreach (GarviZoTranslator.TextTranslator tt in LangMenuTTrans) {
			tt.Refresh ();
		}

		yield return new WaitForEndOfFrame ();
		yield return StartCoroutine (GameEngine.Wait (0.1f));
		// Scaled to zero so the punch-in grows them from nothing.
		Singleton<GUtility>.Me.ScaleObjTo_0_0_1_forLang (PumpObjects);
		Singleton<GUtility>.Me.FadeOutFakeTint (0.05f);
		yield return StartCoroutine (GameEngine.Wait (0.09f));
		GameEngine.CurrentLayer = "Localization";
		Singleton<GUtility>.Me.CurMenu = Menus.Localizations;
		yield return StartCoroutine (Singleton<GUtility>.Me.PunchInObjects (PumpObjects, 1.0f, 0.25f));

		GameEngine.CurrentLayer = "Localization";
		Singleton<GUtility>.Me.OnScreenChange ("Localization", "Open");
		Singleton<GUtility>.Me.ShowBannerMenu ();
	}

	public IEnumerator HideLangMenu (ButtonEventArgs args) {
		// Records the layer shown before hiding so other menus can return to it.
		Singleton<GUtility>.Me.LastMenu = GameEngine.CurrentLayer;
		Singleton<GUtility>.Me.LastLayer = GameEngine.CurrentLayer;
		GameEngine.CurrentLayer = "Wait";
		yield return StartCoroutine (Singleton<GUtility>.Me.PunchOutObjects (PumpObjects));
		yield return StartCoroutine (GameEngine.Wait (0.2f));
		LangMenuParentObj.SetActive (false);
		Singleton<GUtility>.Me.ScaleObjTo_0_0_1_forLang (PumpObjects);
	}

	public IEnumerator CloseLangMenu (ButtonEventArgs args) {
		yield return StartCoroutine (HideLangMenu (args));
		Singleton<GUtility>.Me.LastLayer = "Localization";
		SingletonAuto<NotificationCentre>.Me.PostNotification (new Notification (this, "ShowSettingMenu", new ButtonEventArgs ()));
		Singleton<GUtility>.Me.OnScreenChange ("Localization", "Closed");
	}
}
