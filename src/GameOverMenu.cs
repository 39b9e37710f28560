/*
 * Drives the end-of-game screen. ShowGameOver records the result, updates the stored best score
 * and its leaderboard reports, and tints the backdrop. It then runs BackToGameOver, the staged
 * reveal of titles, count-up scores and buttons, alongside CheckReward, the coin payout.
 * SetBestScore sets showBestScoreAnimation and both coroutines read it, so SetBestScore must run
 * first. HideGameOver shrinks the panels to zero scale so the next reveal can grow them again, and
 * ReplyGame hides the screen and resets per-game values before restarting the board, with
 * GameEngine.CurrentLayer moving through "Wait", "Game Over" or "Custom Popup".
 */
using UnityEngine;
using System.Collections;
using IxlaVel.Gaming.Engine;
using System.Collections.Generic;
using System;

public class GameOverMenu : MonoBehaviour {
	#region Variable declaration
	/// <summary>
	/// Static handle to the most recent instance, assigned in Awake.
	/// </summary>
	public static GameOverMenu ins = null;

	public TextMesh Coins;
	public GameObject GRRegular, GRMultiplayer, GameOverParentObj;
	/// <summary>
	/// Icons that UnregisterIcons switches back on; null entries are skipped.
	/// </summary>
	public GameObject[] PMIntraIcon;
	

	//Score Panel Objects
	[Space(20)] public GameObject BestScoreTitle;
	/// <summary>
	/// showBestScoreAnimation becomes true only when SetBestScore sees a new single-player best
	/// outside a hard reset. It selects the highlight colours and the best-score title, and
	/// HideGameOver clears it.
	/// </summary>
	bool shareBestScore = false, showBestScoreAnimation = false;
	int pointDif;

	[Space(20)] public GameObject Background, ShareButton;
	public SpriteRenderer ShareSprite, OuterBgSprite, InnerBgSprite;
	Vector3 pos = Vector3.zero;
	/// <summary>
	/// Scale bounds for the background sprites. SetBgScales lerps between each min and max, so only
	/// x grows (140 to 180 inner, 160 to 200 outer) while y stays fixed.
	/// </summary>
	Vector3 minInnerBG = new Vector3 (140, 140, 1);
	Vector3 maxInnerBG = new Vector3 (180, 140, 1);
	Vector3 minOuterBG = new Vector3 (160, 170, 1);
	Vector3 maxOuterBG = new Vector3 (200, 170, 1);

	//CoinEarnPanel Objects
	[Space(5)] public TextMesh Score, BestScore;
	public GameObject SPEarnCoinGroup;
	public TextMesh EarnedCoinTM;

	//Multiplayer Panel Objects
	[Space(10)] public GameObject MPButton, MoreGames, FreeCashButton;
	public TextMesh FreeCashText;

	//TextTranslator
	[Space(5)] public GarviZoTranslator.TextTranslator SPGameOverTitleTT, CurscoreTT, HighscoreTT, EarnedCoinTT, SPTitleTT, ShareScoreTT, SwitchToTT, ModeTT, MultiPlayerTT, GetTT, FreeTT, MoreGamesTT;
	public TextMesh CurscoreTM, HighscoreTM, SPTitleTM, ShareScoreTM, SwitchToTM, ModeTM, MultiPlayerTM, GetTM, FreeTM, MoreGamesTM;
	[Space(5)] public AudioClip HighscoreBeat;
	private AudioSource audio;

	//You Versus Opponent Panel Objects
	[Space(20)] public GameObject MeNameScoreGrp;
	public GameObject MeWinValueGrp;
	public TextMesh MeWinValue;
	public TextMesh MeName, MeScore;
	public MPUserFind MeImage;

	[Space(5)] public GameObject OpNameScoreGrp;
	public GameObject OpWinValueGrp;
	public TextMesh OpWinValue;
	public TextMesh OpName, OpScore;
	public MPUserFind OpImage;

	[Space(10)] public Button RestartButton;
	public GameObject GameResult;
	public TextMesh GameResultTM;
	public Color WinColor, LooseColor;

	//Reward Panel Objects
	[Space(10)] public GameObject RewardCoinGroup;
	public TextMesh CoinAwardText;
	public GameObject CoinMat;

