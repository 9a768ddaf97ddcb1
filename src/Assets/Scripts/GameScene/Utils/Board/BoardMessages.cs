/*
 * Gives board-side names to existing values. ObstacleManager and LOAD_LEVEL share
 * MessageDefinition.GAMESCENE_MANAGER, while RESET_ALLCUBE and REINITIALIZE take the OUTOFMOVE (2)
 * and RESUME_GAME (4) event numbers.
 */
namespace GameScene.Utils.Board
{
    public enum Call
    {
        ObstacleManager = MessageDefinition.GAMESCENE_MANAGER,
    }

    public enum EVENT_MANAGER_MESSAGE
    {
        RESET_ALLCUBE = (int)GameSceeneEventDefinition.DefineType.OUTOFMOVE,
    }

    public enum EGameState
    {
        LOAD_LEVEL = MessageDefinition.GAMESCENE_MANAGER,
    }

    public enum EMessageEvent
    {
        REINITIALIZE = (int)GameSceeneEventDefinition.DefineType.RESUME_GAME,
    }

    public class Enumclass
    {
        public enum SCENE_SUBJECT
        {
            GAMEUI,
        }
    }
}
