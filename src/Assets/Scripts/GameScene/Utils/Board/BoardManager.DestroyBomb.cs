/*
 * Clears every cube on one board tile during a blast, awards its points, plays the matching
 * effects and queues any bomb sequence registered at that position for later processing. It first
 * restores the blast start and bomb pool from their Temp copies, then walks the tile's layers in
 * enum order. A Mid cube is removed only when the Top layer is empty, while a cube on any other
 * layer is always removed. Ordinary points accumulate locally and reach Score in one step at the
 * end, and the call finishes by arming the post-destroy delay and clearing the path tiles.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using GameScene.Data.Board;
using GameScene.Data.Board.Interface;
using GameScene.Data.GameObject;
using GameScene.Data.GameObject.Cubes;
using System.Linq;

namespace GameScene.Utils.Board
{
    public partial class BoardManager : MonoBehaviour
    {
        /// <summary>
        /// pos is read with y as the row and x as the column of boardData.TileList, so it must be a
        /// whole-number position inside the board.
        /// </summary>
        void DestroyBombInList(Vector2 pos)
        {
            // A null saved copy falls back to BombNoneSequenceData, so later code always has a
            // sequence object.
            StartTileBlast = TempStartTileBlast;
            if (StartTileBlast == null)
                StartTileBlast = new BombNoneSequenceData();

            // The pool's entries are keyed by board position and decide both the color-bomb spark
            // targets and the sequence queued at the end.
            BombSequencePool = TempBombSequencePool;

            // Collects the points from ordinary cubes so they are added to Score once, after every
            // layer is handled.
            int cube_score = 0;
            CubeConfig cube_config;

            GenericBoardTileData targetTile = boardData.TileList[(int)pos.y][(int)pos.x];

            Transform targetTransform = targetTile.TileSceneObject.transform;

            // Enum.GetValues yields the layers in ascending enum value order, and each layer's
            // value is the index of its slot in LayerCubeData.
            foreach (TileLayer tileL in Enum.GetValues(typeof(TileLayer)))
            {
                GenericCube targetCube = targetTile.LayerCubeData[(int)tileL];
                if (targetCube == null)
                    continue;

                if (tileL == TileLayer.Mid)
                {
                    // A Mid cube under a Top cube is left in place, so only the Top cube is
                    // removed from this tile.
                    if (targetTile.LayerCubeData[(int)TileLayer.Top] == null)
                    {
                        cube_config = CubeManager.inst.cubeConfigList[targetTile.LayerCubeData[(int)tileL].Type];

                        // Mid types ordered after Mango add their CombineScore straight to Score
                        // with no path multiplier and show floating text only when it is positive.
                        if (targetTile.LayerCubeData[(int)tileL].Type > CubeType.Mango)
                        {
                            if (cube_config.CombineScore > 0)
                                SFXManager.inst.PlayTextFX(TEXT_FX_TYPE.SCORE, targetTile.TileSceneObject.transform.position.x, targetTile.TileSceneObject.transform.position.y, cube_config.CombineScore.ToString());

                            Score += cube_config.CombineScore;
                        }
                        else
                            if (!TileNoneScoreList.Contains(targetTile))
                            {
                                // The score is scaled by the multiplier for the current path
                                // length and truncated, so a CombineScore of 10 with a multiplier
                                // of 1.25 adds 12. A tile in TileNoneScoreList scores nothing here
                                // and is removed, which spends the exemption.
                                cube_score += (int)(cube_config.CombineScore * GameConfig.inst.GetScoreMultiply(PathList.Count));
                            }
                            else
                                TileNoneScoreList.Remove(targetTile);

                        int cubeType = (int)targetTile.LayerCubeData[(int)tileL].Type;

                        // Destroying chocolate clears isSpawnChocolate and sets
                        // chocolateMakerCount back to 1.
                        if (targetTile.LayerCubeData[(int)tileL].Type == CubeType.Chocolate)
                        {
                            isSpawnChocolate = false;
                            chocolateMakerCount = 1;
                        }

                        // Types from AppleHBomb upward pick their streak effect from the enum
                        // name, and the first matching check wins.
                        if (cubeType >= (int)CubeType.AppleHBomb)
                        {
                            if (targetTile.LayerCubeData[(int)tileL].Type.ToString().Contains("SurroundBomb"))
                                SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.SURROUND, targetTransform.position.x, targetTransform.position.y, 1f);
                            else if (targetTile.LayerCubeData[(int)tileL].Type.ToString().Contains("HBomb"))
                                SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.HORISONTAL, targetTransform.position.x, targetTransform.position.y, 1f);
                            else if (targetTile.LayerCubeData[(int)tileL].Type.ToString().Contains("VBomb"))
                                SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.VERTICAL, targetTransform.position.x, targetTransform.position.y, 1f);
                            else if (targetTile.LayerCubeData[(int)tileL].Type == CubeType.ColorBomb && BombSequencePool.ContainsKey(targetTile.PositionInBoard))
                            {
                                // A color bomb with a registered sequence sends a spark to each
                                // NormalBoardTile in that sequence that is not already in
                                // PathList.
                                IBombSequence bombSequence = BombSequencePool[targetTile.PositionInBoard];
                                SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.SPARK, targetTransform.position.x, targetTransform.position.y, MAXRESET_COUNT);
                                foreach (GenericBoardTileData d in bombSequence.TileList)
                                {
                                    if (d is NormalBoardTile)
                                    {
                                        if (!PathList.Contains(d))
                                        {
                                            SFXManager.inst.PlaySparkEffect((NormalBoardTile)targetTile, ((NormalBoardTile)d));
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            SFXManager.inst.PlayFruitFX(cubeType, targetTransform.position.x, targetTransform.position.y);
                        }

                        targetCube.Destroy();

                        cubeDestroy++;
                    }
                }
                else
                {
                    // A Top-layer cage also plays the ice-break effect before it is scored and
                    // destroyed.
                    if (tileL == TileLayer.Top && targetTile.LayerCubeData[(int)tileL].Type == CubeType.Cage)
                    {
                        SFXManager.inst.PlayIceBreak(targetTile.TileSceneObject.transform.position.x, targetTile.TileSceneObject.transform.position.y);
                    }

                    cube_config = CubeManager.inst.cubeConfigList[targetTile.LayerCubeData[(int)tileL].Type];

                    // Other layers add CombineScore unscaled but share the same one-use
                    // TileNoneScoreList exemption, so whichever layer comes first uses it up.
                    if (!TileNoneScoreList.Contains(targetTile))
                    {
                        cube_score += cube_config.CombineScore;
                    }
                    else
                        TileNoneScoreList.Remove(targetTile);

                    targetCube.Destroy();
                }
            }
            Score += cube_score;

            // The sequence stored at this position is only queued in ProcessBombList here, not run
            // inside this call.
            if (BombSequencePool != null && BombSequencePool.ContainsKey(pos) == true)
            {
                ProcessBombList.Add(BombSequencePool[pos]);
            }

            // Starts the pause that follows destroying the path line, with its timer counted from
            // zero.
            isDelayAfterDestroyPathLine = true;
            currentDelayCount = 0f;

            // The path tiles are reset last because PathList is still needed above for the score
            // multiplier and the spark filter.
            ResetPathTileList();
        }



    }
}
