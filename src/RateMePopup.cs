/*
 * Counts highscores in persistent storage and shows a rate prompt, then restores the previous menu
 * and input layer when the player answers. ReportHighscore increments the counter, and
 * ShouldShowPopup compares it with a remotely configured threshold. ShowScreen runs
 * ShowScreenCoro, and the three answer handlers, reached through notifications registered in
 * Start, store a new counter value and run HideRateMePopupScreen, which ends in ActivateInputs. A
 * counter of -1 stops all counting, and ShouldShowPopup then stays false for any threshold of zero
 * or more.
 */
using GarviZoTranslator;
using IxlaVel.Gaming.Engine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RateMePopup : MonoBehaviour
{
	public static RateMePopup Me = null;

	public TextTranslator titleGT;

	public TextTranslator messageGT;

	public GameObject content;

	[HideInInspector]
	public bool isShowed;

	/// <summary>
	/// Menu that was current when the popup opened; it is restored when the popup hides.
	/// </summary>
	private Menus lastMenu;

	/// <summary>
	/// Loaded in Awake from "RateMePopupCounter"; 0 after "Not now", -1 after "Yes" or "Never".
	/// </summary>
	public static int actHighscores;

	/// <summary>
	/// Layer to return to on close; ShowScreen replaces it only when it is given a non-empty name.
	/// </summary>
	public string layerToExit = "MainMenu";

	/// <summary>
	/// Falls back to 2 when the remote value is missing, empty or not an integer: "3" gives 3,
	/// while "abc" gives 2.
	/// </summary>
	public int HighscorePerRateMe
	{
		get
		{
			string valvitixRemoteParameter = Singleton<GUtility>.Me.GetAidemRemoteParameter("GAME_RATE_ME_HIGHSCORE_RATIO");
			if (!string.IsNullOrEmpty(valvitixRemoteParameter))
			{
				if (!int.TryParse(valvitixRemoteParameter, out int result))
				{
					result = 2;
				}
				return result;
			}
			return 2;
		}
	}

	private void Awake()
	{
		Me = this;
		actHighscores = AppleTVPrefs.GetInt("RateMePopupCounter", 0);
	}

	private void Start()
	{
		SingletonAuto<NotificationCentre>.Me.AddObserver(this, "RateMePopupYes");
		SingletonAuto<NotificationCentre>.Me.AddObserver(this, "RateMePopupNotNow");
		SingletonAuto<NotificationCentre>.Me.AddObserver(this, "RateMePopupNever");
	}

	private void OnDestroy()
	{
		SingletonAuto<NotificationCentre>.Me.RemoveObserver(this, "RateMePopupYes");
		SingletonAuto<NotificationCentre>.Me.RemoveObserver(this, "RateMePopupNotNow");
		SingletonAuto<NotificationCentre>.Me.RemoveObserver(this, "RateMePopupNever");
	}

	/// <summary>
	/// The counter is saved on each increment, so the count survives restarts.
	/// </summary>
	public static void ReportHighscore()
	{
		if (actHighscores >= 0)
		{
			actHighscores++;
			AppleTVPrefs.SetInt("RateMePopupCounter", actHighscores);
		}
	}

	public bool ShouldShowPopup()
	{
		return actHighscores >= HighscorePerRateMe;
	}

	public void ShowRateMePopupScreen(ButtonEventArgs args)
	{
		ShowScreen();
	}

	public void ShowScreen(string layerToRet = "")
	{
		if (!string.IsNullOrEmpty(layerToRet))
		{
			layerToExit = layerToRet;
		}
		StartCoroutine("ShowScreenCoro");
	}

	/// <summary>
	/// Content is first put on the "NoRender" layer at full scale for two frames while the
	/// translated texts refresh. It is then shrunk, moved to "UI" and tweened to full size over 0.2
	/// s before the popup takes over the current layer.
	/// </summary>
	private IEnumerator ShowScreenCoro()
	{
		// Input stays off until ActivateInputs runs after the popup hides.
		InputHandler.inputsEnabled = false;
		isShowed = true;
		BoardBehaviour.SetLayerOnAll(content, LayerMask.NameToLayer("NoRender"));
		Singleton<GUtility>.Me.ScaleObjTo_1_1_1_forLang(new List<GameObject>
		{
			content
		});
		content.SetActive(true);
		lastMenu = Singleton<GUtility>.Me.CurMenu;
		Singleton<GUtility>.Me.CurMenu = Menus.RateMePopup;
		titleGT.Refresh();
		messageGT.Refresh();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		Singleton<GUtility>.Me.ScaleObjTo_0_0_1_forLang(new List<GameObject>
		{
			content
		});
		BoardBehaviour.SetLayerOnAll(content, LayerMask.NameToLayer("UI"));
		bTween.instance.ScaleTo(content.transform, new Vector3(1f, 1f, 1f), 0.2f, bTween.eLoopType.None, Ease.EaseOutBack, true);
		yield return StartCoroutine(GameEngine.Wait(0.2f));
		Singleton<GUtility>.Me.LastLayer = GameEngine.CurrentLayer;
		GameEngine.CurrentLayer = "RateMePopup";
		// For about one second (10 checks, 0.1 s apart), any switch of the current layer back to
		// "MainMenu" is undone.
		int counter = 10;
		while (true)
		{
			if (counter-- <= 0)
			{
				break;
			}
			yield return new WaitForSeconds(0.1f);
			if (GameEngine.CurrentLayer.Equals("MainMenu"))
			{
				GameEngine.CurrentLayer = "RateMePopup";
			}
		}
	}

	/// <summary>
	/// Saves -1 before opening the rating prompt. StopAllCoroutines cancels a show still in
	/// progress, so its layer loop cannot override the close.
	/// </summary>
	public void RateMePopupYes(ButtonEventArgs args)
	{
		actHighscores = -1;
		AppleTVPrefs.SetInt("RateMePopupCounter", actHighscores);
		PluginManager.ShowRateThisApp();
		StopAllCoroutines();
		StartCoroutine(HideRateMePopupScreen());
	}

	/// <summary>
	/// Resetting to 0 makes the prompt due again after HighscorePerRateMe more highscores.
	/// </summary>
	public void RateMePopupNotNow(ButtonEventArgs args)
	{
		actHighscores = 0;
		AppleTVPrefs.SetInt("RateMePopupCounter", actHighscores);
		StopAllCoroutines();
		StartCoroutine(HideRateMePopupScreen());
	}

	public void RateMePopupNever(ButtonEventArgs args)
	{
		actHighscores = -1;
		AppleTVPrefs.SetInt("RateMePopupCounter", actHighscores);
		StopAllCoroutines();
		StartCoroutine(HideRateMePopupScreen());
	}

	/// <summary>
	/// The real-time wait keeps the 0.5 s delay independent of Time.timeScale.
	/// </summary>
	public IEnumerator HideRateMePopupScreen()
	{
		bTween.instance.ScaleTo(content.transform, new Vector3(0f, 0f, 0f), 0.2f, bTween.eLoopType.None, Ease.EaseOutBack, true);
		isShowed = false;
		yield return new WaitForSecondsRealtime(0.5f);
		Singleton<GUtility>.Me.CurMenu = lastMenu;
		ActivateInputs();
	}

	/// <summary>
	/// The "MainMenu" branch acts only when that layer is not already current, and it requests the
	/// main menu only if the menu is not showing. For an unlisted exit layer the current layer is
	/// left unchanged, and input is re-enabled in every case.
	/// </summary>
	private void ActivateInputs()
	{
		if (layerToExit.Equals("MainMenu") && !GameEngine.CurrentLayer.Equals("MainMenu"))
		{
			GameEngine.CurrentLayer = "MainMenu";
			if (MainMenu.ins != null && !MainMenu.ins.isShowed)
			{
				SingletonAuto<NotificationCentre>.Me.PostNotification(this, "ShowMainMenu");
			}
		}
		else if (layerToExit.Equals("Game Play"))
		{
			GameEngine.CurrentLayer = "Game Play";
		}
		else if (layerToExit.Equals("Game Over"))
		{
			GameEngine.CurrentLayer = "Game Over";
			SingletonAuto<NotificationCentre>.Me.PostNotification(new Notification(this, "ShowGameOver", GameOverMenu.ins.lastData));
		}
		InputHandler.inputsEnabled = true;
	}
}
