/*
 * Lists game scene manager events, numbered from QUIT = 0 to START = 6.
 */
namespace GameScene
{
    public enum GAMESCENEMANAGER_EVENT_TYPE
    { 
        QUIT = 0
        , 
        RESUME
        ,
        PAUSE
        ,
        RESET
        ,
        WIN
        ,
        LOSE
        ,
        START
    }
}
