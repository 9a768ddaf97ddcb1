/// <summary>
/// Manager handler IDs copied from MessageDefinition, plus popup clear and close events that reuse
/// the show-GUI and resume-game values.
/// </summary>
public class SceneMessageDefine
{
	public enum MessageHandlerDef
	{
		SCENE_MANAGER = MessageDefinition.LEVELSELECT_MANAGER,
		POPUP_MANAGER = MessageDefinition.POPUP_MANAGER,
		GAME_MANAGER = MessageDefinition.GAMESCENE_MANAGER,
	}

	public enum MessageEventType
	{
		POPUP_CLEAR = (int)LEVEL_SELECT_EVENT_TYPE.SHOW_GUI,
		POPUP_CLOSE = (int)GameScene.GameSceeneEventDefinition.DefineType.RESUME_GAME,
	}
}
