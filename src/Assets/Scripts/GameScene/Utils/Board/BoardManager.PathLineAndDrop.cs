/*
 * Manages the drawn path, board refills and reshuffles on the game board. While the player draws,
 * CheckAddTileDataToTilePath decides whether a tile may join PathList, TrimTilePathAt cuts the
 * path back to a revisited tile and reruns ProcessDraw, and GenerateConnectionLine spawns pooled
 * line and anchor sprites for path tiles that lack them. For refills, InitialiseCubeDropPoint and
 * InitialiseCubeButtomPoint record each column's entry and lowest rows, DropCubeFromPoolToBoard
 * fills empty runs below each entry row from the board's cube pool and queues the falling cubes in
 * cubeAnimList, and UpdateMoveMent bounces cubes whose fall has finished. ResetCubesInBoard is a
 * coroutine that rerolls normal cubes, moves bombs to random cells, then posts a reinitialise
 * message. The methods share boardData, PathList, cubeDropPointDictionary, cubeAnimList and
 * currentObjective.
 */
namespace GameScene.Utils.Board
{
	#region
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using GameScene.Data.Board;
    using GameScene.Data.Board.Interface;
    using GameScene.Data.GameObject;
    using GameScene.Data.GameObject.Cubes;
    using GameScene.Data.GameObject.Portal;
    using UnityEngine;
	#endregion

    /// <summary>
    /// Board manager limiting uses to only the Gameboard.
    /// </summary>
    public partial class BoardManager : MonoBehaviour
    {
        #region Private Variables
        /// <summary>
        /// When true, a tile rejected by CheckAddTileDataToTilePath for being a duplicate or a type
        /// mismatch logs a warning, and that rejection resets the flag to false, so the warning is
        /// logged once until the flag is set again.
        /// </summary>
        private bool isAddNewTile = false;
        #endregion

        /// <summary>
        /// Destroys the cube, tile, line-path and consequence pools by their registered names.
        /// </summary>
        public void DestroyPool()
        {
            PoolManager.Pools.Destroy("CubePool");
            PoolManager.Pools.Destroy("TilePool");
            PoolManager.Pools.Destroy("LinePath");
            PoolManager.Pools.Destroy("ConsequencePool");
        }

        /// <summary>
        /// Coroutine that rebuilds the board in three passes, yielding one frame after each despawn
        /// and each spawn. First it removes every mid-layer cube of a type up to ColorBomb whose
        /// tile has an empty top layer, recording its type by board position. Then it swaps each
        /// recorded bomb type with a randomly chosen recorded entry. Last, it respawns every
        /// recorded cell: a normal type gets a fresh random type, a bomb type keeps the type it
        /// ended up with after the swaps. The reinitialise message is sent even when boardData is
        /// null.
        /// </summary>
        public IEnumerator ResetCubesInBoard()
        {
            if (boardData != null)
            {
                Dictionary<Vector2, CubeType> destroyList = new Dictionary<Vector2, CubeType>();
                // TileList is indexed [y][x]; the column count is read from row 0, so the grid
                // must have at least one row and equal-length rows.
                int maxY = boardData.TileList.Count;
                for (int x = 0; x < boardData.TileList[0].Count; x++)
                {
                    // Each column is walked from its bottom row upward.
                    for (int y = maxY - 1; y >= 0; y--)
                    {
                        if (boardData.TileList[y][x] is NormalBoardTile)
                        {
                            var tile = (NormalBoardTile)boardData.TileList[y][x];
                            var midLayerCube = tile.LayerCubeData[(int)TileLayer.Mid];
                            // Types ordered after ColorBomb, and any cube covered by a top-layer
                            // object, are left where they are.
                            if (midLayerCube != null && midLayerCube.Type <= CubeType.ColorBomb)
                            {
                                if (tile.LayerCubeData[(int)TileLayer.Top] == null)
                                {
                                    destroyList.Add(new Vector2(x, y), midLayerCube.Type);
                                    CubeManager.inst.DeSpawnCube(midLayerCube);
                                    // Yielding here spreads the despawns over several frames, one
                                    // cube per frame.
                                    yield return 0;
                                }
                            }
                        }
                    }
                }

                // The loop enumerates a separate copy of the keys because the dictionary's values
                // are reassigned while it runs.
                List<Vector2> keys = new List<Vector2>(destroyList.Keys);
                int size = destroyList.Count;
                System.Random rand = new System.Random();
                foreach (Vector2 k in keys)
                {
                    // A bomb entry trades types with a random entry, possibly itself. For example,
                    // with A holding a bomb and B an apple, drawing B moves the bomb to B and the
                    // apple to A. A bomb swapped into a later key can be moved again when that key
                    // is visited.
                    if (destroyList[k] >= CubeType.AppleHBomb && destroyList[k] <= CubeType.ColorBomb)
                    {
                        Vector2 randomKey = keys[rand.Next(size)];
                        CubeType tmp = destroyList[randomKey];
                        destroyList[randomKey] = destroyList[k];
                        destroyList[k] = tmp;
                    }
                }

                for (int x = 0; x < boardData.TileList[0].Count; x++)
                {
                    for (int y = maxY - 1; y >= 0; y--)
                    {
                        if (boardData.TileList[y][x] is NormalBoardTile)
                        {
                            var tile = (NormalBoardTile)boardData.TileList[y][x];
                            if (destroyList.ContainsKey(new Vector2(x, y)))
                            {
                                // Recorded types up to Mango are treated as normal cubes and
                                // replaced by a random value from the first six CubeType values.
                                // The tile's mid slot is cleared first because the old cube was
                                // despawned in the first pass.
                                if (destroyList[new Vector2(x, y)] <= CubeType.Mango)
                                {
                                    tile.LayerCubeData[(int)TileLayer.Mid] = null;
                                    DateTime start = DateTime.Now;
                                    // Unity's global generator is reseeded from the current
                                    // millisecond before each draw.
                                    UnityEngine.Random.seed = start.Millisecond;
                                    var rnd = UnityEngine.Random.Range(0, 6);
                                    CubeType cubeType = (CubeType)rnd;
                                    CubeManager.inst.SpawnCubeInTile(cubeType, tile);
                                }
                                else
                                {
                                    // Bomb positions take the bomb type assigned by the shuffle.
                                    CubeManager.inst.SpawnCubeInTile(destroyList[new Vector2(x, y)], tile);
                                }
                                yield return 0;
                            }
                        }
                    }
                }

                // Both flags are cleared only after every recorded cell has been respawned.
                isUpdateHintLastMove = false;
                isSpawnChocolate = false;
            }

            // re-initialize the game.
            var msg = new MessageData();
            // The message is addressed from and to the LOAD_LEVEL state with the REINITIALIZE
            // event and is queued on the scene manager.
            msg.To = (int)EGameState.LOAD_LEVEL;
            msg.From = (int)EGameState.LOAD_LEVEL;
            msg.EventType = (int)EMessageEvent.REINITIALIZE;
            SceneManager.inst.PushMessageData(msg);
        }

