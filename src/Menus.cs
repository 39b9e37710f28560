/// <summary>
/// The menu currently in front (GUtility.CurMenu).
/// </summary>
public enum Menus {
	None,
	MainMenu,
	GamePlay,
	GameOver,
	Settings,
	Store,
	Localizations,
	MMes,
	RateMePopup,
	TutorialEndPopup
}
