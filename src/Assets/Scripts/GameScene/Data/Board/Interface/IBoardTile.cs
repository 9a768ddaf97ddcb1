/*
 * Describes a board tile by its settable board coordinates, scene position and transform, a type
 * name, and a GenericCube array that callers can replace.
 */
using UnityEngine;

using GameScene.Data.GameObject.Cubes;
using GameScene.Data.GameObject.Interface;

using GameScene.Data.Board.Interface;

namespace GameScene.Data.Board.Interface
{
    public interface IBoardTile
    {
        Vector2 PositionInBoard { get; set; }
        Vector3 PositionInScene { get; }

        string TypeName { get; }
        Transform TileSceneObject { get; }

        GenericCube[] LayerCubeData { get; set; }
    }
}