        /// <summary>
        /// Builds the visuals for the current path. On first use it takes the "LinePath" pool and
        /// parents it under the scene object "05_LinePath". For each NormalBoardTile in PathList, a
        /// tile with no connector, other than the last tile, gets a line sprite aimed at the next
        /// tile. A tile with no anchor gets an anchor sprite and a sound. Calling it again creates
        /// objects only for tiles that still lack them, so it can run after each added tile.
        /// </summary>
        private void GenerateConnectionLine()
        {
            var boardObject = GameObject.Find("05_LinePath").transform;

            if (pathPool == null)
            {
                pathPool = PoolManager.Pools["LinePath"];
                pathPool.transform.parent = boardObject;
                pathPool.transform.localScale = Vector3.one;
            }
            // The shared board scale is reapplied to the line parent on every call, not only when
            // the pool is first set up.
            boardObject.localScale = new Vector3(shareScale, shareScale, 1);

            for (int i = 0; i < PathList.Count; i++)
            {
                if (PathList[i] is NormalBoardTile)
                {
                    if (((NormalBoardTile)PathList[i]).LineConnectObject == null)
                    {
                        float oriX = PathList[i].TileSceneObject.position.x;
                        float oriY = PathList[i].TileSceneObject.position.y;
                        float oriZ = 6.0f;
                        var pos = new Vector3(oriX, oriY, oriZ);
                        // The last tile has no successor, so it never gets a connector.
                        if (i < PathList.Count - 1)
                        {
                            var lineObj = pathPool.Spawn(LinePrefab, pos, Quaternion.identity);
                            lineObj.parent = boardObject;
                            var animSprite = lineObj.GetComponent<tk2dAnimatedSprite>();
                            if (animSprite != null)
                            {
                                // The line animation follows the path's cube type: a value up to
                                // Mango plays the animation named after that CubeType, -1 plays
                                // "Rainbow", and any other value leaves the sprite's current
                                // animation.
                                if (CheckCubeTypeInPathList() != -1 && CheckCubeTypeInPathList() <= (int)CubeType.Mango)
                                {
                                    animSprite.Play(((CubeType)CheckCubeTypeInPathList()).ToString());
                                }
                                else if (CheckCubeTypeInPathList() == -1)
                                {
                                    animSprite.Play("Rainbow");
                                }
                            }

                            // The angle in degrees comes from the step to the next tile. Next x
                            // greater gives 0, next x smaller gives 180, equal x with next y
                            // smaller gives 90 and next y greater gives 270, and diagonals give
                            // 45, 135, 225 or 315. For example, a step from (2,3) to (3,2) has x
                            // rising and y falling, so it gives 45. A step with both coordinates
                            // equal leaves 0.
                            float rotate = 0;
                            lineObj.localScale = Vector3.one;
                            if (PathList[i].PositionInBoard.x < PathList[i + 1].PositionInBoard.x)
                            {
                                if (PathList[i].PositionInBoard.y > PathList[i + 1].PositionInBoard.y)
                                {
                                    rotate = 45;
                                }
                                else if (PathList[i].PositionInBoard.y < PathList[i + 1].PositionInBoard.y)
                                {
                                    rotate = 315;
                                }
                                else
                                {
                                    rotate = 0;
                                }
                            }

                            else if (PathList[i].PositionInBoard.x > PathList[i + 1].PositionInBoard.x)
                            {
                                if (PathList[i].PositionInBoard.y > PathList[i + 1].PositionInBoard.y)
                                {
                                    rotate = 135;
                                }
                                else if (PathList[i].PositionInBoard.y < PathList[i + 1].PositionInBoard.y)
                                {
                                    rotate = 225;
                                }
                                else
                                {
                                    rotate = 180;
                                }
                            }
                            else if (PathList[i].PositionInBoard.x == PathList[i + 1].PositionInBoard.x)
                            {
                                if (PathList[i].PositionInBoard.y > PathList[i + 1].PositionInBoard.y)
                                {
                                    rotate = 90;
                                }
                                else if (PathList[i].PositionInBoard.y < PathList[i + 1].PositionInBoard.y)
                                {
                                    rotate = 270;
                                }
                            }
                            lineObj.Rotate((new Vector3(0, 0, rotate)));

                            // Diagonal links are stretched along x by about √2 (1.414), because a
                            // diagonal neighbour is √2 grid cells away rather than one.
                            if (rotate == 45 || rotate == 135 || rotate == 225 || rotate == 315)
                            {
                                lineObj.localScale = new Vector3(1.414f * lineObj.localScale.x, 1.0f * lineObj.localScale.y, 1.0f * lineObj.localScale.z);
                            }
                            ((NormalBoardTile)PathList[i]).LineConnectObject = lineObj;
                        }

                    }
                    // The anchor marks a tile as visited. POP_ADD plays for each new anchor, and
                    // DRAWSTART plays as well when the path has exactly one tile.
                    if (((NormalBoardTile)PathList[i]).LineAnchorObject == null && PathList.Count > 0)
                    {
                        AudioManager.inst.PlayBoardSfx(BOARD_SFX.POP_ADD);
                        if (PathList.Count == 1)
                        {
                            AudioManager.inst.PlayBoardSfx(BOARD_SFX.DRAWSTART);
                        }
                        if (PathList.Count > 1)
                        {
                            // The combo sound rises with path length and is capped at
                            // SFX_COMBO_5X. For example, a 3-tile path picks SFX_COMBO_1X + 2, and
                            // a 9-tile path is clamped to 5X. This relies on the combo entries
                            // being consecutive in BOARD_SFX.
                            int increaseComboBoardSFX = (int)BOARD_SFX.SFX_COMBO_1X + PathList.Count - 1;
                            if (increaseComboBoardSFX > (int)BOARD_SFX.SFX_COMBO_5X)
                            {
                                increaseComboBoardSFX = (int)BOARD_SFX.SFX_COMBO_5X;
                            }
                            AudioManager.inst.PlayBoardSfx((BOARD_SFX)increaseComboBoardSFX);
                        }
                        float oriX = PathList[i].TileSceneObject.position.x;
                        float oriY = PathList[i].TileSceneObject.position.y;
                        // Anchors are placed at z -12, a different depth from the connector lines
                        // at z 6.
                        float oriZ = -12.0f;
                        var pos = new Vector3(oriX, oriY, oriZ);
                        var lineAnchorObj = pathPool.Spawn(LineAnchorPrefab, pos, Quaternion.identity);
                        lineAnchorObj.localScale = Vector3.one;
                        lineAnchorObj.parent = boardObject;
                        PathList[i].LineAnchorObject = lineAnchorObj;
                    }
                }
            }
        }