	public GameObject VSObject;
	public Vector2 YPosVS;
	[Space(10)] public float GRPosX;
	[Space(10)] public TextMesh MWon;
	public TextMesh MLost;
	[Space(10)] public TextMesh MPPointsCurrent;

	//MP TextTranslator
	public GarviZoTranslator.TextTranslator CurMPPointTopTT, MPGameOverTitleTT, GameResultTT, StatTT, MatchWonTT, MatchLostTT;
	public TextMesh CurMPPointTopTM, GameOverTitleTM, StatTM, MatchWonTM, MatchLostTM;

	//Bet Coin Animation
	[Space(5)] public AudioClip BetCoinAward;

	/// <summary>
	/// Objects that pop in and out together; they sit at zero scale while hidden and are punched in
	/// during the reveal.
	/// </summary>
	[Space(20)] public List<GameObject> PunchInOutObjects;

	/// <summary>
	/// Result passed to the latest ShowGameOver call.
	/// </summary>
	public GameOverData lastData;
	/// <summary>
	/// Coins credited by the latest CheckReward, reset to zero at its start.
	/// </summary>
	int coinToAdd = 0;

	Color ttFadeTempColor;

	#endregion

	/// <summary>
	/// Registers for the notification names that match this class's handlers and caches the
	/// AudioSource used for the high-score sound.
	/// </summary>
	void Awake () {
		SingletonAuto<NotificationCentre>.Me.AddObserver (this, "HideGameOver");
		SingletonAuto<NotificationCentre>.Me.AddObserver (this, "BackToGameOver");
		SingletonAuto<NotificationCentre>.Me.AddObserver (this, "ShowGameOver");
		SingletonAuto<NotificationCentre>.Me.AddObserver (this, "ReplyGame");
		SingletonAuto<NotificationCentre>.Me.AddObserver (this, "CheckFBPage");
		SingletonAuto<NotificationCentre>.Me.AddObserver (this, "ShareScoreButton");
		SingletonAuto<NotificationCentre>.Me.AddObserver (this, "GoToHome");
		SingletonAuto<NotificationCentre>.Me.AddObserver (this, "GoToHomeMP");

		audio = GetComponent<AudioSource> ();

		ins = this;
	}

	#region Unity Callbacks
	// Use this for initialization
	void Start () {
		// Refreshes the coin counter four times a second. Unity finds the method by this name
		// string, so renaming UpdateCoins means changing this call too.
		InvokeRepeating ("UpdateCoins", 0f, 0.25f);
		Singleton<GUtility>.Me.ScaleObjTo_0_0_1_forLang (PunchInOutObjects);
	}

	// Update is called once per frame
	void Update () {
		// Applied every frame so a mute toggled elsewhere takes effect at once.
		audio.mute = Singleton<GUtility>.Me.PProgress.IsMute;
		if (GameEngine.IsSFXPaused) {
			audio.Pause ();
		}
	}
	#endregion

	void UpdateCoins () {
		// A rich-text colour tag wraps the plus sign; the total comes straight from saved
		// progress.
		Coins.text = "<color=#23B72D>+</color>" + Singleton<GUtility>.Me.PProgress.Coins;
	}

	public void ShareScoreButton (ButtonEventArgs args) {
		// Without a connection nothing is shared or logged.
		if (!Singleton<GUtility>.Me.ShowInternetConnection ())
			return;

		// Multiplayer shares this match's board score, truncated to int; single-player shares the
		// stored best for the current mode.
		if (Singleton<GUtility>.Me.CurEMode.IsMultiplyer) {
			ShareManager.Instance.Share ((int)Singleton<BoardBehaviour>.Me.MyScore);
		}
		else {
			ShareManager.Instance.Share (Singleton<GUtility>.Me.CurPMode.BestScore);
		}
		PluginManager.LogEvent ("click_share_button");
	}

	public void GoToHome (ButtonEventArgs args) {
		UnregisterIcons ();
	}

	public void GoToHomeMP (ButtonEventArgs args) {
		UnregisterIcons ();
	}

