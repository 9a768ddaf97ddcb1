/*
 * Match request IDs that reuse the resume-game value and the quit constant.
 */
namespace GameScene.Utils.Messaging
{
    public enum EventType
    {
        NewMatchRequest = (int)GameSceeneEventDefinition.DefineType.RESUME_GAME,
        EndMatchRequest = GameSceeneManager.GAMESCENEMANAGER_QUIT,
    }
}
