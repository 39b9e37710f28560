/// <summary>
/// Sound effects, by their index in SFX.Clips.
/// </summary>
public enum sfx {
	_coinreward = 0
}
