/*
 * Works out a chain of bomb blasts starting from one tile. For each bomb it records the tiles the
 * blast will hit in an IBombSequence, stored in TempBombSequencePool under the bomb's board
 * position. The bomb kind is chosen from the name of the mid-layer cube's type: a 3x3 surround
 * blast, a row blast, a column blast, or a color blast that hits every tile holding one cube type.
 * Each branch filters candidate tiles through the cube config's IsDesBlast flag and through
 * AllBlastListForCheck. It then recurses into any listed tile that is not in PathList and that
 * CheckIsBombInside reports as holding a bomb. AllBlastListForCheck, TileNoneScoreList,
 * TempBombSequencePool and TempStartTileBlast are shared BoardManager state that this code only
 * adds to and never clears.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using GameScene.Data.Board;

using GameScene.Data.Board.Interface;
using GameScene.Data.GameObject.Cubes;
using System.Xml.Serialization;

namespace GameScene.Utils.Board
{
	public partial class BoardManager :MonoBehaviour
	{

        
		/// <summary>
		/// A currentCubeType of -1 makes the color branch find its target type by itself. Recursive
		/// calls pass the triggering bomb's own Type instead, and only the color branch reads this
		/// parameter.
		/// </summary>
		private void CheckBombCubeSequence(NormalBoardTile tile, int currentCubeType)
        {
            // The mid-layer cube must be non-null, since its Type is read below without a check.
            GenericCube cubeLayer1 = tile.LayerCubeData[(int)TileLayer.Mid];
			
			IBombSequence bombSequenceData = null;
			// Branches test the enum name by substring, in this order; the SurroundBomb, HBomb and
			// VBomb tests are case-sensitive, while the color test lowercases the name first. A
			// type matching none of them builds no sequence.
			if (cubeLayer1.Type.ToString().Contains("SurroundBomb"))
			{
				bombSequenceData = new BombSequenceData();
				bombSequenceData.BombStep = 9;
				bombSequenceData.OriginateTile = tile;
				bombSequenceData.Type = cubeLayer1.Type;
				// IsDelayForOriginalTile is set only for surround and color bombs; row and column
				// sequences leave it at its default.
				bombSequenceData.IsDelayForOriginalTile  = true ;
				// Marking the origin first makes the scan skip the center cell (x=0, y=0) and
				// keeps later recursive scans from listing this bomb again.
				AllBlastListForCheck.Add(tile);

				for (int x = -1;x <= 1 ;x++)
				{
					for(int y  = -1;y <= 1 ;y++)
					{
						// Cells outside the 9x9 grid are skipped, so a bomb at (0,0) examines only
						// 4 cells, itself included.
						if (tile.PositionInBoard.y + y < 0 || tile.PositionInBoard.y + y >= 9 ||
						    tile.PositionInBoard.x + x < 0 || tile.PositionInBoard.x + x >= 9
						    )
						{
							continue;
						}

						// TileList is indexed row first, as [y][x].
						GenericBoardTileData currentTile = boardData.TileList[(int)tile.PositionInBoard.y + y][(int)tile.PositionInBoard.x + x];
						if (currentTile is NormalBoardTile)
						{
							if (AllBlastListForCheck.Contains (currentTile))
								continue;
							
							if (currentTile is NormalBoardTile) {
								
								// With an empty mid layer, the bottom-layer cube's config decides
								// whether the tile is hit; a tile with both layers empty is not
								// listed.
								if (currentTile.LayerCubeData [(int)TileLayer.Mid] == null) {
									if (currentTile.LayerCubeData [(int)TileLayer.Bottom] != null) {
										var cubeConfig = CubeManager.inst.cubeConfigList [currentTile.LayerCubeData [(int)TileLayer.Bottom].Type];
										if (cubeConfig.IsDesBlast && !AllBlastListForCheck.Contains (currentTile)) {
											bombSequenceData.TileList.Add (currentTile);
											bombSequenceData.TileRaduisList.Add (GetRadianceBlast (currentTile as NormalBoardTile));
										}
									}

								} else {
									var cubeConfig = CubeManager.inst.cubeConfigList [currentTile.LayerCubeData [(int)TileLayer.Mid].Type];
									if (cubeConfig.IsDesBlast && !AllBlastListForCheck.Contains (currentTile)) {
										// Hit cubes whose type is at or below CubeType.Mango in
										// enum order are also added to TileNoneScoreList; only the
										// surround branch does this.
										if (currentTile.LayerCubeData [(int)TileLayer.Mid].Type <= CubeType.Mango) {

											TileNoneScoreList.Add (currentTile);

										}
										bombSequenceData.TileList.Add (currentTile);
										bombSequenceData.TileRaduisList.Add (GetRadianceBlast (currentTile as NormalBoardTile));
									}
								}
							
							}
						
						}
					}

				}

				if (bombSequenceData != null) {
					if (TempBombSequencePool == null) {
						TempBombSequencePool = new Dictionary<Vector2, IBombSequence> ();
					}
					// Only the first sequence built for a position is kept; a later visit to the
					// same bomb builds a new sequence but leaves the pooled one in place.
					if (!TempBombSequencePool.ContainsKey (tile.PositionInBoard)) {
						TempBombSequencePool.Add (tile.PositionInBoard, bombSequenceData);
					}
				}
				// Recursion runs after the pool entry is added, so this bomb's sequence is pooled
				// before the sequence of any bomb it sets off.
				for (int i = 0; i < bombSequenceData.TileList.Count; i++)
				{
					var nextTile = bombSequenceData.TileList [i];
					if (nextTile is NormalBoardTile)
					{
						if (PathList.Contains (nextTile))
							continue;
						if (CheckIsBombInside (nextTile as NormalBoardTile))
						{
							// Passes this bomb's own type as currentCubeType; a color bomb reached
							// this way targets that type, after any conversion to its normal form.
							this.CheckBombCubeSequence (nextTile as NormalBoardTile, (int)cubeLayer1.Type);
						}

					}
				}
			} else if (cubeLayer1.Type.ToString().Contains("HBomb"))
			{
				bombSequenceData = new BombSequenceData();
				bombSequenceData.BombStep = 2;
				bombSequenceData.OriginateTile = tile;
				bombSequenceData.Type = cubeLayer1.Type;

				// Cells are gathered separately per direction so they can be interleaved outward
				// from the bomb further down.
				List<GenericBoardTileData> rightTileList = new List<GenericBoardTileData>();
				List<GenericBoardTileData> leftTileList = new List<GenericBoardTileData>();
				AllBlastListForCheck.Add(tile);
				// Scans with increasing x from the bomb's own column; the bomb cell itself is
				// skipped because it is already in AllBlastListForCheck.
				for (int x = (int)tile.PositionInBoard.x; x < 9; x++)
				{
					GenericBoardTileData currentTile = boardData.TileList[(int)tile.PositionInBoard.y][x];
					if (currentTile is NormalBoardTile)
					{
						if (AllBlastListForCheck.Contains (currentTile))
							continue;
						
						if (currentTile.LayerCubeData [(int)TileLayer.Mid] == null) {
							if (currentTile.LayerCubeData [(int)TileLayer.Bottom] != null) {
								var cubeConfig = CubeManager.inst.cubeConfigList [currentTile.LayerCubeData [(int)TileLayer.Bottom].Type];
								if (cubeConfig.IsDesBlast && !AllBlastListForCheck.Contains (currentTile)) {
									rightTileList.Add (currentTile);
								}
							}
						
						} else {
							var cubeConfig = CubeManager.inst.cubeConfigList [currentTile.LayerCubeData [(int)TileLayer.Mid].Type];
							if (cubeConfig.IsDesBlast && !AllBlastListForCheck.Contains (currentTile)) {
								rightTileList.Add (currentTile);
							}
							// A blocking mid-layer cube ends the scan in this direction after it
							// has been considered, so it can itself be hit while it shields the
							// cells beyond it. Cells holding only a bottom-layer cube never block.
							if (cubeConfig.IsBlockBlast) {
								break;
							}
						}
					
					}

				}

				// Scans with decreasing x under the same rules, filling leftTileList.
				for (int x = (int)tile.PositionInBoard.x; x >= 0; x--)
				{
					GenericBoardTileData currentTile = boardData.TileList[(int)tile.PositionInBoard.y][x];
					if (currentTile is NormalBoardTile)
					{
						if (AllBlastListForCheck.Contains (currentTile))
							continue;
						
						if (currentTile.LayerCubeData [(int)TileLayer.Mid] == null) {
							if (currentTile.LayerCubeData [(int)TileLayer.Bottom] != null) {
								var cubeConfig = CubeManager.inst.cubeConfigList [currentTile.LayerCubeData [(int)TileLayer.Bottom].Type];
								if (cubeConfig.IsDesBlast && !AllBlastListForCheck.Contains (currentTile)) {
									leftTileList.Add (currentTile);
								}
							}
						
						} else {
							var cubeConfig = CubeManager.inst.cubeConfigList [currentTile.LayerCubeData [(int)TileLayer.Mid].Type];
							if (cubeConfig.IsDesBlast && !AllBlastListForCheck.Contains (currentTile)) {
								leftTileList.Add (currentTile);
							}
							if (cubeConfig.IsBlockBlast) {
								break;
							}
						}
					
					}

				}

				// The longer side sets how many pairs are emitted.
				int rightAndLeftStep = 0;
				if (leftTileList.Count > rightTileList.Count) {
					rightAndLeftStep = leftTileList.Count;
				} else {
					rightAndLeftStep = rightTileList.Count;
				}

				// Entries alternate left then right by distance, and the shorter side is padded
				// with null in both lists so the two lists stay index-aligned. Example: 2 left and
				// 4 right cells give L0, R0, L1, R1, null, R2, null, R3, which is eight entries.
				for (int i = 0; i < rightAndLeftStep; i++) {
					if (i < leftTileList.Count) {
						bombSequenceData.TileList.Add (leftTileList [i]);
						bombSequenceData.TileRaduisList.Add (GetRadianceBlast (leftTileList [i] as NormalBoardTile));
					} else {
						bombSequenceData.TileList.Add (null);
						bombSequenceData.TileRaduisList.Add (null);
					}
					if (i < rightTileList.Count) {
						bombSequenceData.TileList.Add (rightTileList [i]);
						bombSequenceData.TileRaduisList.Add (GetRadianceBlast (rightTileList [i] as NormalBoardTile));
					} else {
						bombSequenceData.TileList.Add (null);
						bombSequenceData.TileRaduisList.Add (null);
					}
				}

				if (bombSequenceData != null) {
					if (TempBombSequencePool == null) {
						TempBombSequencePool = new Dictionary<Vector2, IBombSequence> ();
					}
					if (!TempBombSequencePool.ContainsKey (tile.PositionInBoard)) {
						TempBombSequencePool.Add (tile.PositionInBoard, bombSequenceData);
					}
				}

				// Null padding entries fail the NormalBoardTile test and are skipped.
				for (int i = 0; i < bombSequenceData.TileList.Count; i++)
				{
					var nextTile = bombSequenceData.TileList [i];
					if (nextTile is NormalBoardTile)
					{
						if (PathList.Contains (nextTile))
							continue;
						
						if (CheckIsBombInside (nextTile as NormalBoardTile))
						{
							this.CheckBombCubeSequence (nextTile as NormalBoardTile, (int)cubeLayer1.Type);
						}

					}
				}

			} else if (cubeLayer1.Type.ToString().Contains("VBomb"))
			{
				bombSequenceData = new BombSequenceData();
				bombSequenceData.BombStep = 2;
				bombSequenceData.OriginateTile = tile;
				bombSequenceData.Type = cubeLayer1.Type;

				// upTileList collects cells with decreasing y and downTileList those with
				// increasing y; both scans start on the bomb's own cell, which is skipped.
				List<GenericBoardTileData> upTileList = new List<GenericBoardTileData>();
				List<GenericBoardTileData> downTileList = new List<GenericBoardTileData>();
				AllBlastListForCheck.Add(tile);

				// Same filter and blocking rules as the row scan, applied along the bomb's column.
				for (int y = (int)tile.PositionInBoard.y; y < 9 ; y++)
				{
					GenericBoardTileData currentTile = boardData.TileList[y][(int)tile.PositionInBoard.x];
					if (currentTile is NormalBoardTile)
					{
						if (AllBlastListForCheck.Contains (currentTile))
							continue;
						
						if (currentTile.LayerCubeData [(int)TileLayer.Mid] == null) {
							if (currentTile.LayerCubeData [(int)TileLayer.Bottom] != null) {
								var cubeConfig = CubeManager.inst.cubeConfigList [currentTile.LayerCubeData [(int)TileLayer.Bottom].Type];
								if (cubeConfig.IsDesBlast && !AllBlastListForCheck.Contains (currentTile)) {
									downTileList.Add (currentTile);
								}
							}
						
						} else {
							var cubeConfig = CubeManager.inst.cubeConfigList [currentTile.LayerCubeData [(int)TileLayer.Mid].Type];
							if (cubeConfig.IsDesBlast && !AllBlastListForCheck.Contains (currentTile)) {
								downTileList.Add (currentTile);
							}
							if (cubeConfig.IsBlockBlast) {
								break;
							}
						}
					
					}

				}

				for (int y = (int)tile.PositionInBoard.y; y >= 0; y--)
				{
					GenericBoardTileData currentTile = boardData.TileList[y][(int)tile.PositionInBoard.x];
					if (currentTile is NormalBoardTile)
					{
						if (AllBlastListForCheck.Contains (currentTile))
							continue;
						
						if (currentTile.LayerCubeData [(int)TileLayer.Mid] == null) {
							if (currentTile.LayerCubeData [(int)TileLayer.Bottom] != null) {
								var cubeConfig = CubeManager.inst.cubeConfigList [currentTile.LayerCubeData [(int)TileLayer.Bottom].Type];
								if (cubeConfig.IsDesBlast && !AllBlastListForCheck.Contains (currentTile)) {
									upTileList.Add (currentTile);
								}
							}
						
						} else {
							var cubeConfig = CubeManager.inst.cubeConfigList [currentTile.LayerCubeData [(int)TileLayer.Mid].Type];
							if (cubeConfig.IsDesBlast && !AllBlastListForCheck.Contains (currentTile)) {
								upTileList.Add (currentTile);
							}
							if (cubeConfig.IsBlockBlast) {
								break;
							}
						}
					
					}
				}

				int upAndDownStep = 0;
				if (upTileList.Count > downTileList.Count) {
					upAndDownStep = upTileList.Count;
				} else {
					upAndDownStep = downTileList.Count;
				}

				// Interleaves up first, then down, with the same null padding as the row bomb.
				for (int i = 0; i < upAndDownStep; i++) {
					if (i < upTileList.Count) {
						bombSequenceData.TileList.Add (upTileList [i]);
						bombSequenceData.TileRaduisList.Add (GetRadianceBlast (upTileList [i] as NormalBoardTile));
					} else {
						bombSequenceData.TileList.Add (null);
						bombSequenceData.TileRaduisList.Add (null);
					}
					if (i < downTileList.Count) {
						bombSequenceData.TileList.Add (downTileList [i]);
						bombSequenceData.TileRaduisList.Add (GetRadianceBlast (downTileList [i] as NormalBoardTile));
					} else {
						bombSequenceData.TileList.Add (null);
						bombSequenceData.TileRaduisList.Add (null);
					}
				}

				if (bombSequenceData != null) {
					if (TempBombSequencePool == null) {
						TempBombSequencePool = new Dictionary<Vector2, IBombSequence> ();
					}
					if (!TempBombSequencePool.ContainsKey (tile.PositionInBoard)) {
						TempBombSequencePool.Add (tile.PositionInBoard, bombSequenceData);
					}
				}
				for (int i = 0; i < bombSequenceData.TileList.Count; i++)
				{
					var nextTile = bombSequenceData.TileList [i];
					if (nextTile is NormalBoardTile)
					{
						if (PathList.Contains (nextTile))
							continue;

						if (CheckIsBombInside (nextTile as NormalBoardTile))
						{
							this.CheckBombCubeSequence (nextTile as NormalBoardTile, (int)cubeLayer1.Type);
						}

					}
				}
			}else if (cubeLayer1.Type.ToString().ToLowerInvariant().Contains("colorbomb")) {

				// The target type comes from currentCubeType when one is given. Otherwise it comes
				// from CheckCubeTypeInPathList, and if that returns -1, from GetSurroundCubeType
				// at the bomb's position.
				int cubeTypeToBlast = -1;
				if (currentCubeType == -1) {
					cubeTypeToBlast = CheckCubeTypeInPathList ();
				} else {
					cubeTypeToBlast = currentCubeType;
				}
				if (cubeTypeToBlast == -1) {
					cubeTypeToBlast = GetSurroundCubeType (tile.PositionInBoard);
				}
				// Types in the AppleHBomb..MangoSurroundBomb range are mapped to their normal cube
				// type, so the target is compared on normal types.
				if (cubeTypeToBlast >= (int)CubeType.AppleHBomb && cubeTypeToBlast <= (int)CubeType.MangoSurroundBomb) {

					cubeTypeToBlast = (int)CubeManager.ChangeBombTypeToNormal ((CubeType)cubeTypeToBlast);
				}

				// A BombNoneSequenceData is built here instead of a BombSequenceData.
				bombSequenceData = new BombNoneSequenceData();
				bombSequenceData.BombStep = 8;
				bombSequenceData.OriginateTile = tile;
				bombSequenceData.Type = cubeLayer1.Type;
				bombSequenceData.IsDelayForOriginalTile  = true ;
				// If no target type was found, nothing is pooled and the chain does not continue
				// from this bomb.
				if (cubeTypeToBlast != -1) {
				
					// Scans the whole board, using each row's own Count instead of a fixed 9.
					for (int y = 0; y < boardData.TileList.Count; y++) {
					
						for (int x = 0; x < boardData.TileList [y].Count; x++) {
						
							if (boardData.TileList [y] [x] is NormalBoardTile) {
							
								NormalBoardTile currentTile = boardData.TileList [y] [x] as NormalBoardTile;
							
								if (currentTile.LayerCubeData [(int)TileLayer.Mid] != null) {
									int cubeTypeInCurrentTile = (int)currentTile.LayerCubeData [(int)TileLayer.Mid].Type;

									// Board cubes in the same bomb range are normalized the same
									// way, so a bomb cube matches when its normal type equals the
									// target.
									if (cubeTypeInCurrentTile >= (int)CubeType.AppleHBomb && cubeTypeInCurrentTile <= (int)CubeType.MangoSurroundBomb) {

										cubeTypeInCurrentTile = (int)CubeManager.ChangeBombTypeToNormal ((CubeType)cubeTypeInCurrentTile);
									}
								
									if (cubeTypeInCurrentTile == cubeTypeToBlast && !AllBlastListForCheck.Contains (currentTile)) {
									
										// Unlike the other branches, each matched tile is marked
										// in AllBlastListForCheck, so later scans anywhere in the
										// chain skip it.
										AllBlastListForCheck.Add (currentTile);
										bombSequenceData.TileList.Add (currentTile);
										bombSequenceData.TileRaduisList.Add (GetRadianceBlast (currentTile));
									}
								}
							}
						}
					}
				
					if (bombSequenceData != null) {
						if (TempBombSequencePool == null) {
							TempBombSequencePool = new Dictionary<Vector2, IBombSequence> ();
						}
						if (!TempBombSequencePool.ContainsKey (tile.PositionInBoard)) {
							TempBombSequencePool.Add (tile.PositionInBoard, bombSequenceData);
						}
					}
					for (int i = 0; i < bombSequenceData.TileList.Count; i++) {
						var nextTile = bombSequenceData.TileList [i];
						if (nextTile is NormalBoardTile) {
							if (PathList.Contains (nextTile))
								continue;

							if (CheckIsBombInside (nextTile as NormalBoardTile)) {
								// TempStartTileBlast is set to the first color sequence that sets
								// off another bomb, and is not overwritten once set.
								if (TempStartTileBlast == null) {
									if (bombSequenceData != null) {
										TempStartTileBlast = bombSequenceData;
									}

								}
								if (!PathList.Contains (nextTile)) {
									// Same recursion as the other branches; the triggering color
									// bomb's type is passed on as currentCubeType.
									this.CheckBombCubeSequence (nextTile as NormalBoardTile, (int)cubeLayer1.Type);
								}
							
							}

						}
					}
				}
			
			}

		}
	}
}
