using System.Collections.Generic;

namespace GameScene.Data.Board
{
    /// <summary>
    /// A board loaded from BoardData/{name}.xml: its tiles and the cubes waiting above each column
    /// </summary>
    public class BoardData
    {
        /// <summary>
        /// A cube type a board spawns, with its weight
        /// </summary>
        public class CubeChance
        {
            public string Symbol;
            /// <summary>
            /// (int)CubeType
            /// </summary>
            public int Type;
            public int GenerateChance;
        }

        public int BoardId { get; set; }
        public string BoardName { get; set; }

        /// <summary>
        /// Tiles as [y][x] (row, column)
        /// </summary>
        public List<List<GenericBoardTileData>> TileList { get; set; }

        /// <summary>
        /// Cube types of the board file's random cubes
        /// </summary>
        public List<CubeChance> RandomCubeChanceList { get; set; }
        /// <summary>
        /// Cube types (with weights) of the cubes that drop in from above
        /// </summary>
        public List<CubeChance> DropCubeChanceList { get; set; }

        /// <summary>
        /// For each column, the cubes waiting to drop in; index 0 drops in first
        /// </summary>
        public List<List<CubeType>> CubePoolList { get; set; }

        public BoardData()
        {
            TileList = new List<List<GenericBoardTileData>>();
            RandomCubeChanceList = new List<CubeChance>();
            DropCubeChanceList = new List<CubeChance>();
        }

        /// <summary>
        /// Fills each column's pool with one column's worth of cubes, weighted by DropCubeChanceList
        /// </summary>
        public void GenerateCubePool()
        {
            CubePoolList = new List<List<CubeType>>();
            for (int x = 0; x < TileList[0].Count; x++)
            {
                List<CubeType> columnPool = new List<CubeType>();
                AddCubesToPool(columnPool, TileList.Count);
                CubePoolList.Add(columnPool);
            }
        }

        /// <summary>
        /// Takes count cubes from column x's pool (refilled when short) for the column's count empty tiles:
        /// index 0 goes to the top tile, the last one (the first to drop in) to the lowest tile
        /// </summary>
        public List<CubeType> PopCubesFromCubePool(int x, int count)
        {
            List<CubeType> columnPool = CubePoolList[x];
            if (columnPool.Count < count)
            {
                AddCubesToPool(columnPool, count - columnPool.Count + TileList.Count);
            }

            List<CubeType> result = columnPool.GetRange(0, count);
            columnPool.RemoveRange(0, count);
            result.Reverse();
            return result;
        }

        private void AddCubesToPool(List<CubeType> columnPool, int count)
        {
            int totalChance = 0;
            foreach (CubeChance chance in DropCubeChanceList)
            {
                totalChance += chance.GenerateChance;
            }

            for (int i = 0; i < count; i++)
            {
                int rand = UnityEngine.Random.Range(0, totalChance);
                foreach (CubeChance chance in DropCubeChanceList)
                {
                    if (rand < chance.GenerateChance)
                    {
                        columnPool.Add((CubeType)chance.Type);
                        break;
                    }
                    rand -= chance.GenerateChance;
                }
            }
        }
    }
}
