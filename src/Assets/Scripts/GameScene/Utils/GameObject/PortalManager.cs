/*
 * Keeps the board's portals in two static tables, entrances and exits, keyed by pair id. It queues
 * messages when a cube comes out of a portal. WarpCubeOut looks up the exit for a pair and, if
 * that tile is a normal tile with no cube, queues a PORTAL_RE_CREATE message for the game
 * controller in OutputMessageList. ClearMessageData empties that queue.
 */
using System.Collections.Generic;
using GameScene.Data;
using GameScene.Data.Board;
using GameScene.Data.GameObject.Portal;
using GameScene.Utils.Board;
using UnityEngine;

namespace GameScene.Utils.GameObject
{
    public static class PortalManager
    {
        public static Dictionary<int, GenericPortal> PortalInDictionary { get; private set; }
        public static Dictionary<int, GenericPortal> PortalOutDictionary { get; private set; }
        public static List<MessageData> OutputMessageList { get; private set; }

        public static void ClearMessageData()
        {
            OutputMessageList = new List<MessageData>();
        }
        /// <summary>
        /// Must run before AddPortalIn, AddPortalOut or any lookup, because it creates the tables
        /// and the message list.
        /// </summary>
        public static void InitPortalManager()
        {
            PortalInDictionary = new Dictionary<int, GenericPortal>();
            PortalOutDictionary = new Dictionary<int, GenericPortal>();
            OutputMessageList = new List<MessageData>();
        }

        /// <summary>
        /// The first portal registered for a pair id is kept, and later ones with the same id are
        /// ignored.
        /// </summary>
        public static void AddPortalIn(GenericPortal portalData)
        {
            if (!PortalInDictionary.ContainsKey(portalData.PortalPairId))
            {
                PortalInDictionary.Add(portalData.PortalPairId, portalData);
            }
        }
        
        public static void AddPortalOut(GenericPortal portalData)
        {
            if (!PortalOutDictionary.ContainsKey(portalData.PortalPairId))
            {
                PortalOutDictionary.Add(portalData.PortalPairId, portalData);
            }
        }

        /// <summary>
        /// Returns null when no exit has this pair id.
        /// </summary>
        public static Vector2? GetPortalOutPosition(int portalPairId)
        {
            if (PortalOutDictionary.ContainsKey(portalPairId))
            {
                return PortalOutDictionary[portalPairId].PositionInBoard;
            }
            return null;
        }

        public static Vector2? GetPortalInPosition(int portalPairId)
        {
            if (PortalInDictionary.ContainsKey(portalPairId))
            {
                return PortalInDictionary[portalPairId].PositionInBoard;
            }
            return null;
        }

        /// <summary>
        /// Returns true only when a message was queued. A missing exit, an exit tile that is not a
        /// normal tile, or an occupied exit returns false and queues nothing. The message data is
        /// [exit position, cube type, pair id], in that order.
        /// </summary>
        public static bool WarpCubeOut(List<List<GenericBoardTileData>> tileList,int portalPairId, CubeType cubeType)
        {
            if (GetPortalOutPosition(portalPairId).HasValue)
            {
                Vector2 outputPosition = GetPortalOutPosition(portalPairId).Value;
                if (tileList[(int) outputPosition.y][(int) outputPosition.x] is NormalBoardTile)
                {
                    NormalBoardTile nbt =(NormalBoardTile) tileList[(int) outputPosition.y][(int) outputPosition.x];
                    if(nbt.LayerCubeData[1] == null)
                    {
                        MessageData message = new MessageData();
                        // A module address is the game scene state plus the module type. This
                        // message goes from the board to the game controller.
                        message.From = (int)Main.APP_STATE.GameScene + (int)GameModule.ModuleUtil.ModuleType.BOARD;
                        message.To = (int)Main.APP_STATE.GameScene + (int)GameModule.ModuleUtil.ModuleType.GAME_CONTROLLER;
                        message.EventType = (int)MESSGAE_EVENT_TYPE.PORTAL_RE_CREATE;
                        List<object> objs = new List<object>();
                        objs.Add(nbt.PositionInBoard);
                        objs.Add(cubeType);
                        objs.Add(portalPairId);
                        message.Data = objs;
                        OutputMessageList.Add(message);
                        return true;
                    }
                }
            }
            return false;
        }

    }
}
