/*
 * Shows the extreme-mode unlock offer and keeps its coin label current. On the player's choice it
 * pays with coins, requests an ad or closes, then returns to the layer named by layerToExit. Start
 * registers five notification handlers and polls UpdateCoins every 0.25 s, and ShowScreen runs
 * ShowScreenCoro, which disables input and takes over the current layer. Paying sets
 * ModeManager.IsExtremeTemporaryUnlocked and, like VideoWatched, either starts extreme mode from
 * the main menu or posts "ChangeMode" with argument "1" in play or game over. The no-thanks and
 * coin paths close the screen through HideUnlockExtremeModeScreen, which re-enables input 0.15 s
 * later.
 */
using GarviZoTranslator;
using IxlaVel.Gaming.Engine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScreenExtremeMode : MonoBehaviour
{
	public static ScreenExtremeMode Me = null;

	/// <summary>
	/// Activated during layout, then kept visible only when IsVideoCoinsAvail returns true.
	/// </summary>
	public GameObject videoButton;

	public TextTranslator titleGT;

	public TextTranslator messageGT;

	public TextTranslator unlock1GT;

	public TextTranslator unlock2GT;

	public TextTranslator noThanksGT;

	public TextMesh coinsTM;

	public TextMesh unlockCoinsTM;

	public GameObject content;

	[HideInInspector]
	public bool isShowed;

	public static bool isScreenExtremeModeActivated = false;

	/// <summary>
	/// Layer to return to on close; ShowScreen replaces it only when it is given a non-empty name.
	/// </summary>
	public string layerToExit = "MainMenu";

	private void Awake()
	{
		Me = this;
	}

	private void Start()
	{
		SingletonAuto<NotificationCentre>.Me.AddObserver(this, "NoThanksExtremeModeScreen");
		SingletonAuto<NotificationCentre>.Me.AddObserver(this, "ExtremeModeScreenUseCoins");
		SingletonAuto<NotificationCentre>.Me.AddObserver(this, "ExtremeModeScreenVideo");
		SingletonAuto<NotificationCentre>.Me.AddObserver(this, "HideUnlockExtremeModeScreen");
		SingletonAuto<NotificationCentre>.Me.AddObserver(this, "ShowUnlockExtremeModeScreen");
		InvokeRepeating("UpdateCoins", 0f, 0.25f);
	}

	private void OnEnable()
	{
		UpdateCoins();
	}

	/// <summary>
	/// Runs on the 0.25 s repeat from Start and on enable, so the label follows coin changes made
	/// elsewhere while the screen is open.
	/// </summary>
	private void UpdateCoins()
	{
		coinsTM.text = "<color=#23B72D></color>" + Singleton<GUtility>.Me.PProgress.Coins;
	}

	private void OnDestroy()
	{
		SingletonAuto<NotificationCentre>.Me.RemoveObserver(this, "NoThanksExtremeModeScreen");
		SingletonAuto<NotificationCentre>.Me.RemoveObserver(this, "ExtremeModeScreenUseCoins");
		SingletonAuto<NotificationCentre>.Me.RemoveObserver(this, "ExtremeModeScreenVideo");
		SingletonAuto<NotificationCentre>.Me.RemoveObserver(this, "HideUnlockExtremeModeScreen");
		SingletonAuto<NotificationCentre>.Me.RemoveObserver(this, "ShowUnlockExtremeModeScreen");
	}

	/// <summary>
	/// Hides the screen first, refreshes the mode locks, then restores the exit layer. The
	/// "MainMenu" branch acts only when that layer is not already current. StopAllCoroutines ends a
	/// show still running, so its layer loop cannot put "UnlockExtreme" back.
	/// </summary>
	public void NoThanksExtremeModeScreen(ButtonEventArgs args)
	{
		HideUnlockExtremeModeScreen(0f);
		if (ModeChooser.instance != null)
		{
			ModeChooser.instance.UpdateLocks();
		}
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
		StopAllCoroutines();
	}

	/// <summary>
	/// Refreshes the locks and moves to the exit layer, starting extreme mode through ModeChooser
	/// in the main-menu case and posting "ChangeMode" with "1" otherwise. The screen is not hidden
	/// and input is not re-enabled here.
	/// </summary>
	public void VideoWatched()
	{
		if (ModeChooser.instance != null)
		{
			ModeChooser.instance.UpdateLocks();
		}
		if (layerToExit.Equals("MainMenu") && !GameEngine.CurrentLayer.Equals("MainMenu"))
		{
			GameEngine.CurrentLayer = "MainMenu";
			if (MainMenu.ins != null && !MainMenu.ins.isShowed)
			{
				SingletonAuto<NotificationCentre>.Me.PostNotification(this, "ShowMainMenu");
			}
			StartCoroutine(ModeChooser.instance.StartExtremeMode());
		}
		else if (layerToExit.Equals("Game Play"))
		{
			GameEngine.CurrentLayer = "Game Play";
			SingletonAuto<NotificationCentre>.Me.PostNotification(new Notification(this, "ChangeMode", new ButtonEventArgs(this, "1", gameObject)));
		}
		else if (layerToExit.Equals("Game Over"))
		{
			GameEngine.CurrentLayer = "Game Over";
			SingletonAuto<NotificationCentre>.Me.PostNotification(new Notification(this, "ChangeMode", new ButtonEventArgs(this, "1", gameObject)));
		}
	}

	/// <summary>
	/// When coins fall short, the not-enough-coins alert is raised with the alert type cleared
	/// during the call, then InAppWindow and the UnlockExtreme store origin are set, and nothing is
	/// spent. Otherwise the cost is deducted, for example 500 coins minus a cost of 300 leaves 200,
	/// and progress is synced and saved before the temporary unlock is set.
	/// </summary>
	public void ExtremeModeScreenUseCoins(ButtonEventArgs args)
	{
		if (Singleton<GUtility>.Me.PProgress.Coins < ModeManager.Me.CoinsToUnlockExtreme)
		{
			Singleton<GUtility>.Me.Alert = AlertType.None;
			Singleton<GUtility>.Me.NotEnoughCoin("continueGame");
			Singleton<GUtility>.Me.Alert = AlertType.InAppWindow;
			Singleton<GUtility>.Me.StoreVia = StoreOrigan.UnlockExtreme;
		}
		else
		{
			Singleton<GUtility>.Me.PProgress.Coins -= ModeManager.Me.CoinsToUnlockExtreme;
			Singleton<GUtility>.Me.SetDataToiCould();
			Singleton<GUtility>.Me.SavePProgres(false);
			ModeManager.IsExtremeTemporaryUnlocked = true;
			if (ModeChooser.instance != null)
			{
				ModeChooser.instance.UpdateLocks();
			}
			HideUnlockExtremeModeScreen(0f);
			// Stops only the show coroutine started by name in ShowScreen, so its layer loop
			// cannot restore "UnlockExtreme".
			StopCoroutine("ShowScreenCoro");
			if (layerToExit.Equals("MainMenu") && !GameEngine.CurrentLayer.Equals("MainMenu"))
			{
				GameEngine.CurrentLayer = "MainMenu";
				if (MainMenu.ins != null && !MainMenu.ins.isShowed)
				{
					SingletonAuto<NotificationCentre>.Me.PostNotification(this, "ShowMainMenu");
				}
				StartCoroutine(ModeChooser.instance.StartExtremeMode());
			}
			else if (layerToExit.Equals("Game Play"))
			{
				GameEngine.CurrentLayer = "Game Play";
				SingletonAuto<NotificationCentre>.Me.PostNotification(new Notification(this, "ChangeMode", new ButtonEventArgs(this, "1", gameObject)));
			}
			else if (layerToExit.Equals("Game Over"))
			{
				SingletonAuto<NotificationCentre>.Me.PostNotification(new Notification(this, "ChangeMode", new ButtonEventArgs(this, "1", gameObject)));
				GameEngine.CurrentLayer = "Game Over";
			}
		}
	}

	/// <summary>
	/// Only requests the ad; nothing here changes locks, layers or visibility.
	/// </summary>
	public void ExtremeModeScreenVideo(ButtonEventArgs args)
	{
		Singleton<GUtility>.Me.ShowUnlockExtremeAd();
	}

	public void ShowUnlockExtremeModeScreen(ButtonEventArgs args)
	{
		ShowScreen();
	}

	public void ShowScreen(string layerToRet = "")
	{
		if (!string.IsNullOrEmpty(layerToRet))
		{
			layerToExit = layerToRet;
		}
		// Started by name so ExtremeModeScreenUseCoins can stop it with
		// StopCoroutine("ShowScreenCoro").
		StartCoroutine("ShowScreenCoro");
	}

	/// <summary>
	/// Lays the content out on the "NoRender" layer at full scale for two frames while the texts
	/// refresh, then shrinks it, moves it to "UI", sets the video button and tweens the content in
	/// before taking over the current layer.
	/// </summary>
	private IEnumerator ShowScreenCoro()
	{
		UpdateCoins();
		InputHandler.inputsEnabled = false;
		isShowed = true;
		videoButton.gameObject.SetActive(true);
		BoardBehaviour.SetLayerOnAll(content, LayerMask.NameToLayer("NoRender"));
		Singleton<GUtility>.Me.ScaleObjTo_1_1_1_forLang(new List<GameObject>
		{
			content
		});
		content.SetActive(true);
		titleGT.Refresh();
		unlock1GT.Refresh();
		unlock2GT.Refresh();
		noThanksGT.Refresh();
		// The score required to unlock is passed to the message translator as text.
		messageGT.Refresh(ModeManager.Me.ScoreToUnlockExtreme + string.Empty);
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		Singleton<GUtility>.Me.ScaleObjTo_0_0_1_forLang(new List<GameObject>
		{
			content
		});
		BoardBehaviour.SetLayerOnAll(content, LayerMask.NameToLayer("UI"));
		if (Singleton<GUtility>.Me.IsVideoCoinsAvail())
		{
			videoButton.gameObject.SetActive(true);
		}
		else
		{
			videoButton.gameObject.SetActive(false);
		}
		bTween.instance.ScaleTo(content.transform, new Vector3(1f, 1f, 1f), 0.2f, bTween.eLoopType.None, Ease.EaseOutBack, true);
		yield return StartCoroutine(GameEngine.Wait(0.2f));
		Singleton<GUtility>.Me.LastLayer = GameEngine.CurrentLayer;
		GameEngine.CurrentLayer = "UnlockExtreme";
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
				GameEngine.CurrentLayer = "UnlockExtreme";
			}
		}
	}

	public void HideUnlockExtremeModeScreen(ButtonEventArgs args)
	{
		HideUnlockExtremeModeScreen(0f);
	}

	/// <summary>
	/// Scales the content to zero and re-enables input after 0.15 s through Invoke by method name;
	/// the current layer is not changed here.
	/// </summary>
	public void HideUnlockExtremeModeScreen(float inputDelay = 0f)
	{
		bTween.instance.ScaleTo(content.transform, new Vector3(0f, 0f, 0f), 0.2f, bTween.eLoopType.None, Ease.EaseOutBack, true);
		isShowed = false;
		Invoke("ActivateInputs", 0.15f);
	}

	private void ActivateInputs()
	{
		InputHandler.inputsEnabled = true;
	}
}
