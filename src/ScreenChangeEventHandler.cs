/// <summary>
/// Raised by GUtility.OnScreenChange with the screen's name and its status ("Open", "Closed").
/// </summary>
public delegate void ScreenChangeEventHandler (string screenName, string status);
