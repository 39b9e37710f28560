/// <summary>
/// The buttons of a custom popup: OK alone, or Yes and No.
/// </summary>
public enum MessageButtonStyle {
	OK,
	YesNo
}
