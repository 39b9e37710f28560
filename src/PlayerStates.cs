/// <summary>
/// The player's place in a multiplayer room.
/// </summary>
public enum PlayerStates {
	None,
	InRoomAs1st
}
