/*
 * Runs a horizontal carousel of game modes. Drags from InputHandler move a fractional scroll
 * position, and a per-frame coroutine eases it toward a target and snaps it to whole indices.
 * Buttons can step the carousel or launch the selected mode. selectedMode holds the fractional
 * position, targetSelectedMode holds where it is heading, and lastSelectedMode holds the rounded
 * index whose title, score, dots and arrows are shown. Touch handlers only change targets;
 * SmoothMoveToInt moves selectedMode during play and lays out the modes. Launching disables input
 * for a short shrink animation and then hands off to GUtility.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class ModeChooser : MonoBehaviour {
	/// <summary>
	/// These are per-second rates fed to Lerp with Time.deltaTime: at 60 fps, 8 × 1/60 ≈ 0.13, so
	/// each frame closes about 13% of the remaining gap.
	/// </summary>
	private float scrollSpeed = 8f;
	private float scaleSpeed = 8f;
	
	
	/// <summary>
	/// Read once in Awake into notSelectedVector, so changes made after that do not take effect.
	/// </summary>
	public float notSelectedScale = 0.8f;
	
	/// <summary>
	/// World spacing between modes: x per index step, and the drop in y per index step away from
	/// the centre.
	/// </summary>
	public float modeOffsetX = 12.0f;
	public float modeOffsetY = 6.0f;
	/// <summary>
	/// Both values are in mode-index units: sensivity is the snap distance for the eased position,
	/// and deltaSensivity is the drag below which a touch counts as a tap.
	/// </summary>
	public float sensivity = 0.005f;
	public float deltaSensivity = 0.05f;
	
	Vector3 selectedVector = new Vector3 (1, 1, 1);
	
	/// <summary>
	/// Zero scale, so a launched mode shrinks to nothing.
	/// </summary>
	Vector3 selectedModeSize = new Vector3 (0, 0, 0);
	/// <summary>
	/// Scale of the brief pulse shown when a locked mode is picked.
	/// </summary>
	Vector3 unavailableModeSize = new Vector3 (0.8f, 0.8f, 0.8f);
	
	Vector3 notSelectedVector;
	
	
	private float selectedMode = 0;
	private float targetSelectedMode = 0;
	private float deltaPosition = 0;
	private float deltaPositionInLastTouch = 0;
	private int lastSelectedMode = 0;
	/// <summary>
	/// lastSelectedMode as it was at the press, so TouchEnded can tell whether the drag already
	/// changed the selection.
	/// </summary>
	private int selectedModeAtBegan = 0;
	private bool isTouchOn = false;
	/// <summary>
	/// Set when a button tap chose the target, so TouchEnded leaves that target alone.
	/// </summary>
	private bool forceTarget = false;
	private bool scrollEnabled = false;
	
	
	public GameObject[] modes;
	
	public GameObject[] dots;
	
	public Camera orthoCam;
	
	public ModeChooserButton[] targetButtons;
	
	public GameObject lockedExtreme;
	public GameObject unlockedExtreme;
	
	public GameObject leftArrow;
	public GameObject rightArrow;

	public GarviZoTranslator.TextTranslator titleTT;
	public GarviZoTranslator.TextTranslator highscoreClassicModeTT;
	public GarviZoTranslator.TextTranslator highScoreExtremeModeTT;
	public GarviZoTranslator.TextTranslator reachXTT;
	
	public bool IsExtremeModeUnlocked {
		get {
			return ModeManager.IsExtremeModeUnlocked;
		}
	}
	
	
	/// <summary>
	/// Set in Awake; ModeChooserButton reaches the chooser through it.
	/// </summary>
	public static ModeChooser instance; 
	
	void Awake () {
		instance = this;
		
		notSelectedVector = new Vector3 (notSelectedScale, notSelectedScale, notSelectedScale);
		
		InitModes ();
		GetCurrentMode ();
		
		// Position and target start on the saved mode, and InstantReposition then places every
		// mode without easing.
		selectedMode = lastSelectedMode;
		targetSelectedMode = selectedMode;
		
		UpdateSelectModeButton ();
		InstantReposition ();
		
	}
	
	private void GetCurrentMode () {
		// Any mode other than Classic or Challenge leaves lastSelectedMode at its current value.
		switch (GUtility.Me.CurPMode.ModeName) {
		case GameModes.Classic:
			lastSelectedMode = 0;
			break;
		case GameModes.Challenge:
			lastSelectedMode = 1;
			break;
		}
	}
	
	private void InitModes () {
		for (int i = 0; i < modes.Length; i++) {
			modes [i].transform.localPosition = new Vector3 ((i - this.selectedMode) * this.modeOffsetX, 
			                                                 -Mathf.Abs(i - this.selectedMode) * this.modeOffsetY, 
			                                                 Mathf.Abs(i - this.selectedMode) * .1f);
		}
	}
	
	void OnEnable () {
		
		UpdateLocks ();
		
		InputHandler.OnTouchBegan += TouchBegan;
		InputHandler.OnTouchMoved += TouchMoved;
		InputHandler.OnTouchEnded += TouchEnded;
		
		StartCoroutine("SmoothMoveToInt");
	}

	void OnDisable() {
		InputHandler.OnTouchBegan -= TouchBegan;
		InputHandler.OnTouchMoved -= TouchMoved;
		InputHandler.OnTouchEnded -= TouchEnded;
		
		StopCoroutine("SmoothMoveToInt");
	}
	
	public void ResetSelectedMode () {
		if (modes != null) {
			this.selectedMode = 0;
			this.lastSelectedMode = 0;
			this.targetSelectedMode = this.selectedMode;
			UpdateSelectModeButton ();
			
			InstantReposition();
		}
	}
	
	private void TouchBegan (bool isGUIHit) {
		
		// Scrolling starts only for presses between a fifth and five sixths of the screen height,
		// e.g. 384 to 1600 pixels on a 1920-pixel screen.
		if(Input.mousePosition.y > Screen.height / 5 
		   && Input.mousePosition.y < Screen.height*5 / 6) {
			
			// InputHandler updates beganButton before raising OnTouchBegan, so this is the button
			// under this press; it blocks scrolling when its ignoreScroll is true.
			if (InputHandler.beganButton != null) {
				
				scrollEnabled = !InputHandler.beganButton.ignoreScroll;
				
			} else {
				
				scrollEnabled = true;
				
			}
		} else {
			scrollEnabled = false;
		}
		
		isTouchOn = true;
		forceTarget = false;
		
		// Reset for each touch, so the tap check in TargetDeltaMode and TargetMode measures only
		// this touch.
		deltaPositionInLastTouch = 0;
		
		selectedModeAtBegan = lastSelectedMode;
	}
	
	private void TouchMoved (Vector3 deltaPos) {
		if(scrollEnabled) {
			
			// The pixel delta is offset from the screen centre before conversion, so the world x
			// of that point stands for the drag in world units.
			float dp = orthoCam.ScreenToWorldPoint(deltaPos + new Vector3(Screen.width / 2, Screen.height / 2, 0)).x;
			// Converted to mode units: with modeOffsetX at 12, a 3-unit drag moves the target by
			// one whole mode.
			dp = dp * 4f / modeOffsetX;
			
			targetSelectedMode += dp;
			
			deltaPositionInLastTouch += dp;
			
			targetSelectedMode = Mathf.Clamp(targetSelectedMode, 0, modes.Length - 1);
		}
	}
	
	private void TouchEnded (bool isGUIHit) {
		
		
		isTouchOn = false;
		
		// A button tap in the same touch has already set forceTarget, because InputHandler calls
		// ButtonUp before raising OnTouchEnded.
		if (!forceTarget && scrollEnabled) {
			// A drag beyond deltaSensivity that has not yet crossed to another mode advances one
			// step in its direction. For example, selectedMode 0.3 with a +0.3 drag gives
			// Round(1.3) = 1. Any other case snaps to the nearest whole mode.
			if(Mathf.Abs(deltaPositionInLastTouch) > deltaSensivity
			   && selectedModeAtBegan == lastSelectedMode) {
				
				targetSelectedMode = Mathf.Clamp(Mathf.Round(selectedMode + Mathf.Sign(deltaPositionInLastTouch)), 0, modes.Length - 1);
				
			} else {
				targetSelectedMode = Mathf.Round(selectedMode);
				
			}
		}
	}
	
	public void SelectMode (bool tryBuy = true) {
		switch (lastSelectedMode) {
		case 0:
			
			StartCoroutine(StartClassicMode());
			break;
		
			
		case 1:
			if(IsExtremeModeUnlocked) {
				StartCoroutine(StartExtremeMode());
			} else {
				StartCoroutine(ShowExtremeModeUnlock());
			}
			break;
		}
	}
	
	IEnumerator StartClassicMode () {
		
		// Input stays off for the 0.1 s shrink so a second tap cannot start anything; the realtime
		// wait is not affected by the time scale.
		InputHandler.inputsEnabled = false;
		
		bTween.instance.ScaleTo(modes[0].transform, selectedModeSize, 0.1f, bTween.eLoopType.None, Ease.Linear, true);
		
		yield return new WaitForSecondsRealtime (0.1f);
		
		InputHandler.inputsEnabled = true;
		
		GUtility.Me.StartClassicMode();
		
		yield break;
	}
	
	IEnumerator ShowExtremeModeUnlock () {
		
		InputHandler.inputsEnabled = false;
		
		// Two 0.05 s steps shrink the mode to 0.8 and grow it back to full size before the unlock
		// screen appears.
		bTween.instance.ScaleTo(modes[1].transform, unavailableModeSize, 0.05f, bTween.eLoopType.None, Ease.Linear, true);
		
		yield return new WaitForSecondsRealtime (0.05f);
		
		bTween.instance.ScaleTo(modes[1].transform, selectedVector, 0.05f, bTween.eLoopType.None, Ease.Linear, true);
		
		yield return new WaitForSecondsRealtime (0.05f);
		
		InputHandler.inputsEnabled = true;
		
		ScreenExtremeMode.Me.ShowScreen("MainMenu");
		
		yield break;
	}
	
	public IEnumerator StartExtremeMode () {
		
		InputHandler.inputsEnabled = false;
		
		bTween.instance.ScaleTo(modes[1].transform, selectedModeSize, 0.1f, bTween.eLoopType.None, Ease.Linear, true);
		
		yield return new WaitForSecondsRealtime (0.1f);
		
		InputHandler.inputsEnabled = true;
		
		GUtility.Me.StartExtremeMode();
		
		yield break;
	}
	
	public void TargetDeltaMode(int deltaMode) {
		// Acts only on taps: a touch that dragged deltaSensivity or more ignores the button.
		if(Mathf.Abs(deltaPositionInLastTouch) < deltaSensivity) {
			
			// A step of 0 means the tapped mode is the current one, so it is launched; the target
			// is still set and forced afterwards.
			if(deltaMode == 0) {
				SelectMode(true);
			}
			
			// For example, lastSelectedMode 0 with deltaMode 1 targets 1, and deltaMode -1 clamps
			// to 0.
			targetSelectedMode = Mathf.Clamp(lastSelectedMode + deltaMode, 0, modes.Length - 1);
			forceTarget = true;
		}
	}
	
	public void TargetMode(int target) {
		if(Mathf.Abs(deltaPositionInLastTouch) < deltaSensivity) {
			targetSelectedMode = Mathf.Clamp(target, 0, modes.Length - 1);
			forceTarget = true;
		}
	}
	
	public void UpdateLocks () {
		
		
		if(IsExtremeModeUnlocked) {
			
			lockedExtreme.SetActive(false);
			unlockedExtreme.SetActive(true);
			
			// Shows the larger of the current and best score for mode index 1.
			string _highscoreValue = 
				GUtility.Me.PProgress.Modes[1].Score > GUtility.Me.PProgress.Modes[1].BestScore? 
				GUtility.Me.PProgress.Modes[1].Score.ToString() : 
					GUtility.Me.PProgress.Modes[1].BestScore.ToString();
			
			highScoreExtremeModeTT.Refresh("<color=#ffa500ff>" + _highscoreValue + "</color>");
			
		}
		else {
			lockedExtreme.SetActive(true);
			unlockedExtreme.SetActive(false);

			// The threshold is formatted with Icelandic grouping, which puts dots between
			// thousands, so 10000 becomes 10.000.
			reachXTT.Refresh("<color=#ffa500ff>" + string.Format(new System.Globalization.CultureInfo("is-IS"), "{0:N0}", ModeManager.Me.ScoreToUnlockExtreme) + "</color>");
		}
		
	}
	
	private void UpdateSelectModeButton () {
		
		int currentSelectedMode = lastSelectedMode;
		
		// Only the dot whose index equals lastSelectedMode stays active.
		for (int i = 0; i < dots.Length; i++) {
			if(i == currentSelectedMode) {
				dots[i].SetActive(true);
			} else {
				dots[i].SetActive(false);
			}
		}
		switch (currentSelectedMode) {
		case 0:
			
			titleTT.key = "classic";
			titleTT.Refresh();
			
			string _highscoreValue = 
				GUtility.Me.PProgress.Modes[0].Score > GUtility.Me.PProgress.Modes[0].BestScore? 
				GUtility.Me.PProgress.Modes[0].Score.ToString() : 
					GUtility.Me.PProgress.Modes[0].BestScore.ToString();
			
			highscoreClassicModeTT.Refresh("<color=#ffa500ff>" + _highscoreValue + "</color>");
			
			// Arrows are set for a two-mode layout: index 0 shows only the right arrow, and index
			// 1 shows only the left.
			leftArrow.SetActive(false);
			rightArrow.SetActive(true);
			break;
		case 1:
			
			titleTT.key = "extreme";
			titleTT.Refresh();
			// Index 1 also refreshes the extreme-mode lock and score labels.
			UpdateLocks();
			
			leftArrow.SetActive(true);
			rightArrow.SetActive(false);
			break;
		}
	}
	
	private void Reposition () {
		for (int i = 0; i < modes.Length; i++) {
			Vector3 targetScale;
			switch (i) {
			default:
				if(i != lastSelectedMode) {
					targetScale = notSelectedVector;
				} else {
					targetScale = selectedVector;
				}
				break;
			}
			
			// Scale eases by a fraction each frame, toward 1 for the selected index and toward
			// notSelectedScale for the others.
			modes[i].transform.localScale = Vector3.Lerp(modes[i].transform.localScale, targetScale, Time.deltaTime * scaleSpeed);
			
			// Mode i sits at the centre when selectedMode equals i. For example, selectedMode 0.5
			// puts mode 1 at x -6, y -3 and z 0.05 with the default offsets.
			float targetPosition = (selectedMode - i) * this.modeOffsetX;
			
			modes[i].transform.localPosition = new Vector3(targetPosition,
			                                               -Mathf.Abs(selectedMode - i) * this.modeOffsetY, 
			                                               Mathf.Abs(selectedMode - i) * .1f);
		}
	}
	
	/// <summary>
	/// Same layout as Reposition, but the scales are set outright instead of eased.
	/// </summary>
	private void InstantReposition () {
		for (int i = 0; i < modes.Length; i++) {
			Vector3 targetScale;
			switch (i) {
			default:
				if(i != lastSelectedMode) {
					targetScale = notSelectedVector;
				} else {
					targetScale = selectedVector;
				}
				break;
			}
			
			modes[i].transform.localScale = targetScale;
			
			float targetPosition = (selectedMode - i) * this.modeOffsetX;
			
			modes[i].transform.localPosition = new Vector3(targetPosition,
			                                               -Mathf.Abs(selectedMode - i) * this.modeOffsetY, 
			                                               Mathf.Abs(selectedMode - i) * .1f);
		}
	}
	
	private IEnumerator SmoothMoveToInt () {
		while (true) {
			// After release, the position eases toward the rounded target and snaps exactly onto
			// it once it is within sensivity.
			if(!isTouchOn) {
				
				if(Mathf.Abs(selectedMode - targetSelectedMode) > sensivity) {
					
					selectedMode = Mathf.Lerp(selectedMode, Mathf.Round(targetSelectedMode), Time.deltaTime * scrollSpeed);
					
					if(Mathf.RoundToInt(selectedMode) != lastSelectedMode) {
						
						// lastSelectedMode follows the rounded position, so the labels change as
						// the carousel passes each half-step.
						lastSelectedMode = Mathf.RoundToInt(Mathf.Round(selectedMode));
						
						UpdateSelectModeButton ();
						
					}
					
					
					if(Mathf.Abs(selectedMode - Mathf.RoundToInt (targetSelectedMode)) < sensivity) {
						
						selectedMode = Mathf.Round(targetSelectedMode);
						
						InstantReposition();
						
					} else {
						Reposition();
					}
				}
			} else {
				// While a finger is down, the position eases toward the fractional target, so the
				// carousel follows the drag without snapping.
				if(Mathf.Abs(selectedMode - targetSelectedMode) > sensivity) {
					selectedMode = Mathf.Lerp(selectedMode, targetSelectedMode, Time.deltaTime * scrollSpeed);
					
					if(Mathf.RoundToInt(selectedMode) != lastSelectedMode) {
						
						lastSelectedMode = Mathf.RoundToInt(Mathf.Round(selectedMode));
						
						UpdateSelectModeButton ();
						
					}
					
					Reposition();
				}
			}
			// The loop runs until StopCoroutine in OnDisable or the object is disabled; it is
			// started by name, so that StopCoroutine finds it.
			yield return new WaitForEndOfFrame();
		}
	}
}
