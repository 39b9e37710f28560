/// <summary>
/// Where the game is (GUtility.GameStatus).
/// </summary>
public enum GamePlayState {
	None,
	Splash,
	MainMenu,
	Gameplay,
	Gameover
}
