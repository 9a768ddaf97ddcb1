using System.Collections.Generic;
using GameScene.Data.Board.Interface;

namespace GameScene.Data.Board
{
    /// <summary>
    /// A bomb's blast: the tiles it reaches and how far it has got (BombSequenceData, BombNoneSequenceData)
    /// </summary>
    public abstract class GenericBombSequence : IBombSequence
    {
        public CubeType Type { get; set; }
        public int BombStep { get; set; }
        public string Name { get; set; }

        public bool IsPlayOriginTileEffectDone { get; set; }
        public bool IsPlayEffectTileDone { get; set; }

        public List<GenericBoardTileData> EffectTile { get; set; }
        public GenericBoardTileData OriginateTile { get; set; }

        /// <summary>
        /// The tiles the blast reaches, in blast order (null = an empty step)
        /// </summary>
        public List<GenericBoardTileData> TileList { get; set; }
        /// <summary>
        /// For each entry of TileList, the tiles its radiance reaches (or null)
        /// </summary>
        public List<List<GenericBoardTileData>> TileRaduisList { get; set; }

        public bool IsDelayForOriginalTile { get; set; }
        public bool IsDelayForEffectTile { get; set; }

        public SequenceModifier.Operator ModifierOperator { get; set; }
        public int ModifierStep { get; set; }

        protected GenericBombSequence()
        {
            this.BombStep = 1;
            this.TileList = new List<GenericBoardTileData>();
            this.TileRaduisList = new List<List<GenericBoardTileData>>();
            this.EffectTile = new List<GenericBoardTileData>();
        }

        public void UpdateModifierStep()
        {
            if (this.ModifierOperator == SequenceModifier.Operator.Multiply)
                this.BombStep *= this.ModifierStep;
        }
    }
}
