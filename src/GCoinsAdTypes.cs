/// <summary>
/// Video ad placements; the name is passed to the ad plugin.
/// </summary>
public enum GCoinsAdTypes {
	COINS
}
