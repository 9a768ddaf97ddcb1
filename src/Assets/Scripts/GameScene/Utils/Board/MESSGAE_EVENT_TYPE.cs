/*
 * Numbers the board's message events: cube creation is 0, portal re-creation 1.
 */
namespace GameScene.Utils.Board
{
    public enum MESSGAE_EVENT_TYPE
    {
        CREATE_CUBE = 0,
        PORTAL_RE_CREATE = 1,
    }
}