        /// <summary>
        /// Cuts the path back so that the given tile becomes its last entry. Anchors after the
        /// matched tile are destroyed, and so are the connectors of the matched tile and every tile
        /// after it. The later tiles are removed, all bomb and blast state built for the longer
        /// path is cleared, and ProcessDraw recomputes it. For example, with 5 tiles and a match at
        /// index 2, the anchors of tiles 3 and 4 and the connectors of tiles 2 to 4 are destroyed,
        /// and RemoveRange(3, 2) leaves 3 tiles. If the tile is not in the path, nothing changes.
        /// </summary>
        private void TrimTilePathAt(GenericBoardTileData tile)
        {
            if (PathList != null)
            {
                var index = -1;
                for (int i = 0; i < PathList.Count; i++)
                {
                    // This check runs before the match test, so the matched tile keeps its anchor
                    // and only the tiles after it lose theirs.
                    if (index != -1 && PathList[i].LineAnchorObject != null)
                    {
                        Destroy(PathList[i].LineAnchorObject.gameObject);
                    }

                    if (PathList[i].PositionInBoard == tile.PositionInBoard)
                    {
                        index = i;
                        // Records the position the path was trimmed back to.
                        lastPathtilePosition = PathList[i].PositionInBoard;
                    }
                    if (index != -1)
                    {
                        if (PathList[i].LineConnectObject != null)
                        {
                            Destroy(PathList[i].LineConnectObject.gameObject);
                        }
                    }
                }

                if (index != -1)
                {
                    // The number removed is the count after the matched index. Trimming at the
                    // last tile removes nothing but still resets the draw state and reruns
                    // ProcessDraw.
                    var pathSize = PathList.Count - 1;
                    var removeSize = pathSize - index;
                    PathList.RemoveRange(index + 1, removeSize);
                    TilePathBombNoneSequenceList.Clear();
                    TilePathBombSequenceList.Clear();
                    TileDrawRadiantList.Clear();
                    ResetChangingCube();
                    TempStartTileBlast = null;
                    AllBlastListForCheck.Clear();
                    TempBombSequencePool = null;
                    _currentCubeType = -1;
                    ProcessDraw();
                }
            }
        }

