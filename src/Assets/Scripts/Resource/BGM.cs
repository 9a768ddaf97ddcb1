/// <summary>
/// Music tracks; NONE is 0, followed by menu, gameplay, win and lose.
/// </summary>
public enum BGM
{
	NONE = 0,
	MENU_MAP,
	GAMEPLAY,
	WIN,
	LOSE,
}
