using System.Collections.Generic;
using UnityEngine;
using GameScene.Data.GameObject.Interface;

namespace GameScene.Data.GameObject.Obstacle
{
    /// <summary>
    /// Gerneric class of all obstacles
    /// </summary>
    public abstract class GenericObstacle : IGameObject
    {
        /// <summary>
        /// Tile size in scene units. The PositionInBoard setter multiplies board coordinates by
        /// these values.
        /// </summary>
        public const int TILE_WIDTH = 80;
        public const int TILE_HEIGHT = 80;
        public const int STARTLOCATION_X = 0;
        public const int STARTLOCATION_Y = 0;

        /// <summary>
        /// For moving state.
        /// Indicate the obstacle can move or not
        /// </summary>
        public bool IsMovable { get; protected set; }
        /// <summary>
        /// For destroy state.
        /// Indicate the obstacle can destroy by player directly or not.
        /// </summary>
        public bool IsDestroyable { get; protected set; }
        /// <summary>
        /// For destory state.
        /// Indicate the obstacle can destroy by nearby path or not.
        /// </summary>
        public bool IsDestroyableByPathNearby { get; protected set; }
        /// <summary>
        /// Indicate the cube is inside of the obstacle(could be lock made from rope, egg, box etc.)
        /// </summary>
        public bool IsLockCubeInside { get; protected set; }
        /// <summary>
        /// Indicate the cube is blocked by obstacle the or not
        /// </summary>
        public bool IsBlockingCube { get; protected set; }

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
                // Setting the board position also moves the scene position. Board (2, 3) becomes
                // (160, 240, -12), and every obstacle sits at the fixed depth -12.
                PositionInScene = new Vector3(_boardPosition.x * TILE_WIDTH, _boardPosition.y * TILE_HEIGHT, -12f);
            }
        }

        /// <summary>
        /// The scene object of this obstacle
        /// </summary>
        public Transform SceneObject { get; set; }
        /// <summary>
        /// Returns the obstacle type name
        /// </summary>
        public string TypeName { get; protected set; }
        /// <summary>
        /// Return this round game score after obstacle was destroy directly
        /// </summary>
        public int Score { get; protected set; }
        /// <summary>
        /// Return this round game score after obstacle was destroy indirectly
        /// </summary>
        public int ScoreFromExplosionRadius { get; protected set; }
        /// <summary>
        /// For messging system to send data to others
        /// </summary>
        public List<MessageData> OutputMessageList { get; protected set; }
        public Vector3 PositionInScene { get; set; }

        public enum ObstacleEventType
        {
            Create = 0,

            DirectDestroy,

            InDirectDestroy,
        }

        public GenericObstacle()
        {
            // The list is created here so that Destroy and InDirectDestroy can append to it
            // without a null check.
            this.OutputMessageList = new List<MessageData>();
            this.IsMovable = false;
        }

        /// <summary>
        /// A method to handle dstroy message from different outside components
        /// If the target object does not support the target event, skip it
        /// </summary>
        public virtual void Destroy()
        {
            // Each call removes one life, and a message is queued only once Life is zero or below.
            // If a subclass never sets Life, it stays 0, so the first call already queues the
            // message. Every later call queues another one.
            Life--;

            if (this.Life <= 0)
            {
                // Payload layout read by the board manager by index: [0] Score as int, [1]
                // PositionInBoard as Vector2.
                MessageData message = new MessageData();
                message.From = MessageDefinition.OBSTACLE_OBJECT;
                message.To = MessageDefinition.BOARD_MANAGER;
                message.EventType = (int)ObstacleEventType.DirectDestroy;
                List<object> obstacleData = new List<object>();
                obstacleData.Add(this.Score);
                obstacleData.Add(this.PositionInBoard);
                message.Data = obstacleData;
                this.OutputMessageList.Add(message);
            }
        }

        /// <summary>
        /// A method to handle Indirect dstroy message from different outside components
        /// </summary>
        public virtual void InDirectDestroy()
        {
            Life--;

            if (this.Life <= 0)
            {
                // Same layout as Destroy, but [0] carries ScoreFromExplosionRadius instead of
                // Score.
                MessageData message = new MessageData();
                message.From = MessageDefinition.OBSTACLE_OBJECT;
                message.To = MessageDefinition.BOARD_MANAGER;
                message.EventType = (int)ObstacleEventType.InDirectDestroy;
                List<object> obstacleData = new List<object>();
                obstacleData.Add(this.ScoreFromExplosionRadius);
                obstacleData.Add(this.PositionInBoard);
                message.Data = obstacleData;
                this.OutputMessageList.Add(message);
            }
        }

        /// <summary>
        /// Returns the life left of this obstacle
        /// </summary>
        public int Life { get; protected set; }

        /// <summary>
        /// Called by the owner every frame. Subclasses put their own per-frame behaviour here.
        /// </summary>
        public abstract void Update();

        /// <summary>
        /// Goes through the PositionInBoard setter, so the scene position is recomputed as well.
        /// </summary>
        public void SetBoardPosition(int x, int y) { this.PositionInBoard = new Vector2(x, y); }
    }
}
