/// <summary>
/// Message targets that reuse handler values, with Profile fixed at 0, plus a popup spawn event.
/// </summary>
public class GameUtils
{
	public enum TO_WHOM
	{
		LevelSelect = MessageDefinition.LEVELSELECT_MANAGER,
		Game = MessageDefinition.GAMESCENE_MANAGER,
		Profile = 0,
		Popup = MessageDefinition.POPUP_MANAGER,
	}

	public enum EVENT
	{
		Spawn = (int)MessageEventType.POPUP_SPAWN,
	}
}