	/// <summary>
	/// Puts input on the "Wait" layer, clears the texts and the best-score state, and shrinks every
	/// panel to zero so BackToGameOver and the punch-in can grow them from nothing next time.
	/// </summary>
	public void HideGameOver () {
		GameEngine.CurrentLayer = "Wait";
		showBestScoreAnimation = false;

		BestScoreTitle.SetActive (false);
		Background.SetActive (false);

		Score.text = string.Empty;
		EarnedCoinTM.text = string.Empty;
		Coins.text = string.Empty;

		UnregisterIcons ();

		StartCoroutine (Singleton<GUtility>.Me.PunchOutObjects (PunchInOutObjects, 0f, 0.1f, 0f));

		GameResult.transform.localScale = new Vector3 (0,0,1);
		RewardCoinGroup.transform.localScale = new Vector3 (0,0,1);
		SPEarnCoinGroup.transform.localScale = new Vector3 (0,0,1);
		ShareButton.transform.localScale = new Vector3 (0,0,1);
		iTween.ScaleTo (SPEarnCoinGroup, iTween.Hash ("x", 0f, "y", 0f, "time", 0.5f, "isLocal", true, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutBounce));
		GameOverParentObj.SetActive (false);
		Singleton<GUtility>.Me.ScaleObjTo_0_0_1_forLang (PunchInOutObjects);
	}

