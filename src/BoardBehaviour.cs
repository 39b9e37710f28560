using UnityEngine;
using System.Collections;
using IxlaVel.Gaming.Engine;

/// <summary>
/// The gameplay board of the "GamePlay_" scenes. The puzzle itself is not part of these scripts;
/// the board opens and ends the round, restarts it and keeps its score.
/// </summary>
public class BoardBehaviour : Singleton<BoardBehaviour> {

	public Camera GPCam;
	public SpriteRenderer GPBGTint;
	/// <summary>
	/// Parent of the board's cells.
	/// </summary>
	public GameObject Cells;

	[HideInInspector]
	public bool IsMoving;

	public float MyScore {
		get {
			return Singleton<GUtility>.Me.Score;
		}
	}

	/// <summary>
	/// Opens a fresh round. In the tutorial (a new player's, or Help from the settings) the tutorial
	/// end popup is shown, which completes the tutorial when closed.
	/// </summary>
	void Start () {
		Singleton<GUtility>.Me.HideProgessDialog ();
		Singleton<GUtility>.Me.Score = 0;
		Singleton<GUtility>.Me.CoinEarned = 0;
		OpenRound ();
		if (Singleton<GUtility>.Me.PProgress.IsTutorial || Singleton<GUtility>.Me.IsTutorailFromOption) {
			TutorialEndPopup.Me.ShowScreen ();
		}
	}

	void OpenRound () {
		IsMoving = false;
		Singleton<GUtility>.Me.GameStatus = GamePlayState.Gameplay;
		Singleton<GUtility>.Me.CurMenu = Menus.GamePlay;
		GameEngine.CurrentLayer = "Game Play";
		Singleton<GUtility>.Me.UpdateReplyKitIndicator ();
	}

	/// <summary>
	/// Sets the layer on the object and on all its children, active or not.
	/// </summary>
	public static void SetLayerOnAll (GameObject obj, int layer) {
		foreach (Transform t in obj.GetComponentsInChildren<Transform> (true)) {
			t.gameObject.layer = layer;
		}
	}

	/// <summary>
	/// Ends the round. A Classic round's score is handed to ModeManager, which unlocks the extreme
	/// mode for good when it reaches the unlock score. With showScreen the game over screen is shown.
	/// </summary>
	public IEnumerator GameOver (bool showScreen, GameOverReason reason) {
		IsMoving = false;
		Singleton<GUtility>.Me.GameStatus = GamePlayState.Gameover;
		Singleton<GUtility>.Me.GameOverCount++;
		if (Singleton<GUtility>.Me.CurEMode.ModeName == GameModes.Classic) {
			ModeManager.Me.UnlockExtremeMode (Singleton<GUtility>.Me.Score);
		}
		if (showScreen) {
			GameOverData data = new GameOverData ();
			data.Status = reason.ToString ();
			SingletonAuto<NotificationCentre>.Me.PostNotification (new Notification (this, "ShowGameOver", data));
		}
		yield break;
	}

	/// <summary>
	/// Starts a fresh round on the same board: score and earned coins back to 0.
	/// </summary>
	public IEnumerator ReStartGame (bool isReplay) {
		Singleton<GUtility>.Me.Score = 0;
		Singleton<GUtility>.Me.CoinEarned = 0;
		Singleton<MenuOptions>.Me.InRegularMenu ();
		OpenRound ();
		yield break;
	}

	/// <summary>
	/// The tutorial is done: it is saved as completed and the player goes to the main menu.
	/// </summary>
	public void CompleteTutorial (ButtonEventArgs args) {
		Singleton<GUtility>.Me.PProgress.IsTutorial = false;
		Singleton<GUtility>.Me.IsTutorailFromOption = false;
		Singleton<GUtility>.Me.SavePProgres (true);
		Application.LoadLevel ("MainMenu");
	}

	/// <summary>
	/// Keeps the round's score in the current mode and saves.
	/// </summary>
	public void GenData2Save (bool force) {
		Singleton<GUtility>.Me.CurPMode.Score = Singleton<GUtility>.Me.Score;
		Singleton<GUtility>.Me.SavePProgres (force);
	}

	public void HideOtherMessages () {
		Singleton<GUtility>.Me.TopNotification.SetActive (false);
	}

	public void OffSelectedTile () {
		Singleton<GUtility>.Me.SelectedTile.gameObject.SetActive (false);
	}

	public void FadeInCells () {
		Singleton<GUtility>.Me.Fade (Cells, 1f, 0.2f);
	}

	public void DisableBlockEffects () {
		Singleton<GUtility>.Me.BlockImage.gameObject.SetActive (false);
	}
}
