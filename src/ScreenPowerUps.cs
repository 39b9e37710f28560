/*
 * Runs the end-of-game power-up offer, whose refusal starts the board's game over with
 * GameOverReason.BoardFill. ShowScreen animates the content in and then sets the "EndGamePowerUps"
 * layer. isScreenPowerUpActivated is true from the start of a show until NoThanksPowerUps or
 * DeactivatedScreen clears it, and ShowScreenIfActivated reopens the screen only in that state.
 * Start hides the screen right away.
 */
using GarviZoTranslator;
using IxlaVel.Gaming.Engine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScreenPowerUps : Singleton<ScreenPowerUps>
{
	public TextTranslator TitleTT;

	public TextTranslator MessageTT;

	public TextTranslator UndoTT;

	public TextTranslator RemoveCellTT;

	public TextTranslator NoThanksTT;

	public TextMesh RemoveCellNumberTM;

	public TextMesh RemoveCellTM;

	public TextMesh CoinsTM;

	public bool isScreenPowerUpActivated = false;

	public GameObject Content;

	public bool isShowed;

	public bool ScreenPowerUpActivated
	{
		get
		{
			return isScreenPowerUpActivated;
		}
	}

	private void Awake()
	{
		Singleton<ScreenPowerUps>.Me = this;
	}

	private void OnDestroy()
	{
		SingletonAuto<NotificationCentre>.Me.RemoveObserver(this, "NoThanksPowerUpsButton");
	}

	private void Start()
	{
		SingletonAuto<NotificationCentre>.Me.AddObserver(this, "NoThanksPowerUpsButton");
		// Hides the screen on start, so the content begins scaled down.
		DeactivatedScreen();
	}

	public void NoThanksPowerUpsButton()
	{
		NoThanksPowerUps();
	}

	public void NoThanksPowerUps()
	{
		HideScreen();
		isScreenPowerUpActivated = false;
		StartCoroutine(Singleton<BoardBehaviour>.Me.GameOver(true, GameOverReason.BoardFill));
	}

	public void DeactivatedScreen()
	{
		HideScreen();
		isScreenPowerUpActivated = false;
	}

	public void HideScreen()
	{
		// Only the scale changes; the object stays active, and z stays at 1.
		bTween.instance.ScaleTo(Content.transform, new Vector3(0f, 0f, 1f), 0.2f, bTween.eLoopType.None, Ease.EaseOutBack, true);
		isShowed = false;
	}

	public void ShowScreenIfActivated()
	{
		if (ScreenPowerUpActivated)
		{
			ShowScreen();
		}
	}

	public void ShowScreen()
	{
		StartCoroutine(ShowScreenCoro());
	}

	/// <summary>
	/// Returns early in multiplayer, after game over, or while the screen is already showing, and
	/// each early exit leaves all flags unchanged.
	/// </summary>
	private IEnumerator ShowScreenCoro()
	{
		if (Singleton<GUtility>.Me.CurEMode.IsMultiplyer)
		{
			yield break;
		}
		if (Singleton<GUtility>.Me.GameStatus.Equals(GamePlayState.Gameover))
		{
			yield break;
		}
		if (isShowed)
		{
			yield break;
		}
		isScreenPowerUpActivated = true;
		Singleton<MenuOptions>.Me.InRegularMenu();
		BoardBehaviour.SetLayerOnAll(Content, LayerMask.NameToLayer("NoRender"));
		isShowed = true;
		Singleton<GUtility>.Me.ScaleObjTo_1_1_1_forLang(new List<GameObject>
		{
			Content
		});
		Content.SetActive(true);
		TitleTT.Refresh();
		MessageTT.Refresh();
		UndoTT.Refresh();
		RemoveCellTT.Refresh();
		NoThanksTT.Refresh();
		CoinsTM.text = Singleton<GUtility>.Me.PProgress.Coins + string.Empty;
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		Singleton<GUtility>.Me.ScaleObjTo_0_0_1_forLang(new List<GameObject>
		{
			Content
		});
		BoardBehaviour.SetLayerOnAll(Content, LayerMask.NameToLayer("UI"));
		// Removes the letter x in either case from the count label, so "x3" becomes "3".
		if (RemoveCellTM.text.ToLower().Contains("x"))
		{
			RemoveCellTM.text = RemoveCellTM.text.Replace("x", string.Empty);
			RemoveCellTM.text = RemoveCellTM.text.Replace("X", string.Empty);
		}
		bTween.instance.ScaleTo(Content.transform, new Vector3(1f, 1f, 1f), 0.2f, bTween.eLoopType.None, Ease.EaseOutBack, true);
		// The layer switches after 0.34 s, by which time the 0.2 s scale tween has finished.
		yield return StartCoroutine(GameEngine.Wait(0.34f));
		GameEngine.CurrentLayer = "EndGamePowerUps";
	}
}