        /// <summary>
        /// Returns whether a tile may be appended to PathList, and returns true when PathList is
        /// null. In order, it rejects: a tile already in the path, a tile with no mid-layer cube, a
        /// first tile covered by a top-layer object, a cube typed after ColorBomb, a tile not
        /// adjacent to the last path tile, an illegal bomb pairing, and a cube that does not match
        /// the path's colour. The tile is cast to NormalBoardTile without a type check.
        /// </summary>
        private bool CheckAddTileDataToTilePath(GenericBoardTileData tile)
        {
            var result = true;
            if (PathList != null)
            {
                foreach (var pathTile in PathList)
                {
                    if (pathTile.PositionInBoard == tile.PositionInBoard)
                    {
                        result = false;
                        if (isAddNewTile)
                        {
                            Debug.LogWarning("Cannot Add PathList X:" + tile.PositionInBoard.x + " Y:" + tile.PositionInBoard.y);
                        }
                        isAddNewTile = false;
                        return result;
                    }
                }

                var midLayerCube = ((NormalBoardTile)tile).LayerCubeData[(int)TileLayer.Mid];
                if(midLayerCube == null)
                {
                    result = false;
                    return result;
                }
                Debug.LogWarning("Check CubeType :" + midLayerCube.Type.ToString());

                // Only the starting tile is refused for having a top-layer object.
                if (PathList.Count == 0) 
                {
                    if(((NormalBoardTile)tile).LayerCubeData[(int)TileLayer.Top] != null)
                    {
                        return result = false;
                    }
                    
                }

                if (midLayerCube.Type > CubeType.ColorBomb)
                {
                    return result = false;
                }

                if (PathList.Count > 0 && PathList[0] is NormalBoardTile)
                {
                    if (((NormalBoardTile)tile).LayerCubeData[(int)TileLayer.Mid] != null)
                    {
                        var startTile = (NormalBoardTile)PathList[0];
                        var currentTile = (NormalBoardTile)tile;
                        var lastTile = (NormalBoardTile)PathList[PathList.Count - 1];
                        var spawnCubeType = startTile.LayerCubeData[(int)TileLayer.Mid].Type;
                        var originCubeType = startTile.LayerCubeData[(int)TileLayer.Mid].Type;
                        var currentCubeType = currentTile.LayerCubeData[(int)TileLayer.Mid].Type;

                        // Uses squared distance, so orthogonal neighbours give 1 and diagonal
                        // neighbours give 2. For example, a last tile at (4,4) and a candidate at
                        // (6,5) give 4 + 1 = 5, which is rejected.
                        var distance = Mathf.Pow(lastTile.PositionInBoard.x - currentTile.PositionInBoard.x, 2) + Mathf.Pow(lastTile.PositionInBoard.y - currentTile.PositionInBoard.y, 2);
                        if (distance > 2)
                        {
                            result = false;
                            return result;
                        }

                        // Bomb-start rules. With one tile in the path, any bomb candidate is
                        // accepted at once. With a longer path whose second tile is also a bomb, a
                        // further tile is refused when both first and second are ColorBombs, or
                        // when neither is a ColorBomb and their base types differ, or when the
                        // second is a ColorBomb and the candidate is another ColorBomb. Other
                        // cases fall through to the colour check below. The second tile is assumed
                        // to hold a mid-layer cube.
                        if (originCubeType >= CubeType.AppleHBomb && originCubeType <= CubeType.ColorBomb)
                        {
                            if (PathList.Count == 1)
                            {
                                if (currentCubeType >= CubeType.AppleHBomb && currentCubeType <= CubeType.ColorBomb)
                                {
                                    return result;
                                }
                            }
                            else if (PathList.Count > 1)
                            {
                                if (PathList[1].LayerCubeData[(int)TileLayer.Mid].Type >= CubeType.AppleHBomb && PathList[1].LayerCubeData[(int)TileLayer.Mid].Type <= CubeType.ColorBomb)
                                {
                                    if (originCubeType == CubeType.ColorBomb)
                                    {
                                        if (PathList[1].LayerCubeData[(int)TileLayer.Mid].Type == CubeType.ColorBomb)
                                        {
                                            result = false;
                                            return result;
                                        }
                                    }
                                    else if (PathList[1].LayerCubeData[(int)TileLayer.Mid].Type != CubeType.ColorBomb)
                                    {
                                        if (CubeManager.ChangeBombTypeToNormal(originCubeType) != CubeManager.ChangeBombTypeToNormal(PathList[1].LayerCubeData[(int)TileLayer.Mid].Type))
                                        {
                                            result = false;
                                            return result;
                                        }
                                    }
                                    else if (currentCubeType == CubeType.ColorBomb) // first color bomb + add bomb
                                    {
                                        result = false;
                                        return result;
                                    }
                                }
                            }
                        }

                        // spawnCubeType becomes the colour the path must match. Coloured bombs
                        // from AppleHBomb to MangoSurroundBomb are mapped back to their base type.
                        if (spawnCubeType >= CubeType.AppleHBomb && spawnCubeType <= CubeType.MangoSurroundBomb)
                        {
                            spawnCubeType = CubeManager.ChangeBombTypeToNormal(spawnCubeType);
                        }

                        // A path started by a ColorBomb takes its colour from the candidate when
                        // only the start is present, so the second tile always matches itself.
                        // Later, it takes its colour from the last tile's type, normalised if it
                        // is a bomb, unless CheckCubeTypeInPathList returns -1, in which case it
                        // stays ColorBomb.
                        if (spawnCubeType == CubeType.ColorBomb)
                        {
                            if (PathList.Count == 1)
                            {
                                spawnCubeType = midLayerCube.Type;
                            }
                            else
                            {
                                var cubeTypeIndex = CheckCubeTypeInPathList();
                                if (cubeTypeIndex != -1)
                                {
                                    spawnCubeType = PathList[PathList.Count - 1].LayerCubeData[(int)TileLayer.Mid].Type;
                                    if (spawnCubeType >= CubeType.AppleHBomb && spawnCubeType <= CubeType.MangoSurroundBomb)
                                    {
                                        spawnCubeType = CubeManager.ChangeBombTypeToNormal(spawnCubeType);
                                    }
                                }
                            }
                        }

                        // A ColorBomb candidate joins any path once adjacency holds. The distance
                        // is recomputed with the same formula, so the result here is always true.
                        if (((NormalBoardTile)tile).LayerCubeData[(int)TileLayer.Mid].Type == CubeType.ColorBomb)
                        {
                            var beforeDistance = Mathf.Pow(lastTile.PositionInBoard.x - currentTile.PositionInBoard.x, 2) + Mathf.Pow(lastTile.PositionInBoard.y - currentTile.PositionInBoard.y, 2);
                            Debug.LogWarning("Distance : " + beforeDistance);
                            if (beforeDistance > 2)
                            {
                                result = false;
                            }
                            return result;
                        }

                        // The candidate must equal the target colour or be a bomb of that colour
                        // according to CubeManager.CheckBombSameType.
                        if ((currentTile.LayerCubeData[(int)TileLayer.Mid].Type != spawnCubeType) && !CubeManager.CheckBombSameType(currentTile.LayerCubeData[(int)TileLayer.Mid].Type, spawnCubeType))
                        {
                            result = false;
                            if (isAddNewTile)
                            {
                                Debug.LogWarning("Cannot Add PathList X:" + tile.PositionInBoard.x + " Y:" + tile.PositionInBoard.y);
                            }
                            isAddNewTile = false;
                            return result;
                        }

                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Runs one movement step: column scan, then settling of finished falls. The queued bomb
        /// sequence starts only when no bomb delay is active and ProcessBombList has entries.
        /// </summary>
        private void UpdateMoveMent()
        {
            ScanBoardColumn();
            CheckCubeAnimDrop();

            if (!isDelayForBombSequence && ProcessBombList.Count != 0)
            {
                ProcessBombSequence();
            }
        }

        /// <summary>
        /// Settles dropped cubes. A null cube or one whose scene object is gone is dropped from the
        /// list without effect. A cube whose Transition has stopped moving is set to the BOUNCE
        /// animation and removed. FALL_SINGLE plays once per call however many cubes landed.
        /// </summary>
        private void CheckCubeAnimDrop()
        {
            List<GenericCube> removeList = new List<GenericCube>();
            bool played = false;
            foreach (GenericCube cube in cubeAnimList)
            {
                if (cube == null)
                {
                    removeList.Add(cube);
                }
                else if (cube.SceneObject == null)
                {
                    removeList.Add(cube);
                }
                else
                {
                    Transition transition = cube.SceneObject.gameObject.GetComponent<Transition>();
                    if (!AnimationDriver.IsMoving(transition))
                    {
                        removeList.Add(cube);
                        CubeManager.inst.SetAnimState(ANIM_STATE.BOUNCE, cube);
                        played = true;
                    }
                }
            }

			if(played)
			{
              AudioManager.inst.PlayBoardSfx(BOARD_SFX.FALL_SINGLE);
			}

				
            // Removal happens after the loop because the list cannot change while it is being
            // enumerated. Except also removes duplicate entries from what remains.
            cubeAnimList = cubeAnimList.Except(removeList).ToList();
        }

        /// <summary>
        /// Refills columns from their entry rows. For each column whose drop point is not -1, it
        /// walks down from that row collecting empty NormalBoardTile rows, and stops collecting at
        /// the first occupied normal tile or an EmpthyBlockBoardTile. For example, with entry row
        /// 0, rows 0 and 1 empty and row 2 filled, the targets are [0, 1] even if rows below 2 are
        /// empty. Other tile kinds are passed over without ending the run. The scan stops at row 9,
        /// so the board must have at least nine rows.
        /// </summary>
        private void DropCubeFromPoolToBoard()
        {
            bool isDrop = false;
            List<List<int>>  dropNumColPointList = new List<List<int>>();

            for (int x = 0; x < boardData.TileList[0].Count; x++)
            {
                List<int> dropNumPointList = new List<int>();
                bool enableDrop = false;
                if (cubeDropPointDictionary.ContainsKey(x))
                {
                    int yPoint = cubeDropPointDictionary[x];
                    if (yPoint != -1)
                    {
                        enableDrop = true;
                        for (int y = yPoint; y < 9; y++)
                        {
                            if (boardData.TileList[y][x] is NormalBoardTile)
                            {
                                if (((NormalBoardTile)boardData.TileList[y][x]).LayerCubeData[(int)TileLayer.Mid] == null)
                                {
                                    if (enableDrop)
                                    {
                                        isDrop = true;
                                        dropNumPointList.Add(y);
                                    }
                                }
                                else
                                {
                                    enableDrop = false;
                                }
                            }
                            if (boardData.TileList[y][x] is EmpthyBlockBoardTile)
                            {
                                // Setting y to 9 ends the column scan at an empty block.
                                y = 9;
                            }
                        }
                    }
                }
                // Every column adds a list, even an empty one, so list index x stays aligned with
                // column x.
                dropNumColPointList.Add(dropNumPointList);
            }

            if (isDrop)
            {
                // Picks a random column that has at least one target. The loop ends because isDrop
                // guarantees that some list is non-empty.
                int randomdropNumColPoint = UnityEngine.Random.Range(0, dropNumColPointList.Count);
                while (dropNumColPointList[randomdropNumColPoint].Count <= 0)
                {
                    randomdropNumColPoint = UnityEngine.Random.Range(0, dropNumColPointList.Count);
                }
                for (int x = 0; x < dropNumColPointList.Count; x++)
                {
                    int count = dropNumColPointList[x].Count;
                    isDelayAfterCrossCube = true;
                    currentDelayCrossCount = 0.0f;
                    if (count != 0)
                    {
                        // Each column receives exactly as many types from its cube pool as it has
                        // empty target rows.
                        List<CubeType> cubeList = boardData.PopCubesFromCubePool(x, count);
                        
                        // On drop-to-bottom levels the last cube of the chosen column becomes a
                        // BeachBall, landing in that column's lowest target row, while delivered
                        // plus pending balls are below the target. The first ball needs no
                        // condition. Later balls need cubeDestroy to exceed NormalTileCount ×
                        // DestroyPercentToSpawnBall. For example, 60 tiles at 0.5 needs more than
                        // 30 destroyed cubes. A spawned ball resets cubeDestroy and raises
                        // currentObjective.
                        if (Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.DropToBottom)
                        {

                            if (currentObjective == 0)
                            {
                                if (x == randomdropNumColPoint && GameSceeneManager.GameTarget[0] + currentObjective < Main.inst.currentLevelData.targetNumber[0])
                                {
                                    cubeList[cubeList.Count - 1] = CubeType.BeachBall;
                                    cubeDestroy = 0;
                                    currentObjective++;
                                }
                            }
                            else if (cubeDestroy > NormalTileCount * GameConfig.inst.DestroyPercentToSpawnBall)
                            {
                                if (x == randomdropNumColPoint && GameSceeneManager.GameTarget[0] + currentObjective < Main.inst.currentLevelData.targetNumber[0])
                                {
                                    cubeList[cubeList.Count - 1] = CubeType.BeachBall;
                                    cubeDestroy = 0;
                                    currentObjective++;
                                }
                            }
                        }
                        for (int i = 0; i < cubeList.Count; i++)
                        {
                            CubeType typeTemp = cubeList[i];
                            int yPoint = dropNumColPointList[x][i];
                            GenericCube cube = CubeManager.inst.SpawnCubeForDrop(typeTemp, new Vector2(x, yPoint), 640f);
                            cube.PositionInBoard = new Vector2(x, yPoint);
                            isUpdateHintLastMove = false;
                            if (cube.SceneObject != null)
                            {
                                cube.PositionInBoard = new Vector2(x, yPoint);
                            }

                            // slide each new piece down to its tile
                            Transition trans = cube.SceneObject.gameObject.GetComponent<Transition>();
                            cube.PositionInScene = new Vector3(cube.PositionInScene.x, cube.PositionInScene.y, cube.PositionInScene.z);
                            Vector3 dest = new Vector3(((NormalBoardTile)boardData.TileList[yPoint][x]).PositionInScene.x, ((NormalBoardTile)boardData.TileList[yPoint][x]).PositionInScene.y, cube.PositionInScene.z);

                            // Fall time comes from the vertical distance between the cube's local
                            // position and its tile, and the fall eases in with a sine curve.
                            float distance = cube.SceneObject.localPosition.y - (dest.y);
                            float time = PhysicsUtil.GetTimeFromDistance(distance);

                            AnimationDriver.SetupMovingSprite(trans, dest, time, MathUtils.EaseInSine);

                            // The cube is queued for CheckCubeAnimDrop and written into the tile
                            // immediately, so board logic sees the cell as filled before the fall
                            // animation ends.
                            cubeAnimList.Add(cube);
                            ((NormalBoardTile)boardData.TileList[yPoint][x]).LayerCubeData[(int)TileLayer.Mid] = cube;
                            isDrop = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Logs three text grids, one row per board row: cube type names, cube positions and tile
        /// positions, with a blank cell for an empty normal tile. Tiles of other kinds add no cell,
        /// so rows can be shorter than the board width.
        /// </summary>
        private void DebugBoardData()
        {
            if (boardData != null)
            {
                string displayName = string.Empty;
                string displayPosition = string.Empty;
                string displayTilePosition = string.Empty;
                for (int y = 0; y < boardData.TileList.Count; y++)
                {
                    string nameRow = string.Empty;
                    string posRow = string.Empty;
                    string tilePosRow = string.Empty;
                    for (int x = 0; x < boardData.TileList[y].Count; x++)
                    {
                        if (boardData.TileList[y][x] is NormalBoardTile)
                        {
                            var tile = (NormalBoardTile)boardData.TileList[y][x];
                            if (tile.LayerCubeData[(int)TileLayer.Mid] != null)
                            {
                                nameRow += tile.LayerCubeData[(int)TileLayer.Mid].TypeName + "|";
                                posRow += tile.LayerCubeData[(int)TileLayer.Mid].PositionInBoard.x + "," + tile.LayerCubeData[(int)TileLayer.Mid].PositionInBoard.y + "|";
                                tilePosRow += tile.PositionInBoard.x + "," + tile.PositionInBoard.y + "|";
                            }
                            else
                            {
                                nameRow += " " + "|";
                                posRow += " " + "|";
                                tilePosRow += " " + "|";
                            }
                        }
                    }
                    nameRow += "\n";
                    posRow += "\n";
                    tilePosRow += "\n";
                    displayName += nameRow;
                    displayPosition += posRow;
                    displayTilePosition += tilePosRow;
                }
                Debug.LogWarning("Cube Name " + "\n" + displayName);
                Debug.LogWarning("Cube Position " + "\n" + displayPosition);
                Debug.LogWarning("Tile Position " + "\n" + displayTilePosition);
            }
        }

        /// <summary>
        /// Records each column's entry row by scanning from the top. The first NormalBoardTile
        /// without a portal gives its row. A column whose first relevant tile is a PortalOut tile
        /// or an empty block gets -1, and DropCubeFromPoolToBoard skips it. A normal tile with
        /// another kind of portal records nothing, so the scan continues below it. Entries are only
        /// added when the column is absent, so the first match wins and existing entries are never
        /// overwritten.
        /// </summary>
        private void InitialiseCubeDropPoint()
        {
            if (boardData != null)
            {
                for (int y = 0; y < boardData.TileList.Count; y++)
                {
                    for (int x = 0; x < boardData.TileList[y].Count; x++)
                    {

                        if (boardData.TileList[y][x] is NormalBoardTile)
                        {
                            if (!cubeDropPointDictionary.ContainsKey(x))
                            {
                                if (boardData.TileList[y][x].PortalData == null)
                                {
                                    cubeDropPointDictionary.Add(x, y);
                                }
                                else if (boardData.TileList[y][x].PortalData is PortalOut)
                                {
                                    cubeDropPointDictionary.Add(x, -1);
                                }
                            }
                        }
                        else if (boardData.TileList[y][x] is EmpthyBlockBoardTile)
                        {
                            if (!cubeDropPointDictionary.ContainsKey(x))
                            {
                                cubeDropPointDictionary.Add(x, -1);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts BeachBalls in rows 0 to 8 and adds each one to currentObjective. On
        /// drop-to-bottom levels with no ball on the board, it replaces the cube on a random
        /// column's entry tile with a BeachBall, choosing only among columns whose entry row is
        /// valid and whose top layer is empty.
        /// </summary>
        private void ReplaceBeachBall()
        {
            int countBeachBall = 0;
            for (int x = 0; x < boardData.TileList[0].Count; x++)
            {
                int yPoint = 0;
                if (yPoint != -1)
                {
                    for (int y = yPoint; y < 9; y++)
                    {
                        if ((boardData.TileList[y][x] is NormalBoardTile) && (((NormalBoardTile)boardData.TileList[y][x]).LayerCubeData[(int)TileLayer.Mid] != null))
                        {
                            if (((NormalBoardTile)boardData.TileList[y][x]).LayerCubeData[(int)TileLayer.Mid].Type == CubeType.BeachBall)
                            {
                                countBeachBall++;
                                currentObjective++;
                            }
                        }
                    }
                }
            }
            if (Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.DropToBottom)
            {
                if (countBeachBall == 0)
                {
                    // Unity's global generator is reseeded from the current second before the
                    // column draw.
                    UnityEngine.Random.seed = DateTime.Now.Second;
                    int number = UnityEngine.Random.Range(0, 9);
                    // Redraws columns 0 to 8 while any valid entry tile with a free top layer
                    // exists. The break after the first placement ends the loop.
                    while (cubeDropPointDictionary.Any(d => d.Value != -1 && boardData.TileList[d.Value][d.Key].LayerCubeData[(int)TileLayer.Top] == null))
                    {
                        number = UnityEngine.Random.Range(0, 9);
                        if (cubeDropPointDictionary.ContainsKey(number) && cubeDropPointDictionary[number] != -1)
                        {
                            int yIndex = cubeDropPointDictionary[number];
                            GenericBoardTileData tile = boardData.TileList[yIndex][number];
                            if (tile.LayerCubeData[(int)TileLayer.Top] == null)
                            {
                                if (tile.LayerCubeData[(int)TileLayer.Mid] != null)
                                {
                                    CubeManager.inst.DeSpawnCube(tile.LayerCubeData[(int)TileLayer.Mid]);
                                }
                                CubeManager.inst.SpawnCubeInTile(CubeType.BeachBall, tile);
                                currentObjective++;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records each column's lowest NormalBoardTile row by scanning from the bottom, keeping
        /// only the first hit. For example, a column whose normal tiles span rows 0 to 6 records 6.
        /// </summary>
        private void InitialiseCubeButtomPoint()
        {
            if (boardData != null)
            {
                for (int y = (boardData.TileList.Count - 1); y >= 0; y--)
                {
                    for (int x = 0; x < boardData.TileList[y].Count; x++)
                    {
                        if (boardData.TileList[y][x] is NormalBoardTile)
                        {
                            if (!cubeButtomPointDictionary.ContainsKey(x))
                            {
                                cubeButtomPointDictionary.Add(x, y);
                            }
                        }
                    }
                }
            }
        }
    }
}