	/// <summary>
	/// isSecond marks a return to a screen that was already shown. In that case it reveals
	/// GameResult instead of the bet reward and sets the input layer itself; a first showing leaves
	/// the layer to ShowGameOver.
	/// </summary>
	public IEnumerator BackToGameOver (bool isSecond = false) {
		PluginManager.SetGameState (PMGameState.gameplay);
		Background.SetActive (false);
		GameResult.transform.localScale = new Vector3 (0,0,1);
		RewardCoinGroup.transform.localScale = new Vector3 (0,0,1);
		SPEarnCoinGroup.transform.localScale = new Vector3 (0,0,1);
		ShareButton.transform.localScale = new Vector3 (0,0,1);

		Singleton<GUtility>.Me.FadeInFakeTint (0.05f);
		yield return StartCoroutine (GameEngine.Wait (0.09f));

		Singleton<GUtility>.Me.ScaleObjTo_1_1_1_forLang (PunchInOutObjects);
		GameOverParentObj.SetActive (true);
		if (Singleton<GUtility>.Me.IsAidemMoreGameAvail ())
		{
			MoreGames.SetActive (true);
		}
		else
		{
			MoreGames.SetActive (false);
		}
		if (!Singleton<GUtility>.Me.CurEMode.IsMultiplyer) {
			// Shows the current score when it is positive and above the stored best, otherwise the
			// best. For example, a score of 120 against a best of 100 gives "120", and a score of
			// 0 gives the best. ShowGameOver calls SetBestScore first, so by here the best usually
			// already includes the score.
			HighscoreTT.textToInsert [0] = (Singleton<GUtility>.Me.Score > Singleton<GUtility>.Me.CurPMode.BestScore && Singleton<GUtility>.Me.Score > 0 ?
			                                Singleton<GUtility>.Me.Score : Singleton<GUtility>.Me.CurPMode.BestScore).ToString ();

			if (showBestScoreAnimation) {
				SPGameOverTitleTT.key = "new highscore";
				SPGameOverTitleTT.GetComponent<TextMesh> ().color = new Color (226f / 256, 100f / 256, 12f / 256);
			} else {
				SPGameOverTitleTT.GetComponent<TextMesh> ().color = new Color (69f / 256, 88f / 256, 102f / 256);
				SPGameOverTitleTT.key = "Score";
			}
		}
		#region Translation
		// Re-translates every label so the current language and the keys set above are applied
		// before the placeholder values are filled in below.
		SPGameOverTitleTT.Refresh ();
		HighscoreTT.Refresh ();
		EarnedCoinTT.Refresh ();
		SPTitleTT.Refresh ();
		ShareScoreTT.Refresh ();

		SwitchToTT.Refresh ();
		ModeTT.Refresh ();
		MultiPlayerTT.Refresh ();
		GetTT.Refresh ();
		FreeTT.Refresh ();

		MoreGamesTT.Refresh ();
		CurMPPointTopTT.Refresh ();
		MPGameOverTitleTT.Refresh ();
		GameResultTT.Refresh ();
		StatTT.Refresh ();
		MatchWonTT.Refresh ();
		MatchLostTT.Refresh ();
		#endregion

		// Waits a frame plus 0.1 s so the refreshed translations are written before their text is
		// edited.
		yield return new WaitForEndOfFrame ();
		yield return StartCoroutine (GameEngine.Wait (0.1f));
		// A translated "-1" placeholder is replaced by the count, so "Won: -1" with 5 wins becomes
		// "Won: 5". Text without the placeholder gets the count appended after a space.
		if (MWon.text.Contains ("-1")) {
			MWon.text = MWon.text.Replace ("-1", Singleton<GUtility>.Me.CurPMode.MatchWon.ToString ());
		} else {
			MWon.text += " " + Singleton<GUtility>.Me.CurPMode.MatchWon;
		}
		if (MLost.text.Contains ("-1")) {
			MLost.text = MLost.text.Replace ("-1", Singleton<GUtility>.Me.CurPMode.MatchLost.ToString ());
		} else {
			MLost.text += " " + Singleton<GUtility>.Me.CurPMode.MatchLost;
		}

		// The current-score label is filled only when its placeholder is present.
		if (CurscoreTM.text.Contains ("-1")) {
			CurscoreTM.text = CurscoreTM.text.Replace ("-1", Singleton<GUtility>.Me.Score.ToString ());
		}

		// Panels go back to zero scale so the punch-in animates them up from nothing.
		Singleton<GUtility>.Me.ScaleObjTo_0_0_1_forLang (PunchInOutObjects);
		yield return StartCoroutine (GameEngine.Wait (0.09f));
		StartCoroutine (Singleton<GUtility>.Me.PunchInObjects (PunchInOutObjects, 1.0f, 0.2f));
		Singleton<GUtility>.Me.FadeOutFakeTint (0.05f);

		yield return new WaitForSecondsRealtime (0.05f);
		float animationDuration = 0.6f;
		// t rises by real frame time over 0.6 s, ignoring Time.timeScale, so a score of 500 shows
		// about 250 roughly 0.3 s in. The loop exits just before t reaches 1, so the line after it
		// sets the exact total.
		for (float t = 0; t < 1; t += Time.unscaledDeltaTime / animationDuration) {
			Score.text = Mathf.RoundToInt (Singleton<GUtility>.Me.Score * t).ToString ();
			yield return new WaitForEndOfFrame ();
		}
		Score.text = Singleton<GUtility>.Me.Score.ToString ();

		// On a new best only, the title bounces in and the sound and particles follow half a
		// second later.
		if (showBestScoreAnimation) {
			BestScoreTitle.SetActive (true);
			bTween.instance.ScaleFrom (BestScoreTitle.transform, new Vector3 (0f, 0f, 0f), 0.5f, bTween.eLoopType.None, Ease.EaseInOutBounce, true);

			yield return new WaitForSecondsRealtime (0.5f);

			audio.clip = HighscoreBeat;
			audio.Play ();

			Singleton<GUtility>.Me.CreateBestScoreParticle ();
		}

		if (isSecond) {
			iTween.ScaleTo (GameResult, iTween.Hash ("x", 1f, "y", 1f, "time", 0.5f, "isLocal", true, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutBounce));
			RewardCoinGroup.transform.localScale = new Vector3 (0,0,1);
		} else {
			// On a first showing the coin reward group appears only when the multiplayer bet is
			// positive.
			if (Singleton<PhotonClient>.Me.MPBetAmount > 0) {
				bTween.instance.ScaleTo (RewardCoinGroup.transform, new Vector3 (1, 1, 1), 1f, bTween.eLoopType.None, Ease.EaseOutBounce, true);
			} else {
				RewardCoinGroup.transform.localScale = new Vector3 (0, 0, 1);
			}
			GameResult.transform.localScale = new Vector3 (0,0,1);
		}

		bTween.instance.ScaleTo (SPEarnCoinGroup.transform, new Vector3 (1.3f, 1.3f, 1.3f), 0.5f, bTween.eLoopType.None, Ease.EaseOutBounce, true);

		yield return StartCoroutine (GameEngine.Wait (0.54f));
		// The same 0.6 s real-time count-up as the score, this time for coins earned.
		for (float t = 0; t < 1; t += Time.unscaledDeltaTime / animationDuration) {
			EarnedCoinTM.text = Mathf.RoundToInt (Singleton<GUtility>.Me.CoinEarned * t).ToString ();
			yield return new WaitForEndOfFrame ();
		}
		EarnedCoinTM.text = Singleton<GUtility>.Me.CoinEarned.ToString ();

		bTween.instance.ScaleTo (ShareButton.transform, new Vector3 (1, 1, 1), 0.5f, bTween.eLoopType.None, Ease.EaseOutBounce, true);

		Background.SetActive (true);
		SetBgScales ();

		// Once sized to the score, the background slides in from an offset of 10 units along x.
		bTween.instance.MoveFrom (Background.transform, new Vector3 (10f, 0f, 0f), 1f, true, bTween.eLoopType.None, Ease.EaseOutBounce, true);
		RegisterIcons ();

		if (isSecond) {
			if (Singleton<GUtility>.Me.IsCustPopupOn) {
				Singleton<GUtility>.Me.ShowMsgLastLayer = "Game Over";
				GameEngine.CurrentLayer = "Custom Popup";
			}
			else {
				GameEngine.CurrentLayer = "Game Over";
			}
		}
		Singleton<GUtility>.Me.CurMenu = Menus.GameOver;
	}

