/// <summary>
/// The screen the store was opened from.
/// </summary>
public enum StoreOrigan {
	None,
	UnlockExtreme
}
