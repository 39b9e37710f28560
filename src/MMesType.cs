/// <summary>
/// The menu messages that ShowMMes can show.
/// </summary>
public enum MMesType {
	CheckInternetSpeed,
	FriendStatus,
	FriendBusy,
	LowInternetSpeed,
	YouHasOlder,
	FriendHasOlder
}
