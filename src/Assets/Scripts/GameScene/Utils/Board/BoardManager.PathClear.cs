/*
 * Finishes a drawn path of board tiles: it scores and destroys the cubes on the path and on
 * neighbouring radiance-marked tiles, spends a move, and queues a new bomb when the path is long
 * enough. It also handles the in-game boosters that share the drawing gesture.
 * DestroyCubeInPathLine drives the flow. It reads PathList, TileBlastList, TileDrawRadiantList and
 * the temporary bomb pools that are filled while the path is drawn, and it ends in
 * ResetPathTileList. ResetPathTileList clears that shared state, and through ResetChangingCube it
 * triggers ProcessConsequence. The neighbour helpers look only at the four orthogonal tiles inside
 * a 9 by 9 grid, indexed as TileList[y][x].
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using GameScene.Data.Board;
using GameScene.Data.Board.Interface;
using GameScene.Utils.Board;
using GameScene.Data.GameObject.Cubes;

namespace GameScene.Utils.Board
{
    public partial class BoardManager : MonoBehaviour
    {
        /// <summary>
        /// Writes the stored cube types from ChangingCubeTypeList back into the tiles' layer 1
        /// data, then drops the temporary blast and bomb state and calls ProcessConsequence.
        /// Nothing runs while the dictionary is null, which is the case until ProcessCombineBomb
        /// first creates it.
        /// </summary>
        void ResetChangingCube()
        {
            if (ChangingCubeTypeList != null)
            {
                foreach (var item in ChangingCubeTypeList)
                {
                    // Dictionary keys are board positions with x as the column and y as the row,
                    // so the row index comes first.
                    var tile = (NormalBoardTile)boardData.TileList[(int)item.Key.y][(int)item.Key.x];
                    tile.LayerCubeData[1].Type = item.Value;
                }

                // The dictionary is cleared rather than nulled, so later calls still pass the null
                // check and still run ProcessConsequence with nothing left to restore.
                ChangingCubeTypeList.Clear();
                TempStartTileBlast = null;
                AllBlastListForCheck.Clear();
                TempBombSequencePool = null;
                ProcessConsequence();
            }
        }

        /// <summary>
        /// Re-creates the scene object of every tile recorded in ChangingCubeTypeList from the type
        /// its data now holds. Because the list is cleared at the end, a later ResetChangingCube
        /// finds no entries and keeps the new types instead of reverting them.
        /// </summary>
        void UpdateChangingCube()
        {
            if (ChangingCubeTypeList != null)
            {
                foreach (var item in ChangingCubeTypeList)
                {
                    var tile = (NormalBoardTile)boardData.TileList[(int)item.Key.y][(int)item.Key.x];
                    // The type is read before the old cube is despawned so that the replacement
                    // spawns with the same type.
                    var cubeType = tile.LayerCubeData[1].Type;
                    CubeManager.inst.DeSpawnCube(tile.LayerCubeData[1]);
                    CubeManager.inst.SpawnCubeInTile(cubeType, tile);
                }
                ChangingCubeTypeList.Clear();
            }
        }

        /// <summary>
        /// Collects the orthogonal neighbours that a radiance-emitting cube would affect while a
        /// path is drawn, adding each one once to TileDrawRadiantList. The tile must hold a layer 1
        /// cube, because there is no null check before its config is looked up.
        /// </summary>
        void CheckRadianceCombineCube(NormalBoardTile tile)
        {
            var combinecube = tile.LayerCubeData[1];
            var combineConfig = CubeManager.inst.cubeConfigList[combinecube.Type];

            if (combineConfig.IsEmitBlastRd)
            {
                for (var i = -1; i <= 1; i++)
                {
                    for (var j = -1; j <= 1; j++)
                    {
                        // Of the nine offsets from -1 to 1, this keeps only the four with exactly
                        // one zero component: (-1,0), (1,0), (0,-1) and (0,1). Diagonals and the
                        // tile itself are excluded.
                        if ((i == 0 || j == 0) && (i != 0 || j != 0))
                        {
                            Vector2 checkPath = new Vector2((int)tile.PositionInBoard.x + i, (int)tile.PositionInBoard.y + j);
                            // The bounds are fixed at 0 to 8 on both axes, so a neighbour of an
                            // edge tile, such as x = -1 or x = 9, is skipped rather than indexed.
                            if (checkPath.x >= 0 && checkPath.x < 9 && checkPath.y >= 0 && checkPath.y < 9)
                            {
                                if (boardData.TileList[(int)checkPath.y][(int)checkPath.x] is NormalBoardTile)
                                {
                                    var checktile = (NormalBoardTile)boardData.TileList[(int)checkPath.y][(int)checkPath.x];
                                    if (checktile.LayerCubeData[1] != null)
                                    {
                                        var cubeconfig = CubeManager.inst.cubeConfigList[checktile.LayerCubeData[1].Type];
                                        if (cubeconfig.IsDesCombineRd)
                                        {
                                            // Two emitting tiles can share a neighbour, and this
                                            // check keeps that neighbour in the list only once.
                                            if (!TileDrawRadiantList.Contains(checktile))
                                            {
                                                TileDrawRadiantList.Add(checktile);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks up which combined bomb two adjacent bombs produce and passes the result to
        /// CheckBombCubeCombineSequence, with PathList[1] as the target tile. The table is
        /// symmetric: line+line gives CrossBomb, line+surround gives GrandCross, line+color gives
        /// CrossColor, surround+surround gives LargeSurroundBomb, surround+color gives DoubleColor,
        /// and color+color gives ScreenBomb. Any other pair makes no call.
        /// </summary>
        void ProcessCombineBomb()
        {
            // A fresh dictionary replaces the previous one on each call, so positions recorded for
            // an earlier pair are dropped without being restored.
            ChangingCubeTypeList = new Dictionary<Vector2, CubeType>();
            // PathList[0] is the first tile of the drag and PathList[1] is the tile it was dragged
            // onto. Both must exist and hold a layer 1 cube.
            CubeType combineType = PathList[0].LayerCubeData[1].Type;
            CubeType orgType = PathList[1].LayerCubeData[1].Type;

            // The bomb kinds are matched by CubeType ranges: AppleHBomb to MangoVBomb is treated
            // as the line bombs, and AppleSurroundBomb to MangoSurroundBomb as the surround bombs.
            // The enum order must keep these ranges contiguous.
            if (combineType >= CubeType.AppleHBomb && combineType <= CubeType.MangoVBomb)
            {
                if (orgType >= CubeType.AppleHBomb && orgType <= CubeType.MangoVBomb)
                {
                    CheckBombCubeCombineSequence((NormalBoardTile)PathList[1], CubeType.CrossBomb);
                }
                else if (orgType >= CubeType.AppleSurroundBomb && orgType <= CubeType.MangoSurroundBomb)
                {
                    //combine grand cross
                    CheckBombCubeCombineSequence((NormalBoardTile)PathList[1], CubeType.GrandCross);
                }
                else if (orgType == CubeType.ColorBomb)
                {
                    //combine cross star
                    CheckBombCubeCombineSequence((NormalBoardTile)PathList[1], CubeType.CrossColor);
                }
            }
            else if (combineType >= CubeType.AppleSurroundBomb && combineType <= CubeType.MangoSurroundBomb)
            {
                if (orgType >= CubeType.AppleSurroundBomb && orgType <= CubeType.MangoSurroundBomb)
                {
                    //combine large bomb
                    CheckBombCubeCombineSequence((NormalBoardTile)PathList[1], CubeType.LargeSurroundBomb);
                }
                else if (orgType == CubeType.ColorBomb)
                {
                    //combine bowl
                    CheckBombCubeCombineSequence((NormalBoardTile)PathList[1], CubeType.DoubleColor);
                }
                else if (orgType >= CubeType.AppleHBomb && orgType <= CubeType.MangoVBomb)
                {
                    //combine grand cross
                    CheckBombCubeCombineSequence((NormalBoardTile)PathList[1], CubeType.GrandCross);
                }
            }
            else if (combineType == CubeType.ColorBomb)
            {
                if (orgType >= CubeType.AppleSurroundBomb && orgType <= CubeType.MangoSurroundBomb)
                {
                    //combine bowl
                    CheckBombCubeCombineSequence((NormalBoardTile)PathList[1], CubeType.DoubleColor);
                }
                else if (orgType == CubeType.ColorBomb)
                {
                    //combine screen bomb
                    CheckBombCubeCombineSequence((NormalBoardTile)PathList[1], CubeType.ScreenBomb);
                }
                else if (orgType >= CubeType.AppleHBomb && orgType <= CubeType.MangoVBomb)
                {
                    //combine cross star
                    CheckBombCubeCombineSequence((NormalBoardTile)PathList[1], CubeType.CrossColor);
                }
            }
        }

        /// <summary>
        /// Reports whether the path is a two-bomb combination. It returns true only when PathList
        /// holds exactly two tiles and both layer 1 types fall in the AppleHBomb to ColorBomb
        /// range. A null path or a path of any other length returns false, even if every tile is a
        /// bomb.
        /// </summary>
        bool IsCombineBomb()
        {
            if (PathList == null)
            {
                return false;
            }

            if (PathList.Count == 2)
            {
                CubeType combineType = PathList[0].LayerCubeData[1].Type;
                CubeType orgType = PathList[1].LayerCubeData[1].Type;

                // A single range check covers line, surround and color bombs together, so the
                // result also depends on CubeType declaring them in one block.
                if (combineType >= CubeType.AppleHBomb && combineType <= CubeType.ColorBomb
                    && orgType >= CubeType.AppleHBomb && orgType <= CubeType.ColorBomb)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a new list of the orthogonal neighbours whose cubes react to a radiance blast,
        /// without touching any shared list. Unlike CheckRadianceBlastCube, it accepts a tile with
        /// an empty layer 1 and returns an empty list for it, and it also returns an empty list
        /// when the cube does not emit.
        /// </summary>
        List<GenericBoardTileData> GetRadianceBlast(NormalBoardTile tile)
        {
            List<GenericBoardTileData> radBombList = new List<GenericBoardTileData>();

            if (tile.LayerCubeData[1] == null)
            {
                return radBombList;
            }
            var combinecube = tile.LayerCubeData[1];
            var combineConfig = CubeManager.inst.cubeConfigList[combinecube.Type];

            if (combineConfig.IsEmitBlastRd)
            {
                for (var i = -1; i <= 1; i++)
                {
                    for (var j = -1; j <= 1; j++)
                    {
                        if ((i == 0 || j == 0) && (i != 0 || j != 0))
                        {
                            Vector2 checkPath = new Vector2((int)tile.PositionInBoard.x + i, (int)tile.PositionInBoard.y + j);
                            if (checkPath.x >= 0 && checkPath.x < 9 && checkPath.y >= 0 && checkPath.y < 9)
                            {
                                if (boardData.TileList[(int)checkPath.y][(int)checkPath.x] is NormalBoardTile)
                                {
                                    var checktile = (NormalBoardTile)boardData.TileList[(int)checkPath.y][(int)checkPath.x];
                                    if (checktile.LayerCubeData[1] != null)
                                    {
                                        var cubeconfig = CubeManager.inst.cubeConfigList[checktile.LayerCubeData[1].Type];

                                        // This uses IsDesBlastRd, the blast flag, while
                                        // CheckRadianceCombineCube filters on IsDesCombineRd, so
                                        // one neighbour can pass one check and fail the other.
                                        if (cubeconfig.IsDesBlastRd)
                                        {
                                            if (!radBombList.Contains(checktile))
                                            {
                                                radBombList.Add(checktile);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return radBombList;
        }

        /// <summary>
        /// Does the same neighbour scan as GetRadianceBlast, but it appends the matches to the
        /// shared TilePathBombNoneSequenceList and requires the tile to hold a layer 1 cube.
        /// </summary>
        void CheckRadianceBlastCube(NormalBoardTile tile)
        {
            var combinecube = tile.LayerCubeData[1];
            var combineConfig = CubeManager.inst.cubeConfigList[combinecube.Type];

            if (combineConfig.IsEmitBlastRd)
            {
                for (var i = -1; i <= 1; i++)
                {
                    for (var j = -1; j <= 1; j++)
                    {
                        if ((i == 0 || j == 0) && (i != 0 || j != 0))
                        {
                            Vector2 checkPath = new Vector2((int)tile.PositionInBoard.x + i, (int)tile.PositionInBoard.y + j);
                            if (checkPath.x >= 0 && checkPath.x < 9 && checkPath.y >= 0 && checkPath.y < 9)
                            {
                                if (boardData.TileList[(int)checkPath.y][(int)checkPath.x] is NormalBoardTile)
                                {
                                    var checktile = (NormalBoardTile)boardData.TileList[(int)checkPath.y][(int)checkPath.x];
                                    if (checktile.LayerCubeData[1] != null)
                                    {
                                        var cubeconfig = CubeManager.inst.cubeConfigList[checktile.LayerCubeData[1].Type];

                                        if (cubeconfig.IsDesBlastRd)
                                        {
                                            // Duplicates are skipped because several emitting
                                            // tiles can touch the same neighbour and the list
                                            // accumulates across calls.
                                            if (!TilePathBombNoneSequenceList.Contains(checktile))
                                            {
                                                TilePathBombNoneSequenceList.Add(checktile);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true while any board animation is still running: either cubeAnimList has pending
        /// entries or a mid-layer cube's Transition reports movement. A missing boardData returns
        /// false.
        /// </summary>
        public bool CheckAllCubeIsMoving()
        {
            if (boardData != null)
            {
                // Pending entries in cubeAnimList are enough to report motion, so the per-tile
                // scan below is skipped.
                if (cubeAnimList.Count > 0)
                {
                    return true;
                }

                // xCount actually holds the number of rows, while the column count comes from row
                // 0, so the scan assumes every row has as many columns as row 0.
                int xCount = boardData.TileList.Count;
                for (int x = 0; x < boardData.TileList[0].Count; x++)
                {
                    // Each column is walked from the last row to row 0, and the method returns at
                    // the first moving cube it finds.
                    for (int y = xCount - 1; y >= 0; y--)
                    {
                        if (boardData.TileList[y][x] is NormalBoardTile)
                        {
                            var tile = (NormalBoardTile)boardData.TileList[y][x];
                            var cube = tile.LayerCubeData[(int)TileLayer.Mid];

                            if (cube != null && cube.SceneObject != null)
                            {
                                var transition = cube.SceneObject.gameObject.GetComponent<Transition>();

                                if (AnimationDriver.IsMoving(transition))
                                {
                                    return true;
                                }

                            }
                        }
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Clears every piece of path-drawing state after a path is finished or abandoned. It
        /// destroys the line objects on each path tile, empties the radiance, blast and consequence
        /// collections, restores tile colliders, and ends with ResetChangingCube. PathList must be
        /// non-null, because the loop starts on it before it is replaced.
        /// </summary>
        public void ResetPathTileList()
        {
            foreach (var item in PathList)
            {
                if (item is NormalBoardTile)
                {
                    if (((NormalBoardTile)item).LineConnectObject != null)
                    {
                        Destroy(((NormalBoardTile)item).LineConnectObject.gameObject);
                    }
                    if (((NormalBoardTile)item).LineAnchorObject != null)
                    {
                        Destroy(((NormalBoardTile)item).LineAnchorObject.gameObject);
                    }
                }
            }

            // PathList is replaced with a new list rather than cleared, so code still holding the
            // old list keeps its contents.
            PathList = new List<GenericBoardTileData>();
            TileDrawRadiantList.Clear();
            TileBlastList.Clear();
            ResetAllTileCollider();
            TempStartTileBlast = null;
            TempBombSequencePool = null;
            AllBlastListForCheck.Clear();

            // The consequence markers are kept while the swap booster is active, because they mark
            // the tiles already picked for the swap between two separate drags.
            if (consequencePool != null && !isSwapingCubeBooster)
            {
                consequencePool.DespawnAll();
            }
            ConsequenceList.Clear();
            // This runs after the temporary pools are cleared, and it calls ProcessConsequence
            // once more when a changing-type dictionary exists.
            ResetChangingCube();
            // A value of -1 leaves no cube type selected for the next path.
            _currentCubeType = -1;
        }

        /// <summary>
        /// Called when a drag ends. Boosters are resolved first. Then the path length decides
        /// between cancelling, spending a move with scoring and destruction, and queuing a created
        /// bomb. ResetPathTileList runs at the end unless a branch returns early.
        /// </summary>
        public void DestroyCubeInPathLine()
        {
            // The obstacle and shuffle boosters ignore the path entirely and hand off to
            // BoosterManager with their result callbacks.
            if (isDestroyObstacleBooster)
            {
                BoosterManager.inst.UseInGameBooster(BoosterTypeDef.DestroyCastle, ResultDestroyCastle);
                return;
            }

            if (isShuffleBoardBooster)
            {
                BoosterManager.inst.UseInGameBooster(BoosterTypeDef.ShuffleGameBoard, ResultShuffleGameBoard);
                return;
            }

            //Any move made but less than 3, reset board
            if (PathList.Count == 0)
            {
                // An empty path returns without resetting, so no sound plays and no state is
                // cleared.
                return;
            }
            else if (PathList.Count == 2 && !IsCombineBomb())
            {
                // Two tiles that are not a bomb pair are not a valid move, so the cubes go back to
                // idle and the path is discarded without spending a move.
                CubeManager.inst.SetAllAnimState(ANIM_STATE.IDLE);
                ResetPathTileList();
                return;
            }
            //End check
            bool isCombine = IsCombineBomb();

            // In swap-booster mode each drag picks one tile. Its position is stored in
            // swapingCube, and a marker is spawned from the pool "ConsequencePool".
            if (isSwapingCubeBooster && isUsingBooster == false)
            {
                // Picking the same position twice is ignored, so the booster fires only for two
                // distinct tiles.
                if (swapingCube.Contains(PathList[0].PositionInBoard))
                {
                    return;
                }
                swapingCube.Add(PathList[0].PositionInBoard);

                if (consequencePool == null)
                {
                    consequencePool = PoolManager.Pools["ConsequencePool"];
                }

                Transform consequenceobject;
                consequenceobject = consequencePool.Spawn(ConsequencePrefab, PathList[0].PositionInScene, Quaternion.identity);
                // The marker's z is set to 20 while x and y follow the tile's scene position.
                Vector3 fxConsequencePosition = new Vector3(PathList[0].PositionInScene.x, PathList[0].PositionInScene.y, 20);

                consequenceobject.localScale = Vector3.one;
                consequenceobject.localPosition = fxConsequencePosition;
                ConsequenceList.Add(PathList[0].PositionInBoard, consequenceobject);

                // Only the anchor object is destroyed here. The method returns before
                // ResetPathTileList, so the rest of the path state stays until a later reset.
                Destroy(PathList[0].LineAnchorObject.gameObject);
                // The second distinct pick triggers the swap, and ResultSwitchTwoFruits receives
                // the outcome.
                if (swapingCube.Count == 2)
                {
                    BoosterManager.inst.UseInGameBooster(BoosterTypeDef.SwitchTwoFruits, ResultSwitchTwoFruits);
                }
                return;
            }
            else if (isRemoveingCubeBooster && isUsingBooster == false)
            {
                // In remove-one-fruit mode the whole drag is handed to the booster and nothing is
                // scored here.
                BoosterManager.inst.UseInGameBooster(BoosterTypeDef.RemoveOneFruit, ResultRemoveOneFruit);
                return;
            }

            //remove path
            if (PathList.Count >= 2 || isUsingBooster)
            {
                // The recorded type changes are applied to the scene objects before destruction,
                // and the dictionary is emptied so the reset at the end does not undo them.
                UpdateChangingCube();

                // Tutorial steps can forbid a path length. The key is built from the level id and
                // the tile count, such as "CubeDestroy4", and a rejected length resets the path
                // without spending a move.
                if (!TutorialManager.inst.IsInputValid("Level" + Main.inst.currentLevelData.id + "GamePlay", "CubeDestroy" + PathList.Count))
                {
                    CubeManager.inst.SetAllAnimState(ANIM_STATE.IDLE);
                    ResetPathTileList();
                    return;
                }
                TutorialManager.inst.PushEvent("Level" + Main.inst.currentLevelData.id + "GamePlay", "CubeDestroy" + PathList.Count);

                var textFxScore = 0;
                if (isAlreadyShowHint)
                {
                    ResetShowHint();
                }
                // The temporary blast data collected while drawing becomes the live data here. An
                // empty BombNoneSequenceData stands in when none was collected.
                StartTileBlast = TempStartTileBlast;
                if (StartTileBlast == null)
                    StartTileBlast = new BombNoneSequenceData();
                BombSequencePool = TempBombSequencePool;

                // The blast tiles are copied with ToList because TileBlastList is cleared by
                // ResetPathTileList at the end of this method.
                TilePathBombSequenceList = TileBlastList.ToList();
                foreach (GenericBoardTileData pathitem in PathList)
                {
                    if (pathitem is NormalBoardTile)
                    {
                        var trans = pathitem.TileSceneObject.transform;
                        var cubeType = (int)((NormalBoardTile)pathitem).LayerCubeData[1].Type;
                        foreach (TileLayer layeritem in System.Enum.GetValues(typeof(TileLayer)))
                        {
                            GenericCube layerCube = pathitem.LayerCubeData[(int)layeritem];
                            if (layerCube == null)
                            {
                                continue;
                            }
                            else if (layeritem == TileLayer.Mid)
                            {
                                // The mid cube is scored and destroyed only while the tile's layer
                                // 0 slot is empty at this point in the layer loop.
                                if (pathitem.LayerCubeData[0] == null)
                                {
                                CubeConfig config = CubeManager.inst.cubeConfigList[pathitem.LayerCubeData[(int)layeritem].Type];
                                // Types above Mango score their own CombineScore right away with a
                                // floating text on their tile, and no length multiplier is
                                // applied.
                                if (pathitem.LayerCubeData[(int)layeritem].Type > CubeType.Mango)
                                {
                                    if (config.CombineScore > 0)
                                    {
                                        SFXManager.inst.PlayTextFX(TEXT_FX_TYPE.SCORE_NORMAL, ((NormalBoardTile)pathitem).TileSceneObject.transform.position.x,
                                            ((NormalBoardTile)pathitem).TileSceneObject.transform.position.y, config.CombineScore.ToString());
                                    }
                                    Score += config.CombineScore;
                                }
                                else if (!TileNoneScoreList.Contains(pathitem))
                                {
                                    // Plain fruit add CombineScore times the length multiplier,
                                    // truncated per tile, to one shared total. With CombineScore
                                    // 10, a multiplier of 1.5 and 4 tiles, each tile adds 15, so
                                    // the total is 60 and it is shown once.
                                    textFxScore += (int)(config.CombineScore * GameConfig.inst.GetScoreMultiply(PathList.Count));
                                }
                                else
                                {
                                    // A tile in TileNoneScoreList scores nothing once and is
                                    // removed, so if the tile has another cube layer, that layer
                                    // is scored.
                                    TileNoneScoreList.Remove(pathitem);
                                }

                                #region play streak fx
                                // cubeType was read from layer 1 before any cube on this tile was
                                // destroyed. The streak effect is chosen by matching the type's
                                // name against "SurroundBomb", "HBomb" or "VBomb", and every
                                // streak is suppressed for a two-bomb combination.
                                if (cubeType >= (int)CubeType.AppleHBomb)
                                {
                                    if (pathitem.LayerCubeData[(int)layeritem].Type.ToString().Contains("SurroundBomb"))
                                    {
                                        if (!isCombine)
                                        {
                                            SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.DOUBLE_SLASH, trans.position.x, trans.position.y, 1);
                                        }
                                    }
                                    else if (pathitem.LayerCubeData[(int)layeritem].Type.ToString().Contains("HBomb"))
                                    {
                                        if (!isCombine)
                                        {
                                            SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.HORISONTAL, trans.position.x, trans.position.y, 1);
                                        }
                                    }
                                    else if (pathitem.LayerCubeData[(int)layeritem].Type.ToString().Contains("VBomb"))
                                    {
                                        if (!isCombine)
                                        {
                                            SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.VERTICAL, trans.position.x, trans.position.y, 1);
                                        }
                                    }
                                    else if (pathitem.LayerCubeData[(int)layeritem].Type == CubeType.ColorBomb && BombSequencePool.ContainsKey(pathitem.PositionInBoard))
                                    {
                                        // A color bomb with a queued sequence draws a spark from
                                        // this tile to each of its target tiles that is not itself
                                        // on the path.
                                        var bomb = BombSequencePool[pathitem.PositionInBoard];
                                        if (!isCombine)
                                        {
                                            SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.COLOR, trans.position.x, trans.position.y, MAXRESET_COUNT);
                                        }
                                        foreach (GenericBoardTileData target in bomb.TileList)
                                        {
                                            if (target is NormalBoardTile && !PathList.Contains(target) && !isCombine)
                                            {
                                                SFXManager.inst.PlaySparkEffect((NormalBoardTile)pathitem, (NormalBoardTile)target);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    SFXManager.inst.PlayFruitFX(cubeType, trans.position.x, trans.position.y, true);
                                }
                                #endregion

                                layerCube.Destroy();
                                cubeDestroy++;

                                // A bomb whose position has an entry in BombSequencePool is queued
                                // in ProcessBombList, so its blast is processed later rather than
                                // here.
                                if (BombSequencePool != null && BombSequencePool.ContainsKey(pathitem.PositionInBoard))
                                {
                                    ProcessBombList.Add(BombSequencePool[pathitem.PositionInBoard]);
                                }
                                }
                            }
                            else
                            {
                                // The remove-fruit booster leaves every non-mid layer in place, so
                                // cages and overlays survive it.
                                if(isRemoveingCubeBooster)
                                {
                                    continue;
                                }
                                // A cage on the top layer plays the ice-break effect before it is
                                // destroyed.
                                if (layeritem == TileLayer.Top && pathitem.LayerCubeData[(int)layeritem].Type == CubeType.Cage)
                                {
                                    SFXManager.inst.PlayIceBreak(trans.position.x, trans.position.y);
                                }
                                CubeConfig config = CubeManager.inst.cubeConfigList[pathitem.LayerCubeData[(int)layeritem].Type];
                                // Non-mid layers add their CombineScore without the length
                                // multiplier and follow the same one-time TileNoneScoreList
                                // exemption.
                                if (!TileNoneScoreList.Contains(pathitem))
                                {
                                    textFxScore += config.CombineScore;
                                }
                                else
                                {
                                    TileNoneScoreList.Remove(pathitem);
                                }
                                layerCube.Destroy();
                            }
                        }
                    }
                }

                // The shared score text is placed on the last path tile whose mid type is Mango or
                // lower, searching backwards. The search stops at index 0 even when that tile is
                // special.
                var tempCountFx = PathList.Count - 1;
                while (PathList[tempCountFx].LayerCubeData[(int)TileLayer.Mid].Type > CubeType.Mango)
                {
                    tempCountFx--;
                    if (tempCountFx <= 0)
                    {
                        break;
                    }
                }

                // The accumulated fruit score is added to Score only when it is positive, together
                // with its single floating text.
                if (textFxScore > 0)
                {
                    Score += textFxScore;
                    SFXManager.inst.PlayTextFX(TEXT_FX_TYPE.SCORE_NORMAL, ((NormalBoardTile)PathList[tempCountFx]).TileSceneObject.transform.position.x, PathList[tempCountFx].TileSceneObject.transform.position.y, textFxScore.ToString());
                }

                // Tiles that are already on the path were destroyed above, so only the
                // radiance-marked tiles off the path are processed here.
                var radianceTiles = TileDrawRadiantList.Except(PathList).ToList();

                var radianceScore = 0;
                if (!isRemoveingCubeBooster)
                {
                    foreach (GenericBoardTileData radanceitem in radianceTiles)
                    {
                        if (radanceitem is NormalBoardTile)
                        {
                            // radianceScore restarts for each tile, so every tile shows its own
                            // score text.
                            radianceScore = 0;
                            var trans = radanceitem.TileSceneObject.transform;
                            var cubeType = (int)((NormalBoardTile)radanceitem).LayerCubeData[(int)TileLayer.Mid].Type;
                            foreach (TileLayer layeritem in System.Enum.GetValues(typeof(TileLayer)))
                            {
                                GenericCube layerCube = radanceitem.LayerCubeData[(int)layeritem];
                                if (layerCube == null)
                                {
                                    continue;
                                }
                                else if (layeritem == TileLayer.Mid)
                                {
                                    // Removing a chocolate cube sets isSpawnChocolate to false and
                                    // chocolateMakerCount to 1.
                                    if (radanceitem.LayerCubeData[(int)TileLayer.Mid].Type == CubeType.Chocolate)
                                    {
                                        isSpawnChocolate = false;
                                        chocolateMakerCount = 1;
                                    }

                                    SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.SPARKLE, trans.position.x, trans.position.y);
                                    CubeConfig config = CubeManager.inst.cubeConfigList[radanceitem.LayerCubeData[(int)TileLayer.Mid].Type];
                                    radianceScore += config.CombineScore;
                                    layerCube.Destroy();
                                }

                            }
                            if (radianceScore != 0)
                            {
                                SFXManager.inst.PlayTextFX(TEXT_FX_TYPE.WHAT, trans.position.x, trans.position.y, radianceScore.ToString());
                                Score += radianceScore;
                            }
                        }
                    }
                }

                #region move down
                // In move-count levels a valid path uses one move, except when the remove-fruit
                // booster performed it.
                if (Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.MoveCount && !isRemoveingCubeBooster)
                {
                    GameConstraint--;
                    MoveUsed++;
                }
#endregion

                AudioManager.inst.PlayBoardSfx(BOARD_SFX.COMBINE1);

                isDelayAfterDestroyPathLine = true;
                isUpdateHintLastMove = false;
                currentDelayCount = 0;
            }
            else
            {
                // Reached only when the path has exactly one tile and no booster is in use,
                // because shorter paths and invalid two-tile paths returned earlier.
                AudioManager.inst.PlayBoardSfx(BOARD_SFX.DRAWCANCELLED);
            }

            if (PathList.Count >= NoOfCubeCombo)
            {
                // lastStep is the offset from the last tile back to the one before it. Its shape
                // later decides the orientation of the created bomb.
                Vector2 lastStep = PathList[PathList.Count - 2].PositionInBoard - PathList[PathList.Count - 1].PositionInBoard;
                Vector2 lastPosition = PathList[PathList.Count - 1].PositionInBoard;

                GenericCube hitCube = boardData.TileList[(int)lastPosition.y][(int)lastPosition.x].LayerCubeData[(int)TileLayer.Mid];

                // The name is read from the last tile's mid cube before that cube is destroyed
                // without score. A bomb name is reduced to its plain fruit name below, so the
                // suffix appended later does not stack on an existing suffix.
                string cubeStr = PathList[PathList.Count - 1].LayerCubeData[(int)TileLayer.Mid].Type.ToString();

                if (hitCube != null)
                {
                    hitCube.DestroyNoScore();
                }

                // The range AppleHBomb to MangoSurroundBomb covers both line and surround bombs,
                // and both are converted to their base fruit type.
                if (PathList[PathList.Count - 1].LayerCubeData[(int)TileLayer.Mid].Type >= CubeType.AppleHBomb && PathList[PathList.Count - 1].LayerCubeData[(int)TileLayer.Mid].Type <= CubeType.MangoSurroundBomb)
                {
                    cubeStr = CubeManager.ChangeBombTypeToNormal(PathList[PathList.Count - 1].LayerCubeData[(int)TileLayer.Mid].Type).ToString();
                }

                MessageData tempMessageData = new MessageData();
                tempMessageData.EventType = (int)MESSGAE_EVENT_TYPE.CREATE_CUBE;
                tempMessageData.Data = new List<object>();

                tempMessageData.Data.Add(PathList[PathList.Count - 1].PositionInBoard);

                // Paths from NoOfCubeCombo up to one less than NoOfCubeComboColorBomb create a
                // fruit bomb. A color bomb at the end takes the fruit type that
                // CheckCubeTypeInPathList returns, unless that call returns -1.
                if (PathList.Count >= NoOfCubeCombo && PathList.Count < NoOfCubeComboColorBomb)
                {
                    if (cubeStr.ToLowerInvariant() == "colorbomb")
                    {
                        var combineType = CheckCubeTypeInPathList();
                        if (combineType != -1)
                        {
                            cubeStr = ((CubeType)combineType).ToString();
                        }
                    }

                    // A diagonal last step creates a surround bomb. A step with no x change, such
                    // as (3,5) to (3,4), creates a vertical bomb, and any other step creates a
                    // horizontal bomb.
                    if (lastStep.x != 0 && lastStep.y != 0)
                    {
                        FlurryBombLogEvent("CreateSBomb");
                        // The new type comes from the fruit name plus a suffix, such as "Apple" +
                        // "SurroundBomb", parsed with Enum.Parse. That call throws if CubeType has
                        // no member with the combined name.
                        tempMessageData.Data.Add((CubeType)Enum.Parse(typeof(CubeType), cubeStr + "SurroundBomb"));
                    }
                    else if (lastStep.x == 0)
                    {
                        FlurryBombLogEvent("CreateVBomb");
                        tempMessageData.Data.Add((CubeType)Enum.Parse(typeof(CubeType), cubeStr + "VBomb"));
                    }
                    else
                    {
                        FlurryBombLogEvent("CreateHBomb");
                        tempMessageData.Data.Add((CubeType)Enum.Parse(typeof(CubeType), cubeStr + "HBomb"));
                    }

                    AudioManager.inst.PlayBoardSfx(BOARD_SFX.COMBINE2);
                }
                else if (PathList.Count >= NoOfCubeComboColorBomb)
                {
                    // Paths of at least NoOfCubeComboColorBomb tiles always create a color bomb,
                    // whatever fruit they hold.
                    FlurryBombLogEvent("CreateCBomb");
                    tempMessageData.Data.Add(CubeType.ColorBomb);

                    AudioManager.inst.PlayBoardSfx(BOARD_SFX.COMBINE3);
                }

                // The bomb is not spawned here. The CREATE_CUBE message, carrying the last tile's
                // position and the new type, is queued in boardMessageData, and the post-destroy
                // delay is restarted.
                boardMessageData.Add(tempMessageData);
                isDelayAfterDestroyPathLine = true;
                currentDelayCount = 0;
            }

            CubeManager.inst.SetAllAnimState(ANIM_STATE.IDLE);

            // Every path that reaches this point is cleared, and the cube-type dictionary left by
            // UpdateChangingCube is already empty, so no types are reverted.
            ResetPathTileList();
        }

        private void FlurryBombLogEvent(string eventName)
        {
            // The event carries the current level id and that level's play count, both converted
            // to strings, under the keys "LevelNumber" and "AttemptCount".
            var logData = new Dictionary<string, string>();
            logData.Add("LevelNumber", Main.inst.userInfo.levelId.ToString());
            logData.Add("AttemptCount", Main.inst.userInfo.GetLevelPlayCount(Main.inst.userInfo.levelId).ToString());

            FlurryUtility.logEventWithParameters(eventName, logData);
        }
    }
}
