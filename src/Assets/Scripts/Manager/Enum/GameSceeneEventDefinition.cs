namespace GameScene
{
    public class GameSceeneEventDefinition
    {
        public enum DefineType
        {
            GAMESCENE_OPTION = 1, // 0 is GAMESCENEMANAGER_QUIT: the POPUP_CLEAR of the quitting popups, no case
            OUTOFMOVE,
            LEVELRESULT_RETRY,
            RESUME_GAME,
            ENDGAME_WIN,
            ENDGAME_LOSE,
        }
    }
}
