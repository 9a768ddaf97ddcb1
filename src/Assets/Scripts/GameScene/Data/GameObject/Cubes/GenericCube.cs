using System.Collections.Generic;
using UnityEngine;
using GameScene.Data.GameObject.Interface;

namespace GameScene.Data.GameObject.Cubes
{
    /// <summary>
    /// A cube (fruit, bomb or obstacle) in one layer of a board tile
    /// </summary>
    public class GenericCube : IGameObject
    {
        public float TILE_WIDTH = 80;
        public float TILE_HEIGHT = 80;
        public int STARTLOCATION_X = 43;
        public int STARTLOCATION_Y = 672;

        public CubeType Type { get; set; }

        /// <summary>
        /// The scene object of this cube (null when it has none or was despawned)
        /// </summary>
        public Transform SceneObject { get; set; }

        private Vector2 _boardPosition;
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
                PositionInScene = new Vector3(board_x, board_y, 5);
            }
        }

        public Vector3 PositionInScene { get; set; }

        public string TypeName
        {
            get { return Type.ToString(); }
        }

        /// <summary>
        /// For messging system to send data to others
        /// </summary>
        public List<MessageData> OutputMessageList { get; protected set; }

        public GenericCube()
        {
            this.OutputMessageList = new List<MessageData>();
        }

        public virtual void Update() { }

        /// <summary>
        /// Destroyed by the player's path: the board removes it (and swaps it, see CubeConfig.DestroySwap)
        /// </summary>
        public virtual void Destroy()
        {
            AddRemoveMessage();
        }

        /// <summary>
        /// Destroyed by a blast or a radiance
        /// </summary>
        public virtual void InDirectDestroy()
        {
            AddRemoveMessage();
        }

        /// <summary>
        /// Removed without score (e.g. a cube replaced by a new bomb)
        /// </summary>
        public virtual void DestroyNoScore()
        {
            AddRemoveMessage();
        }

        private void AddRemoveMessage()
        {
            MessageData message = new MessageData();
            message.From = MessageDefinition.CUBE_OBJECT;
            message.To = MessageDefinition.BOARD_MANAGER;
            message.EventType = (int)EventType.RemoveCube;
            message.Data.Add(this.PositionInBoard);
            this.OutputMessageList.Add(message);
        }

        public void SetBoardPosition(int x, int y) { this.PositionInBoard = new Vector2(x, y); }
    }
}
