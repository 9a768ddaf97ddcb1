/*
 * Describes one bomb sequence entry: its cube type, step, name, originating tile and affected
 * tiles, flags for whether each tile group's effect has played or is delayed, and a modifier
 * operator with its step.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using GameScene.Data.Board.Interface;

namespace GameScene.Data.Board.Interface
{
    public interface IBombSequence
    {
        CubeType Type { get; set; }
        int BombStep { get; set; }
        string Name { get; set; }

        bool IsPlayOriginTileEffectDone { get; set; }
        bool IsPlayEffectTileDone { get; set; }

        List<GenericBoardTileData> EffectTile { get; set; }
        GenericBoardTileData OriginateTile { get; set; }

        List<GenericBoardTileData> TileList { get; set; }
        /// <summary>
        /// Unlike the flat TileList, this nests tile lists inside an outer list.
        /// </summary>
        List<List<GenericBoardTileData>> TileRaduisList { get; set; }

        bool IsDelayForOriginalTile { get; set; }
        bool IsDelayForEffectTile { get; set; }

        SequenceModifier.Operator ModifierOperator { get; set; }
        int ModifierStep { get; set; }

        void UpdateModifierStep();

    }
}
