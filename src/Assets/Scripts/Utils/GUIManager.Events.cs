/*
 * Names a few scene events for GUIManager, each valued as its GameSceeneEventDefinition.DefineType
 * counterpart so the two convert by integer cast.
 */
using GameScene;

public partial class GUIManager
{
	public enum GUI_EVENT
	{
		NO_MOVE_FINISH_PLAY = (int)GameSceeneEventDefinition.DefineType.RESUME_GAME,
		PAUSE_WINDOW = (int)GameSceeneEventDefinition.DefineType.GAMESCENE_OPTION,
		ADD_WIN_MSG = (int)GameSceeneEventDefinition.DefineType.ENDGAME_WIN,
		ADD_LOSE_MSG = (int)GameSceeneEventDefinition.DefineType.ENDGAME_LOSE,
		NO_MOVE_SHOW = (int)GameSceeneEventDefinition.DefineType.OUTOFMOVE,
	}
}
