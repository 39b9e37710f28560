/// <summary>
/// What is being shared.
/// </summary>
public enum ShareMode {
	None,
	Game,
	Highscore
}
