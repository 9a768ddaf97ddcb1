/// <summary>
/// Button click states, numbered 0 for UP, 1 for DOWN and 2 for DISABLED.
/// </summary>
public enum CLICK_STATE
{
	UP,
	DOWN,
	DISABLED,
}
