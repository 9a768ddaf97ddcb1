/*
 * Game-scene module IDs, each one below its MessageDefinition handler; GAME_CONTROLLER equals
 * BOARD_MANAGER itself.
 */
namespace GameModule
{
	public class ModuleUtil
	{
		// added to Main.APP_STATE.GameScene (1)
		public enum ModuleType
		{
			BOARD = MessageDefinition.BOARD_MANAGER - 1,
			GAME_CONTROLLER,
			GAME_DATA = MessageDefinition.GAMESCENE_MANAGER - 1,
			POPUP_MANAGER = MessageDefinition.POPUP_MANAGER - 1,
		}
	}
}
