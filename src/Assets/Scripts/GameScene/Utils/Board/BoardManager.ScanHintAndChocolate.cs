/*
 * Runs the per-turn board passes for a match-three grid stored as rows of tiles indexed [y][x],
 * where each NormalBoardTile holds cubes in Bottom, Mid and Top layers. ScanBoardColumn walks each
 * column from the bottom up. It drops beach balls out at the column bottom, pulls the nearest
 * movable cube down into empty Mid slots through FindUpperTile, runs portal warps and cube
 * messages, and counts gel; ScanBoardForCrossTile makes a similar move toward the tile
 * FindCrossTile picks. FindBoardHint fills hintList through the flood fill in FindHintHelper, and
 * ShowHint and ResetShowHint choose the same group from it. ProcessSpawnCreep turns at most one
 * tile into chocolate per call, and the SpawnPools methods build tile, portal and cube scene
 * objects from boardData. The moves share cubeAnimList and the hint flags and counters, and a
 * cube's data moves into its new slot as soon as its animation starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameScene.Data;
using GameScene.Data.Board;
using GameScene.Data.Board.Interface;
using GameScene.Data.GameObject.Cubes;
using GameScene.Data.GameObject.Obstacle;
using GameScene.Data.GameObject.Portal;
using GameScene.Utils.GameObject;
using UnityEngine;

namespace GameScene.Utils.Board
{
    public partial class BoardManager : MonoBehaviour
    {
        #region ScanBoard Method
        /// <summary>
        /// Advances falling, warping, message and visibility state by one step. Each empty slot
        /// pulls at most one cube per call and cubes that are still moving are skipped, so a column
        /// settles over several calls.
        /// </summary>
        private void ScanBoardColumn()
        {
            // Running total of Gel and DoubleGel cubes on Bottom layers. It is copied to
            // JellyCount after each column, so only the value after the last column is the board
            // total.
            int jellyCount = 0;
            if (boardData != null)
            {
                int count = boardData.TileList.Count;
                // The column count comes from the width of row 0, so the grid needs at least one
                // row and every row at least that many tiles.
                for (int x = 0; x < boardData.TileList[0].Count; x++)
                {
                    // Rows run from the last index up to 0, so a lower tile is handled before the
                    // tiles above it and can take a cube from above in the same pass.
                    for (int y = count - 1; y >= 0; y--)
                    {
                        if (boardData.TileList[y][x] is NormalBoardTile)
                        {
                            NormalBoardTile normalBoardTile = (NormalBoardTile) boardData.TileList[y][x];
                            GenericCube cube = normalBoardTile.LayerCubeData[(int) TileLayer.Mid];
                            #region BeachBall

                            // A beach ball leaves only from the column's bottom row in
                            // cubeButtomPointDictionary, and only when that tile has no portal; on
                            // a portal tile it stays for the portal logic below.
                            if (y == cubeButtomPointDictionary[x] && cube != null &&
                                cube.Type == CubeType.BeachBall && normalBoardTile.PortalData == null)
                            {
                                Transition transition =
                                    cube.SceneObject.gameObject.GetComponent<Transition>();
                                // The exit target is scene y -60, with z raised by 5 (the same z
                                // offset given to falling cubes). The move takes 0.5 seconds with
                                // ease-in sine.
                                var positionTarget = new Vector3(normalBoardTile.PositionInScene.x, -60,
                                                                 (normalBoardTile.PositionInScene.z + 5));

                                AnimationDriver.SetupMovingSprite(transition, positionTarget, 0.5f,
                                                                  new MathUtils.EaseEquation(MathUtils.EaseInSine));
                                // The coroutine receives the lower-case type name, which for this
                                // type is "beachball".
                                StartCoroutine(ReachButtomObject(cube, cube.Type.ToString().ToLowerInvariant()));

                                // The Mid slot is cleared while the sprite is still animating, so
                                // the empty-slot branch below starts refilling this tile in the
                                // same pass.
                                normalBoardTile.LayerCubeData[(int) TileLayer.Mid] = null;
                                // Like every cube move here, this clears the hint-ready flag and
                                // the hint counter; the beach ball delay flag is set and its
                                // counter zeroed.
                                isUpdateHintLastMove = false;
                                isDelayBeachBallDrop = true;
                                currentBeachballCount = 0;
                                currentHintCount = 0;
                            }
                            #endregion BeachBall

                            // Refill step: an empty Mid slot pulls the nearest cube above it.
                            // Nothing moves while isDelayAfterDestroyPathLine is set.
                            if (normalBoardTile.LayerCubeData[(int) TileLayer.Mid] == null &&
                                !isDelayAfterDestroyPathLine)
                            {
                                Vector3 movePosition = normalBoardTile.PositionInScene;
                                // FindUpperTile returns only a NormalBoardTile or null, so the
                                // cast holds. Null means the column is blocked by an unmovable or
                                // covered cube or an empty block tile, or there is nothing above
                                // up to the drop point.
                                NormalBoardTile findobj =
                                    (NormalBoardTile) FindUpperTile((int) normalBoardTile.PositionInBoard.x,
                                                                    (int) normalBoardTile.PositionInBoard.y);
                                if (findobj != null)
                                {
                                    // The fall time comes from PhysicsUtil for the scene distance,
                                    // measured as source y minus this tile's y.
                                    float distance = findobj.PositionInScene.y - normalBoardTile.PositionInScene.y;
                                    float time = PhysicsUtil.GetTimeFromDistance(distance);

                                    // A source cube with no scene object, or with entries still in
                                    // its OutputMessageList, is not moved. The slot stays empty
                                    // and is tried again on a later call.
                                    if (findobj.LayerCubeData[(int) TileLayer.Mid] != null &&
                                        findobj.LayerCubeData[(int) TileLayer.Mid].SceneObject != null &&
                                        findobj.LayerCubeData[(int) TileLayer.Mid].OutputMessageList.Count == 0)
                                    {
                                        Transition transition =
                                            findobj.LayerCubeData[(int) TileLayer.Mid].SceneObject.gameObject
                                                                                                   .GetComponent<
                                                     Transition>();
                                        // A source sprite that is already animating is left to
                                        // finish and is picked up on a later call.
                                        if (!AnimationDriver.IsMoving(transition))
                                        {
                                            // This is the same +5 z offset used for the beach ball
                                            // exit, applied here to the destination.
                                            movePosition += new Vector3(0, 0, 5);
                                            AnimationDriver.SetupMovingSprite(transition, movePosition, time,
                                                                              new MathUtils.EaseEquation(
                                                                                  MathUtils.EaseInSine));
                                            // The data moves before the animation ends: the cube
                                            // is recorded in cubeAnimList, gets board position (x,
                                            // y), goes into this tile's Mid slot, and the source
                                            // slot is emptied. When the loop reaches the source
                                            // row later in this pass, it sees an empty slot and
                                            // pulls from further up.
                                            cubeAnimList.Add(findobj.LayerCubeData[(int) TileLayer.Mid]);
                                            findobj.LayerCubeData[(int) TileLayer.Mid].SetBoardPosition(x, y);
                                            ((NormalBoardTile) boardData.TileList[y][x])
                                                .LayerCubeData[(int) TileLayer.Mid] =
                                                findobj.LayerCubeData[(int) TileLayer.Mid];
                                            ((NormalBoardTile) boardData.TileList[y][x])
                                                .LayerCubeData[(int)
                                                               TileLayer.Mid].SetBoardPosition(x,
                                                                                                y);
                                            findobj.LayerCubeData[(int) TileLayer.Mid] = null;
                                            isUpdateHintLastMove = false;
                                            currentHintCount = 0;
                                        }
                                    }
                                }
                                else
                                {
                                    // With no source above, the slot is set to null, which keeps
                                    // it empty; it was already null to enter this branch.
                                    normalBoardTile.LayerCubeData[(int) TileLayer.Mid] = null;
                                }
                            }
                            else
                            {
                                
                                // Portal handling runs only when the tile's Mid slot is filled or
                                // the refill is paused.
                                if (normalBoardTile.PortalData != null)
                                {
                                    // An entry portal sends its cube only when a movable Mid cube
                                    // is present, uncovered and at rest, so a cube still falling
                                    // onto the portal is not warped yet.
                                    if (normalBoardTile.PortalData is PortalIn &&
                                        normalBoardTile.LayerCubeData[(int) TileLayer.Mid] != null&&
                                        normalBoardTile.LayerCubeData[(int) TileLayer.Top] == null)
                                    {
                                        // cubeConfigList is indexed by cube type; its IsMovable
                                        // value decides whether the cube may be warped.
                                        CubeConfig config = CubeManager.inst.cubeConfigList[normalBoardTile.LayerCubeData[(int) TileLayer.Mid].Type];
                                        if (config.IsMovable)
                                        {
                                            Transition transition =                                    normalBoardTile.LayerCubeData[(int) TileLayer.Mid].SceneObject.gameObject.GetComponent<Transition>();
                                            if (!AnimationDriver.IsMoving(transition)) { 
                                            ((PortalIn) normalBoardTile.PortalData).ExecutePortal(normalBoardTile.PositionInBoard, normalBoardTile.LayerCubeData[(int) TileLayer.Mid].Type);
                                            }
                                        }
                                    }
                                    
                                    // Results of ExecutePortal come back as portal output
                                    // messages. Only WarpCube events are acted on, and the list is
                                    // cleared afterwards so each message is handled once.
                                    List<MessageData> details = normalBoardTile.PortalData.OutputMessageList;
                                    foreach (MessageData data in details) {

                                        if (data.EventType == (int) EventType.WarpCube) {

                                            // WarpCube data is read by position: index 1 is the
                                            // link id, index 2 the linked position and index 3 the
                                            // cube type. Index 0 is not read here.
                                            List<System.Object> linkTypeValue = data.Data;
                                            int linkType = System.Convert.ToInt32(linkTypeValue[1]);
                                            Vector2 linkPosition = (Vector2) linkTypeValue[2];
                                            CubeType cubeType = (CubeType) linkTypeValue[3];

                                            // The warp completes only if the link has an exit.
                                            // WarpCubeOut's messages are forwarded to
                                            // boardMessageData only when it reports success, and
                                            // PortalManager's message buffer is cleared either way
                                            // so they are not forwarded again by a later warp.
                                            if (PortalManager.GetPortalOutPosition(linkType).HasValue)
                                            {
                                                if (PortalManager.WarpCubeOut(boardData.TileList, linkType, cubeType))
                                                {
                                                    boardMessageData.AddRange(PortalManager.OutputMessageList);
                                                }
                                            }
                                            PortalManager.ClearMessageData();

                                            
                                        }
                                    }
                                    normalBoardTile.PortalData.ClearOutputMessageList();
                                }
                                //Drop Cube
                                bool canDestroy = true;
                                // Queued messages are checked on the cube in every layer, so
                                // effects on Bottom and Top cubes are applied as well as on the
                                // Mid cube.
                                foreach (TileLayer layer in Enum.GetValues(typeof (TileLayer)))
                                {
                                    GenericCube cube_w_layer = normalBoardTile.LayerCubeData[(int) layer];
                                    if (cube_w_layer == null)
                                        continue;

                                    CubeConfig config = CubeManager.inst.cubeConfigList[cube_w_layer.Type];
                                    //Loop Message
                                    List<MessageData> details = cube_w_layer.OutputMessageList;
                                    if (details != null)
                                    {
                                        foreach (MessageData data in details)
                                        {
                                            //local effect
                                            if (data.EventType == (int)EventType.DamageToOverlayTile) //DamageTile
                                            {
                                                // DamageToOverlayTile carries board positions. Each
                                                // position that is in range and on a normal tile
                                                // removes this layer's cube.
                                                if (data.Data != null)
                                                {
                                                    foreach (Vector2 pos in data.Data)
                                                    {
                                                        Debug.Log("Type" + data.EventType + " Pos " + pos);
                                                        // The 0 to 8 bounds fix the board at 9 by 9;
                                                        // positions outside it or on non-normal tiles are
                                                        // ignored.
                                                        if (pos.x >= 0 && pos.x < 9 && pos.y >= 0 && pos.y < 9 &&
                                                            boardData.TileList[(int) pos.y][(int) pos.x] is
                                                                NormalBoardTile)
                                                        {
                                                            // After the despawn, the slot is cleared only if it
                                                            // still holds this same cube. A replacement spawned
                                                            // through DestroySwap by an earlier position of the
                                                            // same message therefore stays in place.
                                                            CubeManager.inst.DeSpawnCube(cube_w_layer);

                                                            if (normalBoardTile.LayerCubeData[(int) layer] == cube_w_layer)
                                                            {
                                                                normalBoardTile.LayerCubeData[(int) layer] = null;
                                                                // DestroySwap names a CubeType. A non-empty value is
                                                                // parsed with Enum.Parse, which throws for a name
                                                                // that is not a CubeType member, and that type is
                                                                // spawned into the same tile.
                                                                if (config.DestroySwap != string.Empty)
                                                                {
                                                                    CubeType type = (CubeType)
                                                                                    System.Enum.Parse(typeof (CubeType),
                                                                                                      config.
                                                                                                          DestroySwap);
                                                                    CubeManager.inst.SpawnCubeInTile(type, normalBoardTile);
                                                                }
                                                            }
                                                            // canDestroy turns false whenever the cube removed
                                                            // is on the Top layer.
                                                            if ((int)layer == (int)TileLayer.Top)
                                                                canDestroy = false;
                                                        }
                                                    }
                                                }
                                            }
                                            else if (data.EventType == (int)EventType.RemoveCube)
                                            {
                                                // RemoveCube carries no positions and removes this
                                                // layer's cube directly.
                                                if ((int) layer == (int) TileLayer.Top)
                                                    canDestroy = false;

                                                CubeManager.inst.DeSpawnCube(cube_w_layer);

                                                if (normalBoardTile.LayerCubeData[(int) layer] == cube_w_layer)
                                                {
                                                    normalBoardTile.LayerCubeData[(int) layer] = null;
                                                    // Removed cubes count toward the target only on
                                                    // DestroyCube levels, keyed by lower-case type name.
                                                    if (Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.DestroyCube) CountGameTarget(cube_w_layer.TypeName.ToLowerInvariant());
                                                    if (config.DestroySwap != string.Empty)
                                                    {
                                                        CubeType type = (CubeType)
                                                                        System.Enum.Parse(typeof (CubeType),
                                                                                          config.DestroySwap);
                                                        CubeManager.inst.SpawnCubeInTile(type, normalBoardTile);
                                                    }
                                                }
                                            }
                                            
                                        }
                                    }
                                }
                                // Visibility step: a Mid cube's sprite renderer is switched on
                                // once its local y has come down to the column's entry line. It is
                                // never switched off here.
                                if (normalBoardTile.LayerCubeData[(int) TileLayer.Mid] != null &&
                                    normalBoardTile.LayerCubeData[(int) TileLayer.Mid].SceneObject != null)
                                {
                                    // 742 is the entry line used when the column's drop point is
                                    // -1.
                                    float yTarget = 742f;
                                    if (cubeDropPointDictionary[x] != -1)
                                    {
                                        int yPosition = cubeDropPointDictionary[x];
                                        Vector2 posInScence =
                                            boardData.TileList[yPosition][x].PositionInScene;
                                        // With a drop point, the line is one scaled tile height
                                        // above the drop-point tile. For example, tile y 300,
                                        // TILE_HEIGHT 80 and shareScale 0.5 give 300 + 40 = 340;
                                        // both terms are truncated to int.
                                        yTarget = (int) posInScence.y +
                                                  (int)
                                                  (normalBoardTile.LayerCubeData[(int) TileLayer.Mid].TILE_HEIGHT *
                                                   shareScale);
                                    }
                                    // On portal tiles the line is the tile's own y plus 40, the
                                    // same 40 units by which exit portal sprites are raised in
                                    // GenerateBoardTranformInScene. It overrides the drop-point
                                    // value.
                                    if (normalBoardTile.PortalData != null)
                                    {
                                        Vector2 posInScence = normalBoardTile.PositionInScene;
                                        yTarget = posInScence.y + 40;
                                    }
                                    if (normalBoardTile.LayerCubeData[(int) TileLayer.Mid].SceneObject.localPosition
                                        .y <=
                                        yTarget)
                                    {
                                        normalBoardTile.LayerCubeData[(int) TileLayer.Mid].SceneObject
                                                       .GetComponentInChildren<tk2dSprite>()
                                                       .renderer.enabled = true;
                                    }
                                }
                            }
                            // Gel is counted for every normal tile, whichever branch ran above.
                            if (normalBoardTile.LayerCubeData[(int) TileLayer.Bottom] != null)
                            {
                                if (normalBoardTile.LayerCubeData[(int) TileLayer.Bottom].Type == CubeType.DoubleGel ||
                                    normalBoardTile.LayerCubeData[(int) TileLayer.Bottom].Type == CubeType.Gel   )
                                {
                                    jellyCount++;
                                }
                            }
                        }
                    }
                    // Because this sits inside the column loop, JellyCount is refreshed after each
                    // column. JellyMaxCount keeps the highest value seen, which ends up being the
                    // largest board total across calls.
                    if (Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.DestroyGel)
                    {
                        JellyCount = jellyCount;
                        if (JellyCount > JellyMaxCount)
                        {
                            JellyMaxCount = jellyCount;
                        }
                    }
                }
            }
        }
        #endregion ScanBoard Method

        #region Find Hint
        /// <summary>
        /// Rebuilds hintList from scratch. Every normal tile with a Mid cube starts its own flood
        /// fill, so the same group can be collected more than once.
        /// </summary>
        private void FindBoardHint()
        {
            
            if (boardData != null)
            {
                int count = boardData.TileList.Count;
                hintList = new List<List<NormalBoardTile>>();
                
                for (int x = 0; x < boardData.TileList[0].Count; x++)
                {
                    for (int y = count - 1; y >= 0; y--)
                    {
                        if (boardData.TileList[y][x] is NormalBoardTile)
                        {
                            NormalBoardTile nodeTile = (NormalBoardTile) boardData.TileList[y][x];
                            bool canFindHint = false;
                            if (nodeTile.LayerCubeData[(int)TileLayer.Mid] != null&&!canFindHint)
                            {
                                
                                List<NormalBoardTile> neighbourTilesWithType = FindHintHelper(nodeTile);
                                // FindHintHelper returns null for a start it cannot use (types
                                // from ColorBomb up, or a covered tile) and for three-tile groups
                                // rejected by its cover rule.
                                if (neighbourTilesWithType != null)
                                {
                                    // Any group of three or more tiles is a hint.
                                    if (neighbourTilesWithType.Count >= 3)
                                    {
                                        hintList.Add(neighbourTilesWithType);
                                    }
                                    else if (neighbourTilesWithType.Count == 2)
                                    {
                                        // A pair counts only when both cubes fall in the
                                        // AppleHBomb..MangoSurroundBomb range, which depends on
                                        // the CubeType declaration order.
                                        bool isBlock = true;
                                        foreach (NormalBoardTile tile in neighbourTilesWithType){
                                            if (tile.LayerCubeData[(int)TileLayer.Mid].Type < CubeType.AppleHBomb || tile.LayerCubeData[(int)TileLayer.Mid].Type> CubeType.MangoSurroundBomb)
                                            {
                                                isBlock = false;
                                            
                                            }
                                        }
                                        if (isBlock)
                                        {
                                            hintList.Add(neighbourTilesWithType);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Sorting by size puts the smallest groups first. ShowHint then takes the first
                // group of at least 3 tiles, which is the smallest such group, or the last and
                // largest entry when none reaches 3.
                hintList.Sort((List<NormalBoardTile> a, List<NormalBoardTile> b) => { return a.Count.CompareTo(b.Count); });
                // Marks the list as current, sets the after-hint delay flag, zeroes the hint
                // counter and records that no hint is shown yet.
                isUpdateHintLastMove = true;
                isDelayAfterHint = true;
                currentHintCount = 0;
                isAlreadyShowHint = false;
            }
        }
        /// <summary>
        /// Plays the HINT animation on one group taken from hintList.
        /// </summary>
        private void ShowHint()
        {
            int index = 0;
            // With no group, a DISABLE_HINT message is pushed with GAMEUI as both sender and
            // receiver, and the ResetCubesInBoard coroutine is started.
            if (hintList.Count == 0)
            {
                MessageData tempData = new MessageData();
                tempData.To = (int)Enumclass.SCENE_SUBJECT.GAMEUI;
                tempData.From = (int)Enumclass.SCENE_SUBJECT.GAMEUI;
                tempData.EventType = (int)EventType.DISABLE_HINT;
                SceneManager.inst.PushMessageData(tempData);
                StartCoroutine(ResetCubesInBoard());
                return;
            }
            List<NormalBoardTile> neighbourTilesWithType = hintList[index];
            // Moves forward to the first group of 3 or more tiles. If none exists, the loop stops
            // at the last index. Example: sizes [2, 2, 4, 5] give index 2; sizes [2, 2] give index
            // 1.
            while (neighbourTilesWithType.Count < 3 && hintList.Count > index+1)
            {
                index++;
                neighbourTilesWithType = hintList[index];
            }
            foreach (NormalBoardTile neighbour in neighbourTilesWithType)
            {
                
                // A tile's Mid cube may be gone since the search ran, so empty slots are skipped.
                if (neighbour.LayerCubeData[(int) TileLayer.Mid] != null)
                {
                    CubeManager.inst.SetAnimState(ANIM_STATE.HINT, neighbour.LayerCubeData[(int) TileLayer.Mid]);
                }
            }
            isAlreadyShowHint = true;
        }
        /// <summary>
        /// Returns the shown group to IDLE using the same choice as ShowHint: the first group with
        /// at least 3 tiles, otherwise the last one. hintList must hold at least one group, since
        /// the fallback index is Count - 1.
        /// </summary>
        private void ResetShowHint()
        {
            List<NormalBoardTile> neighbourTilesWithType = hintList.Find(l => l.Count >= 3) ?? hintList[hintList.Count - 1];
            foreach (NormalBoardTile neighbour in neighbourTilesWithType)
            {
                CubeManager.inst.SetAnimState(ANIM_STATE.IDLE, neighbour.LayerCubeData[(int) TileLayer.Mid]);
            }
        }
        /// <summary>
        /// Flood fill from firstNode over the eight surrounding tiles, collecting cubes that could
        /// join a match with it. hint_list holds the result in discovery order with firstNode
        /// first, and unchecked_list is the queue of tiles still to expand.
        /// </summary>
        private List<NormalBoardTile> FindHintHelper(NormalBoardTile firstNode)
        {
            List<NormalBoardTile> unchecked_list = new List<NormalBoardTile>();
            List<NormalBoardTile> checked_list = new List<NormalBoardTile>();
            List<NormalBoardTile> hint_list = new List<NormalBoardTile>();
            NormalBoardTile candidate;
            CubeType neighbour_type;
            NormalBoardTile node = firstNode;
            hint_list.Add(firstNode);
            CubeType firstNode_type = firstNode.LayerCubeData[(int) TileLayer.Mid].Type;
            // A start of type ColorBomb or higher in CubeType order, or one covered by a Top cube,
            // never starts a group.
            if (firstNode_type >= CubeType.ColorBomb||firstNode.LayerCubeData[(int) TileLayer.Top]!=null)
                return null;
            // First ring: the start's neighbours are tested with rules that depend on the start's
            // type. No duplicate check is needed because each offset gives a different tile.
            for (int x = -1; x <= 1; x++)
            {
                for (int y = -1; y <= 1; y++)
                {
                    if (x == 0 && y == 0)
                        continue;

                    Vector2 neighbour_position = new Vector2(node.PositionInBoard.x + x,
                                                             node.PositionInBoard.y + y);
                    // Bounds are fixed at 9 by 9, and only NormalBoardTile neighbours are
                    // considered.
                    if (neighbour_position.x >= 0 && neighbour_position.x < 9 && neighbour_position.y >= 0 &&
                        neighbour_position.y < 9 &&
                        boardData.TileList[(int) neighbour_position.y][(int) neighbour_position.x] is NormalBoardTile)
                    {
                        candidate =
                            (NormalBoardTile)
                            boardData.TileList[(int) neighbour_position.y][(int) neighbour_position.x];

                        if (candidate.LayerCubeData[(int) TileLayer.Mid] != null)
                        {
                            neighbour_type = candidate.LayerCubeData[(int) TileLayer.Mid].Type;
                            // Bomb start: while only the start is in the list, any neighbouring
                            // bomb in the range is taken.
                            if (firstNode_type >=CubeType.AppleHBomb && firstNode_type <=CubeType.MangoSurroundBomb)
                            {
                                //Only can mix with bomb
                                if (hint_list.Count == 1)
                                {
                                    if (neighbour_type>=CubeType.AppleHBomb && neighbour_type<=CubeType.MangoSurroundBomb)
                                    {
                                        unchecked_list.Add(candidate);
                                        hint_list.Add(candidate);
                                        continue;
                                    }
                                    
                                }
                                else if (hint_list.Count > 1)
                                {
                                    // Once a second tile is in, ChangeBombTypeToNormal compares
                                    // the start with that second tile. If they differ, the group
                                    // found so far is returned at once, skipping both the queue
                                    // expansion and the three-tile cover rule.
                                    if (CubeManager.ChangeBombTypeToNormal(firstNode_type) !=
                                        CubeManager.ChangeBombTypeToNormal(
                                                                                 hint_list[1].LayerCubeData[
                                                                                     (int) TileLayer.Mid].Type))
                                    {
                                        return hint_list;
                                    }
                                    else
                                    {
                                        if (firstNode_type == CubeType.ColorBomb &&
                                            hint_list[1].LayerCubeData[(int) TileLayer.Mid].Type ==
                                            CubeType.ColorBomb)
                                        {
                                            return hint_list;
                                        }
                                        // Otherwise a color bomb joins, and a range bomb joins
                                        // only when CheckBombSameType accepts it with the start. A
                                        // bomb that fails is skipped rather than falling through
                                        // to the equal-type test.
                                        if (neighbour_type == CubeType.ColorBomb)
                                        {
                                            unchecked_list.Add(candidate);
                                            hint_list.Add(candidate);
                                            continue;
                                        }
                                        if (neighbour_type >= CubeType.AppleHBomb && neighbour_type <= CubeType.MangoSurroundBomb)
                                        {
                                            if (CubeManager.CheckBombSameType(neighbour_type, firstNode_type))
                                            {
                                                unchecked_list.Add(candidate);
                                                hint_list.Add(candidate);
                                            }
                                            continue;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                //User can mix everything
                                if (neighbour_type == CubeType.ColorBomb)
                                {
                                    // Plain-cube start: a neighbouring color bomb always joins.
                                    unchecked_list.Add(candidate);
                                    hint_list.Add(candidate);
                                    continue;
                                }
                                // A range bomb joins when CheckBombSameType pairs it with the
                                // start type. One that fails skips the equal-type test.
                                if (neighbour_type >= CubeType.AppleHBomb && neighbour_type <= CubeType.MangoSurroundBomb)
                                {
                                    if (CubeManager.CheckBombSameType(neighbour_type, firstNode_type))
                                    {
                                        unchecked_list.Add(candidate);
                                        hint_list.Add(candidate);
                                    }
                                    continue;
                                }
                                
                            }
                            // Every other neighbour joins only with exactly the start's type.
                            if (neighbour_type != firstNode_type)
                                continue;
                            unchecked_list.Add(candidate);
                            hint_list.Add(candidate);
                        }
                    }
                }
            }
            // Breadth-first expansion: each queued tile's neighbours are tested against the
            // start's type, with a Contains check so no tile is added twice. Color bombs are
            // queued and expanded too. The bomb-start rules above apply only to the first ring.
            while (unchecked_list.Count != 0)
            {
                node = unchecked_list[0];
                unchecked_list.RemoveAt(0);
                
                for (int x = -1; x <= 1; x++)
                {
                    for (int y = -1; y <= 1; y++)
                    {
                        if (x == 0 && y == 0)
                            continue;

                        Vector2 neighbour_position = new Vector2(node.PositionInBoard.x + x,
                                                                 node.PositionInBoard.y + y);
                        if (neighbour_position.x >= 0 && neighbour_position.x < 9 && neighbour_position.y >= 0 &&
                            neighbour_position.y < 9 &&
                            boardData.TileList[(int) neighbour_position.y][(int) neighbour_position.x] is
                                NormalBoardTile)
                        {
                            candidate =
                                (NormalBoardTile)
                                boardData.TileList[(int) neighbour_position.y][(int) neighbour_position.x];

                            if (candidate.LayerCubeData[(int) TileLayer.Mid] != null)
                            {
                                neighbour_type = candidate.LayerCubeData[(int) TileLayer.Mid].Type;

                                if (neighbour_type == CubeType.ColorBomb)
                                {
                                    if (!hint_list.Contains(candidate))
                                    {
                                        unchecked_list.Add(candidate);
                                        hint_list.Add(candidate);
                                    }
                                }
                                else if (neighbour_type >= CubeType.AppleHBomb && neighbour_type <= CubeType.MangoSurroundBomb)
                                {
                                    if (!hint_list.Contains(candidate) &&
                                        CubeManager.CheckBombSameType(neighbour_type, firstNode_type))
                                    {
                                        unchecked_list.Add(candidate);
                                        hint_list.Add(candidate);
                                    }
                                }
                                else
                                {
                                    if (neighbour_type != firstNode_type)
                                        continue;
                                    if (!hint_list.Contains(candidate))
                                    {
                                        unchecked_list.Add(candidate);
                                        hint_list.Add(candidate);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Cover rule for three-tile groups: counts the members with a Top cube and checks
            // whether any covered member touches another covered member.
            if (hint_list.Count == 3)
            {
                bool isDifferent = false;
                int tempCountChocolate = 0;
                foreach (NormalBoardTile item in hint_list)
                {
                    if (item.LayerCubeData[(int)TileLayer.Top] != null)
                    {
                        tempCountChocolate++;
                        #region Find Neighbour Choc
                        for (int x = -1; x <= 1; x++)
                        {
                            for (int y = -1; y <= 1; y++)
                            {
                                if (x == 0 && y == 0)
                                    continue;

                                Vector2 neighbour_position = new Vector2(item.PositionInBoard.x + x,
                                                                            item.PositionInBoard.y + y);
                                if (neighbour_position.x >= 0 && neighbour_position.x < 9 && neighbour_position.y >= 0 &&
                                    neighbour_position.y < 9 &&
                                    boardData.TileList[(int)neighbour_position.y][(int)neighbour_position.x] is
                                        NormalBoardTile)
                                {
                                    candidate =
                                        (NormalBoardTile)
                                        boardData.TileList[(int)neighbour_position.y][(int)neighbour_position.x];
                                    if (hint_list.Contains(candidate))
                                    {
                                        if (candidate.LayerCubeData[(int)TileLayer.Top] != null)
                                        {
                                            isDifferent = true;
                                        }
                                    }
                                }
                            }
                        } 
                        #endregion

                    }
                }
                // Example: start A with covered B and C that are not adjacent gives two covered
                // members and no contact, so the group is rejected with null. If B and C touch, or
                // only one member is covered, the group stands.
                if (isDifferent == false && tempCountChocolate >= 2)
                {
                    return null;
                }
            }


            return hint_list;
        }
        #endregion Find Hint

        #region Chocolate

        /// <summary>
        /// When isSpawnChocolate is false, the call only sets it to true and returns, skipping one
        /// growth step.
        /// </summary>
        private void ProcessSpawnCreep()
        {
            if (!isSpawnChocolate)
            {
                isSpawnChocolate = true;
                return;
            }
            // Growth waits while ProcessBombList holds bombs or the bomb sequence delay is on; in
            // that case only the flag is set.
            if (ProcessBombList.Count == 0 && !isDelayForBombSequence)
            {
                NormalBoardTile boardTile;
                List<NormalBoardTile> chocolateList = new List<NormalBoardTile>();
                List<NormalBoardTile> chocomakerList = new List<NormalBoardTile>();
                // Collects Chocolate and ChocoMaker tiles column by column, rows 0 to 8.
                for (int x = 0; x < boardData.TileList[0].Count; x++)
                {
                    int y = 0;
                    if (y < 0) continue;
                    for (; y < 9; y++)
                        if (boardData.TileList[y][x] is NormalBoardTile)
                        {
                            boardTile = (NormalBoardTile) boardData.TileList[y][x];
                            if (boardTile.LayerCubeData[(int) TileLayer.Mid] != null)
                            {
                                if (boardTile.LayerCubeData[(int) TileLayer.Mid].Type == CubeType.Chocolate)
                                    chocolateList.Add(boardTile);
                                if (boardTile.LayerCubeData[(int)TileLayer.Mid].Type == CubeType.ChocoMaker)
                                    chocomakerList.Add(boardTile);
                            }
                        }
                }
                // Returns when there is nothing to grow from.
                if (chocolateList.Count <= 0 && chocomakerList.Count <= 0)
                    return;
                List<NormalBoardTile> creepList;
                // Chocolate spreads from existing chocolate when there is any. Makers seed only
                // when no chocolate is on the board, and only after chocolateMakerCount has been
                // counted down, one per call. Example: a count of 2 makes two calls return early,
                // and the third spreads.
                if (chocolateList.Count > 0)
                    creepList = chocolateList;
                else
                {
                    if (chocolateMakerCount > 0)
                    {
                        chocolateMakerCount--;
                        return;
                    }
                    creepList = chocomakerList;
                }
                // Creeps are tried in collection order. The first one with a free neighbour
                // converts it and ends the call; the random choice applies only among that creep's
                // neighbours.
                foreach (NormalBoardTile creep in creepList)
                {
                    List<NormalBoardTile> neighbour = new List<NormalBoardTile>();
                    for (int x = -1; x <= 1; x++)
                    {
                        for (int y = -1; y <= 1; y++)
                        {
                            // Diagonals are skipped, leaving the four edge neighbours. The (0,0)
                            // offset passes this test, so the creep's own tile also goes through
                            // the checks below.
                            if (x != 0 && y != 0)
                                continue;

                            Vector2 neighbour_position = new Vector2(creep.PositionInBoard.x + x,
                                                                     creep.PositionInBoard.y + y);
                            if (neighbour_position.x >= 0 && neighbour_position.x < 9 && neighbour_position.y >= 0 &&
                                neighbour_position.y < 9 &&
                                boardData.TileList[(int) neighbour_position.y][(int) neighbour_position.x] is
                                    NormalBoardTile)
                            {
                                NormalBoardTile candidate =
                                    (NormalBoardTile)
                                    boardData.TileList[(int) neighbour_position.y][(int) neighbour_position.x];
                                // A target needs an uncovered Mid cube whose type is at most
                                // MangoSurroundBomb in CubeType order.
                                if (candidate.LayerCubeData[(int) TileLayer.Mid] != null &&
                                    candidate.LayerCubeData[(int)TileLayer.Top] == null && 
                                    candidate.LayerCubeData[(int) TileLayer.Mid].Type <=CubeType.MangoSurroundBomb &&
                                    candidate.LayerCubeData[(int) TileLayer.Top] == null)
                                {
                                    neighbour.Add(candidate);
                                }
                            }
                        }
                    }
                    if (neighbour.Count > 0)
                    {
                        // Random.Range with int arguments excludes the upper bound, so any index
                        // of neighbour can be picked.
                        int randomTile = UnityEngine.Random.Range(0, neighbour.Count);
                        GenericCube cube = neighbour[randomTile].LayerCubeData[(int) TileLayer.Mid];
                        // The slot is cleared and refilled with Chocolate at once, while the old
                        // cube is despawned only after the DelayDespawnCube wait.
                        StartCoroutine(DelayDespawnCube(cube));
                        neighbour[randomTile].LayerCubeData[(int) TileLayer.Mid] = null;
                        CubeManager.inst.SpawnCubeInTile(CubeType.Chocolate, neighbour[randomTile]);
                        isSpawnChocolate = true;
                        return;
                    }
                }
            }
            isSpawnChocolate = true;
        }
        /// <summary>
        /// Waits MAXRESET_COUNT seconds, using that value as a time, before despawning the cube.
        /// </summary>
        private IEnumerator DelayDespawnCube(GenericCube cube)
        {
            yield return new WaitForSeconds(MAXRESET_COUNT);
            CubeManager.inst.DeSpawnCube(cube);
        }

        #endregion Chocolate
        #region Method

        /// <summary>
        /// Finds the tile in column boardPosX from which a cube should fall into row boardPosY. It
        /// scans upward to the column's drop-point row in cubeDropPointDictionary and returns null
        /// when the column has no entry.
        /// </summary>
        private GenericBoardTileData FindUpperTile(int boardPosX, int boardPosY)
        {
            if (cubeDropPointDictionary != null && cubeDropPointDictionary.ContainsKey(boardPosX)) 
            {
                // At the drop-point row itself, a Mid cube with a scene object is despawned. The
                // upward loop then starts above the drop point and does not run, so null is
                // returned.
                if (boardPosY == cubeDropPointDictionary[boardPosX] &&
                    boardData.TileList[boardPosY][boardPosX] is NormalBoardTile)
                {
                    NormalBoardTile findTile = (NormalBoardTile) boardData.TileList[boardPosY][boardPosX];
                    if ((findTile.LayerCubeData[(int) TileLayer.Mid] != null &&
                         findTile.LayerCubeData[(int) TileLayer.Mid].SceneObject != null))
                    {
                        CubeManager.inst.DeSpawnCube(findTile.LayerCubeData[(int) TileLayer.Mid]);
                    }
                }
                // Example: drop point 0 and row 4 scan rows 3, 2, 1 and 0. A drop point of -1 lets
                // the loop reach -1, which the y >= 0 check skips.
                for (int y = boardPosY - 1; y >= cubeDropPointDictionary[boardPosX]; y--)
                {
                    if (y >= 0)
                    {
                        if (boardData.TileList[y][boardPosX] is NormalBoardTile)
                        {
                            NormalBoardTile findTile = (NormalBoardTile) boardData.TileList[y][boardPosX];
                            // The first Mid cube found decides: a movable, uncovered cube is
                            // returned, and a covered or unmovable one blocks the column with
                            // null. Empty normal tiles are passed over.
                            if (findTile.LayerCubeData[(int) TileLayer.Mid] != null)
                            {
                                CubeConfig config =
                                    CubeManager.inst.cubeConfigList[findTile.LayerCubeData[(int) TileLayer.Mid].Type];
                                if (config.IsMovable)
                                {
                                    if (findTile.LayerCubeData[(int) TileLayer.Top] != null)
                                        return null;
                                    return findTile;
                                }
                                return null;
                            }
                        }
                        else if (boardData.TileList[y][boardPosX] is EmpthyBlockBoardTile)
                        {
                            // An empty block tile also stops the search.
                            return null;
                        }
                    }
                }
            }
            return null;
        }
        #endregion

        #region SpawnPools

        /// <summary>
        /// Builds scene objects for the board: a tile sprite for each NormalBoardTile and a portal
        /// sprite where a tile has PortalData, then centres and scales the board parent. Requires a
        /// scene object named "1_BoardTile".
        /// </summary>
        private void GenerateBoardTranformInScene()
        {
            Transform headParent = UnityEngine.GameObject.Find("1_BoardTile").transform;
            // TilePool is fetched and parented under the board parent only while tilePool is null;
            // later calls reuse it.
            if (tilePool == null)
            {
                tilePool = PoolManager.Pools["TilePool"];
                tilePool.transform.parent = headParent;
                tilePool.transform.localScale = Vector3.one;
            }
            for (int y = 0; y < boardData.TileList.Count; y++)
                for (int x = 0; x < boardData.TileList[y].Count; x++)
                {
                    GenericBoardTileData data = boardData.TileList[y][x];
                    if (data is NormalBoardTile)
                    {
                        // Each normal tile widens the boundaries that CenterBoard uses below and
                        // increments NormalTileCount, which is not reset here.
                        ScanBoardBoundary(x, y);
                        NormalTileCount++;
                        Vector3 pos = new Vector3(data.PositionInScene.x, data.PositionInScene.y, 0);

                        // The tile is spawned at z 0 and then given local z 20.
                        Transform TileSceneObject =
                            tilePool.Spawn(TilePrefab[0], pos, Quaternion.identity).transform;
                        TileSceneObject.localScale = Vector3.one;
                        pos = new Vector3(data.PositionInScene.x, data.PositionInScene.y, 20);
                        TileSceneObject.localPosition = pos;
                        boardData.TileList[y][x].TileSceneObject = TileSceneObject;

                        if (data.PortalData != null)
                        {
                           
                            pos = new Vector3(data.PositionInScene.x, data.PositionInScene.y, 6);

                            Transform portalSceneObject;
                            // Entry portals use PortalPrefab[0] shifted 40 down. Every other
                            // portal uses PortalPrefab[1] shifted 40 up and to z 4.
                            if (data.PortalData is PortalIn)
                            {
                                portalSceneObject =
                                    tilePool.Spawn(PortalPrefab[0], pos, Quaternion.identity).transform;
                                pos += new Vector3(0, -40, 0);
                            }
                            else
                            {
                                portalSceneObject =
                                    tilePool.Spawn(PortalPrefab[1], pos, Quaternion.identity).transform;
                                pos += new Vector3(0, 40, -2);
                            }
                            portalSceneObject.localScale = Vector3.one;
                            portalSceneObject.localPosition = pos;
                            boardData.TileList[y][x].PortalData.SceneObject = portalSceneObject;
                        }
                    }
                }
            // The boundaries are complete only after the loop, so centring comes last, followed by
            // scaling by shareScale and placing at (offsetX, offsetY, 20).
            CenterBoard(topBoundary, bottomBoundary, leftBoundary, rightBoundary);
            isInitTile = true;
            headParent.localScale = new Vector3(shareScale, shareScale, 1);
            headParent.localPosition = new Vector3(offsetX, offsetY, 20);
        }

        /// <summary>
        /// Spawns one cube per CubePoolList entry, row by row. Nothing happens when boardData or
        /// CubePoolList is null.
        /// </summary>
        private void GenertateAllCubePoolInScene()
        {
            if (boardData != null && boardData.CubePoolList != null)
            {
                for (int y = 0; y < boardData.CubePoolList.Count; y++)
                    for (int x = 0; x < boardData.CubePoolList[y].Count; x++)
                    {
                        // The arguments are passed as (row, column), and GenerateCubePoolInScene
                        // indexes CubePoolList with them in that order.
                        GenerateCubePoolInScene(y, x);
                    }
            }
        }

        private void RegenerateAllCubePoolInScene()
        {
        }

        /// <summary>
        /// Despawns every cube in the list, in order; the list itself is left unchanged.
        /// </summary>
        private void DestroyCubeTransform(List<GenericCube> destroyList)
        {
            for (int i = 0; i < destroyList.Count; i++)
            {
                CubeManager.inst.DeSpawnCube(destroyList[i]);
            }
        } 

        private void RegenerateAllCubePoolInSceneAtColumn(int x)
        {
        } 

        /// <summary>
        /// Spawns the stored cube type at (0,0) through CubeManager. The first parameter indexes
        /// the outer list.
        /// </summary>
        private void GenerateCubePoolInScene(int x, int y)
        {
            CubeType type = boardData.CubePoolList[x][y];
            CubeManager.inst.SpawnCube(type,new Vector2(0,0));
        }

        
        #endregion

        #region Cross
        /// <summary>
        /// Moves cubes toward tiles chosen by FindCrossTile, scanning each column bottom-up.
        /// filedList records positions that received a cube in this pass, and a tile in it is
        /// skipped as a source, so a cube moved into a tile scanned later is not moved twice.
        /// </summary>
        private void ScanBoardForCrossTile()
        {
            if (boardData != null)
            {
                int count = boardData.TileList.Count;
                List<Vector2> filedList = new List<Vector2>();
                Dictionary<Vector2,bool> findWayDictionary = new Dictionary<Vector2, bool>();
                for (int x = 0; x < boardData.TileList[0].Count; x++)
                {
                    for (int y = count - 1; y >= 0; y--)
                    {
                        if (boardData.TileList[y][x] is NormalBoardTile)
                        {
                            NormalBoardTile normalBoardTile = (NormalBoardTile) boardData.TileList[y][x];
                            if (normalBoardTile.LayerCubeData[(int) TileLayer.Mid] != null &&
                                normalBoardTile.LayerCubeData[(int) TileLayer.Mid].SceneObject != null)
                            {
                                if (!filedList.Contains(normalBoardTile.PositionInBoard))
                                {
                                    NormalBoardTile findobj =
                                        (NormalBoardTile) FindCrossTile((int) normalBoardTile.PositionInBoard.x,
                                                                        (int) normalBoardTile.PositionInBoard.y);
                                    if (findobj != null)
                                    {
                                        // The target is recorded whether or not the move below
                                        // goes ahead.
                                        if (!filedList.Contains(findobj.PositionInBoard))
                                            filedList.Add(findobj.PositionInBoard);
                                        Vector3 movePosition = findobj.PositionInScene;
                                        // Distance is source y minus destination y, the same order
                                        // as in the refill step of ScanBoardColumn.
                                        float distance = normalBoardTile.PositionInScene.y - findobj.PositionInScene.y;
                                        float time = PhysicsUtil.GetTimeFromDistance(distance);

                                        CubeConfig config =
                                            CubeManager.inst.cubeConfigList[
                                                normalBoardTile.LayerCubeData[(int) TileLayer.Mid].Type];

                                        // Only a movable, uncovered cube with no pending messages
                                        // and no running transition is moved; otherwise it waits
                                        // for a later pass.
                                        if (normalBoardTile.LayerCubeData[(int) TileLayer.Mid] != null &&
                                            normalBoardTile.LayerCubeData[(int) TileLayer.Mid].OutputMessageList.
                                                            Count == 0 && config.IsMovable
                                            && normalBoardTile.LayerCubeData[(int) TileLayer.Top] == null
                                            )
                                        {
                                            Transition transition =
                                                normalBoardTile.LayerCubeData[(int) TileLayer.Mid].SceneObject.gameObject
                                                               .GetComponent<Transition>();
                                            if (!AnimationDriver.IsMoving(transition))
                                            {
                                                movePosition += new Vector3(0, 0, 5);

                                                AnimationDriver.SetupMovingSprite(transition, movePosition, time,
                                                                                  new MathUtils.EaseEquation(
                                                                                      MathUtils.EaseInSine));
                                                cubeAnimList.Add(normalBoardTile.LayerCubeData[(int)TileLayer.Mid]);

                                                // As in ScanBoardColumn, the cube's data moves into
                                                // the target's Mid slot and the source is emptied
                                                // when the animation starts; only the hint counter
                                                // is reset here.
                                                int dropPointX = (int) findobj.PositionInBoard.x,
                                                    dropPointY = (int) findobj.PositionInBoard.y;
                                                normalBoardTile.LayerCubeData[(int) TileLayer.Mid].
                                                                SetBoardPosition(dropPointX, dropPointY);
                                                Debug.LogWarning("ScanBoard SetTarget CubePosition X:" + dropPointX +
                                                                 " Y:" + dropPointY);

                                                ((NormalBoardTile)
                                                 boardData.TileList[dropPointY][dropPointX])
                                                    .LayerCubeData[(int) TileLayer.Mid] =
                                                    normalBoardTile.LayerCubeData[(int) TileLayer.Mid];
                                                ((NormalBoardTile)
                                                 boardData.TileList[dropPointY][dropPointX])
                                                    .LayerCubeData[(int)
                                                                   TileLayer.Mid].SetBoardPosition(dropPointX,
                                                                                                    dropPointY);
                                                normalBoardTile.LayerCubeData[(int) TileLayer.Mid] = null;
                                                currentHintCount = 0;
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
        #endregion

    }
}
