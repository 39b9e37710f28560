/// <summary>
/// The question a custom popup is asking; PopUpClicked routes the answer by it.
/// </summary>
public enum AlertType {
	None,
	MPLeave,
	InAppWindow,
	NotEnoughCoin,
	Continue4Power,
	Continue4Bet,
	BoardUpdate
}
