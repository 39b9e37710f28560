/// <summary>
/// What ended a round, posted with "ShowGameOver". A Status containing "win" counts as a won
/// match.
/// </summary>
public class GameOverData {
	public string Status;
}
