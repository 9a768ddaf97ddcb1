/*
 * Declares a private enumeration of cube statuses: Idle, Jump and Happy.
 */
namespace GameScene.Data.GameObject.State
{
    public class CubeState
    {
        private enum CubeStatus
        {
            Idle = 0,
            Jump,
            Happy,
        }
    }
}
