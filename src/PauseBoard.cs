/*
 * Shows a pause overlay when the application pause callback runs during the "Game Play" layer, and
 * clears it on the next tap. PauseGame zeroes both alphas instantly before activating the objects,
 * so the 0.3 s fade to a 0.8 background and full-opacity text starts from invisible. A press
 * starts the 0.3 s fade-out, but IsGamePaused stays true until the button is released, through
 * waitingOnTouchUp. Code that reads the flag therefore sees the game as paused for the whole
 * resuming tap.
 */
using UnityEngine;
using System.Collections;

public class PauseBoard : MonoBehaviour {

	public static PauseBoard ins = null;
	
	public static bool IsGamePaused = false;
	
	public SpriteRenderer backgroundSR;
	public TextMesh resumeTM;
	
	private bool waitingOnTouchUp = false;

	void Awake () {
		backgroundSR.gameObject.SetActive(false);
		resumeTM.gameObject.SetActive(false);

		// Awake and OnDestroy both clear the static flag, so a paused state does not outlive this
		// board.
		IsGamePaused = false;

		ins = this;
	}
	
	void OnDestroy () {
		backgroundSR.gameObject.SetActive(false);
		resumeTM.gameObject.SetActive(false);

		IsGamePaused = false;
	}

	void OnApplicationPause (bool pause) {
		if(IxlaVel.Gaming.Engine.GameEngine.CurrentLayer.Equals("Game Play")) {
			PauseGame();
		}
	}

	public void Hide () {
		backgroundSR.gameObject.SetActive (false);
		resumeTM.gameObject.SetActive (false);
		IsGamePaused = false;
	}
	
	private void PauseGame () {
		IsGamePaused = true;
		
		bTween.instance.AlphaTo(backgroundSR, 0f, 0f, bTween.eLoopType.None, Ease.Linear, true);
		bTween.instance.AlphaTo(resumeTM, 0f, 0f, bTween.eLoopType.None, Ease.Linear, true);

		backgroundSR.gameObject.SetActive(true);
		resumeTM.gameObject.SetActive(true);

		bTween.instance.AlphaTo(backgroundSR, 0.8f, 0.3f, bTween.eLoopType.None, Ease.Linear, true);
		bTween.instance.AlphaTo(resumeTM, 1f, 0.3f, bTween.eLoopType.None, Ease.Linear, true);


	}
	
	private void UnPause () {
		StartCoroutine(UnPauseCoro());
	}
	
	private IEnumerator UnPauseCoro() {
		
		waitingOnTouchUp = true;
		
		bTween.instance.AlphaTo(backgroundSR, 0f, 0.3f, bTween.eLoopType.None, Ease.Linear, true);
		bTween.instance.AlphaTo(resumeTM, 0f, 0.3f, bTween.eLoopType.None, Ease.Linear, true);
		
		yield return new WaitForSeconds (0.3f);

		// The overlay objects are deactivated only after the fade has finished.
		backgroundSR.gameObject.SetActive(false);
		resumeTM.gameObject.SetActive(false);

	}
	
	void Update () {
		if(IsGamePaused) {
			
			if(Input.GetMouseButtonDown(0)) {
				UnPause();
			}
			
			// Unpausing waits for a release that follows a press which started the fade.
			if(waitingOnTouchUp && Input.GetMouseButtonUp(0)) {
				waitingOnTouchUp = false;
				
				IsGamePaused = false;
			}
		}
	}
}
