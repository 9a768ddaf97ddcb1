/*
 * Names the board manager's message id as a query source, equal in value to
 * MessageDefinition.BOARD_MANAGER.
 */
namespace GameScene.Utils.Board
{
    public class BoardDefinitions
    {
        public enum MESSAGE_QUERY_SOURCE
        {
            BOARD_MANAGER = MessageDefinition.BOARD_MANAGER, // = Main.APP_STATE.GameScene + ModuleType.BOARD (PortalManager)
        }
    }
}
