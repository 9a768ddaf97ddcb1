/// <summary>
/// GUI window tag that shares the game scene manager's message value.
/// </summary>
public class WindowTag
{
	public const int GAMESCENE_GUI = MessageDefinition.GAMESCENE_MANAGER;
}