	/// <summary>
	/// Picks a size step from the score's magnitude: below 10,000 gives 0.25, below 100,000 gives
	/// 0.5, below 1,000,000 gives 0.75, and anything higher gives 1. For a score of 50,000 the
	/// inner sprite becomes (160, 140, 1) and the outer (180, 170, 1).
	/// </summary>
	void SetBgScales () {
		float val = 0f;
		if (Singleton<GUtility>.Me.Score >= 10000) {
			if (Singleton<GUtility>.Me.Score >= 100000) {
				if (Singleton<GUtility>.Me.Score >= 1000000) {
					val = 1f;
				}
				else {
					val = 0.75f;
				}
			}
			else {
				val = 0.5f;
			}
		}
		else {
			val = 0.25f;
		}
		InnerBgSprite.transform.localScale = Vector3.Lerp (minInnerBG, maxInnerBG, val);
		OuterBgSprite.transform.localScale = Vector3.Lerp (minOuterBG, maxOuterBG, val);
	}

	public void RegisterIcons () {
	}

	/// <summary>
	/// Turns every assigned icon back on; it runs on hide, on going home and on restart.
	/// </summary>
	public void UnregisterIcons () {
		foreach (GameObject icon in PMIntraIcon) {
			if (icon != null) {
				icon.SetActive (true);
			}
		}
	}

