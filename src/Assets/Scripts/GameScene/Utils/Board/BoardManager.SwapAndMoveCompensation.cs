/*
 * Part of BoardManager that carries out the swap booster and the end-of-level move bonus, and
 * declares the board's enums. ProcessSwapCube exchanges the layer 1 cube types of the two
 * positions collected in swapingCube, then resets the booster and path state.
 * ProcessMoveCompensation starts CreateBombMoveCompensation once and reports whether it is
 * running. That coroutine turns each remaining unit of GameConstraint into a bomb on a random
 * plain fruit tile and scores MOVE_COMPENSATION_SCORE for each one. ProcessFinalizeSequence does
 * nothing while its flag is set.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameScene.Data;
using GameScene.Data.Board;
using GameScene.Data.GameObject.Cubes;
using GameScene.Utils.Board;
using GameScene.Utils.GameObject;

namespace GameScene.Utils.Board
{
    public partial class BoardManager : MonoBehaviour
    {
        #region Methods
        #region for Object Algorithm
        /// <summary>
        /// for calling from object algo. Doing swapping cube
        /// </summary>
        private void ProcessSwapCube()
        {
            // Runs only when exactly two positions are collected. swapingCube holds (x, y) board
            // positions, while TileList is indexed [y][x].
            if (swapingCube.Count == 2)
            {
                ChangingCubeTypeList = new Dictionary<Vector2, CubeType>();

                NormalBoardTile firstTile = (NormalBoardTile)(boardData.TileList[(int)swapingCube[0].y][(int)swapingCube[0].x]);
                NormalBoardTile secondTile = (NormalBoardTile)(boardData.TileList[(int)swapingCube[1].y][(int)swapingCube[1].x]);

                CubeType temp = firstTile.LayerCubeData[1].Type;

                // Each tile's type is recorded in ChangingCubeTypeList, keyed by board position,
                // before it is overwritten. UpdateChangingCube therefore sees the type each tile
                // had before the swap.
                ChangingCubeTypeList[firstTile.PositionInBoard] = firstTile.LayerCubeData[1].Type;
                firstTile.LayerCubeData[1].Type = secondTile.LayerCubeData[1].Type;
                ChangingCubeTypeList[secondTile.PositionInBoard] = secondTile.LayerCubeData[1].Type;
                secondTile.LayerCubeData[1].Type = temp;
                UpdateChangingCube();
                // Clearing the booster flag and the list ends swap mode. Clearing the hint flag
                // makes UpdateData recompute hints for the new layout.
                this.isSwapingCubeBooster = false;
                this.swapingCube.Clear();
                ResetPathTileList();
                isUpdateHintLastMove = false;
            }
        }
        #endregion
        #region Leaf methods

        public bool ProcessMoveCompensation()
        {
            if (!isProcessMoveCompensation)
            {
                // StartCoroutine runs the coroutine up to its first yield before returning. With
                // GameConstraint above 0, the flag is already true at the return below. With
                // nothing left, the flag stays false and the caller sees the work as done.
                StartCoroutine(CreateBombMoveCompensation());
            }

            return isProcessMoveCompensation;
        }

        private IEnumerator CreateBombMoveCompensation()
        {
            while (GameConstraint > 0)
            {
                isProcessMoveCompensation = true;
                // Reseeds from the current wall-clock second on each pass.
                UnityEngine.Random.seed = System.DateTime.Now.Second;
                // Random.Range with ints excludes its maximum, so x and y fall in 0 to 8.
                int x = UnityEngine.Random.Range(0, 9);
                int y = UnityEngine.Random.Range(0, 9);
                int counter = 0;

                // Retries until the tile is a normal tile with a cube in layer 1, nothing in layer
                // 0, and a type at or below Lemon.
                while ((boardData.TileList[y][x] is NormalBoardTile) == false ||
                        ((NormalBoardTile)(boardData.TileList[y][x])).LayerCubeData[1] == null || //field
                        ((NormalBoardTile)(boardData.TileList[y][x])).LayerCubeData[0] != null || //gel
                        ((NormalBoardTile)(boardData.TileList[y][x])).LayerCubeData[1].Type > CubeType.Lemon) //only fruit
                {
                    x = UnityEngine.Random.Range(0, 9);
                    y = UnityEngine.Random.Range(0, 9);
                    counter++;

                    // After more than 500 misses, zeroing GameConstraint ends the outer loop and
                    // drops the units that remain.
                    if (counter > 500)
                    {
                        GameConstraint = 0;
                        break;
                    }
                }

                // Converts a tile only when the search ended in fewer than 500 retries.
                if (counter < 500)
                {
					GenericBoardTileData _tile = boardData.TileList[y][x];
					CubeType oldType = _tile.LayerCubeData[1].Type;
					
					CubeManager.inst.DeSpawnCube(_tile.LayerCubeData[1]);
					SFXManager.inst.PlayTextFX(TEXT_FX_TYPE.WHAT, _tile.TileSceneObject.transform.position.x, _tile.TileSceneObject.transform.position.y, MOVE_COMPENSATION_SCORE.ToString());
					SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.BOOMPARTICLE, _tile.TileSceneObject.transform.position.x, _tile.TileSceneObject.transform.position.y, null);
					Score += MOVE_COMPENSATION_SCORE;
					// bombType is 1 or 2, so the new type is oldType + 7 or oldType + 14. A fruit
					// of value 2 becomes 9 or 16.
					int bombType = UnityEngine.Random.Range(1, 3);
					CubeManager.inst.SpawnCubeInTile((CubeType)((int)oldType + 7 * bombType),_tile);
					// Each conversion spends one unit and adds 3000 points. Three units left give
					// three bombs, +9000 points and about 0.6 s of 0.2 s waits.
					GameConstraint--;
                    
					yield return new WaitForSeconds(0.2f);
                }
            }
            isProcessMoveCompensation = false;
        }
        #endregion

        #endregion

        public enum BoardEventType
        {
            CreateCube = 0
        }
        /// <summary>
        /// UpdateData runs ProcessSpawnCreep, and resets a board with no possible move, only in
        /// PlayState.
        /// </summary>
        public enum BoardState
        {
            PlayState,
            FinalizeState,
            LockInputState
        }
        /// <summary>
        /// The cube prefab list.
        /// </summary>
        public enum CubePrefabIndex
        {
            CubeApple,
            CubeCoconut,
            CubeGrape,
            CubePineapple,
            CubeStrawberry,
            CubeLemon,
            VBomb,
            HBomb,
            SurroundBomb,
        }
        /// <summary>
        /// The obstacle prefab list.
        /// </summary>
        public enum ObstaclePrefabIndex
        {
            Gel,
            Block,
            DoubleGel,
            Cage,
            Chocolate,
            BeachBall,
        }

        public enum PortalPrefabIndex
        {
            PortalIn,
            PortalOut,
        }
        /// <summary>
        /// Tile Prefab List.
        /// </summary>
        public enum TilePrefabIndex
        {
            Normal,
            Blank,
        }
    }



}
