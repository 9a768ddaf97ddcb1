/*
 * Entry portal. ExecutePortal queues a WarpOut message from PORTAL_OBJECT to BOARD_MANAGER
 * holding, by index, the portal name, pair id, given position and cube type, so the receiver must
 * read them in that order.
 */
using System.Collections.Generic;
using UnityEngine;
using GameScene.Data.GameObject.Interface;

namespace GameScene.Data.GameObject.Portal
{
    public class PortalIn : GenericPortal
    {
        public PortalIn()
        {
            TypeName = "PortalIn";
        }

        /// <summary>
        /// The fields are set here; the implicit parameterless base constructor still runs first
        /// and creates OutputMessageList.
        /// </summary>
        public PortalIn(string portalName, int pairId)
        {
            TypeName = "PortalIn";
            PortalName = portalName;
            PortalPairId = pairId;
        }

        public override void ExecutePortal(Vector2 position, CubeType cubeType)
        {
            MessageData message = new MessageData();
            message.From = MessageDefinition.PORTAL_OBJECT;
            message.To = MessageDefinition.BOARD_MANAGER;
            message.EventType = (int)PortalEventType.WarpOut;
            List<object> dataList = new List<object>();
            dataList.Add(this.PortalName);
            dataList.Add(this.PortalPairId);
            dataList.Add(position);
            dataList.Add(cubeType);
            message.Data = dataList;
            this.OutputMessageList.Add(message);
        }
    }
}
