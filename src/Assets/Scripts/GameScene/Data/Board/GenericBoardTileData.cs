using UnityEngine;
using GameScene.Data.Board.Interface;
using GameScene.Data.GameObject.Cubes;
using GameScene.Data.GameObject.Portal;

namespace GameScene.Data.Board
{
    /// <summary>
    /// Generic class of all board tiles
    /// </summary>
    public abstract class GenericBoardTileData : IBoardTile
    {
        public float TILE_WIDTH = 80;
        public float TILE_HEIGHT = 80;
        public int STARTLOCATION_X = 43;
        public int STARTLOCATION_Y = 672;

        private Vector2 _boardPosition;
        /// <summary>
        /// x = column, y = row (row 0 is the top row)
        /// </summary>
        public Vector2 PositionInBoard
        {
            get
            {
                return _boardPosition;
            }
            set
            {
                _boardPosition = value;
                float board_x = _boardPosition.x * TILE_WIDTH + STARTLOCATION_X;
                float board_y = STARTLOCATION_Y - _boardPosition.y * TILE_HEIGHT;
                PositionInScene = new Vector3(board_x, board_y, 0);
            }
        }

        public Vector3 PositionInScene { get; protected set; }

        public string TypeName { get { return GetType().Name; } }

        /// <summary>
        /// Name of this tile for the tutorial's input list, e.g. "Tile32" for column 3, row 2
        /// </summary>
        public string TileName
        {
            get { return "Tile" + (int)_boardPosition.x + (int)_boardPosition.y; }
        }

        private Transform _tileSceneObject;
        private Vector3 _colliderSize;
        /// <summary>
        /// The scene object of this tile (its collider takes the touches)
        /// </summary>
        public Transform TileSceneObject
        {
            get
            {
                return _tileSceneObject;
            }
            set
            {
                _tileSceneObject = value;
                if (_tileSceneObject != null)
                {
                    _colliderSize = ((BoxCollider)_tileSceneObject.collider).size;
                }
            }
        }

        /// <summary>
        /// Cubes on this tile by layer: 0 = lock/cage, 1 = cube, 2 = gel/floor (TileLayer)
        /// </summary>
        public GenericCube[] LayerCubeData { get; set; }

        public GenericPortal PortalData { get; set; }

        public Transform LineAnchorObject { get; set; }
        public Transform LineConnectObject { get; set; }

        public GenericBoardTileData()
        {
            this.LayerCubeData = new GenericCube[3];
        }

        /// <summary>
        /// The tile takes no touch
        /// </summary>
        public void disableCollision()
        {
            _tileSceneObject.collider.enabled = false;
        }

        /// <summary>
        /// The tile takes touches on its own size again
        /// </summary>
        public void resetCollision()
        {
            SetCollisionScale(1f);
        }

        protected void SetCollisionScale(float scale)
        {
            _tileSceneObject.collider.enabled = true;
            ((BoxCollider)_tileSceneObject.collider).size = new Vector3(_colliderSize.x * scale, _colliderSize.y * scale, _colliderSize.z);
        }
    }
}
