/*
 * Builds the list of tiles a combined bomb destroys, with the shape chosen by the combination
 * type, and registers it in TempBombSequencePool under the origin tile's board position. Each
 * branch creates a BombSequenceData and fills its parallel TileList and TileRaduisList, using null
 * entries to pad fixed-width groups. It adds the origin, and in some branches the tiles it takes,
 * to AllBlastListForCheck so later scans skip them. Most branches then walk the finished list and
 * start CheckBombCubeSequence for each bomb caught in the blast. The screen and double colour
 * branches also create off-board ColorBomb tiles at negative coordinates, whose pool keys cannot
 * collide with real board positions.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using GameScene.Data.Board;
using GameScene.Data.Board.Interface;
using GameScene.Data.GameObject.Cubes;
using GameScene.Utils.Board;
using UnityEngine;

namespace GameScene.Utils.Board
{
    public partial class BoardManager : MonoBehaviour
    {
        /// <summary>
        /// Dispatches on currentCubeType; a type other than the six handled here falls through with
        /// no effect. The scanning branches need an origin whose position is inside the grid, and a
        /// present layer 1 cube wherever its type is read for chaining. Results show only through
        /// the shared fields it changes: TempBombSequencePool, AllBlastListForCheck,
        /// TileNoneScoreList, ChangingCubeTypeList and TempStartTileBlast.
        /// </summary>
        private void CheckBombCubeCombineSequence(NormalBoardTile tile, CubeType currentCubeType)
        {
            // The type passed to every chained CheckBombCubeSequence call below comes from the
            // origin's layer 1 cube, not from currentCubeType. An origin whose own cube differs
            // from the combination type therefore still passes its own cube's type on.
            GenericCube currentCubeData = tile.LayerCubeData[1];
            IBombSequence sequence = null;
            // Large surround: collects every eligible tile within two cells on both axes (a 5 by 5
            // square), with the inner ring ordered before the outer ring.
            if (currentCubeType == CubeType.LargeSurroundBomb)
            {
                // A fresh sequence is built on every call. The origin tile itself never enters
                // TileList in this branch.
                sequence = new BombSequenceData();
                // Only this branch sets a modifier (multiply, step 2). The other branches leave
                // ModifierOperator and ModifierStep as BombSequenceData sets them.
                sequence.BombStep = 8;
                sequence.ModifierOperator = SequenceModifier.Operator.Multiply;
                sequence.ModifierStep = 2;
                sequence.OriginateTile = tile;
                sequence.Type = CubeType.LargeSurroundBomb;

                // Marking the origin first makes the scan skip offset (0,0) instead of taking the
                // origin as its own target.
                this.AllBlastListForCheck.Add(tile);
                // Step 1 visits the 3 by 3 square and step 2 the 5 by 5 square. Step 2 revisits
                // the inner cells, but any tile already taken is in AllBlastListForCheck and is
                // skipped. TileList therefore holds the radius 1 ring first, then only the new
                // radius 2 cells. Example: an origin at (4,4) yields up to 8 inner tiles, then up
                // to 16 outer ones.
                for (int step = 1; step <= 2; step++)
                {
                    for (int i = -1 * step; i <= step; i++)
                    {
                        for (int j = -1 * step; j <= step; j++)
                        {
                            // Keeps x and y inside 0..8. Example: for an origin at (0,0) with step
                            // 1, only offsets 0 and 1 pass on each axis, so at most 3 neighbours
                            // besides the origin are examined.
                            if (tile.PositionInBoard.y + j >= 0 && tile.PositionInBoard.y + j < 9 && tile.PositionInBoard.x + i >= 0 && tile.PositionInBoard.x + i < 9)
                            {
                                // TileList is indexed row first, so y picks the row and x the
                                // column. PositionInBoard is a float Vector2 and is cast to int.
                                GenericBoardTileData currentTile = boardData.TileList[(int)tile.PositionInBoard.y + j][(int)tile.PositionInBoard.x + i];
                                if (currentTile is NormalBoardTile)
                                {
                                    // A tile taken by this sequence or an earlier one is skipped.
                                    // Non-normal tiles are simply passed over.
                                    if (AllBlastListForCheck.Contains(currentTile))
                                        continue;
                                    if (currentTile is NormalBoardTile)
                                    {
                                        NormalBoardTile item = (NormalBoardTile)currentTile;
                                        // When layer 1 is empty, the tile is judged by its layer 2
                                        // cube. A tile with neither layer is ignored.
                                        if (item.LayerCubeData[1] == null)
                                        {
                                            if (item.LayerCubeData[2] != null)
                                            {

                                                CubeConfig cubeConfig = CubeManager.inst.cubeConfigList[item.LayerCubeData[2].Type];
                                                // IsDesBlast from the cube's config decides whether
                                                // the blast takes the tile. Unlike the cross scans,
                                                // IsBlockBlast plays no part in the square.
                                                if (cubeConfig.IsDesBlast && !AllBlastListForCheck.Contains(item))
                                                {
                                                    AllBlastListForCheck.Add(item);
                                                    sequence.TileList.Add(item);
                                                    // GetRadianceBlast's result is stored at the same
                                                    // index as the tile, which keeps TileList and
                                                    // TileRaduisList parallel.
                                                    sequence.TileRaduisList.Add(GetRadianceBlast(item));
                                                }
                                            }
                                        }
                                        else
                                        {

                                            CubeConfig cubeConfig = CubeManager.inst.cubeConfigList[item.LayerCubeData[1].Type];
                                            if (cubeConfig.IsDesBlast && !AllBlastListForCheck.Contains(item))
                                            {
                                                // Layer 1 cubes whose type is at or below Mango are
                                                // also recorded in TileNoneScoreList; layer 2 tiles
                                                // are not.
                                                if (item.LayerCubeData[1].Type <= CubeType.Mango)
                                                    TileNoneScoreList.Add(item);
                                                AllBlastListForCheck.Add(item);
                                                sequence.TileList.Add(item);
                                                sequence.TileRaduisList.Add(GetRadianceBlast(item));
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
                // The pool is created lazily. If the origin position already has a sequence, the
                // earlier one is kept and this one is not registered, but its tiles stay marked in
                // AllBlastListForCheck.
                if (sequence != null)
                {
                    if (TempBombSequencePool == null)
                    {

                        TempBombSequencePool = new Dictionary<Vector2, IBombSequence>();
                    }

                    if (!TempBombSequencePool.ContainsKey(tile.PositionInBoard))
                    {
                        TempBombSequencePool.Add(tile.PositionInBoard, sequence);
                    }
                }
                
                // Chaining runs after registration, so the pool receives this sequence before any
                // nested ones started from inside it. Tiles on PathList are skipped. Only tiles
                // for which CheckIsBombInside is true start a new CheckBombCubeSequence, which
                // shares the same fields.
                for (int i = 0; i < sequence.TileList.Count; i++)
                {
                    GenericBoardTileData data = sequence.TileList[i];
                    if (data is NormalBoardTile && !PathList.Contains(data) && CheckIsBombInside((NormalBoardTile)data))
                        CheckBombCubeSequence((NormalBoardTile)data, (int)currentCubeData.Type);
                }
                
                
            }
            else if (currentCubeType == CubeType.CrossBomb)
            {
                // Cross bomb: scans the origin's row and column outward in four directions. A
                // direction stops at the first tile whose layer 1 config has IsBlockBlast.
                sequence = new BombSequenceData();
                sequence.BombStep = 4;
                
                sequence.OriginateTile = tile;
                sequence.Type = currentCubeType;
                // Each direction keeps its own list so the results can later be interleaved by
                // distance. In this branch only the origin is added to AllBlastListForCheck; the
                // ray tiles are recorded only in these lists.
                List<GenericBoardTileData> tileRight = new List<GenericBoardTileData>();
                List<GenericBoardTileData> tileLeft = new List<GenericBoardTileData>();
                List<GenericBoardTileData> tileDown = new List<GenericBoardTileData>();
                List<GenericBoardTileData> tileUp = new List<GenericBoardTileData>();
                AllBlastListForCheck.Add(tile);
                // Scans toward increasing x from the origin's column. The first cell is the origin
                // itself, which was just marked and is skipped by the continue below. Non-normal
                // tiles are passed over without stopping the scan.
                for (int j = (int)tile.PositionInBoard.x; j < 9; j++)
                {
                    GenericBoardTileData arrTile = boardData.TileList[(int)tile.PositionInBoard.y][j];
                    if (arrTile is NormalBoardTile)
                    {
                        // An already taken tile is skipped without ending the ray, so the scan
                        // carries on past it.
                        if (AllBlastListForCheck.Contains(arrTile))
                            continue;
                        NormalBoardTile checkTile = (NormalBoardTile)arrTile;
                        // A tile with only a layer 2 cube can be taken but never stops the scan,
                        // because IsBlockBlast is read only for layer 1.
                        if (checkTile.LayerCubeData[1] == null)
                        {
                            if (checkTile.LayerCubeData[2] != null)
                            {

                                CubeConfig cubeConfig = CubeManager.inst.cubeConfigList[checkTile.LayerCubeData[2].Type];
                                if (cubeConfig.IsDesBlast && !AllBlastListForCheck.Contains(checkTile))
                                    tileRight.Add(checkTile);
                            }
                        }
                        else
                        {

                            CubeConfig cubeConfig = CubeManager.inst.cubeConfigList[checkTile.LayerCubeData[1].Type];
                            if (cubeConfig.IsDesBlast && !AllBlastListForCheck.Contains(checkTile))
                                tileRight.Add(checkTile);
                            // A blocking cube that is IsDesBlast is added before the break, so it
                            // is destroyed and ends the ray. A blocker that is not IsDesBlast ends
                            // the ray without being taken. Example: if the cell two to the right
                            // blocks, tileRight gets at most the cells at distances 1 and 2.
                            if (cubeConfig.IsBlockBlast)
                                break;
                        }
                    }
                }
                // Same rule toward decreasing x, down to column 0.
                for (int j = (int)tile.PositionInBoard.x; j >= 0; j--)
                {
                    GenericBoardTileData arrTile = boardData.TileList[(int)tile.PositionInBoard.y][j];
                    if (arrTile is NormalBoardTile)
                    {
                        if (AllBlastListForCheck.Contains(arrTile))
                            continue;
                        NormalBoardTile checkTile = (NormalBoardTile)arrTile;
                        if (checkTile.LayerCubeData[1] == null)
                        {
                            if (checkTile.LayerCubeData[2] != null)
                            {

                                CubeConfig cubeConfig = CubeManager.inst.cubeConfigList[checkTile.LayerCubeData[2].Type];
                                if (cubeConfig.IsDesBlast && !AllBlastListForCheck.Contains(checkTile))
                                    tileLeft.Add(checkTile);
                            }
                        }
                        else
                        {

                            CubeConfig cubeConfig = CubeManager.inst.cubeConfigList[checkTile.LayerCubeData[1].Type];
                            if (cubeConfig.IsDesBlast && !AllBlastListForCheck.Contains(checkTile))
                                tileLeft.Add(checkTile);
                            if (cubeConfig.IsBlockBlast)
                                break;
                        }
                    }
                }

                // Walking toward increasing y, row by row, fills tileDown.
                for (int j = (int)tile.PositionInBoard.y; j < 9; j++)
                {
                    GenericBoardTileData checkTile = boardData.TileList[j][(int)tile.PositionInBoard.x];
                    if (checkTile is NormalBoardTile)
                    {
                        if (AllBlastListForCheck.Contains(checkTile))
                            continue;
                        var item = (NormalBoardTile)checkTile;
                        if (item.LayerCubeData[1] == null)
                        {
                            if (item.LayerCubeData[2] != null)
                            {

                                CubeConfig cubeConfig = CubeManager.inst.cubeConfigList[item.LayerCubeData[2].Type];
                                if (cubeConfig.IsDesBlast && !AllBlastListForCheck.Contains(item))
                                    tileDown.Add(item);
                            }
                        }
                        else
                        {

                            CubeConfig cubeConfig = CubeManager.inst.cubeConfigList[item.LayerCubeData[1].Type];
                            if (cubeConfig.IsDesBlast && !AllBlastListForCheck.Contains(item))
                                tileDown.Add(item);
                            if (cubeConfig.IsBlockBlast)
                                break;
                        }
                    }
                }

                // Walking toward decreasing y fills tileUp.
                for (int j = (int)tile.PositionInBoard.y; j >= 0; j--)
                {
                    GenericBoardTileData checkTile = boardData.TileList[j][(int)tile.PositionInBoard.x];
                    if (checkTile is NormalBoardTile)
                    {
                        if (AllBlastListForCheck.Contains(checkTile))
                            continue;
                        var item = (NormalBoardTile)checkTile;
                        if (item.LayerCubeData[1] == null)
                        {
                            if (item.LayerCubeData[2] != null)
                            {

                                CubeConfig cubeConfig = CubeManager.inst.cubeConfigList[item.LayerCubeData[2].Type];
                                if (cubeConfig.IsDesBlast && !AllBlastListForCheck.Contains(item))
                                    tileUp.Add(item);
                            }
                        }
                        else
                        {

                            CubeConfig cubeConfig = CubeManager.inst.cubeConfigList[item.LayerCubeData[1].Type];
                            if (cubeConfig.IsDesBlast && !AllBlastListForCheck.Contains(item))
                                tileUp.Add(item);
                            if (cubeConfig.IsBlockBlast)
                                break;
                        }
                    }
                }

                // max is the length of the longest ray. Each index below emits exactly four slots
                // in the order left, right, up, down, with null where a ray is shorter. Example:
                // rays of left 2, right 0, up 1 and down 3 give max 3 and twelve entries: L0,
                // null, U0, D0, L1, null, null, D1, null, null, null, D2.
                List<int> listCount = new List<int>();
                listCount.Add(tileRight.Count);
                listCount.Add(tileLeft.Count);
                listCount.Add(tileUp.Count);
                listCount.Add(tileDown.Count);
                int max = listCount.Max();
                for (int index = 0; index < max; index++)
                {
                    if (index < tileLeft.Count)
                    {
                        sequence.TileList.Add(tileLeft[index]);
                        sequence.TileRaduisList.Add(GetRadianceBlast((NormalBoardTile)tileLeft[index]));
                    }
                    else
                    {
                        // Both lists receive the null so the slot layout stays fixed and indices
                        // stay aligned.
                        sequence.TileList.Add(null);
                        sequence.TileRaduisList.Add(null);
                    }

                    if (index < tileRight.Count)
                    {
                        sequence.TileList.Add(tileRight[index]);
                        sequence.TileRaduisList.Add(GetRadianceBlast((NormalBoardTile)tileRight[index]));
                    }
                    else
                    {
                        sequence.TileList.Add(null);
                        sequence.TileRaduisList.Add(null);
                    }

                    if (index < tileUp.Count)
                    {
                        sequence.TileList.Add(tileUp[index]);
                        sequence.TileRaduisList.Add(GetRadianceBlast((NormalBoardTile)tileUp[index]));
                    }
                    else
                    {
                        sequence.TileList.Add(null);
                        sequence.TileRaduisList.Add(null);
                    }

                    if (index < tileDown.Count)
                    {
                        sequence.TileList.Add(tileDown[index]);
                        sequence.TileRaduisList.Add(GetRadianceBlast((NormalBoardTile)tileDown[index]));
                    }
                    else
                    {
                        sequence.TileList.Add(null);
                        sequence.TileRaduisList.Add(null);
                    }
                }
                // Same lazy registration as the surround branch; a sequence already pooled at this
                // position is not replaced.
                if (sequence != null)
                {
                    if (TempBombSequencePool == null)
                    {

                        TempBombSequencePool = new Dictionary<Vector2, IBombSequence>();
                    }

                    if (!TempBombSequencePool.ContainsKey(tile.PositionInBoard))
                    {
                        TempBombSequencePool.Add(tile.PositionInBoard, sequence);
                    }
                }
                
                // Null padding entries fail the type test and are skipped.
                for (int i = 0; i < sequence.TileList.Count; i++)
                {
                    var data = sequence.TileList[i];
                    if (data is NormalBoardTile && !PathList.Contains(data) && CheckIsBombInside((NormalBoardTile)data))
                        CheckBombCubeSequence((NormalBoardTile)data, (int)currentCubeData.Type);
                }
                
            }
            else if (currentCubeType == CubeType.GrandCross)
            {
                // Grand cross: the same four blocked rays as the cross bomb, plus the origin's
                // four diagonal neighbours appended after the interleaved rays.
                sequence = new BombSequenceData();
                sequence.BombStep = 4;
                sequence.OriginateTile = tile;
                sequence.Type = CubeType.GrandCross;
                // IsDelayForOriginalTile is set here and in the colour branches, but not in the
                // plain cross or surround branches.
                sequence.IsDelayForOriginalTile = true;
                List<GenericBoardTileData> tileRight = new List<GenericBoardTileData>();
                List<GenericBoardTileData> tileLeft = new List<GenericBoardTileData>();
                List<GenericBoardTileData> tileDown = new List<GenericBoardTileData>();
                List<GenericBoardTileData> tileUp = new List<GenericBoardTileData>();
                // canRemoveTile collects the diagonal corners found by the 3 by 3 pass below.
                List<GenericBoardTileData> canRemoveTile = new List<GenericBoardTileData>();
                AllBlastListForCheck.Add(tile);
                for (int j = (int)tile.PositionInBoard.x; j < 9; j++)
                {
                    GenericBoardTileData arrTile = boardData.TileList[(int)tile.PositionInBoard.y][j];
                    if (arrTile is NormalBoardTile)
                    {
                        if (AllBlastListForCheck.Contains(arrTile))
                            continue;
                        NormalBoardTile checkTile = (NormalBoardTile)arrTile;
                        if (checkTile.LayerCubeData[1] == null)
                        {
                            if (checkTile.LayerCubeData[2] != null)
                            {

                                CubeConfig cubeConfig = CubeManager.inst.cubeConfigList[checkTile.LayerCubeData[2].Type];
                                if (cubeConfig.IsDesBlast && !AllBlastListForCheck.Contains(checkTile))
                                    tileRight.Add(checkTile);
                            }
                        }
                        else
                        {

                            CubeConfig cubeConfig = CubeManager.inst.cubeConfigList[checkTile.LayerCubeData[1].Type];
                            if (cubeConfig.IsDesBlast && !AllBlastListForCheck.Contains(checkTile))
                                tileRight.Add(checkTile);
                            if (cubeConfig.IsBlockBlast)
                                break;
                        }
                    }
                }
                for (int j = (int)tile.PositionInBoard.x; j >= 0; j--)
                {
                    GenericBoardTileData arrTile = boardData.TileList[(int)tile.PositionInBoard.y][j];
                    if (arrTile is NormalBoardTile)
                    {
                        if (AllBlastListForCheck.Contains(arrTile))
                            continue;
                        NormalBoardTile checkTile = (NormalBoardTile)arrTile;
                        if (checkTile.LayerCubeData[1] == null)
                        {
                            if (checkTile.LayerCubeData[2] != null)
                            {

                                CubeConfig cubeConfig = CubeManager.inst.cubeConfigList[checkTile.LayerCubeData[2].Type];
                                if (cubeConfig.IsDesBlast && !AllBlastListForCheck.Contains(checkTile))
                                    tileLeft.Add(checkTile);
                            }
                        }
                        else
                        {

                            CubeConfig cubeConfig = CubeManager.inst.cubeConfigList[checkTile.LayerCubeData[1].Type];
                            if (cubeConfig.IsDesBlast && !AllBlastListForCheck.Contains(checkTile))
                                tileLeft.Add(checkTile);
                            if (cubeConfig.IsBlockBlast)
                                break;
                        }
                    }
                }

                for (int j = (int)tile.PositionInBoard.y; j < 9; j++)
                {
                    GenericBoardTileData checkTile = boardData.TileList[j][(int)tile.PositionInBoard.x];
                    if (checkTile is NormalBoardTile)
                    {
                        if (AllBlastListForCheck.Contains(checkTile))
                            continue;
                        var item = (NormalBoardTile)checkTile;
                        if (item.LayerCubeData[1] == null)
                        {
                            if (item.LayerCubeData[2] != null)
                            {

                                CubeConfig cubeConfig = CubeManager.inst.cubeConfigList[item.LayerCubeData[2].Type];
                                if (cubeConfig.IsDesBlast && !AllBlastListForCheck.Contains(item))
                                    tileDown.Add(item);
                            }
                        }
                        else
                        {

                            CubeConfig cubeConfig = CubeManager.inst.cubeConfigList[item.LayerCubeData[1].Type];
                            if (cubeConfig.IsDesBlast && !AllBlastListForCheck.Contains(item))
                                tileDown.Add(item);
                            if (cubeConfig.IsBlockBlast)
                                break;
                        }
                    }
                }

                for (int j = (int)tile.PositionInBoard.y; j >= 0; j--)
                {
                    GenericBoardTileData checkTile = boardData.TileList[j][(int)tile.PositionInBoard.x];
                    if (checkTile is NormalBoardTile)
                    {
                        if (AllBlastListForCheck.Contains(checkTile))
                            continue;
                        var item = (NormalBoardTile)checkTile;
                        if (item.LayerCubeData[1] == null)
                        {
                            if (item.LayerCubeData[2] != null)
                            {

                                CubeConfig cubeConfig = CubeManager.inst.cubeConfigList[item.LayerCubeData[2].Type];
                                if (cubeConfig.IsDesBlast && !AllBlastListForCheck.Contains(item))
                                    tileUp.Add(item);
                            }
                        }
                        else
                        {

                            CubeConfig cubeConfig = CubeManager.inst.cubeConfigList[item.LayerCubeData[1].Type];
                            if (cubeConfig.IsDesBlast && !AllBlastListForCheck.Contains(item))
                                tileUp.Add(item);
                            if (cubeConfig.IsBlockBlast)
                                break;
                        }
                    }
                }
                // Offsets -1..1 on both axes, but any cell with i or j equal to 0 is skipped,
                // which leaves only the four corners; the rays already reach the orthogonal
                // neighbours. Corners off the grid fail the bounds check, so an origin at (0,0)
                // has only the corner (1,1).
                for (int i = -1; i <= 1; i++)
                {
                    for (int j = -1; j <= 1; j++)
                    {
                        if (tile.PositionInBoard.y + j >= 0 && tile.PositionInBoard.y + j < 9 && tile.PositionInBoard.x + i >= 0 && tile.PositionInBoard.x + i < 9)
                        {
                            GenericBoardTileData currentTile = boardData.TileList[(int)tile.PositionInBoard.y + j][(int)tile.PositionInBoard.x + i];
                            if (currentTile is NormalBoardTile)
                            {
                                if (AllBlastListForCheck.Contains(currentTile) || i == 0 || j == 0)
                                    continue;
                                if (currentTile is NormalBoardTile)
                                {
                                    NormalBoardTile item = (NormalBoardTile)currentTile;
                                    if (item.LayerCubeData[1] == null)
                                    {
                                        if (item.LayerCubeData[2] != null)
                                        {

                                            CubeConfig cubeConfig = CubeManager.inst.cubeConfigList[item.LayerCubeData[2].Type];
                                            if (cubeConfig.IsDesBlast && !AllBlastListForCheck.Contains(item))
                                                canRemoveTile.Add(item);
                                        }
                                    }
                                    else
                                    {

                                        CubeConfig cubeConfig = CubeManager.inst.cubeConfigList[item.LayerCubeData[1].Type];
                                        if (cubeConfig.IsDesBlast && !AllBlastListForCheck.Contains(item))
                                        {
                                            // As in the surround branch, layer 1 types at or below
                                            // Mango go to TileNoneScoreList. The ray tiles of this
                                            // branch do not.
                                            if (item.LayerCubeData[1].Type <= CubeType.Mango)
                                                TileNoneScoreList.Add(item);
                                            canRemoveTile.Add(item);
                                        }
                                    }
                                }

                            }
                        }
                    }
                }

                // The rays are interleaved exactly as in the cross bomb: four slots per index,
                // ordered left, right, up, down, with null where a ray has run out.
                List<int> listCount = new List<int>();
                listCount.Add(tileRight.Count);
                listCount.Add(tileLeft.Count);
                listCount.Add(tileUp.Count);
                listCount.Add(tileDown.Count);
                int max = listCount.Max();
                for (int index = 0; index < max; index++)
                {
                    if (index < tileLeft.Count)
                    {
                        sequence.TileList.Add(tileLeft[index]);
                        sequence.TileRaduisList.Add(GetRadianceBlast((NormalBoardTile)tileLeft[index]));

                    }
                    else
                    {
                        sequence.TileList.Add(null);
                        sequence.TileRaduisList.Add(null);
                    }

                    if (index < tileRight.Count)
                    {
                        sequence.TileList.Add(tileRight[index]);
                        sequence.TileRaduisList.Add(GetRadianceBlast((NormalBoardTile)tileRight[index]));

                    }
                    else
                    {
                        sequence.TileList.Add(null);
                        sequence.TileRaduisList.Add(null);
                    }

                    if (index < tileUp.Count)
                    {
                        sequence.TileList.Add(tileUp[index]);
                        sequence.TileRaduisList.Add(GetRadianceBlast((NormalBoardTile)tileUp[index]));

                    }
                    else
                    {
                        sequence.TileList.Add(null);
                        sequence.TileRaduisList.Add(null);
                    }

                    if (index < tileDown.Count)
                    {
                        sequence.TileList.Add(tileDown[index]);
                        sequence.TileRaduisList.Add(GetRadianceBlast((NormalBoardTile)tileDown[index]));

                    }
                    else
                    {
                        sequence.TileList.Add(null);
                        sequence.TileRaduisList.Add(null);
                    }
                }

                // The corners follow the ray block without padding, so TileList holds 4 × max
                // entries plus the corner count. With rays of 2, 0, 1 and 3 and two corners, that
                // is 14 entries.
                for (int index = 0; index < canRemoveTile.Count; index++)
                {
                    sequence.TileList.Add(canRemoveTile[index]);
                    sequence.TileRaduisList.Add(GetRadianceBlast((NormalBoardTile)canRemoveTile[index]));
                }
                if (sequence != null)
                {
                    if (TempBombSequencePool == null)
                    {

                        TempBombSequencePool = new Dictionary<Vector2, IBombSequence>();
                    }

                    if (!TempBombSequencePool.ContainsKey(tile.PositionInBoard))
                    {
                        TempBombSequencePool.Add(tile.PositionInBoard, sequence);
                    }
                }
                // The corners are part of the chaining walk, so a bomb on a diagonal corner also
                // starts CheckBombCubeSequence.
                for (int i = 0; i < sequence.TileList.Count; i++)
                {
                    var data = sequence.TileList[i];
                    if (data is NormalBoardTile && !PathList.Contains(data) && CheckIsBombInside((NormalBoardTile)data))
                        CheckBombCubeSequence((NormalBoardTile)data, (int)currentCubeData.Type);
                }
                
            }
            else if (currentCubeType == CubeType.CrossColor)
            {
                // ChangingCubeTypeList is replaced on each cross colour call, so it records only
                // this call's conversions.
                ChangingCubeTypeList = new Dictionary<Vector2, CubeType>();
                int crossColorType = -1;
                // CheckCubeTypeInPathList chooses the colour. A result of -1 means the sequence is
                // built but neither filled nor registered.
                crossColorType = CheckCubeTypeInPathList();
                // Types from AppleHBomb to MangoSurroundBomb are mapped through
                // ChangeBombTypeToNormal, so a bomb counts as the colour it is built on.
                if (crossColorType >= (int)CubeType.AppleHBomb && crossColorType <= (int)CubeType.MangoSurroundBomb)
                    crossColorType = (int)CubeManager.ChangeBombTypeToNormal((CubeType)crossColorType);
                sequence = new BombSequenceData();
                sequence.BombStep = 1;
                
                sequence.OriginateTile = tile;
                sequence.Type = CubeType.CrossColor;
                sequence.IsDelayForOriginalTile = true;
                sequence.IsDelayForEffectTile = true;
                // Twelve leading null slots precede the matched tiles in both parallel lists.
                for(int i = 0 ; i < 12 ; i ++) {
                    sequence.TileList.Add(null);
                    sequence.TileRaduisList.Add(null);
                }
                if (crossColorType != -1)
                {
                    // A whole-board scan. Unlike the radius branches, it walks each row's own
                    // Count rather than a fixed 9.
                    for (int i = 0; i < boardData.TileList.Count; i++)
                    {
                        for (int j = 0; j < boardData.TileList[i].Count; j++)
                        {
                            if (boardData.TileList[i][j] is NormalBoardTile)
                            {
                                NormalBoardTile normalTile = (NormalBoardTile)boardData.TileList[i][j];
                                if (normalTile.LayerCubeData[1] != null)
                                {
                                    // Only layer 1 is read here, so a tile with an empty layer 1
                                    // never matches.
                                    int cubeType = (int)normalTile.LayerCubeData[1].Type;
                                    // Board cubes are normalised the same way before comparing, so
                                    // a bomb of the chosen colour matches too.
                                    if (cubeType >= (int)CubeType.AppleHBomb && cubeType <= (int)CubeType.MangoSurroundBomb)
                                        cubeType = (int)CubeManager.ChangeBombTypeToNormal((CubeType)cubeType);
                                    // Tiles on PathList, or already taken by an earlier sequence,
                                    // are left out. Each match is marked at once so no later scan
                                    // takes it again.
                                    if (cubeType == crossColorType && !PathList.Contains(normalTile) && !AllBlastListForCheck.Contains(normalTile))
                                    {
                                        
                                        AllBlastListForCheck.Add(normalTile);
                                        // Only plain cubes, of type at or below Mango, are
                                        // converted; existing bombs keep their type.
                                        if (normalTile.LayerCubeData[1].Type <= CubeType.Mango)
                                        {
                                            // Range with int bounds excludes the maximum, so
                                            // random is 0 or 1.
                                            int random = UnityEngine.Random.Range(0, 2);
                                            
                                            // The plain type t becomes t + AppleHBomb when random
                                            // is 0, and t + AppleHBomb + 7 when random is 1.
                                            int newType = (int)normalTile.LayerCubeData[1].Type + (int)CubeType.AppleHBomb + (random * 7);
                                            // The original type is saved under the cube's own
                                            // PositionInBoard before it is overwritten.
                                            // ChangingCubeTypeList thus maps each converted
                                            // position to its previous type.
                                            ChangingCubeTypeList[normalTile.LayerCubeData[1].PositionInBoard] = normalTile.LayerCubeData[1].Type;
                                            normalTile.LayerCubeData[1].Type = (CubeType)newType;
                                        }
                                        sequence.TileList.Add(normalTile);
                                        sequence.TileRaduisList.Add(GetRadianceBlast(normalTile));
                                        // Matched tiles also go into EffectTile, alongside
                                        // IsDelayForEffectTile being set above.
                                        sequence.EffectTile.Add(normalTile);
                                       
                                    }

                                }
                            }
                        }
                    }
                    // Registration and chaining happen only when a colour was found.
                    if (sequence != null)
                    {
                        if (TempBombSequencePool == null)
                        {

                            TempBombSequencePool = new Dictionary<Vector2, IBombSequence>();
                        }

                        if (!TempBombSequencePool.ContainsKey(tile.PositionInBoard))
                        {
                            TempBombSequencePool.Add(tile.PositionInBoard, sequence);
                        }
                    }
                    for (int i = 0; i < sequence.TileList.Count; i++)
                    {
                        var data = sequence.TileList[i];
                        // Converted tiles carry their new bomb type by the time CheckIsBombInside
                        // examines them. No PathList test is needed here because the scan already
                        // excluded those tiles.
                        if (data is NormalBoardTile && CheckIsBombInside((NormalBoardTile)data))
                        {
                            // TempStartTileBlast is set to this sequence only while it is null, so
                            // an earlier value is never overwritten here.
                            if (TempStartTileBlast == null && sequence != null)
                                TempStartTileBlast = sequence;
                            CheckBombCubeSequence((NormalBoardTile)data, (int)currentCubeData.Type);
                        }
                    }
                }
            }
            else if (currentCubeType == CubeType.ScreenBomb)
            {
                // Screen bomb: splits every remaining eligible tile on the board into one group
                // per colour, and each group becomes its own ColorBomb sequence. The main sequence
                // lists one off-board tile per group, each in a fixed eight-slot block.
                sequence = new BombSequenceData();
                sequence.BombStep = 1;
                sequence.IsDelayForOriginalTile = true;
                sequence.OriginateTile = tile;
                // PathList tiles and the origin are marked first, so the board scan never groups
                // them.
                AllBlastListForCheck.AddRange(PathList);
                AllBlastListForCheck.Add(tile);
                // Keys are the grouping colour: the layer 2 cube's raw type, or the layer 1 type
                // after ChangeBombTypeToNormal.
                Dictionary<int, IBombSequence> colorSequences = new Dictionary<int, IBombSequence>();
                for (int i = 0; i < boardData.TileList.Count; i++)
                {
                    for (int j = 0; j < boardData.TileList[i].Count; j++)
                    {
                        int key = -1;
                        GenericBoardTileData arrTile = boardData.TileList[i][j];
                        if (arrTile is NormalBoardTile)
                        {
                            // Tiles already marked, including PathList and the origin, are
                            // skipped.
                            if (AllBlastListForCheck.Contains(arrTile))
                                continue;
                            if (arrTile is NormalBoardTile)
                            {
                                NormalBoardTile normalTile = (NormalBoardTile)arrTile;
                                if (normalTile.LayerCubeData[1] == null)
                                {
                                    if (normalTile.LayerCubeData[2] != null)
                                    {

                                        CubeConfig cubeConfig = CubeManager.inst.cubeConfigList[normalTile.LayerCubeData[2].Type];
                                        if (cubeConfig.IsDesBlast && !AllBlastListForCheck.Contains(normalTile) && !PathList.Contains(normalTile))
                                        {
                                            // Layer 2 cubes are keyed by their raw type, without
                                            // normalisation.
                                            key = (int)normalTile.LayerCubeData[2].Type;
                                            if (!colorSequences.Keys.Contains(key))
                                            {
                                                // The first tile of a colour creates its group, and
                                                // later tiles of that colour are appended to it.
                                                BombNoneSequenceData colorSequence = new BombNoneSequenceData();
                                                colorSequence.OriginateTile = tile;
                                                colorSequence.TileList.Add(normalTile);
                                                colorSequence.TileRaduisList.Add(GetRadianceBlast(normalTile));
                                                colorSequence.Type = CubeType.ColorBomb;
                                                colorSequences.Add(key, colorSequence);
                                            }
                                            else
                                            {
                                                var colorSequence = colorSequences[key];
                                                colorSequence.TileList.Add(normalTile);
                                                colorSequence.TileRaduisList.Add(GetRadianceBlast(normalTile));
                                            }
                                            // Marking the tile keeps it from joining a second
                                            // group.
                                            AllBlastListForCheck.Add(normalTile);
                                        }

                                    }

                                }
                                else
                                {

                                    CubeConfig cubeConfig = CubeManager.inst.cubeConfigList[normalTile.LayerCubeData[1].Type];
                                    if (cubeConfig.IsDesBlast && !AllBlastListForCheck.Contains(normalTile) && !PathList.Contains(normalTile))
                                    {
                                        // Normalising lets a bomb join the group of its base
                                        // colour.
                                        key = (int)CubeManager.ChangeBombTypeToNormal(normalTile.LayerCubeData[1].Type);
                                        if (!colorSequences.Keys.Contains(key))
                                        {
                                            BombNoneSequenceData colorSequence = new BombNoneSequenceData();
                                            colorSequence.OriginateTile = tile;
                                            colorSequence.TileList.Add(normalTile);
                                            colorSequence.TileRaduisList.Add(GetRadianceBlast(normalTile));
                                            colorSequence.Type = CubeType.ColorBomb;
                                            colorSequences.Add(key, colorSequence);
                                        }
                                        else
                                        {
                                            var colorSequence = colorSequences[key];
                                            colorSequence.TileList.Add(normalTile);
                                            colorSequence.TileRaduisList.Add(GetRadianceBlast(normalTile));
                                        }
                                        AllBlastListForCheck.Add(normalTile);
                                    }
                                }
                            }

                        }
                    }
                }
                // Iteration follows the dictionary's enumeration order, which sets the order of
                // the eight-slot blocks in the main sequence.
                foreach (var key in colorSequences.Keys)
                {
                    // The position is -(key + 1) × 10 on both axes, so key 0 gives (-10,-10) and
                    // key 3 gives (-40,-40). Negative values cannot equal a real board position,
                    // and the +1 keeps key 0 away from (0,0).
                    float position = (key+1) * -10f;
                    Vector2 positionInBoard = new Vector2(position,position);
                    var colorSequence  = colorSequences[key];
                    // An off-board tile with a ColorBomb in layer 1 represents the group in the
                    // main sequence. Its three-entry layer array makes indices 1 and 2 valid.
                    NormalBoardTile tileinfo = new NormalBoardTile();
                    tileinfo.LayerCubeData = new GenericCube[3];
                    GenericCube colorCube = new GenericCube();
                    colorCube.Type = CubeType.ColorBomb;
                    tileinfo.LayerCubeData[1] = colorCube;
                    tileinfo.PositionInBoard = positionInBoard;
                    sequence.TileList.Add(tileinfo);
                    // Each colour occupies eight slots: the off-board tile followed by seven
                    // nulls, with a null radius entry for each. Three colours give 24 entries.
                    sequence.TileRaduisList.Add(null);
                    for (int i = 0 ; i < 7 ; i ++) {
                        sequence.TileList.Add(null);
                        sequence.TileRaduisList.Add(null);
                    }
                    if (colorSequence != null)
                    {
                        if (TempBombSequencePool == null)
                        {

                            TempBombSequencePool = new Dictionary<Vector2, IBombSequence>();
                        }

                        // A group is registered and chained only if its off-board position is not
                        // already pooled. A group always holds at least the tile that created it,
                        // so the Count check passes whenever it is reached.
                        if (!TempBombSequencePool.ContainsKey(positionInBoard))
                        {
                            if (colorSequence.TileList.Count > 0)
                                TempBombSequencePool.Add(positionInBoard, colorSequence);
                            // Bombs inside a group start their own sequences with the origin's
                            // layer 1 type.
                            for (int i = 0; i < colorSequence.TileList.Count; i++)
                            {
                                var data = colorSequence.TileList[i];
                                if (data is NormalBoardTile && !PathList.Contains(data) && CheckIsBombInside((NormalBoardTile)data))
                                    CheckBombCubeSequence((NormalBoardTile)data, (int)currentCubeData.Type);
                            }
                        }
                        
                    }
                }

                // The main sequence is pooled after all colour groups, under the origin's real
                // position.
                if (sequence != null)
                {
                    if (TempBombSequencePool == null)
                    {

                        TempBombSequencePool = new Dictionary<Vector2, IBombSequence>();
                    }

                    if (!TempBombSequencePool.ContainsKey(tile.PositionInBoard))
                    {
                        TempBombSequencePool.Add(tile.PositionInBoard, sequence);
                    }
                }
                
            }
            else if (currentCubeType == CubeType.DoubleColor)
            {
                // Double colour: the main sequence holds two off-board ColorBomb tiles, at (-1,-1)
                // and (-2,-2), and each is passed to CheckBombCubeSequence with a different
                // colour. PathList must hold at least two tiles whose layer 1 cubes are present.
                sequence = new BombSequenceData();
                sequence.BombStep = 1;
                sequence.OriginateTile = tile;
                sequence.Type = CubeType.DoubleColor;
                // Unlike the other branches, this one replaces both lists with fresh empty lists
                // before filling them.
                sequence.TileList = new List<GenericBoardTileData>();
                sequence.TileRaduisList = new List<List<GenericBoardTileData>>(); 
                NormalBoardTile tileinfo = new NormalBoardTile();
                tileinfo.LayerCubeData = new GenericCube[3];
                GenericCube colorCube = new GenericCube();
                colorCube.Type = CubeType.ColorBomb;
                tileinfo.LayerCubeData[1] = colorCube;
                tileinfo.PositionInBoard = new Vector2(-1, -1);
                sequence.TileList.Add(tileinfo);
                sequence.TileRaduisList.Add(null);
                // Twelve nulls separate the two tiles, giving fourteen entries: first tile, twelve
                // nulls, second tile.
                for (int i = 0; i < 12; i++)
                {
                    sequence.TileList.Add(null);
                    sequence.TileRaduisList.Add(null);
                }
                NormalBoardTile tileinfo2 = new NormalBoardTile();
                tileinfo2.LayerCubeData = new GenericCube[3];
                GenericCube colorCube2 = new GenericCube();
                colorCube2.Type = CubeType.ColorBomb;
                tileinfo2.LayerCubeData[1] = colorCube2;
                tileinfo2.PositionInBoard = new Vector2(-2, -2);
                sequence.TileList.Add(tileinfo2);
                sequence.TileRaduisList.Add(null);
                // The first path tile's layer 1 type picks the sub-branch. It is read raw, not
                // normalised.
                int currentType = (int)PathList[0].LayerCubeData[1].Type;
                if (currentType == (int)CubeType.ColorBomb)
                {
                    // When the first path cube is itself a ColorBomb, the first colour comes from
                    // GetSurroundCubeType at its position. The second colour comes from the second
                    // path tile's normalised type.
                    currentType = GetSurroundCubeType(PathList[0].PositionInBoard);
                    CheckBombCubeSequence(tileinfo, currentType);
                    // Reseeds Unity's generator from the current UTC second (0 to 59) before any
                    // reroll.
                    UnityEngine.Random.seed = DateTime.UtcNow.Second;
                    int cubeType = (int)CubeManager.ChangeBombTypeToNormal(PathList[1].LayerCubeData[1].Type);
                    int count = 0;
                    // If the two colours are equal, cubeType is rerolled from 0 to Mango inclusive
                    // until it differs. During the first 100 rerolls, a colour with no cube in
                    // CubeManager.inst.cubeList is reset to currentType, which keeps the loop
                    // going. After that, any differing roll ends the loop.
                    while (currentType == cubeType)
                    {
                        cubeType = UnityEngine.Random.Range(0, (int)CubeType.Mango + 1);
                        if (count < 100)
                        {
                            // Each reroll scans the whole cubeList, comparing normalised types.
                            var tempCubeList = CubeManager.inst.cubeList.FindAll(item => (int)CubeManager.ChangeBombTypeToNormal(item.Type) == cubeType);
                            
                            if (tempCubeList.Count == 0)
                            { 
                                cubeType = currentType;
                            }
                            count++;
                        }
                    }
                    // The second off-board tile gets the differing colour.
                    CheckBombCubeSequence(tileinfo2, cubeType);
                }
                else
                {
                    // Otherwise the first path tile's raw type goes straight to the first tile.
                    // The second colour comes from GetSurroundCubeType around the second path
                    // tile.
                    CheckBombCubeSequence(tileinfo, currentType);
                    currentType = GetSurroundCubeType(PathList[1].PositionInBoard);
                    UnityEngine.Random.seed = DateTime.UtcNow.Second;
                    int count = 0;
                    // This comparison normalises the first path tile's type, so the loop rerolls
                    // while the second colour equals that tile's base colour. Under the same
                    // 100-roll rule, a colour absent from cubeList is reset to that base colour.
                    while (currentType == (int)CubeManager.ChangeBombTypeToNormal(PathList[0].LayerCubeData[1].Type))
                    {
                        currentType = UnityEngine.Random.Range(0, (int)CubeType.Mango + 1);
                        if (count < 100)
                        {
                            var tempCubeList = CubeManager.inst.cubeList.FindAll(item => (int)CubeManager.ChangeBombTypeToNormal(item.Type) == currentType);
                            
                            if (tempCubeList.Count == 0)
                            { 
                                currentType = (int)CubeManager.ChangeBombTypeToNormal(PathList[0].LayerCubeData[1].Type);
                            }
                            count++;
                        }
                    }
                    CheckBombCubeSequence(tileinfo2, currentType);
                }

                // Registration comes after both CheckBombCubeSequence calls, under the origin's
                // real position.
                if (sequence != null)
                {
                    if (TempBombSequencePool == null)
                    {

                        TempBombSequencePool = new Dictionary<Vector2, IBombSequence>();
                    }

                    if (!TempBombSequencePool.ContainsKey(tile.PositionInBoard))
                    {
                        TempBombSequencePool.Add(tile.PositionInBoard, sequence);
                    }
                }
            }
        }
    }
}
