/*
 * Runs one pass of the bomb-blast chain reaction on the board: each active bomb sequence plays its
 * origin and target effects, destroys cubes on the tiles it covers, adds their blast score and
 * triggers any bombs pooled at those tiles. Only sequences of type BombSequenceData advance a
 * limited number of tiles (BombStep) per pass and keep the rest for later passes. Every other
 * sequence clears all its tiles in one pass. While tiles remain, the method keeps input locked and
 * restarts the delay timers. When every sequence is empty, it resets the blast bookkeeping and
 * restores the board state that was saved before the lock.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using GameScene.Data.Board;
using GameScene.Data.Board.Interface;

using GameScene.Data;

using GameScene.Data.GameObject.Cubes;

namespace GameScene.Utils.Board
{
    public partial class BoardManager : MonoBehaviour
    {
        /// <summary>
        /// Handles one step of the current blast; the sequences and progress flags it reads live on
        /// the BombManager fields and on each IBombSequence, so repeated calls continue where the
        /// last pass stopped.
        /// </summary>
        void ProcessBombSequence()
        {
            // Collects bombs hit during this pass; they are appended to ProcessBombList only after
            // the loop, because adding to a List while a foreach enumerates it throws
            // InvalidOperationException.
            List<IBombSequence> _newCrossBombList = new List<IBombSequence>();
            // Sequences are advanced only while a blast start tile is set, but the finish check at
            // the end runs either way and can still restore the saved state.
            if (StartTileBlast != null)
            {
                // Saving only when not already locked stops repeated passes from overwriting
                // PrevioustState with LockInputState, so the state from before the blast is the
                // one restored at the end.
                if (CurrentState != BoardState.LockInputState)
                    PrevioustState = CurrentState;
                CurrentState = BoardState.LockInputState;

                // Declared once but reset for every tile, so each score popup shows only that
                // tile's own total.
                int obtainedScore = 0;
                foreach (IBombSequence sequence in ProcessBombList)
                {
                    // BombSequenceData sequences are stepped BombStep tiles per pass; any other
                    // IBombSequence takes the else branch below and is resolved in a single pass.
                    if (sequence is BombSequenceData)
                    {
                        // The origin effect plays once per sequence, because the flag stays set on
                        // the sequence across calls.
                        if (!sequence.IsPlayOriginTileEffectDone)
                        {
                            // Relies on enum order: CrossBomb and every CubeType value declared
                            // after it take this branch.
                            if (sequence.Type >= CubeType.CrossBomb)
                            {
                                // The cast assumes the origin of such a sequence is always a
                                // NormalBoardTile with a scene object.
                                NormalBoardTile basetile = (NormalBoardTile)sequence.OriginateTile;
                                Transform t_tile = basetile.TileSceneObject.transform;
                                // A cross bomb shows a row and a column streak at once; it never
                                // breaks out for a delay here.
                                if (sequence.Type == CubeType.CrossBomb)
                                {
                                    SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.ROW, t_tile.position.x, t_tile.position.y);
                                    SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.VERTICAL, t_tile.position.x, t_tile.position.y);
                                    sequence.IsPlayOriginTileEffectDone = true;
                                }
                                else if (sequence.Type == CubeType.GrandCross)
                                {
                                    SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.XBOMB, t_tile.position.x, t_tile.position.y);
                                    sequence.IsPlayOriginTileEffectDone = true;
                                    // With a delay requested, the loop is left right after the
                                    // origin effect, so this sequence and every later sequence
                                    // wait for a later call; the flag set above keeps the effect
                                    // from replaying then.
                                    if (sequence.IsDelayForOriginalTile)
                                    {
                                        // Raises both delay flags and zeroes their counters, so
                                        // the pause starts fresh from this moment.
                                        isDelayForBombSequence = true;
                                        currentBombSequenceCount = 0.0f;
                                        isDelayAfterDestroyPathLine = true;
                                        currentDelayCount = 0.0f;
                                        break;
                                    }
                                }
                                else if (sequence.Type == CubeType.LargeSurroundBomb)
                                {
                                    SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.LARGE_XBOMB, t_tile.position.x, t_tile.position.y);
                                    sequence.IsPlayOriginTileEffectDone = true;
                                    if (sequence.IsDelayForOriginalTile)
                                    {
                                        isDelayForBombSequence = true;
                                        currentBombSequenceCount = 0.0f;
                                        isDelayAfterDestroyPathLine = true;
                                        currentDelayCount = 0.0f;
                                        break;
                                    }
                                }
                            }
                            else if (sequence.Type.ToString().Contains("SurroundBomb"))
                            {
                                sequence.IsPlayOriginTileEffectDone = true;
                                if (sequence.IsDelayForOriginalTile)
                                {
                                    isDelayForBombSequence = true;
                                    currentBombSequenceCount = 0.0f;
                                    isDelayAfterDestroyPathLine = true;
                                    currentDelayCount = 0.0f;
                                    break;
                                }
                            }
                            else if (sequence.Type.ToString().Contains("ColorBomb"))
                            {
                                sequence.IsPlayOriginTileEffectDone = true;
                                if (sequence.IsDelayForOriginalTile)
                                {
                                    isDelayForBombSequence = true;
                                    currentBombSequenceCount = 0.0f;
                                    isDelayAfterDestroyPathLine = true;
                                    currentDelayCount = 0.0f;
                                    break;
                                }
                            }
                            // Marks the origin as done for every type, including those no branch
                            // above matched, so unmatched types never block tile processing.
                            sequence.IsPlayOriginTileEffectDone = true;
                        }

                        // Target-tile effects also run once per sequence; for CrossColor a spark
                        // goes from the origin to each effect tile that still holds a Mid cube.
                        if (!sequence.IsPlayEffectTileDone)
                        {
                            if (sequence.Type == CubeType.GrandCross)
                            {
                            }
                            else if (sequence.Type == CubeType.CrossColor)
                            {
                                foreach (GenericBoardTileData genericTile in sequence.EffectTile)
                                {
                                    if (genericTile.LayerCubeData[(int)TileLayer.Mid] != null)
                                        SFXManager.inst.PlaySparkEffect((NormalBoardTile)sequence.OriginateTile, (NormalBoardTile)genericTile);
                                }
                            }
                            // Set whether or not any effect played, so the tile phase below always
                            // starts in the same pass.
                            sequence.IsPlayEffectTileDone = true;
                        }

                        if (sequence.IsPlayOriginTileEffectDone && sequence.IsPlayEffectTileDone)
                        {
                            // Walks TileList from the front; TileRaduisList is read at the same
                            // index, so the two lists must stay parallel and of equal length.
                            for (int index = 0; index < sequence.TileList.Count; index++)
                            {
                                obtainedScore = 0;
                                // Non-normal tiles skip destruction and scoring but still have
                                // their radius entry processed below.
                                if (sequence.TileList[index] is NormalBoardTile)
                                {
                                    NormalBoardTile normalTile = (NormalBoardTile)sequence.TileList[index];

                                    // Records whether the tile has a scene object; every
                                    // position-based effect below is played only when it does.
                                    bool hasTile = false;

                                    if (normalTile.TileSceneObject != null)
                                    {
                                        hasTile = true;
                                        Transform t_normalTile = normalTile.TileSceneObject.transform;
                                        if (normalTile.LayerCubeData[(int)TileLayer.Mid] != null)
                                        {
                                            int cubeType = (int)normalTile.LayerCubeData[(int)TileLayer.Mid].Type;
                                            // CubeType values at or above AppleHBomb get a
                                            // sparkle; lower values play the fruit effect for
                                            // their own type index.
                                            if (cubeType >= (int)CubeType.AppleHBomb)
                                            {
                                                SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.SPARKLE, t_normalTile.position.x, t_normalTile.position.y);
                                            }
                                            else
                                            {
                                                SFXManager.inst.PlayFruitFX(cubeType, t_normalTile.position.x, t_normalTile.position.y);
                                            }
                                        }
                                    }


                                    // A bomb waiting in the pool at this position is moved into
                                    // the chain list and taken out of the pool, so each pooled
                                    // bomb can be triggered at most once per blast.
                                    if (BombSequencePool != null && BombSequencePool.ContainsKey(normalTile.PositionInBoard))
                                    {
                                        _newCrossBombList.Add(BombSequencePool[normalTile.PositionInBoard]);
                                        BombSequencePool.Remove(normalTile.PositionInBoard);
                                    }

                                    //layer loop
                                    foreach (TileLayer layer in Enum.GetValues(typeof(TileLayer)))
                                    {
                                        GenericCube cube = normalTile.LayerCubeData[(int)layer];
                                        if (cube == null)
                                            continue;

                                        CubeConfig config = CubeManager.inst.cubeConfigList[cube.Type];
                                        // The Mid cube is the tile's main piece and gets the full
                                        // destroy, effect and score handling; other layers take
                                        // the shorter path in the else branch.
                                        if (layer == TileLayer.Mid)
                                        {
                                            //by pass cube that flagged as _destroyTileList
                                            if (_destroyTileList.Contains(normalTile) == false)
                                            {
                                                int cubeType = (int)normalTile.LayerCubeData[(int)TileLayer.Mid].Type;

                                                //if base tile destroy

                                                if (normalTile.LayerCubeData[(int)TileLayer.Top] == null)
                                                {
                                                    // Destroying chocolate sets isSpawnChocolate to
                                                    // false and chocolateMakerCount to 1.
                                                    if (normalTile.LayerCubeData[(int)layer].Type == CubeType.Chocolate)
                                                    {
                                                        isSpawnChocolate = false;
                                                        chocolateMakerCount = 1;
                                                    }


                                                    // Special cubes get a streak matching the name of
                                                    // their type; plain cubes get fruit and cookie
                                                    // effects in the branch below.
                                                    if (cubeType >= (int)CubeType.AppleHBomb)
                                                    {
                                                        if (hasTile)
                                                        {
                                                            Transform t_normaltile = normalTile.TileSceneObject.transform;
                                                            // SurroundBomb is checked before HBomb and VBomb, so
                                                            // a type name containing more than one of these
                                                            // substrings gets the surround streak.
                                                            if (normalTile.LayerCubeData[(int)layer].Type.ToString().Contains("SurroundBomb"))
                                                                SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.LARGESURROUNDBOMB, t_normaltile.position.x, t_normaltile.position.y);
                                                            else if (normalTile.LayerCubeData[(int)layer].Type.ToString().Contains("HBomb"))
                                                                SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.ROW, t_normaltile.position.x, t_normaltile.position.y);
                                                            else if (normalTile.LayerCubeData[(int)layer].Type.ToString().Contains("VBomb"))
                                                                SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.VERTICAL, t_normaltile.position.x, t_normaltile.position.y);
                                                            else if (normalTile.LayerCubeData[(int)layer].Type == CubeType.ColorBomb)
                                                            {
                                                                // A color bomb shows a rainbow streak, then sparks
                                                                // from this tile to every normal tile of the latest
                                                                // chained sequence that is not on PathList.
                                                                SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.RAINBOW, t_normaltile.position.x, t_normaltile.position.y, MAXRESET_COUNT);
                                                                if (_newCrossBombList.Count > 0)
                                                                {
                                                                    // Takes the most recently added chained sequence,
                                                                    // which is this tile's own when its position was
                                                                    // found in BombSequencePool above.
                                                                    IBombSequence SourceColorBomb = _newCrossBombList[_newCrossBombList.Count - 1];
                                                                    foreach (GenericBoardTileData genericTile in SourceColorBomb.TileList)
                                                                    {
                                                                        if (genericTile is NormalBoardTile)
                                                                            if (!PathList.Contains(genericTile))
                                                                                SFXManager.inst.PlaySparkEffect(normalTile, (NormalBoardTile)genericTile);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else if (normalTile.LayerCubeData[(int)layer].Type == CubeType.ColorBomb)
                                                        {
                                                            // Assumes the origin tile always has a scene object,
                                                            // since its transform is read without a check.
                                                            Transform t_normaltile = sequence.OriginateTile.TileSceneObject.transform;
                                                            SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.RAINBOW, t_normaltile.position.x, t_normaltile.position.y, MAXRESET_COUNT);
                                                            if (_newCrossBombList.Count > 0)
                                                            {
                                                                IBombSequence SourceColorBomb = _newCrossBombList[_newCrossBombList.Count - 1];
                                                                foreach (GenericBoardTileData genericTile in SourceColorBomb.TileList)
                                                                {
                                                                    if (genericTile is NormalBoardTile)
                                                                        if (!PathList.Contains(genericTile))
                                                                            SFXManager.inst.PlaySparkEffect((NormalBoardTile)sequence.OriginateTile, (NormalBoardTile)genericTile);
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else if (cubeType < (int)CubeType.AppleHBomb)
                                                    {
                                                        if (hasTile)
                                                        {
                                                            Transform t_normalTile = normalTile.TileSceneObject.transform;
                                                            SFXManager.inst.PlayFruitFX(cubeType, t_normalTile.position.x, t_normalTile.position.y);
                                                            SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.COOKIE_WHITE, t_normalTile.position.x, t_normalTile.position.y);
                                                            SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.COOKIE_YELLOW, t_normalTile.position.x, t_normalTile.position.y);
                                                        }
                                                    }

                                                    // Looks up the config of the Mid cube, whose
                                                    // BlastScore is added to this tile's total.
                                                    config = CubeManager.inst.cubeConfigList[normalTile.LayerCubeData[(int)TileLayer.Mid].Type];

                                                    obtainedScore += config.BlastScore;

                                                    // The Mid cube is destroyed, counted in cubeDestroy
                                                    // and the tile recorded, in that order, so later
                                                    // sequences in the same blast skip it.
                                                    cube.InDirectDestroy();
                                                    cubeDestroy++;
                                                    _destroyTileList.Add(normalTile);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // For every non-Mid layer, a Mid cube whose type lies
                                            // between Block and Chocolate inclusive shields that
                                            // layer: it is not destroyed or scored on this hit.
                                            if (normalTile.LayerCubeData[(int)TileLayer.Mid] != null)
                                            {
                                                int cubeType = (int)normalTile.LayerCubeData[(int)TileLayer.Mid].Type;
                                                // The range check relies on enum order; any CubeType
                                                // placed between Block and Chocolate shields the
                                                // other layers in the same way.
                                                if ((cubeType >= (int)CubeType.Block) && (cubeType <= (int)CubeType.Chocolate))
                                                {
                                                    continue;
                                                }
                                            }

                                            // A cage on the Top layer plays the ice-break effect
                                            // before it is destroyed, only when the tile has a
                                            // scene object.
                                            if (layer == TileLayer.Top && normalTile.LayerCubeData[(int)layer].Type == CubeType.Cage && hasTile)
                                            {
                                                Transform t_normalTile = normalTile.TileSceneObject.transform;
                                                SFXManager.inst.PlayIceBreak(t_normalTile.position.x, t_normalTile.position.y);
                                            }

                                            // Non-Mid cubes are always scored here; the
                                            // TileNoneScoreList exemption is applied only in the
                                            // else branch further down.
                                            config = CubeManager.inst.cubeConfigList[normalTile.LayerCubeData[(int)layer].Type];
                                            obtainedScore += config.BlastScore;
                                            cube.InDirectDestroy();
                                        }
                                    }

                                    // A tile that scored nothing shows no popup and leaves Score
                                    // untouched; for example a Mid cube of 50 and a cage of 20
                                    // give one popup of 70.
                                    if (obtainedScore != 0)
                                    {
                                        if (hasTile) SFXManager.inst.PlayTextFX(TEXT_FX_TYPE.DIGIT, ((NormalBoardTile)sequence.TileList[index]).TileSceneObject.transform.position.x, ((NormalBoardTile)sequence.TileList[index]).TileSceneObject.transform.position.y, obtainedScore.ToString());

                                        Score += obtainedScore;
                                    }
                                }

                                //may be danger
                                if (sequence.TileRaduisList[index] != null)
                                {
                                    for (int index2 = 0; index2 < sequence.TileRaduisList[index].Count; index2++)
                                    {
                                        // Radius tiles are cast without a type check and their
                                        // scene object is read directly, so each entry must be a
                                        // NormalBoardTile with a scene object.
                                        NormalBoardTile normalTile = (NormalBoardTile)sequence.TileRaduisList[index][index2];

                                        Transform t_normalTile = normalTile.TileSceneObject.transform;
                                        if (normalTile.LayerCubeData[(int)TileLayer.Mid] != null)
                                        {
                                            int cubeType = (int)normalTile.LayerCubeData[(int)TileLayer.Mid].Type;
                                            if (cubeType >= (int)CubeType.AppleHBomb)
                                            {
                                                SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.SPARKLE, t_normalTile.position.x, t_normalTile.position.y);
                                            }
                                            else
                                            {
                                                SFXManager.inst.PlayFruitFX(cubeType, t_normalTile.position.x, t_normalTile.position.y);
                                            }
                                        }

                                        //layer loop
                                        foreach (TileLayer layer in Enum.GetValues(typeof(TileLayer)))
                                        {
                                            GenericCube cube = normalTile.LayerCubeData[(int)layer];
                                            if (cube == null)
                                                continue;


                                            if (layer == TileLayer.Mid)
                                            {
                                                // Only a Mid-layer chocolate changes the chocolate
                                                // state here; the else branch checks chocolate on
                                                // every layer.
                                                if (cube.Type == CubeType.Chocolate)
                                                {
                                                    isSpawnChocolate = false;
                                                    chocolateMakerCount = 1;
                                                }
                                            }

                                            if (layer == TileLayer.Top && normalTile.LayerCubeData[(int)layer].Type == CubeType.Cage)
                                            {
                                                SFXManager.inst.PlayIceBreak(t_normalTile.position.x, t_normalTile.position.y);
                                            }

                                            cube.InDirectDestroy();
                                        }
                                    }
                                }

                                // Stops after BombStep tiles; with BombStep 2 and five tiles,
                                // indices 0 and 1 blast in this pass and the other three wait.
                                if (index == sequence.BombStep - 1)
                                {
                                    isDelayForBombSequence = true;
                                    break;
                                }
                            }

                            //update tilelist
                            for (int i = 1; i <= sequence.BombStep; i++)
                            {
                                // Guards against removing past the end; with one tile left and
                                // BombStep 3, a single entry is removed and the remaining loop
                                // turns do nothing.
                                if (sequence.TileList.Count != 0)
                                {
                                    isDelayForBombSequence = true;
                                    currentBombSequenceCount = 0.0f;
                                    isDelayAfterDestroyPathLine = true;
                                    currentDelayCount = 0.0f;

                                    sequence.TileList.RemoveAt(0);
                                    sequence.TileRaduisList.RemoveAt(0);
                                }
                            }

                            // Called once per processed step, after the lists have been shortened.
                            sequence.UpdateModifierStep();
                        }
                    }
                    else
                    {
                        // Single-pass sequences use the same once-only origin logic, but only
                        // CrossBomb, GrandCross and ColorBomb types can request a delay here.
                        if (!sequence.IsPlayOriginTileEffectDone)
                        {
                            // Types ordered at or above CrossBomb that are neither CrossBomb nor
                            // GrandCross play no origin effect in this branch.
                            if (sequence.Type >= CubeType.CrossBomb)
                            {

                                NormalBoardTile basetile = (NormalBoardTile)sequence.OriginateTile;
                                Transform t_tile = basetile.TileSceneObject.transform;
                                // Unlike the stepped branch, a cross bomb here can pause the pass
                                // right after its origin effect.
                                if (sequence.Type == CubeType.CrossBomb)
                                {
                                    SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.ROW, t_tile.position.x, t_tile.position.y);
                                    SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.VERTICAL, t_tile.position.x, t_tile.position.y);
                                    sequence.IsPlayOriginTileEffectDone = true;

                                    if (sequence.IsDelayForOriginalTile)
                                    {
                                        isDelayForBombSequence = true;
                                        currentBombSequenceCount = 0.0f;
                                        isDelayAfterDestroyPathLine = true;
                                        currentDelayCount = 0.0f;
                                        break;
                                    }
                                }
                                else if (sequence.Type == CubeType.GrandCross)
                                {
                                    // In this branch GrandCross combines row, column and large
                                    // surround streaks instead of the X streak used for stepped
                                    // sequences.
                                    SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.ROW, t_tile.position.x, t_tile.position.y);
                                    SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.VERTICAL, t_tile.position.x, t_tile.position.y);
                                    SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.LARGESURROUNDBOMB, t_tile.position.x, t_tile.position.y);
                                    sequence.IsPlayOriginTileEffectDone = true;
                                    if (sequence.IsDelayForOriginalTile)
                                    {
                                        isDelayForBombSequence = true;
                                        currentBombSequenceCount = 0.0f;
                                        isDelayAfterDestroyPathLine = true;
                                        currentDelayCount = 0.0f;
                                        break;
                                    }
                                }
                            }
                            else if (sequence.Type.ToString().Contains("ColorBomb"))
                            {
                                sequence.IsPlayOriginTileEffectDone = true;
                                if (sequence.IsDelayForOriginalTile)
                                {
                                    isDelayForBombSequence = true;
                                    currentBombSequenceCount = 0.0f;
                                    isDelayAfterDestroyPathLine = true;
                                    currentDelayCount = 0.0f;
                                    break;
                                }
                            }
                            // Marks the origin done for any type no branch matched, so tile
                            // processing is never blocked.
                            sequence.IsPlayOriginTileEffectDone = true;
                        }

                        // No effect-tile sparks are played for single-pass sequences; the flag is
                        // simply set so the state matches the stepped sequences.
                        if (!sequence.IsPlayEffectTileDone)
                        {
                            if (sequence.Type == CubeType.GrandCross)
                            {
                            }
                            sequence.IsPlayEffectTileDone = true;
                        }

                        // Walks every tile of the sequence in this pass; there is no BombStep
                        // limit in this branch.
                        for (int index = 0; index < sequence.TileList.Count; index++)
                        {
                            obtainedScore = 0;
                            if (sequence.TileList[index] is NormalBoardTile)
                            {
                                NormalBoardTile normalTile = (NormalBoardTile)sequence.TileList[index];

                                bool hasTile = false;

                                if (normalTile.TileSceneObject != null)
                                {
                                    hasTile = true;
                                    Transform t_normalTile = normalTile.TileSceneObject.transform;
                                    if (normalTile.LayerCubeData[(int)TileLayer.Mid] != null)
                                    {
                                        int cubeType = (int)normalTile.LayerCubeData[(int)TileLayer.Mid].Type;
                                        if (cubeType >= (int)CubeType.AppleHBomb)
                                        {
                                            SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.SPARKLE, t_normalTile.position.x, t_normalTile.position.y);
                                        }
                                        else
                                        {
                                            SFXManager.inst.PlayFruitFX(cubeType, t_normalTile.position.x, t_normalTile.position.y);
                                        }
                                    }
                                }


                                // Same pooled-bomb handoff as in the stepped branch: at most one
                                // trigger per pooled bomb, collected for the next pass.
                                if (BombSequencePool != null && BombSequencePool.ContainsKey(normalTile.PositionInBoard))
                                {
                                    _newCrossBombList.Add(BombSequencePool[normalTile.PositionInBoard]);
                                    BombSequencePool.Remove(normalTile.PositionInBoard);
                                }

                                //layer loop
                                foreach (TileLayer layer in Enum.GetValues(typeof(TileLayer)))
                                {
                                    GenericCube cube = normalTile.LayerCubeData[(int)layer];
                                    if (cube == null)
                                        continue;

                                    CubeConfig config = CubeManager.inst.cubeConfigList[cube.Type];
                                    if (layer == TileLayer.Mid)
                                    {
                                        //by pass cube that flagged as _destroyTileList
                                        if (_destroyTileList.Contains(normalTile) == false)
                                        {
                                            int cubeType = (int)normalTile.LayerCubeData[(int)TileLayer.Mid].Type;

                                            //if base tile destroy

                                            if (normalTile.LayerCubeData[(int)TileLayer.Top] == null)
                                            {
                                                if (normalTile.LayerCubeData[(int)layer].Type == CubeType.Chocolate)
                                                {
                                                    isSpawnChocolate = false;
                                                    chocolateMakerCount = 1;
                                                }


                                                // Effect selection for the Mid cube matches the
                                                // stepped branch, including the
                                                // surround-before-row-before-column order.
                                                if (cubeType >= (int)CubeType.AppleHBomb)
                                                {
                                                    if (hasTile)
                                                    {
                                                        Transform t_normaltile = normalTile.TileSceneObject.transform;
                                                        if (normalTile.LayerCubeData[(int)layer].Type.ToString().Contains("SurroundBomb"))
                                                            SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.LARGESURROUNDBOMB, t_normaltile.position.x, t_normaltile.position.y);
                                                        else if (normalTile.LayerCubeData[(int)layer].Type.ToString().Contains("HBomb"))
                                                            SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.ROW, t_normaltile.position.x, t_normaltile.position.y);
                                                        else if (normalTile.LayerCubeData[(int)layer].Type.ToString().Contains("VBomb"))
                                                            SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.VERTICAL, t_normaltile.position.x, t_normaltile.position.y);
                                                        else if (normalTile.LayerCubeData[(int)layer].Type == CubeType.ColorBomb)
                                                        {
                                                            SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.RAINBOW, t_normaltile.position.x, t_normaltile.position.y, MAXRESET_COUNT);
                                                            if (_newCrossBombList.Count > 0)
                                                            {
                                                                // Uses the last chained sequence collected so far,
                                                                // which is this tile's own when its position was
                                                                // pooled.
                                                                IBombSequence SourceColorBomb = _newCrossBombList[_newCrossBombList.Count - 1];
                                                                foreach (GenericBoardTileData genericTile in SourceColorBomb.TileList)
                                                                {
                                                                    if (genericTile is NormalBoardTile)
                                                                        if (!PathList.Contains(genericTile))
                                                                            SFXManager.inst.PlaySparkEffect(normalTile, (NormalBoardTile)genericTile);
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else if (normalTile.LayerCubeData[(int)layer].Type == CubeType.ColorBomb)
                                                    {
                                                        Transform t_normaltile = sequence.OriginateTile.TileSceneObject.transform;
                                                        SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.RAINBOW, t_normaltile.position.x, t_normaltile.position.y, MAXRESET_COUNT);
                                                        if (_newCrossBombList.Count > 0)
                                                        {
                                                            IBombSequence SourceColorBomb = _newCrossBombList[_newCrossBombList.Count - 1];
                                                            foreach (GenericBoardTileData genericTile in SourceColorBomb.TileList)
                                                            {
                                                                if (genericTile is NormalBoardTile)
                                                                    if (!PathList.Contains(genericTile))
                                                                        SFXManager.inst.PlaySparkEffect((NormalBoardTile)sequence.OriginateTile, (NormalBoardTile)genericTile);
                                                            }
                                                        }
                                                    }
                                                }
                                                else if (cubeType < (int)CubeType.AppleHBomb)
                                                {
                                                    if (hasTile)
                                                    {
                                                        Transform t_normalTile = normalTile.TileSceneObject.transform;

                                                        SFXManager.inst.PlayFruitFX(cubeType, t_normalTile.position.x, t_normalTile.position.y);
                                                        SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.COOKIE_WHITE, t_normalTile.position.x, t_normalTile.position.y);
                                                        SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.COOKIE_YELLOW, t_normalTile.position.x, t_normalTile.position.y);
                                                    }
                                                }


                                                // Config of the Mid cube whose BlastScore may be
                                                // added below.
                                                config = CubeManager.inst.cubeConfigList[normalTile.LayerCubeData[(int)TileLayer.Mid].Type];


                                                // A tile listed in TileNoneScoreList gives no Mid
                                                // score once and is then taken off the list, so a
                                                // second hit in the same blast scores normally; the
                                                // list is fully cleared when the blast ends.
                                                if (TileNoneScoreList.Contains(normalTile) == false)
                                                    obtainedScore += config.BlastScore;
                                                else
                                                    TileNoneScoreList.Remove(normalTile);

                                                // Destroying, counting and recording the tile happen
                                                // together, so later sequences skip this Mid cube.
                                                cube.InDirectDestroy();
                                                cubeDestroy++;
                                                _destroyTileList.Add(normalTile);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Block-to-Chocolate Mid cubes shield the other layers of
                                        // the tile here as well.
                                        if (normalTile.LayerCubeData[(int)TileLayer.Mid] != null)
                                        {
                                            int cubeType = (int)normalTile.LayerCubeData[(int)TileLayer.Mid].Type;
                                            if ((cubeType >= (int)CubeType.Block) && (cubeType <= (int)CubeType.Chocolate))
                                            {
                                                continue;
                                            }
                                        }

                                        // Cage break effect, shown only when the tile has a scene
                                        // object.
                                        if (layer == TileLayer.Top && normalTile.LayerCubeData[(int)layer].Type == CubeType.Cage && hasTile)
                                        {
                                            Transform t_normalTile = normalTile.TileSceneObject.transform;
                                            SFXManager.inst.PlayIceBreak(t_normalTile.position.x, t_normalTile.position.y);
                                        }

                                        // Other layers score their full BlastScore even for tiles
                                        // in TileNoneScoreList.
                                        config = CubeManager.inst.cubeConfigList[normalTile.LayerCubeData[(int)layer].Type];
                                        obtainedScore += config.BlastScore;
                                        cube.InDirectDestroy();
                                    }
                                }

                                // The popup shows the tile's combined score from all its destroyed
                                // layers, and the same amount goes into Score.
                                if (obtainedScore != 0)
                                {
                                    if (hasTile) SFXManager.inst.PlayTextFX(TEXT_FX_TYPE.DIGIT, ((NormalBoardTile)sequence.TileList[index]).TileSceneObject.transform.position.x, ((NormalBoardTile)sequence.TileList[index]).TileSceneObject.transform.position.y, obtainedScore.ToString());

                                    Score += obtainedScore;
                                }
                            }

                            //may be danger
                            if (sequence.TileRaduisList[index] != null)
                            {
                                for (int index2 = 0; index2 < sequence.TileRaduisList[index].Count; index2++)
                                {
                                    NormalBoardTile normalTile = (NormalBoardTile)sequence.TileRaduisList[index][index2];

                                    Transform t_normalTile = normalTile.TileSceneObject.transform;
                                    if (normalTile.LayerCubeData[(int)TileLayer.Mid] != null)
                                    {
                                        int cubeType = (int)normalTile.LayerCubeData[(int)TileLayer.Mid].Type;
                                        if (cubeType >= (int)CubeType.AppleHBomb)
                                        {
                                            SFXManager.inst.PlaySpriteFX(SPRITE_FX_TYPE.SPARKLE, t_normalTile.position.x, t_normalTile.position.y);
                                        }
                                        else
                                        {
                                            SFXManager.inst.PlayFruitFX(cubeType, t_normalTile.position.x, t_normalTile.position.y);
                                        }
                                    }

                                    //layer loop
                                    foreach (TileLayer layer in Enum.GetValues(typeof(TileLayer)))
                                    {
                                        GenericCube cube = normalTile.LayerCubeData[(int)layer];
                                        if (cube == null)
                                            continue;


                                        // Here chocolate on any layer changes the chocolate state,
                                        // not only on the Mid layer.
                                        if (cube.Type == CubeType.Chocolate)
                                        {
                                            isSpawnChocolate = false;
                                            chocolateMakerCount = 1;
                                        }

                                        // A Top-layer cage plays the ice break; the radius tile's
                                        // scene object is assumed present here.
                                        if (layer == TileLayer.Top && normalTile.LayerCubeData[(int)layer].Type == CubeType.Cage)
                                        {
                                            SFXManager.inst.PlayIceBreak(t_normalTile.position.x, t_normalTile.position.y);
                                        }

                                        cube.InDirectDestroy();
                                    }
                                }
                            }
                        }

                        // Emptying both lists marks this sequence as finished for the check below.
                        sequence.TileList.Clear();
                        sequence.TileRaduisList.Clear();
                    }
                }


                // Chained bombs join the active list now, so the finish check below sees their
                // tiles and the next pass starts processing them.
                if (_newCrossBombList.Count > 0)
                {
                    ProcessBombList.AddRange(_newCrossBombList);
                }
            }

            // The blast is finished only when every sequence, including ones just chained, has an
            // empty TileList.
            bool isFinish = true;
            foreach (IBombSequence sequence in ProcessBombList)
            {

                if (sequence.TileList.Count > 0)
                {
                    isFinish = false;
                }
            }

            // Work remains, so both delay flags are raised and their counters zeroed, which paces
            // the next step.
            if (isFinish == false)
            {
                isDelayForBombSequence = true;
                currentBombSequenceCount = 0.0f;
                isDelayAfterDestroyPathLine = true;
                currentDelayCount = 0.0f;
            }
            else
            {
                // Finished: the delay counter and flag are reset, but isDelayAfterDestroyPathLine
                // is left as it is.
                currentDelayCount = 0.0f;
                isDelayForBombSequence = false;

                // Exemptions from scoring last for one blast only.
                TileNoneScoreList.Clear();

                // Fresh lists replace the old ones instead of clearing them, so any other
                // reference to the old lists keeps the finished contents.
                ProcessBombList = new List<IBombSequence>();
                _destroyTileList = new List<GenericBoardTileData>();
                // Restores the state saved before input was locked, ending the lock.
                CurrentState = PrevioustState;
            }

        }
    }


    //end of namespace
}
