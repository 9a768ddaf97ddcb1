/*
 * Drives one play session of a level. Awake binds the GUIManager and BoardManager children and
 * resets static flags, Start places the level background, and Init loads the board and, after an
 * optional brief tutorial, runs a coroutine that shows the brief popup and starts the game
 * booster. Each frame, while running and once the board reports an update, Update checks the
 * objective and remaining constraint, runs the bonus finalize sequence with timed delays, and ends
 * the game by posting a message to itself. MessageReciever handles that and other messages for
 * this manager. Input passes through tutorial, popups, GUI and board, in that order.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameScene.Utils.Board;

namespace GameScene
{
    /// <summary>
    /// Static members expose this scene's board values and flags to other code without a reference;
    /// they hold meaningful values only after Awake has run.
    /// </summary>
    public class GameSceeneManager : BaseScene
    {
        public const int GAMESCENEMANAGER_QUIT = 0;

        //======== Inspector parameters ==============
        public Transform[] BackgroundPrefabs; //inspector
        //======== Public field ==============
        public static GUIManager mGUIManager = null;
        /// <summary>
        /// Assigned in Awake. Every static score, target and constraint property below reads
        /// through it, so they fail if read before then.
        /// </summary>
        public static BoardManager boardManager;
        //======== Private field ==============
        private bool GUIShowing = false;

        /// <summary>
        /// Seconds spent pausing on the bonus popup before the finalize sequence runs. It also
        /// works as a flag, because the bonus popup is spawned only while this is still 0.
        /// </summary>
        public float FinalDelay = 0;
        /// <summary>
        /// Seconds waited after the finalize sequence finishes before EndGame is called; it is
        /// compared with GameConfig.inst.EndGameDelay.
        /// </summary>
        public float EndGameDelay = 0;
        public static GameSceeneManager inst;

        public static bool OnTutorial = false; //global var

        public List<MessageData> MessageList { get; set; }

        public GameSceeneManager()
        {
            // Stores this object in the static inst so other code can reach the most recently
            // constructed manager.
            inst = this;
        }

        /// <summary>
        /// Gets the current game score.
        /// </summary>
        /// <value>
        /// The current game score.
        /// </value>
        public static int Score
        {
            get { return boardManager.Score; }
        }

        /// <summary>
        /// Gets the current game hi score.
        /// </summary>
        /// <value>
        /// The current game hi score.
        /// </value>
        public static int CurrentHiScore { get; private set; }

        /// <summary>
        /// Gets the game target.
        /// </summary>
        /// <value>
        /// The game target.
        /// </value>
        public static List<int> GameTarget
        {
            get { return boardManager.GameTarget; }
        }

        public static int JellyCount
        {
            get { return boardManager.JellyCount; }
        }

        public static int JellyMaxCount
        {
            get { return boardManager.JellyMaxCount; }
        }

        public static float GameConstraint
        {
            get { return boardManager.GameConstraint; }
        }

        public LevelData CurrentLevelData { get; private set; }
        public string LevelName { get; private set; }

        public static bool IsRunning { get; private set; }


        /// <summary>
        /// Overrided Start method
        /// </summary>
        public override void Start()
        {
            base.Start();

            // First throws InvalidOperationException when no prefab's name equals the level's
            // backgroundName.
            Transform background = BackgroundPrefabs.First(m => m.name == Main.inst.currentLevelData.backgroundName);
            // Centers the background on screen in scene units by dividing by APP_SCALE. For
            // example, a 640 by 960 screen with APP_SCALE 2 gives (160, 240, 46).
            Vector3 pos = new Vector3(Screen.width / 2 / Main.APP_SCALE, Screen.height / 2 / Main.APP_SCALE, 46f); 
            Transform ins = Instantiate(background) as Transform;
            ins.transform.parent = this.transform;
            ins.transform.position = pos;
            ins.transform.localScale = new Vector3(1f,1.109f,1f);
        }

        public override void Init()
        {
            // Clears in-game boosters from a previous session before the new level loads.
            BoosterManager.inst.RemoveAllInGameBooster();
            LoadLevel();
            // The brief tutorial is attempted only when tutorials are forced or the player has no
            // star on this level yet.
            if (TutorialManager.IsAlwaysShow || Main.inst.userInfo.GetLevelStar(Main.inst.currentLevelData) == 0)
            {
                // When StartTutorial returns false, the brief is finished here directly. When it
                // returns true, FinishBriefTutorial is left to the callback, so the board flow
                // starts once either way.
                if (!TutorialManager.inst.StartTutorial("Level" + CurrentLevelData.id + "Brief", () => FinishBriefTutorial()))
                {
                    this.FinishBriefTutorial();
                }
            }
            else
            {
                this.FinishBriefTutorial();
            }
        }

        public void FinishBriefTutorial()
        {
            StartCoroutine(FlyBoard(true));
        }

        public void SetShowGUI(bool show)
        {
            // Showing is skipped when the GUI is already shown and uses a 0.5 second delay. Hiding
            // always runs with no delay, so repeated hide calls replay the out animations.
            if (show && !GUIShowing)
            {
                GUIShowing = true;
                StartCoroutine(SetShowGUI(true, 0.5f));
            }
            else if (!show)
            {
                GUIShowing = false;
                StartCoroutine(SetShowGUI(false, 0f));
            }
        }

        public IEnumerator SetShowGUI(bool show, float delay)
        {
            // Waits the given delay, then plays the matching In or Out animations on the top bar,
            // the bottom bar and the GameScreenElements child.
            yield return new WaitForSeconds(delay);
            if (show)
            {
                mGUIManager.topGUI.animation.Play("BARtop-In");
                mGUIManager.bottomGUI.animation.Play("BARbottom-In");
                transform.FindChild("GameScreenElements").animation.Play("BARRight-In");
            }
            else
            {
                mGUIManager.topGUI.animation.Play("BARtop-Out");
                mGUIManager.bottomGUI.animation.Play("BARbottom-Out");
                transform.FindChild("GameScreenElements").animation.Play("BARRight-Out");
            }
        }

        /// <summary>
        /// Waits 0.5 seconds, shows the brief popup, waits 2.5 seconds more, then starts the
        /// board's game booster, 3 seconds in total after the brief step.
        /// </summary>
        private IEnumerator FlyBoard(bool flyIn)
        {
            yield return new WaitForSeconds(0.5f);
            PopupManager.inst.SpawnPopup(POPUP_TYPE.BRIEF_MSG);
            yield return new WaitForSeconds(2.5f);
            boardManager.StartGameBooster();
        }

        public bool LoadLevel()
        {
            // Returns false and leaves the board untouched when Main has no current level.
            CurrentLevelData = Main.inst.currentLevelData;
            if (CurrentLevelData != null)
            {
                // The board layout loads first, then GameConstraint is set from objConfig. Update
                // treats the constraint as spent once it reaches 0 or below.
                boardManager.LoadBoardData(CurrentLevelData.boardName);
                boardManager.GameConstraint = CurrentLevelData.objConfig;
                // Adds one zero counter per target number so that GameTarget[i] lines up with
                // targetNumber[i] in WinConditionChecker; targets [5, 3] add [0, 0]. Other
                // objectives add no counters.
                if (Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.DropToBottom ||
                    Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.DestroyCube)
                {
                    foreach (int t in Main.inst.currentLevelData.targetNumber)
                    {
                        boardManager.GameTarget.Add(0);
                    }
                }
                return true;
            }
            return false;
        }

        public override void Destroy()
        {
            // Scene teardown only releases the board's pool.
            boardManager.DestroyPool();
        }

        private void Awake()
        {
            // Multi-touch is turned off so that only one touch drives the tile path.
            Input.multiTouchEnabled = false;
            // Both children are looked up by name. If either is missing, GetComponent is called on
            // null and Awake throws.
            mGUIManager = transform.FindChild("GUIManager").GetComponent<GUIManager>();
            boardManager = transform.FindChild("GameScreenElements").GetComponent<BoardManager>();
            // Static flags outlive the scene, so they are reset each time the scene wakes.
            IsRunning = false;
            OnTutorial = false;

            // Board symbol data is initialized here, before Init loads any board.
            BoardSymbolUtil.InitialBoardSymbolData();

            // The stored hi score is read once for the current level id and cached for the
            // session.
            CurrentHiScore = Main.inst.userInfo.GetLevelHiscore(Main.inst.userInfo.levelId);
        }

        public void StartGame()
        {
            // Uses the same tutorial rule as Init. The gameplay tutorial's callback resumes the
            // game; without a tutorial the game resumes at once.
            if (TutorialManager.IsAlwaysShow || Main.inst.userInfo.GetLevelStar(Main.inst.currentLevelData) == 0)
            {
                TutorialManager.inst.StartTutorial("Level" + CurrentLevelData.id + "GamePlay", () => this.Resume());
            }
            else
            {
                this.Resume();
            }
            // IsRunning becomes true right away, even while the gameplay tutorial is still
            // showing.
            IsRunning = true;
        }

        public void Pause()
        {
            IsRunning = false;
        }

        public void Reset()
        {

        }

        public void Resume()
        {
            // Clears OnTutorial and lets Update's end-game checks and board input run again.
            OnTutorial = false;
            IsRunning = true;
        }

        public void Update()
        {
            // End-game checks run only while running and after UpdateData returns true. Every
            // return below also skips ProcessInput for that frame.
            if (IsRunning && boardManager.UpdateData())
            {
                #region GameConstraint = 0
                // The constraint is spent, so this block chooses between the bonus sequence,
                // waiting and ending.
                if (boardManager.GameConstraint <= 0)
                {
                    // On score levels, a bonus finalize sequence runs when CheckFinalizeSequence
                    // allows it; otherwise the game just waits out EndGameDelay and ends.
                    if (Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.ReachScore)
                    {
                        // PROCESS NORMAL CUBE BONUS
                        if (boardManager.CheckFinalizeSequence())
                        {
                            // Both current and previous board state become FinalizeState. With
                            // CurrentState no longer PlayState, ProcessInput stops sending board
                            // hits.
                            boardManager.CurrentState = BoardManager.BoardState.FinalizeState;
                            boardManager.PrevioustState = BoardManager.BoardState.FinalizeState;
                            // The bonus popup spawns on the first frame only. After that
                            // FinalDelay is above 0 and grows until it reaches 1 second, about 60
                            // frames at 60 fps.
                            if (this.FinalDelay == 0)
                            {
                                //play Final sq widget (With 3d Animation)
                                PopupManager.inst.SpawnPopup(POPUP_TYPE.BONUS);
                            }
                            if (this.FinalDelay < 1f)
                            {
                                this.FinalDelay += Time.deltaTime;
                                return;
                            }
                            else
                            {
                                // ProcessFinalizeSequence is called every frame until it returns
                                // true. While it returns false, control falls through to the check
                                // at the end of Update, which is always false on score levels.
                                if (boardManager.ProcessFinalizeSequence())
                                {
                                    if (EndGameDelay < GameConfig.inst.EndGameDelay)
                                    {
                                        EndGameDelay += Time.deltaTime;
                                        return;
                                    }
                                    else
                                    {
                                        // For score levels WinConditionChecker(false) is itself
                                        // score > scoreTarget[0], so a win needs a score strictly
                                        // above the first target; a score of 1000 against a target
                                        // of 1000 loses.
                                        EndGame((WinConditionChecker(false) && boardManager.Score > Main.inst.currentLevelData.scoreTarget[0]) ? true : false);
                                        return;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // This is a score level with no finalize sequence allowed: wait out
                            // EndGameDelay, then end with the same score test.
                            if (EndGameDelay < GameConfig.inst.EndGameDelay)
                            {
                                EndGameDelay += Time.deltaTime;
                                return;
                            }
                            else
                            {
                                EndGame((WinConditionChecker(false) && boardManager.Score > Main.inst.currentLevelData.scoreTarget[0]) ? true : false);
                                return;
                            }
                        }
                    }
                    else if (WinConditionChecker(true))
                    {
                        //not tick constraint == FinalizeSequence == normal cube bonus
                        if (boardManager.ProcessFinalizeSequence())
                        {
                            // Reached when an objective other than score is met and
                            // ProcessFinalizeSequence has returned true. While it returns false,
                            // control falls through to the objective-met block below in the same
                            // frame.
                            if (EndGameDelay < GameConfig.inst.EndGameDelay)
                            {
                                EndGameDelay += Time.deltaTime;
                                return;
                            }
                            else
                            {
                                // For these objectives WinConditionChecker(false) equals
                                // WinConditionChecker(true), so the result also needs score >
                                // scoreTarget[0]. A met objective with 900 points against a target
                                // of 1000 still loses.
                                EndGame((WinConditionChecker(false) && boardManager.Score > Main.inst.currentLevelData.scoreTarget[0]) ? true : false);
                                return;
                            }

                        }
                    }
                    else
                    {
                        // The objective is not met and the constraint is spent. Both checker calls
                        // are false here, so the wait always ends in a loss, and the frame returns
                        // either way.
                        if (EndGameDelay < GameConfig.inst.EndGameDelay)
                        {
                            EndGameDelay += Time.deltaTime;
                        }
                        else
                        {
                            EndGame((WinConditionChecker(false) && boardManager.Score > Main.inst.currentLevelData.scoreTarget[0]) ? true : false);
                        }
                        return;
                    }
                }
                #endregion

                // Reached with constraint left or after a fall-through. WinConditionChecker(true)
                // is always false on score levels, so this block only covers the gel,
                // drop-to-bottom and destroy-cube objectives.
                if (WinConditionChecker(true))
                {
                    // With constraint left, the bonus path is always taken; with none left, it
                    // needs CheckFinalizeSequence.
                    if (boardManager.CheckFinalizeSequence() || boardManager.GameConstraint > 0) // cube bonus only
                    {
                        boardManager.CurrentState = BoardManager.BoardState.FinalizeState;
                        boardManager.PrevioustState = BoardManager.BoardState.FinalizeState;
                        if (this.FinalDelay == 0)
                        {
                            PopupManager.inst.SpawnPopup(POPUP_TYPE.BONUS);
                        }
                        if (this.FinalDelay < 1f)
                        {
                            this.FinalDelay += Time.deltaTime;
                            return;
                        }
                        else
                        {
                            if (boardManager.ProcessFinalizeSequence())
                            {
                                // While constraint remains, ProcessMoveCompensation runs each
                                // frame and the frame ends while it returns true. The end-game
                                // delay starts counting only after it returns false.
                                if (boardManager.GameConstraint > 0)
                                {
                                    if (boardManager.ProcessMoveCompensation()) { return; }
                                }
                                if (EndGameDelay < GameConfig.inst.EndGameDelay)
                                {
                                    EndGameDelay += Time.deltaTime;
                                    return;
                                }
                                else
                                {
                                    // The objective is already met here, so a win only needs score
                                    // > scoreTarget[0]. This branch does not return, so
                                    // ProcessInput still runs this frame.
                                    EndGame((boardManager.Score > Main.inst.currentLevelData.scoreTarget[0]) ? true : false);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reached only when the constraint is spent and no finalize sequence is
                        // allowed: wait, then end on the score test alone.
                        if (EndGameDelay < GameConfig.inst.EndGameDelay)
                        {
                            EndGameDelay += Time.deltaTime;
                            return;
                        }
                        else
                        {
                            EndGame((boardManager.Score > Main.inst.currentLevelData.scoreTarget[0]) ? true : false);
                        }
                    }
                }
            }
            // Runs only on frames where no branch above returned.
            ProcessInput();
        }

        public override bool ProcessInput(bool pressed, bool hold, bool released, Vector2 inputPosition, int fingerId)
        {
            // Input passes in order to the tutorial, which may consume it and return true, then to
            // popups, whose result is ignored. GUI and board come last, and only while running,
            // with the board ready and in PlayState.
            Ray ray = GetRay(inputPosition);

            //==== Tutorial Manager in progress
            if (TutorialManager.inst.ProcessInput(pressed, hold, released, ray)) { return true; }

            //==== Normal process
            PopupManager.inst.ProcessInput(pressed, hold, released, ray);

            // Check if board is ready for input
            if (IsRunning && boardManager.IsBoardReady() && boardManager.CurrentState == BoardManager.BoardState.PlayState)
            {
                // A GUI hit consumes the input before any board hit test.
                if (mGUIManager.ProcessInput(pressed, hold, released, ray)) { return true; }

                // Hold extends the path only after a press landed on a tile. Press and hold are
                // both ignored once the objective is met.
                if (hold && boardManager != null && !WinConditionChecker(true) && pressedTile)
                {
                    boardManager.HitTest(inputPosition, ray);
                }

                // A press starts a drag only when no drag is active, and only if the hit test
                // reports a tile.
                if (pressed && !pressedTile && boardManager != null && !WinConditionChecker(true))
                {
                    //// SOUND START HERE
                    pressedTile = boardManager.HitTest(inputPosition, ray);
                }

                // Destroy cube colour when match it start 3 cubes
                if (released && pressedTile)
                {
                    // Release ends the drag: cubes along the path are destroyed and the flag is
                    // cleared. The flag stays set until a release arrives while the board accepts
                    // input.
                    boardManager.DestroyCubeInPathLine();
                    pressedTile = false;
                }
            }
            return false;
        }

        /// <summary>
        /// True between a press that hit a tile and the release that ends that drag.
        /// </summary>
        public bool pressedTile = false;

        public override bool MessageReciever(MessageData data)
        {
            // Only messages addressed to this manager are handled. They return true even for
            // unknown event types; any other message returns false.
            if (data.To == MessageDefinition.GAMESCENE_MANAGER)// 1==sender, this==reciver ==> wait for reciver process data
            {
                switch (data.EventType)
                {
                    case (int)GameSceeneEventDefinition.DefineType.GAMESCENE_OPTION:
                        {
                            // Options pause the game and ask the popup manager, through the scene
                            // message queue, to push the option popup.
                            this.Pause();
                            MessageData message = new MessageData()
                            {
                                To = MessageDefinition.POPUP_MANAGER,
                                From = MessageDefinition.GAMESCENE_MANAGER,
                                EventType = (int)PopupManagerEventDefinition.DefineType.PUSH_POPUP
                            };
                            message.Data.Add(POPUP_TYPE.OPTION);
                            SceneManager.inst.PushMessageData(message);
                            break;
                        }
                    case (int)GameSceeneEventDefinition.DefineType.OUTOFMOVE:
                        {
                            // Out of moves plays the no-move GUI effect and pauses; no win or loss
                            // is decided here.
                            mGUIManager.PlayNoMove();
                            this.Pause();
                            break;
                        }
                    case (int)GameSceeneEventDefinition.DefineType.LEVELRESULT_RETRY:
                        {
                            // Retry restarts through StartGame, which may show the gameplay
                            // tutorial again.
                            this.StartGame();
                            break;
                        }
                    case (int)GameSceeneEventDefinition.DefineType.RESUME_GAME:
                        {
                            this.Resume();
                            break;
                        }
                    case (int)GameSceeneEventDefinition.DefineType.ENDGAME_WIN: //dataSavedInfo update in userinfo manager
                        {
                            // On a win, the game pauses, logs analytics, saves the hi score,
                            // unlocks progress, adds one ticket, saves, and shows the debrief
                            // popup with Win.
                            this.Pause();
                            FlurryWinEvents();
                            Main.inst.userInfo.SetLevelHiscore(Main.inst.userInfo.levelId, boardManager.Score);

                            BorderLevel borderLevel = LevelDataManager.GetChapterBorder(Main.inst.userInfo.levelId);
                            // Chapter unlocks are stored under chapter number plus 10000, so
                            // chapter 3 uses key 10003. On the chapter's passport-needing border
                            // level that key is unlocked first; otherwise the next level is
                            // unlocked if still locked. Either path sets isPassLevel and logs the
                            // first-success event.
                            if (borderLevel.level == Main.inst.userInfo.levelId && borderLevel.passportNeeded && !Main.inst.userInfo.GetLevelUnlocked(LevelDataManager.GetCurrentChapterNo(Main.inst.userInfo.levelId) + 10000))
                            {
                                Main.inst.userInfo.SetLevelUnlocked(LevelDataManager.GetCurrentChapterNo(Main.inst.userInfo.levelId) + 10000, true);
                                Main.inst.userInfo.isPassLevel = true;

                                FlurryCustomEventManager.inst.LogSuccessFirstEvent();
                            }
                            else if (!Main.inst.userInfo.GetLevelUnlocked(Main.inst.userInfo.levelId + 1))
                            {
                                Main.inst.userInfo.SetLevelUnlocked(Main.inst.userInfo.levelId + 1, true);
                                Main.inst.userInfo.isPassLevel = true;

                                FlurryCustomEventManager.inst.LogSuccessFirstEvent();
                            }

                            // A ticket is added on every win, including replays of levels already
                            // cleared.
                            Main.inst.userInfo.ticket += 1;
                            UserInfoManager.Save();
                            PopupManager.inst.SpawnPopup(POPUP_TYPE.DEBRIEF, "Win");
                            break;
                        }
                    case (int)GameSceeneEventDefinition.DefineType.ENDGAME_LOSE:
                        {
                            this.Pause();
                            //Sent a message to popup game score information board
                            string conditionType = (Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.MoveCount) ? "Move" : "Time";
                            // The lose popup gets Move for move-count levels and Time for any
                            // other constraint. Its type is picked from the target count and the
                            // jelly maximum.
                            PopupManager.inst.SpawnSpecialPopup(FailConfirmPopup.GetMatchedPopupType(GameTarget.Count, JellyMaxCount), conditionType, null);
                            break;
                        }
                }
                return true;
            }
            return false;
        }

        private void ResetPathList()
        {

        }

        private void EndGame(bool win)
        {
            // The game is not ended directly. A win or lose message addressed to this manager is
            // queued, and MessageReciever pauses and shows the result when the message arrives.
            MessageData message = new MessageData() { To = MessageDefinition.GAMESCENE_MANAGER, From = MessageDefinition.GAMESCENE_MANAGER, EventType = win ? (int)GameSceeneEventDefinition.DefineType.ENDGAME_WIN : (int)GameSceeneEventDefinition.DefineType.ENDGAME_LOSE };
            SceneManager.inst.PushMessageData(message);
        }


        /// <summary>
        /// Check Win condition is win or not.
        /// </summary>
        /// <param name='toEndGame'>
        /// set true, check win condition after finalize should be executed.
        /// </param>
        private bool WinConditionChecker(bool toEndGame)
        {
            // toEndGame false changes only score levels, which then win on a score strictly above
            // the first target. With true, score levels fall through to return false.
            if (!toEndGame && Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.ReachScore)
            {
                return boardManager.Score > Main.inst.currentLevelData.scoreTarget[0];
            }

            if (Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.DestroyGel)
            {
                // Gel levels are won when no jelly is left.
                return boardManager.JellyCount <= 0;
            }
            else if (Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.DropToBottom ||
                     Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.DestroyCube)
            {
                bool success = true;
                // Every counter must reach its target, and the loop checks them all without
                // stopping early. Targets [5, 3] with progress [5, 2] fail, and an empty
                // GameTarget counts as won.
                for (int i = 0; i < GameTarget.Count; i++)
                {
                    if (GameTarget[i] < Main.inst.currentLevelData.targetNumber[i])
                    {
                        success = false;
                    }
                }

                return success;
            }

            // Any other objective is never counted as won.
            return false;
        }

        private void FlurryWinEvents()
        {
            // Every logged win carries LevelNumber; the event name and extra fields depend on the
            // objective and the constraint.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("LevelNumber", Main.inst.userInfo.levelId.ToString());
            Debug.Log("LevelNumber => " + Main.inst.userInfo.levelId.ToString());
            switch (Main.inst.currentLevelData.objective)
            {
                case LevelData.OBJECTIVE.DestroyGel:
                    dict.Add("ScoreObtained", GameSceeneManager.Score.ToString());
                    dict.Add("MoveUsed", boardManager.MoveUsed.ToString());
                    FlurryUtility.logEventWithParameters("SandSuccess", dict, false);
                    break;
                case LevelData.OBJECTIVE.DropToBottom:
                    dict.Add("ScoreObtained", GameSceeneManager.Score.ToString());
                    dict.Add("MoveUsed", boardManager.MoveUsed.ToString());
                    FlurryUtility.logEventWithParameters("CocktailSuccess", dict, false);
                    break;
                case LevelData.OBJECTIVE.ReachScore:
                    if (Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.MoveCount)
                    {
                        dict.Add("ScoreObtained", GameSceeneManager.Score.ToString());
                        FlurryUtility.logEventWithParameters("MoveSuccess", dict, false);
                    }
                    else if (Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.TimeAttack)
                    {
                        dict.Add("ScoreObtained", GameSceeneManager.Score.ToString());
                        // Time levels add the time spent, rounded to the nearest integer.
                        dict.Add("TimeUsed", Mathf.RoundToInt(boardManager.TimeSpent).ToString());
                        FlurryUtility.logEventWithParameters("TimeSuccess", dict, false);
                    }
                    break;
                // Destroy-cube levels and any other objectives send no event.
                default:
                    break;
            }
        }
    }
} //end GameScene
