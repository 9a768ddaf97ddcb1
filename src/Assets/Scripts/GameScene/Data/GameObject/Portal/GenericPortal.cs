/*
 * Base for board portals. It stores a portal's name, pair id and type name, turns a board cell
 * into a scene position, and collects outgoing MessageData in OutputMessageList for a reader to
 * take. Update, Destroy, InDirectDestroy and ExecutePortal do nothing here; subclasses override
 * ExecutePortal to queue warp messages.
 */
using System.Collections.Generic;
using UnityEngine;
using GameScene.Data.GameObject.Interface;

namespace GameScene.Data.GameObject.Portal
{
    public class GenericPortal : IGameObject
    {
        public float TILE_WIDTH = 80;
        public float TILE_HEIGHT = 80;
        public int STARTLOCATION_X = 43;
        public int STARTLOCATION_Y = 672;
		
		public enum PortalEventType
        {
            WarpOut = 0,

            WarpIn,
        }
		
		/// <summary>
        /// The scene object of this portal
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
                // Setting the board cell also sets PositionInScene. x grows right from
                // STARTLOCATION_X, y shrinks downward from STARTLOCATION_Y, and z ends at 5. Cell
                // (2, 3) gives (203, 432, 5).
                _boardPosition = value;
				float board_x = _boardPosition.x*TILE_WIDTH+STARTLOCATION_X;
				float board_y = STARTLOCATION_Y-_boardPosition.y*TILE_HEIGHT;
                PositionInScene = new Vector3(board_x, board_y, 0);
				PositionInScene += new Vector3(0,0,5);
            }
        }

        public string PortalName { get; protected set; }
        public string TypeName { get; protected set; }
        public int PortalPairId { get; protected set; }
        /// <summary>
        /// For messging system to send data to others
        /// </summary>
        public List<MessageData> OutputMessageList { get; protected set; }
        public Vector3 PositionInScene { get; set; }

        public GenericPortal()
        {
            this.OutputMessageList = new List<MessageData>();
        }

        public GenericPortal(string portalName, int pairId)
        {
            this.PortalName = portalName;
            this.PortalPairId = pairId;
        }

        public virtual void Update() { }

        public virtual void Destroy() { }

        public virtual void InDirectDestroy() { }

        public virtual void ExecutePortal(Vector2 position, CubeType cubeType) { }

        /// <summary>
        /// A new empty list replaces the old one rather than clearing it, so a list a reader
        /// already took keeps its messages.
        /// </summary>
        public void ClearOutputMessageList()
        {
            this.OutputMessageList = new List<MessageData>();
        }
    }
}