	/// <summary>
	/// SetBestScore must run first because it sets showBestScoreAnimation, which the colours below
	/// and BackToGameOver read. BackToGameOver and CheckReward run side by side rather than in
	/// sequence. The back button is freed only after the interstitial and banner steps, about 0.8 s
	/// in.
	/// </summary>
	public IEnumerator ShowGameOver (GameOverData godata) {
		lastData = godata;

		SetBestScore ();
		Singleton<BoardBehaviour>.Me.GPCam.backgroundColor = Singleton<GUtility>.Me.CurEMode.CmnMenuBGColor;
		Singleton<GUtility>.Me.SetFakeTintColor (Singleton<GUtility>.Me.CurEMode.CmnMenuBGColor);
		Singleton<BoardBehaviour>.Me.GPBGTint.material.color = Singleton<GUtility>.Me.CurEMode.CmnMenuBGColor;

		if (showBestScoreAnimation) {
			ShareSprite.color = new Color (39f / 255, 183f / 255, 44f / 255);
			OuterBgSprite.color = new Color (254f / 255, 126f / 255, 1f / 255);
			InnerBgSprite.color = new Color (253f / 255, 243f / 255, 228f / 255);
		} else {
			ShareSprite.color = new Color (252f / 255, 115f / 255, 47f / 255);
			OuterBgSprite.color = new Color (252f / 255, 252f / 255, 252f / 255);
			InnerBgSprite.color = new Color (253f / 255, 242f / 255, 227f / 255);
		}

		SingletonAuto<NotificationCentre>.Me.PostNotification (new Notification (this, "OutAllGPMenu"));
		Singleton<GUtility>.Me.StopReplyKitRecording ();
		Singleton<GUtility>.Me.UpdateReplyKitIndicator ();

		RestartButton.SetDisable (false);
		Singleton<BoardBehaviour>.Me.HideOtherMessages ();

		MPButton.SetActive (false);
		Singleton<BoardBehaviour>.Me.HideOtherMessages ();

		Singleton<GUtility>.Me.FadeInFakeTint (0.05f);

		yield return new WaitForSeconds (0.2f);

		StartCoroutine (BackToGameOver ());

		Singleton<BoardBehaviour>.Me.HideOtherMessages ();
		StartCoroutine (CheckReward (godata.Status));

		// The status check is case-insensitive, so "Win" and "WIN" both count.
		if (godata.Status.ToLower ().Contains ("win")) {
			StartCoroutine (GiveMPPoints ());
		}

		Singleton<GUtility>.Me.ShowBannerMenu ();

		Singleton<GUtility>.Me.AskForReview (new ButtonEventArgs ());

		// With a custom popup open, "Game Over" is stored as the layer to return to and input goes
		// to the popup.
		if (Singleton<GUtility>.Me.IsCustPopupOn) {
			Singleton<GUtility>.Me.ShowMsgLastLayer = "Game Over";
			GameEngine.CurrentLayer = "Custom Popup";
		}
		else {
			GameEngine.CurrentLayer = "Game Over";
		}

		Singleton<GUtility>.Me.SetDataToiCould ();
		Singleton<GUtility>.Me.CacheAdVariants ();

		yield return new WaitForSeconds (0.5f);
		Singleton<GUtility>.Me.ShowInterstitial ();

		yield return new WaitForSeconds (0.1f);
		Singleton<GUtility>.Me.ShowBannerMenu ();

		BackButtonManager.Instance.LockFree ();
	}

	/// <summary>
	/// Truncates the animated float toward zero before display.
	/// </summary>
	public void CoinRewardUpdate (float coins) {
		CoinAwardText.text = ((int)coins).ToString ();
	}

	public void CoinRewardComplete () {
		CoinAwardText.text = string.Empty;
	}

	/// <summary>
	/// Waits 1 s so the payout lands after the reveal has begun. Single-player pays only a positive
	/// CoinEarned, and multiplayer pays only when the status contains "win"; every other case ends
	/// without touching coins.
	/// </summary>
	public IEnumerator CheckReward (string status) {
		yield return StartCoroutine (GameEngine.Wait (1f));
		coinToAdd = 0;
		Color coinColor = Color.white;
		if (!Singleton<GUtility>.Me.CurEMode.IsMultiplyer) {
			if (Singleton<GUtility>.Me.CoinEarned > 0) {
				pos = EarnedCoinTM.transform.position - new Vector3 (0f, 0f, -0.25f);
				coinToAdd = Singleton<GUtility>.Me.CoinEarned;
				coinColor = BestScore.color;
			} else {
				yield break;
			}
		} else {
			if (Singleton<GUtility>.Me.CurEMode.IsMultiplyer && status.ToLower ().Contains ("win")) {
				pos = MeWinValue.transform.position - new Vector3 (0f, 0f, -0.25f);
				coinToAdd = Singleton<GUtility>.Me.CoinEarned;
				// The colour index follows the room seat: 1 for the first player in the room, 2
				// otherwise.
				coinColor = Singleton<GUtility>.Me.PlayerState == PlayerStates.InRoomAs1st ? Singleton<GUtility>.Me.PColors [1] : Singleton<GUtility>.Me.PColors [2];

				// If Match is Coins then save coins
				if (Singleton<GUtility>.Me.CurEMode.ModeName.Equals (GameModes.MPACAMTT) && coinToAdd > 0) {
					Singleton<GUtility>.Me.ReportMPAMPWFHighScore (coinToAdd);
				}
			} else {
				yield break;
			}
		}

		// A multiplayer win with zero earnings passes the checks above but adds nothing here.
		if (coinToAdd > 0) {
			Singleton<SFX>.Me.AudioPlaySFX ((int)sfx._coinreward);
			Singleton<GUtility>.Me.AddInCoin (coinToAdd);
			Coins.text = Singleton<GUtility>.Me.PProgress.Coins.ToString ();
		}
	}

