/*
 * Describes a scene object with read-only board and scene positions, a transform, a type name and
 * an output message list, plus update and two destroy calls.
 */
using System.Collections.Generic;

using UnityEngine;

namespace GameScene.Data.GameObject.Interface
{
    public interface IGameObject
    {
        Transform SceneObject { get; }
        Vector2 PositionInBoard { get; }
        Vector3 PositionInScene { get; }
        string TypeName { get; }
        List<MessageData> OutputMessageList { get; }

        void Update();
        void Destroy();
        void InDirectDestroy();
    }
}
