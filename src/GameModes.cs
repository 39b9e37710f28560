/// <summary>
/// The game's modes. StartGame casts the mode index to this enum and loads "GamePlay_" plus its
/// name, so Classic must stay 0 and Challenge (the extreme mode) 1.
/// </summary>
public enum GameModes {
	Classic = 0,
	Challenge = 1,
	MPACAMTT = 2
}
