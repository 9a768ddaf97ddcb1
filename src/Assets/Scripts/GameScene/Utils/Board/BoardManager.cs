/*
 * Core of BoardManager for the 9 by 9 board, read as boardData.TileList[y][x] with a tile's cube
 * in layer 1. LoadBoardData reads a board file and builds the tiles, and Update advances the delay
 * timers each frame. UpdateData ticks the time limit, moves and drops cubes and refreshes hints,
 * returning false while anything is settling. HitTest turns rays into PathList, the chain being
 * drawn, and ProcessDraw then previews bomb chains, consequence markers and cube highlights. After
 * play, ProcessFinalizeSequence sets off the remaining bombs one per call.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using GameScene.Data.Board;
using GameScene.Data.Board.Interface;
using GameScene.Data.GameObject.Cubes;
using GameScene.Data.GameObject.Obstacle;
using GameScene.Utils.GameObject;
using UnityEngine;
#endregion

namespace GameScene.Utils.Board
{
    public partial class BoardManager : MonoBehaviour
    {
        #region Variables

        #region Public

        public Transform[] TilePrefab;
        public Transform[] CubePrefab;
        public Transform[] ObstaclePrefab;
        public Transform[] PortalPrefab;
        public Transform LinePrefab;
        public Transform LineAnchorPrefab;
        public Transform ConsequencePrefab;

        public int Score;
        /// <summary>
        /// Remaining limit. UpdateData subtracts seconds from it in time attack, and the move bonus
        /// turns each unit left into a bomb. HitTest ignores input once it is 0 or less.
        /// </summary>
        public float GameConstraint;
        public int JellyCount;
        public int JellyMaxCount;
        public float TimeSpent;
        public int MoveUsed;

        /// <summary>
        /// Bomb chains keyed by board position. TempBombSequencePool holds the chains the current
        /// path would set off and is what ProcessConsequence marks. ProcessFinalizeSequence sets it
        /// to null.
        /// </summary>
        public Dictionary<Vector2, IBombSequence> BombSequencePool;
        public Dictionary<Vector2, IBombSequence> TempBombSequencePool;
        public List<IBombSequence> ProcessBombList;
        public Dictionary<Vector2, Transform> ConsequenceList;

        public List<int> GameTarget = new List<int>();

        public List<GenericBoardTileData> PathList { get; private set; }
        public List<GenericBoardTileData> TileDrawRadiantList { get; private set; }

        public List<GenericBoardTileData> TilePathBombSequenceList { get; private set; }

        //Bomb Sequence Variable
        public List<GenericBoardTileData> TileBlastList { get; private set; }

        public List<GenericBoardTileData> TilePathBombNoneSequenceList { get; private set; }

        public IBombSequence StartTileBlast { get; private set; }

        public List<GenericBoardTileData> TileNoneScoreList { get; private set; }

        public IBombSequence TempStartTileBlast { get; private set; }

        public List<GenericBoardTileData> AllBlastListForCheck { get; private set; }

        public BoardState PrevioustState { get; set; }
        public BoardState CurrentState { get; set; }

        #endregion

        #region Private

        /// <summary>
        /// Limits in seconds for the timers that Update advances. Once a timer reaches its limit,
        /// the matching delay flag is cleared.
        /// </summary>
        private const float MAXRESET_COUNT = 0.4f;
        private const float MAXRESET_CROSSCOUNT = 0.3f;
        private const float MAXRESET_HINTCOUNT = 5f;
        private const int MAXRESET_BOARDCOUNT = 20;
        private const float MAXRESET_BEACHBALLDROP = 1f;
        private const int BOMBSEQUENCE_NUMBER = 2;
        private const float MAXRESET_BOMBSEQUENCECOUNT = 0.05f;
        private const int MAX_CHOCOLATE_COUNT = 1;
        private const int MOVE_COMPENSATION_SCORE = 3000;

        /// <summary>
        /// Cell spacing is tileSize * shareScale = 70.4 scene units.
        /// </summary>
        private static float tileSize = 80f;
        private static float shareScale = 0.88f;

        private float currentDelayCount;
        private float currentDelayCrossCount;
        private float currentHintCount;
        private float currentBeachballCount;
        private float currentBombSequenceCount;
        private bool isDelayBeachBallDrop;
        private bool isDelayAfterDestroyPathLine;
        private bool isDelayAfterCrossCube;
        private bool isDelayAfterHint;
        private bool isFallToLeftSide;
        private bool isDelayForBombSequence;
        private BoardData boardData;
        private bool isInitTile;
        private bool isInitCube;
        private bool isInitObstacle;
        private Dictionary<int, int> cubeDropPointDictionary;
        private Dictionary<int, int> cubeButtomPointDictionary;
        private List<int> totalDropForEachColumn;
        private Vector2 lastPathtilePosition;

        private float offsetX;
        private float offsetY;
        private SpawnPool tilePool;

        /// <summary>
        /// Groups of connectable tiles found by FindBoardHint. ProcessDraw and UpdateData read it,
        /// so FindBoardHint must have filled it first.
        /// </summary>
        private List<List<NormalBoardTile>> hintList;
        private bool isUpdateHintLastMove;
        private bool isSpawnChocolate;
        private int chocolateMakerCount;
        private bool isAlreadyShowHint;
        private bool isProcessMoveCompensation;
        private bool isRemoveingCubeBooster;
        private bool isSwapingCubeBooster;
        private bool isShuffleBoardBooster;
        private bool isDestroyObstacleBooster;
        private bool isUsingBooster;
        private int currentObjective;
        private int cubeDestroy;
        private int NormalTileCount;
        private List<GenericCube> cubeAnimList;
        private Dictionary<Vector2, CubeType> ChangingCubeTypeList;
        private SpawnPool pathPool;
        private SpawnPool consequencePool;
        private List<GenericBoardTileData> _destroyTileList;
        private int _currentCubeType;
        /// <summary>
        /// Holds up to two board positions chosen for the swap booster.
        /// </summary>
        private List<Vector2> swapingCube = new List<Vector2>();
        #endregion

        #endregion

        #region Unity Method

        private void Start()
        {
        }

        private void Awake()
        {
            // Portal tables are reset before any board is built, because the tile factory
            // registers portals into them.
            PortalManager.InitPortalManager();

            PathList = new List<GenericBoardTileData>();
            TileDrawRadiantList = new List<GenericBoardTileData>();
            TilePathBombSequenceList = new List<GenericBoardTileData>();
            TilePathBombNoneSequenceList = new List<GenericBoardTileData>();
            TileNoneScoreList = new List<GenericBoardTileData>();
            cubeDropPointDictionary = new Dictionary<int, int>();
            cubeButtomPointDictionary = new Dictionary<int, int>();

            isDelayAfterDestroyPathLine = false;
            isSpawnChocolate = false;

            TileBlastList = new List<GenericBoardTileData>();
            cubeAnimList = new List<GenericCube>();

            BombSequencePool = new Dictionary<Vector2, IBombSequence>();
            TempBombSequencePool = new Dictionary<Vector2, IBombSequence>();
            ConsequenceList = new Dictionary<Vector2, Transform>();
            ProcessBombList = new List<IBombSequence>();

            AllBlastListForCheck = new List<GenericBoardTileData>();
            _destroyTileList = new List<GenericBoardTileData>();
            _currentCubeType = -1;

            CurrentState = BoardState.PlayState;
            PrevioustState = BoardState.PlayState;
        }

        #endregion

        #region Core Method

        /// <summary>
        /// Widens the bounding box of the used cells by one cell, with -1 meaning unset. Top takes
        /// the first y passed and is not changed after that, so cells must be scanned from the top
        /// row down. Left, right and bottom keep the extremes seen.
        /// </summary>
        private void ScanBoardBoundary(int x, int y)
        {
            if (x < leftBoundary || leftBoundary == -1)
                leftBoundary = x;
            if (topBoundary == -1)
                topBoundary = y;
            if (x > rightBoundary)
                rightBoundary = x;
            if (y > bottomBoundary)
                bottomBoundary = y;
        }

        /// <summary>
        /// Offsets the board so its used cells sit at the middle of the screen. Column and row 4
        /// are the middle of a 9-cell grid, so x moves by (4 - middle) cells and y by (middle - 4)
        /// cells. Example: left 1 and right 5 give a middle of 3, so x moves +70.4 units. The y
        /// base is half the screen height in scaled units minus 4.5 cells (316.8).
        /// </summary>
        private void CenterBoard(int topBoundary, int bottomBoundary, int leftBoundary, int rightBoundary)
        {
            float sizeX = (leftBoundary + rightBoundary) * 0.5f;
            float sizeY = (topBoundary + bottomBoundary) * 0.5f;

            offsetX = 0.5f;
            offsetY = (Screen.height / (2f * Main.APP_SCALE) - tileSize * 4.5f * shareScale);

            offsetX += (4f - sizeX) * (tileSize * shareScale);
            offsetY += (sizeY - 4f) * (tileSize * shareScale);
        }

        /// <summary>
        /// Path lengths at which ProcessDraw changes the highlight: 4 to 7 tiles wiggle, and 8 or
        /// more use the hint animation.
        /// </summary>
        private int NoOfCubeCombo = 4;
        private int NoOfCubeComboColorBomb = 8;

        private int leftBoundary = -1;
        private int rightBoundary = -1;
        private int topBoundary = -1;
        private int bottomBoundary = -1;

        #region Board Manager Message

        private List<MessageData> boardMessageData = new List<MessageData>();
        #endregion

        /// <summary>
        /// The board counts as ready once a board file has been loaded.
        /// </summary>
        public bool IsBoardReady()
        {
            return boardData != null;
        }

        /// <summary>
        /// Builds the scene tiles first. It then replaces the path and drop-point collections
        /// before InitialiseCubeDropPoint and InitialiseCubeButtomPoint fill them. Last, it resets
        /// bomb state and sets both states to PlayState.
        /// </summary>
        public void LoadBoardData(string boardName)
        {
            boardData = BoardDataFilesUtil.LoadBoardDataFromFile(boardName);
            GenerateBoardTranformInScene();

            PathList = new List<GenericBoardTileData>();
            TilePathBombSequenceList = new List<GenericBoardTileData>();
            TilePathBombNoneSequenceList = new List<GenericBoardTileData>();
            cubeDropPointDictionary = new Dictionary<int, int>();
            cubeButtomPointDictionary = new Dictionary<int, int>();

            InitialiseCubeDropPoint();
            InitialiseCubeButtomPoint();
            ReplaceBeachBall();
            DebugBoardData();

            isDelayAfterDestroyPathLine = false;
            currentDelayCount = 0f;

            TileBlastList = new List<GenericBoardTileData>();

            BombSequencePool = new Dictionary<Vector2, IBombSequence>();
            TempBombSequencePool = new Dictionary<Vector2, IBombSequence>();
            ProcessBombList = new List<IBombSequence>();
            AllBlastListForCheck = new List<GenericBoardTileData>();

            _destroyTileList = new List<GenericBoardTileData>();
            _currentCubeType = -1;

            CurrentState = BoardState.PlayState;
            PrevioustState = BoardState.PlayState;
        }

        private void Update()
        {
            // While tiles exist but cubes do not, cubes are generated and hints searched. A layout
            // with no possible move is reshuffled at once.
            if (isInitTile && !isInitCube)
            {
                GenerateAllCubeTranformInScene();

                FindBoardHint();

                if (hintList.Count == 0)
                {
                    StartCoroutine(ResetCubesInBoard());
                }
            }

            // Each timer counts up by the frame time and clears its flag once it reaches its
            // limit. A delay restarts only when its timer is set back to 0.
            if (currentDelayCount < MAXRESET_COUNT)
            {
                currentDelayCount += Time.deltaTime;
            }
            else
            {
                isDelayAfterDestroyPathLine = false;
            }

            if (currentDelayCrossCount < MAXRESET_CROSSCOUNT)
            {
                currentDelayCrossCount += Time.deltaTime;
            }
            else
            {
                isDelayAfterCrossCube = false;
            }

            if (currentHintCount < MAXRESET_HINTCOUNT)
            {
                currentHintCount += Time.deltaTime;
            }
            else
            {
                isDelayAfterHint = false;
            }

            if (currentBeachballCount < MAXRESET_BEACHBALLDROP)
                currentBeachballCount += Time.deltaTime;
            else
                isDelayBeachBallDrop = false;

            // During the 0.05 s bomb sequence window, the path-line delay is kept armed with its
            // timer held at 0. That delay therefore ends 0.4 s after the window closes.
            if (currentBombSequenceCount < MAXRESET_BOMBSEQUENCECOUNT)
            {
                currentBombSequenceCount += Time.deltaTime;
                isDelayAfterDestroyPathLine = true;
                currentDelayCount = 0f;
            }
            else
            {
                isDelayForBombSequence = false;
            }
        }

        /// <summary>
        /// Runs one board step and returns false while the board is busy. It is busy during a
        /// path-line or beach ball delay, a cross-cube delay, while cubes move, or while a bomb
        /// sequence is pending. It returns true before cubes exist, and after the hint logic has
        /// run.
        /// </summary>
        public bool UpdateData()
        {
            if (isInitCube)
            {
                bool isMoving = CheckAllCubeIsMoving();

                // In time attack outside tutorials, the clock runs whenever freeze time is off.
                // With freeze time on, it runs only while a delay is active, cubes are moving or a
                // path is being drawn.
                if (!GameSceeneManager.OnTutorial && Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.TimeAttack && GameConstraint > 0f)
                    if(!Main.inst.userInfo.freezeTime || isDelayForBombSequence || isDelayAfterDestroyPathLine || isDelayBeachBallDrop || isDelayAfterCrossCube || isMoving || PathList.Count > 0)
                    {
                        GameConstraint -= Time.deltaTime;
                        TimeSpent += Time.deltaTime;
                    }

                UpdateMoveMent();
                ProcessBoardManagerMessage();

                if (!isDelayAfterDestroyPathLine && !isDelayBeachBallDrop)
                {
                    DropCubeFromPoolToBoard();
                    if (!isDelayAfterCrossCube)
                    {
                        ScanBoardForCrossTile();

                        if (isMoving)
                            return false;

                        if (isDelayForBombSequence)
                            return false;

                        // Hints are recomputed only after a change has cleared
                        // isUpdateHintLastMove. If play state has no possible move, obstacles are
                        // told to reset and the cubes are reshuffled.
                        if (!isUpdateHintLastMove)
                        {
                            if (CurrentState == BoardState.PlayState)
                                ProcessSpawnCreep();

                            FindBoardHint();

                            if (CurrentState == BoardState.PlayState && hintList.Count == 0)
                            {
                                var eventMessage = new MessageData { To = (int)Call.ObstacleManager, From = (int)Call.ObstacleManager, EventType = (int)EVENT_MANAGER_MESSAGE.RESET_ALLCUBE };
                                SceneManager.inst.PushMessageData(eventMessage);
                                StartCoroutine(ResetCubesInBoard());
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }

                // Drawing a path hides any shown hint and restarts the 5 s idle timer. After 5 s
                // without a path, a hint is shown once.
                if (PathList.Count > 0)
                {
                    if (isAlreadyShowHint)
                    {
                        ResetShowHint();
                    }
                    currentHintCount = 0f;
                    isDelayAfterHint = true;
                    isAlreadyShowHint = false;
                }
                else if (!isDelayAfterHint && !isAlreadyShowHint)
                {
                    ShowHint();
                }
            }

            return true;
        }

        /// <summary>
        /// Checks if the colliders got clicked.
        /// </summary>
        /// <returns>True if a tile collider was hit, false if not.</returns>
        public bool HitTest(Vector2 touch, Ray ray)
        {
            // Checks every tile whose collider bounds the ray crosses. A new tile that
            // CheckAddTileDataToTilePath accepts is appended and drawn. Touching an earlier path
            // tile other than the last one cuts the path back to it. Otherwise FindDirectLink
            // tries to join the last path tile to this one. A tutorial rejection returns false at
            // once and leaves the remaining tiles unchecked.
            bool hit = false;

            if (boardData != null && GameConstraint > 0f)
            {
                foreach (var tileDataList in boardData.TileList)
                {
                    foreach (var boardTileData in tileDataList)
                    {
                        if (boardTileData.TileSceneObject != null)
                        {
                            Bounds b = boardTileData.TileSceneObject.collider.bounds;
                            if (b.IntersectRay(ray))
                            {
                                hit = true;

                                // In remove or swap booster mode, each touch starts a new
                                // selection.
                                if (isRemoveingCubeBooster || isSwapingCubeBooster)
                                    ResetPathTileList();

                                if (!TutorialManager.inst.IsInputValid("Level" + Main.inst.currentLevelData.id + "GamePlay", boardTileData.TileName))
                                    return false;

                                if (!PathList.Contains(boardTileData) && CheckAddTileDataToTilePath(boardTileData))
                                {
                                    Debug.LogWarning("Current CubeType :" + boardTileData.LayerCubeData[1].Type);
                                    PathList.Add(boardTileData);
                                    ProcessDraw();
                                    // lastPathtilePosition keeps the tile just added from being
                                    // trimmed while the touch stays on it.
                                    lastPathtilePosition = boardTileData.PositionInBoard;
                                }
                                else if (lastPathtilePosition != boardTileData.PositionInBoard && PathList.Contains(boardTileData))
                                {
                                    AudioManager.inst.PlayBoardSfx(BOARD_SFX.POP_REMOVE, 0f);
                                    TrimTilePathAt(boardTileData);
                                }
                                else if(PathList.Count > 0)
                                {
                                    FindDirectLink(PathList[PathList.Count - 1], boardTileData);
                                }

                                GenerateConnectionLine();
                            }
                        }
                    }
                }
            }

            return hit;
        }

        /// <summary>
        /// Refreshes what the drawn path will do. With two or more tiles, or in remove booster
        /// mode, it resets changed cubes and checks radiance combines for each path tile that has a
        /// cube and is not in TileDrawRadiantList. Unless a bomb pair combine is active, it also
        /// checks the chain the bomb on that tile would set off. A two-tile path that forms a
        /// combine is resolved as a combined bomb. Consequence markers and cube highlights follow.
        /// </summary>
        public void ProcessDraw()
        {
            if (PathList.Count >= 2 || isRemoveingCubeBooster)
            {
                ResetChangingCube();
                foreach (var pathData in PathList)
                {
                    if (TileDrawRadiantList.Contains(pathData))
                        continue;

                    if (pathData is NormalBoardTile)
                    {
                        GenericCube cube = pathData.LayerCubeData[1];
                        if (cube == null)
                            continue;

                        CheckRadianceCombineCube(pathData as NormalBoardTile);

                        if (!IsCombineBomb() && CheckIsBombInside(pathData as NormalBoardTile))
                            CheckBombCubeSequence(pathData as NormalBoardTile, -1);
                    }
                }

                if (PathList.Count == 2 && IsCombineBomb())
                    ProcessCombineBomb();
            }

            if (!isSwapingCubeBooster)
                ProcessConsequence();

            if (PathList.Count > 0)
            {
                List<GenericCube> listOfCubeList = new List<GenericCube>(CubeManager.inst.cubeList);

                int starter = 0;
                // Leading color bombs are skipped so the highlight follows the first ordinary
                // cube, but the last tile is always kept. For [color bomb, apple], starter is 1.
                while (PathList[starter].LayerCubeData[1].Type == CubeType.ColorBomb && PathList.Count > starter + 1)
                    starter++;

                List<List<NormalBoardTile>> hintTile = new List<List<NormalBoardTile>>();

                foreach (var list in hintList)
                {
                    if (list.Contains(PathList[starter] as NormalBoardTile) && list.Contains(PathList[PathList.Count - 1] as NormalBoardTile))
                    {
                        hintTile.Add(list);
                    }
                }

                // If no known hint group contains both ends of the path, one is built from the
                // start tile.
                if (hintTile.Count == 0)
                    hintTile.Add(FindHintHelper(PathList[starter] as NormalBoardTile));

                ProcessTileCollider(hintTile);

                // Cubes in the chosen groups get ACTIVE_DRAW, and every other cube in the copied
                // CubeManager list gets ACTIVE_NODRAW. Removing from the copy means each cube gets
                // only one of the two states.
                foreach (var list in hintTile)
                {
                    if (list != null)
                        foreach (var tile in list)
                        {
                            if (listOfCubeList.Contains(tile.LayerCubeData[1]))
                            {
                                listOfCubeList.Remove(tile.LayerCubeData[1]);
                                CubeManager.inst.SetAnimState(ANIM_STATE.ACTIVE_DRAW, tile.LayerCubeData[1]);
                            }
                        }
                }

                foreach (var cube in listOfCubeList)
                {
                    CubeManager.inst.SetAnimState(ANIM_STATE.ACTIVE_NODRAW, cube);
                }

                // A 5-tile path uses WIGGLE_MORE, and a 9-tile path uses HINT.
                if (PathList.Count >= NoOfCubeCombo && PathList.Count < NoOfCubeComboColorBomb)
                {
                    foreach (NormalBoardTile tile in PathList)
                    {
                        CubeManager.inst.SetAnimState(ANIM_STATE.WIGGLE_MORE, tile.LayerCubeData[1]);
                    }
                }
                else if (PathList.Count >= NoOfCubeCombo)
                {
                    foreach (NormalBoardTile tile in PathList)
                    {
                        CubeManager.inst.SetAnimState(ANIM_STATE.HINT, tile.LayerCubeData[1]);
                    }
                }
            }
        }

        /// <summary>
        /// Puts one marker, at z = 20, on each normal tile that the pending bomb chains would hit.
        /// A position listed in several chains still gets only one marker. Markers are only added
        /// here and are all removed in one step.
        /// </summary>
        private void ProcessConsequence()
        {
            //Check Consequence
            if (consequencePool == null)
                consequencePool = PoolManager.Pools["ConsequencePool"];
            
            // A null preview pool outside swap mode removes every marker.
            if (TempBombSequencePool == null && !isSwapingCubeBooster)
            {
                consequencePool.DespawnAll();
                ConsequenceList.Clear();
                return;
            }

            // A two-tile path adds no markers unless it forms a bomb combine.
            if (PathList.Count == 2 && !IsCombineBomb())
                return;

            if (PathList.Count >= 2)
            {
                foreach (var bombSequence in TempBombSequencePool)
                {
                    foreach (var tileData in bombSequence.Value.TileList)
                    {
                        if (!(tileData is NormalBoardTile))
                            continue;

                        if (ConsequenceList.ContainsKey(tileData.PositionInBoard))
                            continue;

                        Transform consequence = consequencePool.Spawn(ConsequencePrefab, tileData.PositionInScene, Quaternion.identity);
                        Vector3 newPos = new Vector3(tileData.PositionInScene.x, tileData.PositionInScene.y, 20f);
                        consequence.localScale = Vector3.one;
                        consequence.localPosition = newPos;
                        ConsequenceList.Add(tileData.PositionInBoard, consequence);
                    }
                }
            }
        }

        /// <summary>
        /// Sets off bombs left on the board, one per call. It returns false while the move bonus
        /// runs or right after triggering a bomb. The scan goes column by column over rows 0 to 8
        /// and takes the first cube typed from AppleHBomb to ColorBomb. While earlier bombs are
        /// processing or the bomb delay is active, it scans nothing and returns true, as it does
        /// when no bomb is left.
        /// </summary>
        public bool ProcessFinalizeSequence()
        {
            if (isProcessMoveCompensation)
                return false;

            if (ProcessBombList.Count == 0 && !isDelayForBombSequence)
            {
                for (int x = 0; x < boardData.TileList[0].Count; x++)
                {
                    for (int y = 0; y <= 8; y++)
                    {
                        if (boardData.TileList[y][x] as NormalBoardTile != null)
                            if ((boardData.TileList[y][x] as NormalBoardTile).LayerCubeData[1] != null)
                                if ((boardData.TileList[y][x] as NormalBoardTile).LayerCubeData[1].Type >= CubeType.AppleHBomb && (boardData.TileList[y][x] as NormalBoardTile).LayerCubeData[1].Type <= CubeType.ColorBomb)
                                {
                                    // Clearing the preview pool makes ProcessConsequence remove
                                    // all markers.
                                    TempBombSequencePool = null;
                                    int cubeType = -1;
                                    if ((boardData.TileList[y][x] as NormalBoardTile).LayerCubeData[1].Type.ToString().ToLowerInvariant().Contains("colorbomb"))
                                        cubeType = GetSurroundCubeType(boardData.TileList[y][x].PositionInBoard);

                                    CheckBombCubeSequence(boardData.TileList[y][x] as NormalBoardTile, cubeType);

                                    DestroyBombInList(boardData.TileList[y][x].PositionInBoard);

                                    return false;
                                }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Runs the same scan as ProcessFinalizeSequence without triggering anything. It returns
        /// true, after deselecting all boosters in the GUI, when a bomb cube remains. It returns
        /// false when none remains or bombs are still processing.
        /// </summary>
        public bool CheckFinalizeSequence()
        {
            if (ProcessBombList.Count == 0 && !isDelayForBombSequence)
            {
                for (int x = 0; x < boardData.TileList[0].Count; x++)
                {
                    for (int y = 0; y <= 8; y++)
                    {
                        if (boardData.TileList[y][x] as NormalBoardTile != null)
                            if ((boardData.TileList[y][x] as NormalBoardTile).LayerCubeData[1] != null)
                                if ((boardData.TileList[y][x] as NormalBoardTile).LayerCubeData[1].Type >= CubeType.AppleHBomb && (boardData.TileList[y][x] as NormalBoardTile).LayerCubeData[1].Type <= CubeType.ColorBomb)
                                {
                                    GUIManager.inst.UnSelectAllBooster();

                                    return true;
                                }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Picks a color for a color bomb. Neighbours are tried top, right, left, bottom, and the
        /// first normal tile whose cube type is at or below MangoSurroundBomb gives its plain fruit
        /// type. The 0 and 8 bounds keep the lookups on the 9 by 9 grid.
        /// </summary>
        private int GetSurroundCubeType(Vector2 position)
        {
            int x_ = (int)position.x;
            int y_ = (int)position.y;

            Vector2 posBottom;
            Vector2 posTop;
            Vector2 posLeft;
            Vector2 posRight;
            
            if (y_ > 0)
            {
                posTop = new Vector2(x_, y_ - 1);
                if (boardData.TileList[(int)posTop.y][(int)posTop.x] != null && boardData.TileList[(int)posTop.y][(int)posTop.x] is NormalBoardTile)
                {
                    NormalBoardTile tile = (NormalBoardTile)boardData.TileList[(int)posTop.y][(int)posTop.x];
                    if (tile.LayerCubeData[1] != null && tile.LayerCubeData[1].Type <= CubeType.MangoSurroundBomb)
                        return (int)CubeManager.ChangeBombTypeToNormal(tile.LayerCubeData[1].Type);
                }
            }
            if (x_ < 8)
            {
                posRight = new Vector2(x_ + 1, y_);
                if (boardData.TileList[(int)posRight.y][(int)posRight.x] != null && boardData.TileList[(int)posRight.y][(int)posRight.x] is NormalBoardTile)
                {
                    NormalBoardTile tile = (NormalBoardTile)boardData.TileList[(int)posRight.y][(int)posRight.x];
                    if (tile.LayerCubeData[1] != null && tile.LayerCubeData[1].Type <= CubeType.MangoSurroundBomb)
                        return (int)CubeManager.ChangeBombTypeToNormal(tile.LayerCubeData[1].Type);
                }
            }
            if (x_ > 0)
            {
                posLeft = new Vector2(x_ - 1, y_);
                if (boardData.TileList[(int)posLeft.y][(int)posLeft.x] != null && boardData.TileList[(int)posLeft.y][(int)posLeft.x] is NormalBoardTile)
                {
                    NormalBoardTile tile = (NormalBoardTile)boardData.TileList[(int)posLeft.y][(int)posLeft.x];
                    if (tile.LayerCubeData[1] != null && tile.LayerCubeData[1].Type <= CubeType.MangoSurroundBomb)
                        return (int)CubeManager.ChangeBombTypeToNormal(tile.LayerCubeData[1].Type);
                }
            }
            if (y_ < 8)
            {
                posBottom = new Vector2(x_, y_ + 1);
                if (boardData.TileList[(int)posBottom.y][(int)posBottom.x] != null && boardData.TileList[(int)posBottom.y][(int)posBottom.x] is NormalBoardTile)
                {
                    NormalBoardTile tile = (NormalBoardTile)boardData.TileList[(int)posBottom.y][(int)posBottom.x];
                    if (tile.LayerCubeData[1] != null && tile.LayerCubeData[1].Type <= CubeType.MangoSurroundBomb)
                        return (int)CubeManager.ChangeBombTypeToNormal(tile.LayerCubeData[1].Type);
                }
            }

            // With no usable neighbour, a random type from 0 to 6 is returned after reseeding from
            // the current UTC second.
            UnityEngine.Random.seed = DateTime.UtcNow.Second;
            var cubeType = UnityEngine.Random.Range(0, 7);

            return cubeType;
        }

        /// <summary>
        /// Returns the type of the first path cube that is a plain fruit from Apple to Mango, or a
        /// bomb that converts to one. An empty path, or one without such a cube, gives -1.
        /// </summary>
        private int CheckCubeTypeInPathList()
        {
            for (int i = 0; i < PathList.Count; i++)
            {
                if (PathList[i].LayerCubeData[1] != null)
                {
                    GenericCube cube = PathList[i].LayerCubeData[1];
                    if (cube.Type >= CubeType.Apple && cube.Type <= CubeType.Mango)
                        return (int)cube.Type;
                    else
                    {
                        CubeType cubeType = CubeManager.ChangeBombTypeToNormal(cube.Type);
                        if (cubeType >= CubeType.Apple && cubeType <= CubeType.Mango)
                            return (int)cubeType;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Appends Count + 1 and recurses until the list holds at least 5 entries. Null gives [1,
        /// 2, 3, 4, 5], and a list that already holds 5 or more gets exactly one more entry.
        /// </summary>
        private List<int> CountUpToFive(List<int> numbers)
        {
            if (numbers == null)
                numbers = new List<int>();

            numbers.Add(numbers.Count + 1);

            if (numbers.Count < 5)
                return CountUpToFive(numbers);
            else
                return numbers;
        }

        /// <summary>
        /// Detects bombs by the lower-case enum name, so any type whose name contains surroundbomb,
        /// hbomb, vbomb or colorbomb counts. An empty tile gives false.
        /// </summary>
        private bool CheckIsBombInside(NormalBoardTile tile)
        {
            if (tile.LayerCubeData[1] != null)
            {
                GenericCube cube = tile.LayerCubeData[1];
                string typeName = cube.Type.ToString().ToLowerInvariant();
                if (typeName.Contains("surroundbomb") || typeName.Contains("hbomb") || typeName.Contains("vbomb") || typeName.Contains("colorbomb"))
                    return true;
            }

            return false;
        }
        #endregion
    }
}
