/*
 * Handles three areas of board behaviour: diagonal side-falls of cubes in columns that can't
 * refill from above, drawing a path through matching cubes (tile collider sizes, straight-line
 * link filling), and applying start-of-game and in-game boosters. FindCrossTile and
 * CheckUsUpperTileIsBlockCube share one notion of a blocker: an EmpthyBlockBoardTile, or a normal
 * tile whose layer-1 cube isn't movable, or whose layer-1 cube is movable but sits over an
 * immovable layer-0 cube. The path code reads and edits the shared PathList and hintList. Booster
 * flags are set by ActiveInGameBooster and cleared again by the matching Result method once the
 * player confirms or cancels.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GameScene.Data;
using GameScene.Data.Board;
using GameScene.Data.GameObject;
using GameScene.Data.GameObject.Cubes;
using GameScene.Utils;
using GameScene.Utils.GameObject;

namespace GameScene.Utils.Board
{
	public partial class BoardManager : MonoBehaviour
	{
		/// <summary>
		/// Returns the tile diagonally below-left or below-right (x±1, y+1) that the movable cube
		/// at (boardPosX, boardPosY) should slide into, or null. Row indices grow downward, so y+1
		/// is the row beneath. Returns null when either drop dictionary is null, the tile isn't a
		/// NormalBoardTile, the row is at or below the column's bottom point, the tile holds no
		/// movable layer-1 cube with a scene object, or neither diagonal tile is a normal tile with
		/// an empty layer 1.
		/// </summary>
		private GenericBoardTileData FindCrossTile(int boardPosX, int boardPosY)
		{
			if(cubeDropPointDictionary != null && cubeButtomPointDictionary != null)
			{
				if(boardData.TileList[boardPosY][boardPosX] is NormalBoardTile)
				{
					var currentTile = (NormalBoardTile)boardData.TileList[boardPosY][boardPosX];

					// Only rows strictly above the column's bottom point are examined; for
					// example, with a bottom point of 8, row 8 returns null at once.
					if(boardPosY < cubeButtomPointDictionary[boardPosX]) //if not buttom
					{
						GenericBoardTileData upperTile = null;
						// The blocker search above is skipped on row 0, so upperTile stays null
						// there.
						if(boardPosY != 0)
						{
							// A negative drop point means the column has no refill source; the
							// current tile itself then stands in as the blocker above.
							if(cubeDropPointDictionary[boardPosX]>=0)
							{
								// Scans from the current row up to the drop point. Reaching an
								// immovable cube sets i to the drop point, so the following i--
								// ends the loop. An EmpthyBlockBoardTile is recorded but the scan
								// goes on, so a blocking cube found higher up replaces it.
								for(var i=boardPosY;i>=cubeDropPointDictionary[boardPosX];i--)
								{									
									if(boardData.TileList[i][boardPosX] is NormalBoardTile)
									{
										var columnTile = (NormalBoardTile)boardData.TileList[i][boardPosX];
										if(columnTile.LayerCubeData[1] != null )
										{			
											var currentCubeConfig = CubeManager.inst.cubeConfigList[columnTile.LayerCubeData[1].Type];
											//if cant move, break;
											if(!currentCubeConfig.IsMovable)
											{
												upperTile = columnTile;
												i = cubeDropPointDictionary[boardPosX];
											}else if(columnTile.LayerCubeData[0] != null)
											{
												var currentCubeConfigL0 = CubeManager.inst.cubeConfigList[columnTile.LayerCubeData[0].Type];
												if(!currentCubeConfigL0.IsMovable)
												{		
													upperTile = columnTile;
													i = cubeDropPointDictionary[boardPosX];
												}
											}
										}
									}
									else if(boardData.TileList[i][boardPosX] is EmpthyBlockBoardTile)
									{
										upperTile = boardData.TileList[i][boardPosX];
									}
								}
							}
							else
							{
								upperTile = currentTile;
							}
						}

						//Find Tile on the left and right side side
						GenericBoardTileData leftTile = null;
						if(boardPosX != 0)
						{
							// When this column's drop point lies lower than the left column's (or
							// the left column has none) and the cube sits exactly on its own drop
							// point, the neighbour check moves up one row. Only the neighbour
							// lookups use this shifted row; the move targets below are built from
							// currentTile.PositionInBoard. After one shift boardPosY no longer
							// equals the drop point, so the right-side check can't shift it again.
							var leftDropPoint = -1;
							if(cubeDropPointDictionary.ContainsKey(boardPosX-1))
							{
								leftDropPoint = cubeDropPointDictionary[boardPosX-1];
								var dropPoint = cubeDropPointDictionary[boardPosX];
								if( ( (dropPoint > leftDropPoint || leftDropPoint == -1) ) )
								{
									if(boardPosY>0 && boardPosY == dropPoint)
									{
										boardPosY--;
									}
								}
							}
							// A left neighbour counts as blocked under the same rules as the
							// upward scan.
							if(boardData.TileList[boardPosY][boardPosX-1] is NormalBoardTile)
							{								
								var leftNeighbour = (NormalBoardTile)boardData.TileList[boardPosY][boardPosX-1];
								if(leftNeighbour.LayerCubeData[1] != null )
								{
									var currentCubeConfig = CubeManager.inst.cubeConfigList[leftNeighbour.LayerCubeData[1].Type];
									//if cant move
									if(!currentCubeConfig.IsMovable)
									{
										leftTile = leftNeighbour;
									}else if(leftNeighbour.LayerCubeData[0] != null)
									{
										var currentCubeConfigL0 = CubeManager.inst.cubeConfigList[leftNeighbour.LayerCubeData[0].Type];
										if(!currentCubeConfigL0.IsMovable)
										{
											leftTile = leftNeighbour;
										}
									}
								}
							}else if(boardData.TileList[boardPosY][boardPosX-1] is EmpthyBlockBoardTile)
							{
								leftTile = boardData.TileList[boardPosY][boardPosX-1];
							}else if(boardData.TileList[boardPosY][boardPosX-1] is EmpthyBoardTile)
							{
								if(boardPosY>0)
								{
									if(boardData.TileList[boardPosY-1][boardPosX-1] is NormalBoardTile)
									{								
										var leftNeighbour = (NormalBoardTile)boardData.TileList[boardPosY-1][boardPosX-1];
										if(leftNeighbour.LayerCubeData[0] != null && leftNeighbour.LayerCubeData[1] != null)//check is normal(cant move) board
										{
											leftTile = boardData.TileList[boardPosY-1][boardPosX-1];
										}
									}
								}
							}
						}

						GenericBoardTileData rightTile = null;
						// Column 8 is the right edge, so a board nine columns wide is assumed.
						if(boardPosX != 8)
						{
							var rightDropPoint = -1;
							if(cubeDropPointDictionary.ContainsKey(boardPosX+1))
							{
								rightDropPoint = cubeDropPointDictionary[boardPosX+1];
								var dropPoint = cubeDropPointDictionary[boardPosX];
								if( ((dropPoint > rightDropPoint || rightDropPoint == -1) ) )
								{									
									if(boardPosY>0 && boardPosY == dropPoint )
									{
										boardPosY--;
									}
								}
							}
							if(boardData.TileList[boardPosY][boardPosX+1] is NormalBoardTile)
							{
								var rightNeighbour = (NormalBoardTile)boardData.TileList[boardPosY][boardPosX+1];
								if(rightNeighbour.LayerCubeData[1] != null)
								{
									var currentCubeConfig = CubeManager.inst.cubeConfigList[rightNeighbour.LayerCubeData[1].Type];
									if(!currentCubeConfig.IsMovable)
									{
										rightTile = rightNeighbour;
									}else if(rightNeighbour.LayerCubeData[0] != null)
									{
										var currentCubeConfigL0 = CubeManager.inst.cubeConfigList[rightNeighbour.LayerCubeData[0].Type];
										if(!currentCubeConfigL0.IsMovable)
										{
											rightTile = rightNeighbour;
										}
									}	
								}
							}else if(boardData.TileList[boardPosY][boardPosX+1] is EmpthyBlockBoardTile)
							{
								rightTile = boardData.TileList[boardPosY][boardPosX+1];
							}else if(boardData.TileList[boardPosY][boardPosX+1] is EmpthyBoardTile)
							{
								if(boardPosY>0)
								{
									if(boardData.TileList[boardPosY-1][boardPosX+1] is NormalBoardTile)
									{								
										var rightNeighbour = (NormalBoardTile)boardData.TileList[boardPosY-1][boardPosX+1];
										if(rightNeighbour.LayerCubeData[0] != null && rightNeighbour.LayerCubeData[1] != null)//check is normal(cant move) board
										{
											rightTile = boardData.TileList[boardPosY-1][boardPosX+1];
										}
									}
								}
							}
						}
						//Here we decide which tile we should drop cube in on the top
						if(currentTile.LayerCubeData[1] != null)
						{
							// The cube slides only when it is movable and already has a scene
							// object.
							var currentCubeConfig = CubeManager.inst.cubeConfigList[currentTile.LayerCubeData[1].Type];
							if(currentTile.LayerCubeData[1].SceneObject !=null && currentCubeConfig.IsMovable)//If current tile contains cube, then check if he has a dropping point 
							{
								// With no blocker above (or on the top row), the cube slides only
								// toward a side that has a blocker: only the left blocked tries
								// below-left, only the right blocked tries below-right.
								if(boardPosY == 0 || upperTile == null)//No Y drop point, but still need change x exchange position
								{
									if(leftTile != null && rightTile == null)
									{
										var tilePosX = (int)currentTile.PositionInBoard.x - 1;
										var tilePosY = (int)currentTile.PositionInBoard.y + 1;
										if(tilePosX >= 0 && boardData.TileList[tilePosY][tilePosX] is NormalBoardTile)
										{
											var leftMoveTile = (NormalBoardTile)boardData.TileList[tilePosY][tilePosX];
											if(leftMoveTile.LayerCubeData[1] == null)
											{
												return leftMoveTile;
											}
										}
									}
									if(rightTile != null && leftTile == null)
									{
										var tilePosX = (int)currentTile.PositionInBoard.x + 1;
										var tilePosY = (int)currentTile.PositionInBoard.y + 1;
										if(tilePosX <= 8 && boardData.TileList[tilePosY][tilePosX] is NormalBoardTile)
										{
											var rightMoveTile = (NormalBoardTile)boardData.TileList[tilePosY][tilePosX];
											if(rightMoveTile.LayerCubeData[1] == null)
											{
												return rightMoveTile;
											}
										}
									}
									// When both sides are blocked, isFallToLeftSide alternates the
									// first direction tried between calls. If the left attempt
									// fails, the flag has just turned false, so the right side is
									// still tried in the same call.
									if(leftTile != null && rightTile != null)
									{
										UnityEngine.Random.seed = System.DateTime.Now.Second;
										var rnd = UnityEngine.Random.Range(0,2);
										var tilePosY = (int)currentTile.PositionInBoard.y + 1;
										if( isFallToLeftSide ) // Move to leftTile tile
										{
											var tilePosX = (int)currentTile.PositionInBoard.x - 1;
											isFallToLeftSide = false;
											if(tilePosX >= 0 && boardData.TileList[tilePosY][tilePosX] is NormalBoardTile)
											{
												var leftMoveTile = (NormalBoardTile)boardData.TileList[tilePosY][tilePosX];
												if(leftMoveTile.LayerCubeData[1] == null)
												{
													return leftMoveTile;
												}
											}
										}
										if( !isFallToLeftSide) //Move to rightTile
										{
											var tilePosX = (int)currentTile.PositionInBoard.x + 1;
											isFallToLeftSide = true;
											if(tilePosX <= 8 && boardData.TileList[tilePosY][tilePosX] is NormalBoardTile)
											{
												var rightMoveTile = (NormalBoardTile)boardData.TileList[tilePosY][tilePosX];
												if(rightMoveTile.LayerCubeData[1] == null)
												{
													return rightMoveTile;
												}
											}
										}
									}									
								}
								else if(upperTile != null)//Move to cross tile for origin
								{
									// When something blocks refill from above, below-left is tried
									// first and then below-right; the first normal tile with an
									// empty layer 1 is returned, whatever
									// CheckUsUpperTileIsBlockCube reports.
									var leftXPosition = (int)currentTile.PositionInBoard.x-1;
									var dist = new Vector2((float)leftXPosition,(float)((int)currentTile.PositionInBoard.y+1));
									var rightXPosition = (int)currentTile.PositionInBoard.x+1;
									if(dist.x >= 0 && dist.x<9 )
									{
										if( boardData.TileList[(int)dist.y][(int)dist.x] is NormalBoardTile)
										{
											var lowerTile = (NormalBoardTile)boardData.TileList[(int)dist.y][(int)dist.x];
											if(lowerTile.LayerCubeData[1] == null)
											{
												if(CheckUsUpperTileIsBlockCube((int)dist.x,(int)dist.y))
												{
													return lowerTile;
												}
												return lowerTile;
											}
										}
									}
									dist = new Vector2((float)rightXPosition,(float)((int)currentTile.PositionInBoard.y+1));
									if(dist.x <= 8  )
									{
										if( boardData.TileList[(int)dist.y][(int)dist.x] is NormalBoardTile)
										{
											var lowerTile = (NormalBoardTile)boardData.TileList[(int)dist.y][(int)dist.x];
											if(lowerTile.LayerCubeData[1] == null)
											{
												if(CheckUsUpperTileIsBlockCube((int)dist.x,(int)dist.y))
												{
													return lowerTile;
												}
												return lowerTile;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// Reached when no branch above returned a tile.
			return null;
		}

		/// <summary>
		/// Returns true when the tile at (boardPosX, boardPosY) lies below its column's drop point
		/// and something between it and that point blocks refill, using the same blocker rules as
		/// FindCrossTile. It also returns true when the column's drop point is negative. It returns
		/// false if the tile isn't normal, if it lies at or above the drop point, or if the rows
		/// above it are clear.
		/// </summary>
		private bool CheckUsUpperTileIsBlockCube(int boardPosX, int boardPosY)
		{
			//Check the cube in target tile has move to down tile
			if(cubeDropPointDictionary != null && cubeButtomPointDictionary != null && boardData.TileList[boardPosY][boardPosX] is NormalBoardTile)
			{
				if(boardPosY > cubeDropPointDictionary[boardPosX])
				{
					var upDropCol = cubeDropPointDictionary[boardPosX];
					if(upDropCol >= 0)
					{
						// Starts one row above the target tile; the target tile itself is never
						// tested.
						for(var j=boardPosY-1;j>=upDropCol;j--)
						{
							if(boardData.TileList[j][boardPosX] is NormalBoardTile)
							{
								var columnTile = (NormalBoardTile)boardData.TileList[j][boardPosX];
								if(columnTile.LayerCubeData[1] != null)
								{			
									var currentCubeConfig = CubeManager.inst.cubeConfigList[columnTile.LayerCubeData[1].Type];
									if(!currentCubeConfig.IsMovable)
									{
										return true;
									}
									else if(columnTile.LayerCubeData[0] != null)
									{
										var currentCubeConfigL0 = CubeManager.inst.cubeConfigList[columnTile.LayerCubeData[0].Type];
										if(!currentCubeConfigL0.IsMovable)
										{		
											return true;					
										}
									}
								}
							}
							else if(boardData.TileList[j][boardPosX] is EmpthyBlockBoardTile)
							{
								return true;
							}
						}
					}
					else
					{
						return true;
					}

				}
			}
			return false;
		}

		//private method
		void GenerateAllCubeTranformInScene()
		{
			// Scales the cube and bomb layers (and the consequence layer) by shareScale and places
			// them at the board offset. Cubes and bombs share position offsetY-30 at z 20, while
			// the consequence layer sits at offsetY with z -10.
			Debug.Log("GenerateAllCubeTranformInScene");
			UnityEngine.Random.seed = System.DateTime.Now.Second;
			var cubesTransform =UnityEngine.GameObject.Find("3_Cubes").transform;
			var bombsTransform =UnityEngine.GameObject.Find("4_Bombs").transform;
			var consequenceTransform =UnityEngine.GameObject.Find("6_Consequence").transform;

			isInitCube = true;

			bombsTransform.localScale = new Vector3(shareScale,shareScale,1f);
			bombsTransform.localPosition = new Vector3(offsetX,offsetY-30,20);	
			cubesTransform.localScale = new Vector3(shareScale,shareScale,1f);
			cubesTransform.localPosition = new Vector3(offsetX,offsetY-30,20);
			consequenceTransform.localScale = new Vector3(shareScale,shareScale,1f);
			consequenceTransform.localPosition = new Vector3(offsetX,offsetY,-10);
		}

	
		/// <summary>
		/// Coroutine: waits half a second before despawning the cube that reached the bottom, then
		/// credits it to the level targets.
		/// </summary>
		private IEnumerator ReachButtomObject(GenericCube cube, string typeName)
		{
			yield return new WaitForSeconds(0.5f);
			CubeManager.inst.DeSpawnCube(cube);
			CountGameTarget(typeName);
		}

		/// <summary>
		/// Compares typeName against the lowercased name of each TARGET_TYPE member, so typeName
		/// has to be lowercase already to match. Enum names are unique, so each call credits at
		/// most one target: its GameTarget counter at the target's first index in the level's
		/// targetType list goes up by one, and currentObjective goes down by one. A name that
		/// matches no target, or a target the level doesn't list, changes nothing.
		/// </summary>
		private void CountGameTarget(string typeName)
		{
			var targets = System.Enum.GetValues(typeof(LevelData.TARGET_TYPE));
			foreach(LevelData.TARGET_TYPE target in targets)
			{
				if(target.ToString().ToLower() == typeName && Main.inst.currentLevelData.targetType.Contains(target))
				{
					GameTarget[Main.inst.currentLevelData.targetType.IndexOf(target)] ++;
					currentObjective--;
				}
			}
		}

		/// <summary>
		/// Spawns cubeType at (posX, posY) through the portal spawn path, then animates it to the
		/// tile's resting scene position. The fall time comes from the vertical gap between the
		/// spawned object and that position. The only caller here passes the same tile's
		/// coordinates, so outTile and tile are the same tile. An animation that is already running
		/// is left alone.
		/// </summary>
		private void SpawnCubeAtPortalOut(CubeType cubeType, NormalBoardTile tile, int posX, int posY)
		{
			var outTile = (NormalBoardTile)boardData.TileList[posY][posX];
			CubeManager.inst.SpawnCubeInTileForPortal(cubeType,outTile,80);
			
			var distanceY = outTile.LayerCubeData[1].SceneObject.position.y - tile.LayerCubeData[1].PositionInScene.y;
			var time = PhysicsUtil.GetTimeFromDistance(distanceY);
			var targetPosition = tile.LayerCubeData[1].PositionInScene;
			if(outTile.LayerCubeData[1].SceneObject != null)
			{
				var transition = outTile.LayerCubeData[1].SceneObject.gameObject.GetComponent<Transition>();
				if(!AnimationDriver.IsMoving(transition))
				{
					AnimationDriver.SetupMovingSprite(transition,targetPosition,time,MathUtils.EaseInSine);
				}
			}
		}

		/// <summary>
		/// Drains boardMessageData. While isDelayForBombSequence is set, nothing runs and the
		/// messages stay queued for a later call.
		/// </summary>
		private void ProcessBoardManagerMessage()
		{
			if(!isDelayForBombSequence)
			{
				foreach(MessageData message in boardMessageData)
				{
					// CREATE_CUBE expects Data[0] to be a board position as a Vector2 (x = column,
					// y = row) and Data[1] to be a CubeType; the target tile must be a
					// NormalBoardTile.
					if(message.EventType == (int)MESSGAE_EVENT_TYPE.CREATE_CUBE)
					{
						var target = (NormalBoardTile)boardData.TileList[(int)((Vector2)message.Data[0]).y][(int)((Vector2)message.Data[0]).x];
						CubeManager.inst.SpawnCubeInTile((CubeType)message.Data[1],target);		
					}
					
					// PORTAL_RE_CREATE carries the exit position, the cube type and the portal
					// pair id in Data[0..2]. The cube is recreated only if the exit tile is empty
					// and the pair's entry tile still holds a cube; that cube is despawned and
					// cleared first, so it is moved rather than copied.
					if(message.From == (int)BoardDefinitions.MESSAGE_QUERY_SOURCE.BOARD_MANAGER && message.EventType == (int)MESSGAE_EVENT_TYPE.PORTAL_RE_CREATE)
					{
						var position = message.Data[0] as Vector2?;
						var cubeType = (CubeType)message.Data[1];
						var portalPairId = System.Convert.ToInt32(message.Data[2]);//portal: 0,1,2,3
						var posX = (int)position.Value.x;
						var posY = (int)position.Value.y;
						
						var target = (NormalBoardTile)boardData.TileList[posY][posX];
						if(target.LayerCubeData[1] == null)
						{
							var inTilePosition = PortalManager.GetPortalInPosition(portalPairId);
							if(inTilePosition != null)
							{
								var inPosition = inTilePosition.Value;
								var inTile = (NormalBoardTile)boardData.TileList[(int)inPosition.y][(int)inPosition.x];
								if(inTile.LayerCubeData[1] != null)
								{
									CubeManager.inst.DeSpawnCube(inTile.LayerCubeData[1]);
									inTile.LayerCubeData[1] = null;
									SpawnCubeAtPortalOut(cubeType,target,posX,posY);
								}
							}
						}
					}		
				}
				// Clearing after the loop means every queued message is handled once per call,
				// when processing isn't delayed.
				boardMessageData.Clear();
			}
		}
		
		/// <summary>
		/// Sets collider sizes for drawing a path. The order matters because each pass overrides
		/// the one before it. First, non-bomb cubes of a different colour from the path are
		/// disabled; types between AppleHBomb and ColorBomb stay selectable. Next, every tile in
		/// sameColorlist is reset. Then each of the eight neighbours of the last path tile is
		/// enlarged (diagonal) or reset (orthogonal) if it may join the path, and disabled
		/// otherwise. Finally, path tiles are shrunk and the last one is disabled. PathList must
		/// hold at least one tile.
		/// </summary>
		private void ProcessTileCollider(List<List<NormalBoardTile>> sameColorlist)
		{					
			Debug.Log("ProcessTileCollider");
			var cubeType = CheckCubeTypeInPathList();
			foreach(List<GenericBoardTileData> tilesInRow in boardData.TileList)
			{
				foreach(GenericBoardTileData ctile in tilesInRow)
				{						
					// The disabling pass is skipped while the swap or remove booster is active, or
					// when CheckCubeTypeInPathList returns -1.
					if(ctile.TileSceneObject!=null && PathList.Count > 0 && !isRemoveingCubeBooster && !isSwapingCubeBooster &&
					  ctile.LayerCubeData[1] != null && cubeType != -1
					  )
					{
						if(ctile.LayerCubeData[1].Type<CubeType.AppleHBomb || ctile.LayerCubeData[1].Type>CubeType.ColorBomb)
						{
							if((int)ctile.LayerCubeData[1].Type != cubeType)
							{
								ctile.disableCollision();
							}
						}
					}
					
				}
			}
			var selectedTileData = PathList[PathList.Count - 1] as NormalBoardTile;
			foreach(List<NormalBoardTile> dbList in sameColorlist)
			{
				if(dbList != null)
				{
					foreach(NormalBoardTile nTiles in dbList)
					{
						if(nTiles != null)
						{
							nTiles.resetCollision();
						}
					}
				}
			}
			if( !isSwapingCubeBooster && !isRemoveingCubeBooster)
			{
				for(var i=-1;i<=1;i++)
				{
					for(var j=-1;j<=1;j++)
					{
						if(i==0 && j==0)
						{
							continue;
						}
						var checkTilePosition = new Vector2((int)selectedTileData.PositionInBoard.x + i , (int)selectedTileData.PositionInBoard.y + j);
						if( checkTilePosition.x>=0 && checkTilePosition.x < 9
						   && checkTilePosition.y >= 0 && checkTilePosition.y < 9 && boardData.TileList[(int)checkTilePosition.y][(int)checkTilePosition.x] is NormalBoardTile)
						{
							var checkTile = (NormalBoardTile)boardData.TileList[(int)checkTilePosition.y][(int)checkTilePosition.x];
							if(checkTile.LayerCubeData[1] != null)
							{
								if(CheckAddTileDataToTilePath(checkTile))
								{
									// i is the column offset and j the row offset; both are
									// non-zero only for diagonals, whose colliders are enlarged to
									// make diagonal moves easier to hit.
									if(i != 0 && j != 0)
									{
										checkTile.EnlargeCollision();
									}
									else
									{
										checkTile.resetCollision();
									}
								}
								else
								{
									checkTile.disableCollision();
								}
							}
						}
					}
				}
			}
		
			foreach(NormalBoardTile ptTiles in PathList)
			{
				ptTiles.reduceCollision();
			}
			selectedTileData.disableCollision();
		}
		
		/// <summary>
		/// reset the collision of all tiles
		/// </summary>		
		/// <returns>void</returns>
		private void ResetAllTileCollider()
		{
					// Only tiles with a scene object have a collider to reset.
					foreach(List<GenericBoardTileData> tilesInRow in boardData.TileList){
						foreach(GenericBoardTileData ctile in tilesInRow){
							if(ctile.TileSceneObject != null)
							{
								ctile.resetCollision();
							}
						}
					}
				
		}

		/// <summary>
		/// Picks a straight direction from startNode to endNode and fills in the tiles between
		/// them. Same column goes up or down, same row goes left or right, and equal |dx| and |dy|
		/// (within 1) goes diagonal. For example, start (2,5) and end (4,3) give dx 2 and dy -2, so
		/// the direction is top-right. Any other offset returns false with PathList untouched.
		/// </summary>
		private bool FindDirectLink(GenericBoardTileData startNode, GenericBoardTileData endNode)
		{
			var endPos = endNode.PositionInBoard;
			var startPos = startNode.PositionInBoard;
			if(Mathf.Approximately(endPos.x, startPos.x))
			{
				if(endPos.y < startPos.y)
				{
					return FindDirectLinkDir(startNode, endNode, true, false, false, false);
				}
				return FindDirectLinkDir(startNode, endNode, false, true, false, false);
			}
			if(Mathf.Approximately(endPos.y, startPos.y))
			{
				if(endPos.x > startPos.x)
				{
					return FindDirectLinkDir(startNode, endNode, false, false, false, true);
				}
				return FindDirectLinkDir(startNode, endNode, false, false, true, false);
			}
			var diffX = endPos.x - startPos.x;
			var diffY = endPos.y - startPos.y;
			if(Mathf.Abs(Mathf.Abs(diffX) - Mathf.Abs(diffY)) < 1f)
			{
				if(endPos.y < startPos.y)
				{
					if(endPos.x > startPos.x)
					{
						return FindDirectLinkDir(startNode, endNode, true, false, false, true);
					}
					return FindDirectLinkDir(startNode, endNode, true, false, true, false);
				}
				if(endPos.x > startPos.x)
				{
					return FindDirectLinkDir(startNode, endNode, false, true, false, true);
				}
				return FindDirectLinkDir(startNode, endNode, false, true, true, false);
			}
			return false;
		}

		/// <summary>
		/// Walks one tile per step from startNode toward endNode, adding each tile to PathList,
		/// including endNode but not startNode. Both nodes must be NormalBoardTiles in one hintList
		/// group, or the method returns false at once. If a tile is null or
		/// CheckAddTileDataToTilePath rejects it, only the tiles added by this call are removed
		/// again before returning false.
		/// </summary>
		private bool FindDirectLinkDir(GenericBoardTileData startNode, GenericBoardTileData endNode, bool top, bool bottom, bool left, bool right)
		{
			GenericBoardTileData currentNode = startNode;
			var linkList = new List<NormalBoardTile>();
			var addedList = new List<GenericBoardTileData>();
			foreach(List<NormalBoardTile> hint in hintList)
			{
				if(hint.Contains((NormalBoardTile)startNode) && hint.Contains((NormalBoardTile)endNode))
				{
					linkList = hint;
					break;
				}
			}
			if(linkList.Count == 0)
			{
				return false;
			}
			currentNode = startNode;
			do
			{
				// Each flag moves the position by one: left and top subtract 1, right and bottom
				// add 1. For example, from (2,5) with top and right set, the next tile is (3,4)
				// and then (4,3).
				var posX = (int)currentNode.PositionInBoard.x - System.Convert.ToInt32(left) + System.Convert.ToInt32(right);
				var posY = (int)currentNode.PositionInBoard.y - System.Convert.ToInt32(top) + System.Convert.ToInt32(bottom);
				currentNode = boardData.TileList[posY][posX];
				if(currentNode == null)
				{
					foreach(NormalBoardTile added in addedList)
					{
						PathList.Remove(added);
					}
					return false;
				}
				if(CheckAddTileDataToTilePath(currentNode))
				{
					PathList.Add(currentNode);
					addedList.Add(currentNode);
				}
				else
				{
					foreach(NormalBoardTile added in addedList)
					{
						PathList.Remove(added);
					}
					return false;
				}
			} while(PathList != null && currentNode != endNode);
			return true;
		}

		/// <summary>
		/// Applies each booster chosen before the level. The colour-bomb booster converts one fruit
		/// and the line-bomb booster converts two. The extra moves and extra seconds are added to
		/// GameConstraint only when the level uses the matching constraint.
		/// </summary>
		public void StartGameBooster()
		{
			foreach(BoosterTypeDef booster in BoosterManager.inst.GetStartGameBooster())
			{
				switch(booster)
				{
					case BoosterTypeDef.StartWithColorBoom:
						ReplaceBombBooster(booster);
						FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("GetCBombBoost");
						break;
					case BoosterTypeDef.StartWithVHBoom:
						for(var i = 0; i < 2; i++)
						{
							ReplaceBombBooster(booster);
						}
						FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("GetVHBombBoost");
						break;
					case BoosterTypeDef.FiveMoreMove:
						if(Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.MoveCount)
						{
							GameConstraint += 5f;
						}
						FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("GetAddFiveMoves");
						break;
					case BoosterTypeDef.TenMoreSecond:
						if(Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.TimeAttack)
						{
							GameConstraint += 10f;
						}
						break;
				}
			}
		}

		/// <summary>
		/// Only switches the booster flags; the actual effect runs in the matching Result method.
		/// Switching the swap booster on or off also clears any half-made swap selection and the
		/// drawn path.
		/// </summary>
		public void ActiveInGameBooster(BoosterTypeDef bt, bool active)
		{
			switch(bt)
			{
				case BoosterTypeDef.ShuffleGameBoard:
					isShuffleBoardBooster = active;
					break;
				case BoosterTypeDef.SwitchTwoFruits:
					isSwapingCubeBooster = active;
					swapingCube.Clear();
					ResetPathTileList();
					break;
				case BoosterTypeDef.RemoveOneFruit:
					isRemoveingCubeBooster = active;
					break;
				case BoosterTypeDef.DestroyCastle:
					isDestroyObstacleBooster = active;
					break;
			}
		}

		/// <summary>
		/// On success the game is paused while the ResetCubesInBoard coroutine reshuffles; on
		/// failure play resumes. Either way the flag is cleared and the booster UI is deselected.
		/// </summary>
		public void ResultShuffleGameBoard(bool success)
		{
			if(success)
			{
				GameSceeneManager.inst.Pause();
				StartCoroutine(ResetCubesInBoard());
				FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("GetShuffleBoard");
			}
			else
			{
				GameSceeneManager.inst.Resume();
			}
			isShuffleBoardBooster = false;
			GUIManager.inst.UnSelectAllBooster();
		}

		public void ResultSwitchTwoFruits(bool success)
		{
			if(success)
			{
				ProcessSwapCube();
				FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("GetSwitchFruits");
			}
			else
			{
				swapingCube.Clear();
				ResetPathTileList();
			}
			isSwapingCubeBooster = false;
			GameSceeneManager.inst.Resume();
			GUIManager.inst.UnSelectAllBooster();
		}

		/// <summary>
		/// isUsingBooster is true only while DestroyCubeInPathLine runs, so the removal can tell it
		/// was caused by the booster; it is cleared straight away afterwards.
		/// </summary>
		public void ResultRemoveOneFruit(bool success)
		{
			if(success)
			{
				isUsingBooster = true;
				DestroyCubeInPathLine();
				FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("GetRemoveFruit");
			}
			isUsingBooster = false;
			GameSceeneManager.inst.Resume();
			GUIManager.inst.UnSelectAllBooster();
			isRemoveingCubeBooster = false;
		}

		public void ResultDestroyCastle(bool success)
		{
			if(success)
			{
				DestroyObstacles();
				FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("GetDestroyObstacles");
			}
			isDestroyObstacleBooster = false;
			GameSceeneManager.inst.Resume();
			GUIManager.inst.UnSelectAllBooster();
		}

		/// <summary>
		/// Replaces one random plain fruit (a normal tile with a layer-1 cube of type Mango or
		/// lower and nothing in layer 0) with a bomb.
		/// </summary>
		private void ReplaceBombBooster(BoosterTypeDef booster)
		{
			// Returns early if no such tile exists; without this check the random search below
			// would never end.
			if(!boardData.TileList.Exists(row => row.Exists(t => t is NormalBoardTile && t.LayerCubeData[1] != null && t.LayerCubeData[0] == null && t.LayerCubeData[1].Type <= CubeType.Mango))) return;
			UnityEngine.Random.seed = System.DateTime.Now.Second;
			// Range(0, 9) returns 0 to 8, matching the nine-by-nine grid. Positions are redrawn
			// until a qualifying tile turns up.
			var posX = UnityEngine.Random.Range(0,9);
			var posY = UnityEngine.Random.Range(0,9);
			while(!(boardData.TileList[posY][posX] is NormalBoardTile)
			      || ((NormalBoardTile)boardData.TileList[posY][posX]).LayerCubeData[1] == null
			      || ((NormalBoardTile)boardData.TileList[posY][posX]).LayerCubeData[0] != null
			      || ((NormalBoardTile)boardData.TileList[posY][posX]).LayerCubeData[1].Type > CubeType.Mango)
			{
				posX = UnityEngine.Random.Range(0,9);
				posY = UnityEngine.Random.Range(0,9);
			}
			var tile = boardData.TileList[posY][posX];
			var cubeType = tile.LayerCubeData[1].Type;
			CubeManager.inst.DeSpawnCube(tile.LayerCubeData[1]);
			if(booster == BoosterTypeDef.StartWithVHBoom)
			{
				// direction is 1 or 2, so the bomb type lies 7 or 14 enum values past the fruit;
				// for example, a fruit with value 3 becomes 10 or 17.
				var direction = UnityEngine.Random.Range(1,3);
				CubeManager.inst.SpawnCubeInTile((CubeType)((int)cubeType + 7 * direction), tile);
			}
			else if(booster == BoosterTypeDef.StartWithColorBoom)
			{
				CubeManager.inst.SpawnCubeInTile(CubeType.ColorBomb, tile);
			}
			SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.BOOMPARTICLE, tile.TileSceneObject.transform.position.x, tile.TileSceneObject.transform.position.y, null);
		}

		/// <summary>
		/// Clears obstacles column by column, from the bottom row upward. It affects only tiles
		/// whose layer-1 cube is in the Block to Chocolate range, or that have a layer-0 cube. Once
		/// the sweep is done, isUpdateHintLastMove is cleared.
		/// </summary>
		private void DestroyObstacles()
		{
			if(boardData != null)
			{				
				var RowCount = boardData.TileList.Count;
				// The column count is taken from row 0, so all rows are expected to be the same
				// length.
				var ColumnCount = boardData.TileList[0].Count;
				for(var i = 0; i < ColumnCount; i++)
				{
					for(var j = RowCount -1  ; j >= 0 ; j-- )
					{
						if(boardData.TileList[j][i] is NormalBoardTile)
						{
							var tile = (NormalBoardTile)boardData.TileList[j][i];
							var cube = tile.LayerCubeData[1];
							if(cube != null)
							{								
								if(cube.Type >= CubeType.Block && cube.Type <= CubeType.Chocolate || tile.LayerCubeData[0] != null)
								{			
									var smashT = tile.TileSceneObject.transform;
									foreach(TileLayer ltype in System.Enum.GetValues(typeof(TileLayer)))
									{
										var layerCube = tile.LayerCubeData[(int)ltype];
										if(layerCube == null)
										{
											continue;
										}
										if(ltype == TileLayer.Mid)
										{
											// The Mid cube is destroyed and scored only when layer
											// 0 is empty. Its config is read before Block variants
											// are set back to Block, so the score comes from the
											// type the cube had before.
											if(tile.LayerCubeData[0] == null)
											{
												var config = CubeManager.inst.cubeConfigList[tile.LayerCubeData[(int)ltype].Type];
												if(cube.Type >= CubeType.Block && cube.Type <= CubeType.Block4)
												{
													cube.Type = CubeType.Block;
												}	
												if(config.CombineScore > 0)
												{
													SFXManager.inst.PlayTextFX(TEXT_FX_TYPE.ADD_SCORE,tile.TileSceneObject.transform.position.x,tile.TileSceneObject.transform.position.y,config.CombineScore.ToString());
												}
												Score += config.CombineScore;
												layerCube.Destroy();
											}
										}
										else if(ltype == TileLayer.Top)
										{			
											// On the Top layer only Cage cubes are removed; other
											// top-layer cubes stay.
											if(tile.LayerCubeData[(int)ltype].Type == CubeType.Cage)
											{
												SFXManager.inst.PlayIceBreak(smashT.position.x,smashT.position.y);
												layerCube.Destroy() ;
											}
										}

									}
								}
							}
						}
					}
				}
				isUpdateHintLastMove = false;
			}
		}

	}
}
