/*
 * Exit portal. ExecutePortal queues a WarpIn message from PORTAL_OBJECT to BOARD_MANAGER holding
 * three items by index: the portal name, the pair id and the given position; the cubeType argument
 * is not included.
 */
using System.Collections.Generic;
using UnityEngine;
using GameScene.Data.GameObject.Interface;

namespace GameScene.Data.GameObject.Portal
{
    public class PortalOut : GenericPortal
    {
        public PortalOut()
        {
            TypeName = "PortalOut";
        }

        /// <summary>
        /// The fields are set here; the implicit parameterless base constructor still runs first
        /// and creates OutputMessageList.
        /// </summary>
        public PortalOut(string portalName, int pairId)
        {
            TypeName = "PortalOut";
            PortalName = portalName;
            PortalPairId = pairId;
        }

        public override void ExecutePortal(Vector2 position, CubeType cubeType)
        {
            MessageData message = new MessageData();
            message.From = MessageDefinition.PORTAL_OBJECT;
            message.To = MessageDefinition.BOARD_MANAGER;
            message.EventType = (int)PortalEventType.WarpIn;
            List<object> dataList = new List<object>();
            dataList.Add(this.PortalName);
            dataList.Add(this.PortalPairId);
            dataList.Add(position);
            message.Data = dataList;
            this.OutputMessageList.Add(message);
        }
    }
}
