namespace GameScene.Data.Board
{
    /// <summary>
    /// A playable tile: it holds cubes and takes touches
    /// </summary>
    public class NormalBoardTile : GenericBoardTileData
    {
        private const float ENLARGE_COLLISION_SCALE = 1.2f;
        private const float REDUCE_COLLISION_SCALE = 0.6f;

        /// <summary>
        /// A diagonal neighbour of the path's end is easier to reach
        /// </summary>
        public void EnlargeCollision()
        {
            SetCollisionScale(ENLARGE_COLLISION_SCALE);
        }

        /// <summary>
        /// A tile of the path must be touched near its centre to trim the path back
        /// </summary>
        public void reduceCollision()
        {
            SetCollisionScale(REDUCE_COLLISION_SCALE);
        }
    }
}