	IEnumerator GiveMPPoints () {
		yield return StartCoroutine (GameEngine.Wait (0f));
	}

	/// <summary>
	/// Returns at once for a score of zero or less, saving nothing. A higher single-player score
	/// becomes the mode's best; isHardReset keeps that update but clears the animation flag and
	/// skips the popup reports. Progress is then saved, and only Classic (type 1) and Challenge
	/// (type 2) report scores; other modes report nothing.
	/// </summary>
	public void SetBestScore (bool isHardReset = false) {
		if (Singleton<GUtility>.Me.Score <= 0) {
			return;
		}
		if (Singleton<GUtility>.Me.Score > Singleton<GUtility>.Me.CurPMode.BestScore && !Singleton<GUtility>.Me.CurEMode.IsMultiplyer) {
			Singleton<GUtility>.Me.CurPMode.BestScore = Singleton<GUtility>.Me.Score;
			showBestScoreAnimation = !isHardReset;
			if (showBestScoreAnimation) {
				RateMePopup.ReportHighscore ();
			}
			Singleton<GUtility>.Me.SetDataToiCould ();
		}
		Singleton<GUtility>.Me.SavePProgres ();

		int type = 1;
		if (Singleton<GUtility>.Me.CurEMode.ModeName.Equals (GameModes.Classic)) {
			type = 1;
			if (!isHardReset)
			{
				//Send Classic Game played to ExtremeMode popup
				ExtremeModePopup.ReportClassicGame ();
			}
			Singleton<GUtility>.Me.ReportHighScore (Singleton<GUtility>.Me.Score, type);
			// Classic reports the stored best with a null second argument, while Challenge passes
			// "extreme".
			Singleton<GUtility>.Me.ReportAMPWFHighScore (Singleton<GUtility>.Me.CurPMode.BestScore, null);
		} else if (Singleton<GUtility>.Me.CurEMode.ModeName.Equals (GameModes.Challenge)) {
			type = 2;
			if (!isHardReset)
			{
				//Send Extreme Game played to ExtremeMode popup
				ExtremeModePopup.ReportExtremeGame ();
			}
			Singleton<GUtility>.Me.ReportHighScore (Singleton<GUtility>.Me.Score, type);
			Singleton<GUtility>.Me.ReportAMPWFHighScore (Singleton<GUtility>.Me.CurPMode.BestScore, "extreme");
		}
	}

	/// <summary>
	/// If the board is still moving, it shows a wait message and stops. Otherwise IsMoving is set
	/// at once, so a second tap is refused until the board clears it.
	/// </summary>
	public IEnumerator ReplyGame (ButtonEventArgs args) {
		if (Singleton<BoardBehaviour>.Me.IsMoving) {
			Singleton<GUtility>.Me.Alert = AlertType.BoardUpdate;
			Singleton<GUtility>.Me.ShowCustMessage ("wait", "boardUpdate", string.Empty, MessageButtonStyle.OK);
			yield break;
		}
		Singleton<BoardBehaviour>.Me.IsMoving = true;
		if (!Singleton<GUtility>.Me.CurEMode.IsMultiplyer) {
			// From the game-over screen the panels are hidden with a 1 s pause. A restart from
			// elsewhere first records the score as a hard reset, so no highscore animation or
			// popup report fires.
			if (GameEngine.CurrentLayer.Equals ("Game Over")) {
				HideGameOver ();
				yield return StartCoroutine (GameEngine.Wait (1f));
			}
			else {
				SetBestScore (true);
			}
		}

		// Integer division halves the mode's costs, rounding down, so a PowerCost of 5 gives 2.
		Singleton<GUtility>.Me.CurPMode.LastPowerCost = Singleton<GUtility>.Me.CurEMode.PowerCost / 2;
		Singleton<GUtility>.Me.CurPMode.LastUndoCost = Singleton<GUtility>.Me.CurEMode.UndoCost / 2;

		Singleton<GUtility>.Me.CurPMode.CoinAwarded = 0;
		Singleton<GUtility>.Me.CurPMode.Score = 0;

		UnregisterIcons ();
		StartCoroutine (Singleton<BoardBehaviour>.Me.ReStartGame (true));
	}
}
