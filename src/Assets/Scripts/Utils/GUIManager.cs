/*
 * Drives the in-game HUD. Start finds the top and bottom GUI pieces by child name, chooses the
 * score or objective display for the current level, places rank stars on the score gauge and
 * builds the color transitions that flash the time bar. While GameSceeneManager reports the game
 * running, Update redraws the score, stars, remaining time or moves, the objective counter and the
 * blender sprite from shared state in GameSceeneManager and Main. ProcessInput hands each frame's
 * input to booster buttons first, then to the pause and plus buttons, and turns clicks into
 * SceneManager messages or popups. Start sets the static inst.
 */
using System.Collections.Generic;
using UnityEngine;
using GameScene.Utils.Board;

public partial class GUIManager : MonoBehaviour {
	public Transform noMovePrefab;
	public Transform topGUI,bottomGUI;

	
	Button buttonPause;
	Button failButton;
	Button successButton;
	Button plusButton;
	
	tk2dTextMesh scoreText;
	tk2dTextMesh timerText;
	tk2dTextMesh targetText;
	
	Transition noMoveTrans;
	
	bool isInited = false;
	bool isPlayingReset = false;
	
	BoardManager boardManager;

	tk2dSlicedSprite timeBar;
	tk2dSprite scoreBar;

	bool timeTick = false;

	public Transform[] blenderPrefabs;
	int blenderStatus = -1;

	int currentMove = 0;

	Transition bar;
	public Color blinkingBarColor;

	Transition barWhite;

	tk2dSprite rankStar1, rankStar2, rankStar3;

	public static GUIManager inst = null;
	
	void Start () {

		inst = this;

		// topGUI and bottomGUI are overwritten with the Anim children, whatever the fields held
		// before.
		topGUI = transform.FindChild("TopGUI").FindChild("Anim");
		Transform p = transform.FindChild("TopGUI");
		// Sets the top panel's y to the screen height divided by Main.APP_SCALE plus 10 times that
		// scale, keeping its x and z.
		p.position = new Vector3(p.position.x, (Screen.height/Main.APP_SCALE)+(10*Main.APP_SCALE), p.position.z);
		bottomGUI = transform.FindChild("BottomGUI").FindChild("Anim");
		
		
		scoreText = bottomGUI.FindChild("Gauge2").FindChild("Text").GetComponent<tk2dTextMesh>();
		timerText = bottomGUI.FindChild("Gauge1").FindChild("Text").GetComponent<tk2dTextMesh>();
		
		timeBar = bottomGUI.FindChild("Gauge1").FindChild("Bar").GetComponent<tk2dSlicedSprite>();
		scoreBar = bottomGUI.FindChild("Gauge2").FindChild("Bar").GetComponent<tk2dSprite>();
		
		buttonPause = bottomGUI.FindChild("ButtonPause").GetComponent<Button>();
		plusButton = bottomGUI.FindChild("ButtonPlus").GetComponent<Button>();

		tk2dTextMesh miniText = bottomGUI.FindChild("Gauge1").FindChild("Title").GetComponent<tk2dTextMesh>();
		// The gauge title reads as a move counter for MoveCount levels and as remaining time for
		// every other constraint.
		miniText.text = Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.MoveCount ? Localization.res.Move : Localization.res.TimeRemain;
		miniText.Commit();

		if (Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.ReachScore) {
			
			tk2dTextMesh scoreTextFormat = topGUI.FindChild("ScoreDisplay").FindChild("Text").GetComponent<tk2dTextMesh>();
			// Shows the larger of the first score target and the current high score.
			int maxScore = (Main.inst.currentLevelData.scoreTarget[0] < GameScene.GameSceeneManager.CurrentHiScore) ? GameScene.GameSceeneManager.CurrentHiScore : Main.inst.currentLevelData.scoreTarget[0];
			scoreTextFormat.text = maxScore.ToString("#,0");
			scoreTextFormat.Commit();
		
			Transform objDisplay = topGUI.FindChild("ObjectiveDisplay");
			// The unused display is shifted 1000 units on each axis rather than deactivated, and
			// the same is done for the unused objective slots below.
			objDisplay.Translate(1000,1000,1000);

		}
		else {
			Transform scoreDisplay = topGUI.FindChild("ScoreDisplay");
			scoreDisplay.Translate(1000,1000,1000);


			Transform objDisplay = topGUI.FindChild("ObjectiveDisplay");
			objDisplay.FindChild("Objective1").Translate(1000,1000,1000);
			objDisplay.FindChild("Objective3").Translate(1000,1000,1000);
			tk2dAnimatedSprite objImage = objDisplay.FindChild("Objective2").FindChild("Sprite").GetComponent<tk2dAnimatedSprite>();
			
			//Hard coded: 0 is jelly
			if (Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.DestroyGel) {
				objImage.Play("sand");
			}
			else {
				// For objectives other than DestroyGel, the name of the first target type is used
				// as the animation clip.
				objImage.Play(Main.inst.currentLevelData.targetType[0].ToString());
			}
			
			targetText = objDisplay.FindChild("Objective2").FindChild("Text").GetComponent<tk2dTextMesh>();
		}

		//Rank Bar

		if (Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.MoveCount) {
			// currentMove starts at the level's move limit so that CheckBlinkingBarByMove can
			// notice each decrease.
			currentMove = Main.inst.currentLevelData.objConfig;
		}

		rankStar1 = bottomGUI.FindChild("Gauge2").FindChild("RankStar1").GetComponent<tk2dSprite>();
		// Stars sit at fractions of the third score target across a 240-unit gauge, so scoreTarget
		// needs at least three entries. For example, targets 1000, 2000 and 4000 put star 1 at
		// 0.25 * 240 = 60 and star 2 at 120.
		float rank1 = (float)Main.inst.currentLevelData.scoreTarget[0]/Main.inst.currentLevelData.scoreTarget[2];
		rankStar1.transform.localPosition = new Vector3(rank1*240, rankStar1.transform.localPosition.y, rankStar1.transform.localPosition.z);
		rankStar2 = bottomGUI.FindChild("Gauge2").FindChild("RankStar2").GetComponent<tk2dSprite>();
		float rank2 = (float)Main.inst.currentLevelData.scoreTarget[1]/Main.inst.currentLevelData.scoreTarget[2];
		rankStar2.transform.localPosition = new Vector3(rank2 * 240, rankStar2.transform.localPosition.y, rankStar2.transform.localPosition.z);
		// Stars 2 and 3 take star 1's starting color. Update lights each star by comparing its
		// color against white.
		rankStar2.color = rankStar1.color;

		rankStar3 = bottomGUI.FindChild("Gauge2").FindChild("RankStar3").GetComponent<tk2dSprite>();
		rankStar3.color = rankStar1.color;

		// The score bar starts at -240, the empty end of the gauge, and Update slides it right by
		// 240 times the score fraction.
		scoreBar.transform.localPosition = new Vector3(-240, scoreBar.transform.localPosition.y, scoreBar.transform.localPosition.z);

		bar = bottomGUI.FindChild("Gauge1").FindChild("Bar").GetComponent<Transition>();
		bar.Reset();
		// The start node fades toward blinkingBarColor over 0.2 s and names end as its target. The
		// end node fades back to white from 0.5 s over 0.5 s. Both nodes stay inactive until
		// ActivateNode("start") is called.
		TransitionNode startnode = bar.AddNode("start");
		startnode.target = blinkingBarColor;
		startnode.type = TRANS_TYPE.COLOR;
		startnode.startTime = 0.0f;
		startnode.duration = 0.2f;
		startnode.active = false;
		
		TransitionNode endnode = bar.AddNode("end");
		endnode.target = new Vector4(1,1,1,1);
		endnode.type = TRANS_TYPE.COLOR;
		endnode.startTime = 0.5f;
		endnode.duration = 0.5f;
		endnode.active = false;
		
		startnode.targetNodes = new List<TargetNode>();
		startnode.targetNodes.Add(new TargetNode {node = endnode,loop = 1,tag = "end"});
		bar.CommitNode(startnode);
		bar.CommitNode(endnode);

		barWhite = bottomGUI.FindChild("Gauge1").FindChild("BarWhite").GetComponent<Transition>();
		barWhite.Reset();

		// Unlike the main bar, these two nodes name each other as targets, forming a cycle between
		// alpha 0.68 and the original color at 0.2 s per step.
		TransitionNode startNodeWhite = barWhite.AddNode("start");
		Vector4 oldColor = barWhite.GetComponent<tk2dSlicedSprite>().color;
		Vector4 transparent = new Vector4(oldColor.x, oldColor.y, oldColor.z, 0.68f);
		startNodeWhite.target = transparent;
		startNodeWhite.type = TRANS_TYPE.COLOR;
		startNodeWhite.startTime = 0f;
		startNodeWhite.duration = 0.2f;
		startNodeWhite.active = false;
		
		TransitionNode endNodeWhite = barWhite.AddNode("end");
		endNodeWhite.target = oldColor;
		endNodeWhite.type = TRANS_TYPE.COLOR;
		endNodeWhite.startTime = 0f;
		endNodeWhite.duration = 0.2f;
		endNodeWhite.active = false;
		
		startNodeWhite.targetNodes = new List<TargetNode>();
		startNodeWhite.targetNodes.Add(new TargetNode {node = endNodeWhite,loop = 1,tag = "end"});

		endNodeWhite.targetNodes = new List<TargetNode>();
		endNodeWhite.targetNodes.Add(new TargetNode {node = startNodeWhite,loop = 1,tag = "start"});
		barWhite.CommitNode(startNodeWhite);
		barWhite.CommitNode(endNodeWhite);
		
		// Stops any running node so the white overlay starts idle until SetBlenderSprite activates
		// it.
		if(barWhite.isActive){
			barWhite.DeactivateAllNodes();	
		}

		// Adding booster
		boosters = new List<BoosterInGameButton> ();
		LevelData level = Main.inst.currentLevelData;
		List<BoosterTypeDef> availableBoosters = BoosterManager.inst.GetAvailableBooster (level.objective, level.constraint, BoosterUsageTypeDef.InGame);
		// Panels are named BoosterPanel1 upward, and the i-th available booster goes into panel i.
		// The number of available boosters must not exceed the panels under TopGUI.
		for (int i=1; i<=availableBoosters.Count; i++) {
			BoosterInGameButton button = topGUI.FindChild ("BoosterPanel" + i).FindChild ("Button").GetComponent<BoosterInGameButton> ();
			boosters.Add (button);
			button.Setup (availableBoosters [i-1]);
		}
	}


	const int FIVE_MORE_MOVE = 5;
	const int TEN_MORE_SECOND = 10;

	
	public void AddBoardManager(BoardManager bm) {
		this.boardManager = bm;
	}
	
	void Update () {
		if(GameScene.GameSceeneManager.IsRunning) {
			if(scoreText != null) {
				scoreText.text = GameScene.GameSceeneManager.Score.ToString("#,0");
				scoreText.Commit();

				// For example, a score of 3000 against a third target of 4000 gives 0.75, which
				// puts the bar at -240 + 180 = -60. Scores above the target are clamped to 1.
				float percent = (float)GameScene.GameSceeneManager.Score / Main.inst.currentLevelData.scoreTarget[2];
				if(percent > 1) {
					percent = 1;
				}

				scoreBar.transform.localPosition = new Vector3(-240 + (240 * percent), scoreBar.transform.localPosition.y, scoreBar.transform.localPosition.z);

				// A star lights only when the score strictly exceeds its target. The white check
				// ensures the burst effect plays once per star.
				if(GameScene.GameSceeneManager.Score > Main.inst.currentLevelData.scoreTarget[0] && rankStar1.color != Color.white) {
					rankStar1.color = Color.white;

					SFXManager.inst.PlayParticleFX(PARTICLE_FX_TYPE.STAR_BRUST_MINI, rankStar1.transform.position);
				}

				if(GameScene.GameSceeneManager.Score > Main.inst.currentLevelData.scoreTarget[1] && rankStar2.color != Color.white) {
					rankStar2.color = Color.white;

					SFXManager.inst.PlayParticleFX(PARTICLE_FX_TYPE.STAR_BRUST_MINI, rankStar2.transform.position);
				}

				if (GameScene.GameSceeneManager.Score > Main.inst.currentLevelData.scoreTarget[2] && rankStar3.color != Color.white) {
					rankStar3.color = Color.white;

					SFXManager.inst.PlayParticleFX(PARTICLE_FX_TYPE.STAR_BRUST_MINI, rankStar3.transform.position);
				}
			}
			if(timerText != null) {
				
				float percent = 0;
				if(Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.TimeAttack && GameScene.GameSceeneManager.GameConstraint != 0 ) {
					// The remaining seconds are rounded up and shown as mm:ss. For example, 75.3
					// becomes 76, shown as "01:16".
					float constraint = Mathf.Ceil(GameScene.GameSceeneManager.GameConstraint);
					if(constraint <= 0) {
						constraint = 0;
					}
					float minutes = (constraint / 60);
					timerText.text = string.Format("{0:00}:{1:00}", (int)(minutes), (int)((constraint % 60)));
					timerText.Commit();

					// timeTick is never cleared here, so the tick sound plays once, the first
					// frame 5 or fewer seconds remain.
					if(constraint <= 5 && !timeTick) {
						timeTick = true;
						AudioManager.inst.PlayGUISfx(GUI_SFX.TIMETICK);
					}
				} 
				
				else if(Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.MoveCount) {
					int move = (int)GameScene.GameSceeneManager.GameConstraint;
					timerText.text = move.ToString();
					timerText.Commit();
					CheckBlinkingBarByMove( move );
				}
				
				// The fraction is the remaining constraint over the level's starting objConfig, so
				// it falls from 1 toward 0. For example, 12 moves left of 20 gives 0.6 and a bar
				// width of 40 + 120 = 160.
				percent = GameScene.GameSceeneManager.GameConstraint / Main.inst.currentLevelData.objConfig;
				
				if(percent > 1) {
					percent = 1;
				}
				
				timeBar.dimensions = new Vector2(40 + (200 * percent),timeBar.dimensions.y);
				// The white overlay bar is kept at the same size as the time bar.
				barWhite.GetComponent<tk2dSlicedSprite>().dimensions = timeBar.dimensions;

				SetBlenderSprite(percent);
			}
			
			if(Main.inst.currentLevelData.objective == LevelData.OBJECTIVE.DestroyGel) {
				// Shows jelly destroyed so far as the maximum minus what remains, over the
				// maximum.
				targetText.text = (GameScene.GameSceeneManager.JellyMaxCount - (GameScene.GameSceeneManager.JellyCount)) + "/" + GameScene.GameSceeneManager.JellyMaxCount;
				targetText.Commit();
			}
			else {	
				// Only First
				if(GameScene.GameSceeneManager.GameTarget.Count > 0) {
					targetText.text = string.Empty + GameScene.GameSceeneManager.GameTarget[0] + "/" + Main.inst.currentLevelData.targetNumber[0];
					targetText.Commit();
				}
			}
			
			// Set by PlayNoMove. The finish message is sent once, on the first frame noMoveTrans
			// is null, and then the flag is cleared.
			if(isPlayingReset) {
				if(noMoveTrans == null) {
					MessageData message = new MessageData();
					message.To = WindowTag.GAMESCENE_GUI;
					message.From = WindowTag.GAMESCENE_GUI;
					message.EventType = (int)GUIManager.GUI_EVENT.NO_MOVE_FINISH_PLAY;
					
					SceneManager.inst.PushMessageData(message);
					isPlayingReset = false;
				}
			}
		}
	}
	
	public void PlayNoMove() {
		isPlayingReset = true;
		PopupManager.inst.SpawnPopup (POPUP_TYPE.NO_MOVE_MSG);
	}

	// Adding extra moves or extra time during game
	public void AddMore(string boosterType) {
		// The buy popup calls this back with the booster name. Gold is taken only when the player
		// holds at least the cost; otherwise nothing is granted. In both cases the user info is
		// saved and the game is resumed, undoing the Pause from ProcessInput.
		if (boosterType.Equals (BoosterTypeDef.FiveMoreMove.ToString())) {
			Booster boost = BoosterManager.inst.GetBooster(BoosterTypeDef.FiveMoreMove);
			if (Main.inst.userInfo.gold >= boost.Cost) {
				Main.inst.userInfo.gold -= boost.Cost;
				GameScene.GameSceeneManager.boardManager.GameConstraint += FIVE_MORE_MOVE;	
				FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("GetAddFiveMoves");
			}
		}
		if (boosterType.Equals (BoosterTypeDef.TenMoreSecond.ToString())) {
			Booster boost = BoosterManager.inst.GetBooster(BoosterTypeDef.TenMoreSecond);
			if (Main.inst.userInfo.gold >= boost.Cost) {
				Main.inst.userInfo.gold -= boost.Cost;
				GameScene.GameSceeneManager.boardManager.GameConstraint += TEN_MORE_SECOND;
				FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("GetAddTenSeconds");
			}
		}
		UserInfoManager.Save();
		if(GameScene.GameSceeneManager.inst != null) {
			GameScene.GameSceeneManager.inst.Resume();
		}
	}
	
	List<BoosterInGameButton> boosters;
	
	/// <summary>
	/// Calls SwitchButton(true) on every booster button, the opposite of the SwitchButton(false)
	/// that ProcessInput applies to a clicked booster.
	/// </summary>
	public void UnSelectAllBooster() {
		foreach (BoosterInGameButton button in boosters) {
			button.SwitchButton(true);
		}
	}
	
	
	/// <summary>
	/// Returns true only when a booster button takes the click. While the tutorial is on, every
	/// control is skipped.
	/// </summary>
	public bool ProcessInput(bool pressed, bool hold, bool released, Ray ray) {
		if (TutorialManager.inst.IsOn() ) {
			return false;
		}

		// Check Booster Button is brought up by user.
		foreach (BoosterInGameButton button in boosters) {
			if (button == null) {
				continue;
			}

			// The first booster that reports a click ends processing, so later buttons and the
			// pause and plus buttons do not see this frame's input.
			if (button.ProcessInput(pressed, hold, released, ray)) {
				button.SwitchButton(false);
				return true;
			}
		}

		// If any booster is active, then don't do anything else
		if (BoosterManager.inst.IsAnyActiveInGameBooster ()) {
			return false;
		}

		// A pause click does not return early, so the plus button and the keys below are still
		// checked in the same call.
		if(buttonPause.ProcessInput(pressed, hold, released, ray)) {
			UnSelectAllBooster();
			MessageData message = new MessageData();
			message.To = WindowTag.GAMESCENE_GUI;
			message.From = WindowTag.GAMESCENE_GUI;
			message.EventType = (int)GUIManager.GUI_EVENT.PAUSE_WINDOW;
			
			SceneManager.inst.PushMessageData(message);
		}

		if (plusButton.ProcessInput(pressed, hold, released, ray)) {
			
			UnSelectAllBooster();
			// The game is paused before the buy popup opens, and AddMore resumes it after the
			// choice.
			GameScene.GameSceeneManager.inst.Pause ();

			string which = string.Empty;
			if(Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.MoveCount ) {
				which = BoosterTypeDef.FiveMoreMove.ToString();
				FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("SelectAddFiveMoves");
			}else {
				which = BoosterTypeDef.TenMoreSecond.ToString();
				FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("SelectAddTenSeconds");
			}
			
			PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.CONFIRM_BUY_CHARM, which ,AddMore); 
		}


		// Cheats
		if(Input.GetKeyDown(KeyCode.W)) {
			MessageData message = new MessageData();
			message.To = WindowTag.GAMESCENE_GUI;
			message.From = WindowTag.GAMESCENE_GUI;
			message.EventType = (int)GUIManager.GUI_EVENT.ADD_WIN_MSG;
			
			SceneManager.inst.PushMessageData(message);
		}
		if(Input.GetKeyDown(KeyCode.L)) {
			MessageData message = new MessageData();
			message.To = WindowTag.GAMESCENE_GUI;
			message.From = WindowTag.GAMESCENE_GUI;
			message.EventType = (int)GUIManager.GUI_EVENT.ADD_LOSE_MSG;
			
			SceneManager.inst.PushMessageData(message);
		}
		if(Input.GetKeyDown(KeyCode.R)) {
			MessageData message = new MessageData();
			message.To = WindowTag.GAMESCENE_GUI;
			message.From = WindowTag.GAMESCENE_GUI;
			message.EventType = (int)GUIManager.GUI_EVENT.NO_MOVE_SHOW;
			SceneManager.inst.PushMessageData(message);
			
			StartCoroutine(GameScene.GameSceeneManager.boardManager.ResetCubesInBoard());
		}
		return false;
	}

	public void SetBlenderSprite(float percent) {
		// Each quarter of the fraction selects a prefab index. Subtracting 0.01 keeps a full bar
		// of 1.0 at index 3 instead of 4, and the int cast turns anything up to 0.01 into 0. For
		// example, 0.6 gives 0.59 / 0.25 = 2.36, which becomes 2.
		int spriteToUse = (int)((percent - 0.01f) / 0.25f);

		if(spriteToUse > blenderPrefabs.Length - 1) {
			spriteToUse = blenderPrefabs.Length - 1;
		}

		// The sprite is rebuilt only when the index changes: the child named Sprite is destroyed
		// and replaced by a new instance at 0.8 scale under Blender.
		if(blenderStatus != spriteToUse) {
			Transform blender = bottomGUI.FindChild("Blender");
			Transform oldSprite = blender.FindChild("Sprite");
			if(oldSprite != null) {
				Destroy(oldSprite.gameObject);
			}

			oldSprite = Instantiate(blenderPrefabs[spriteToUse], blender.position, Quaternion.identity) as Transform;
			oldSprite.name = "Sprite";
			oldSprite.parent = blender.transform;
			oldSprite.localScale = Vector3.one * 0.8f;

			blenderStatus = spriteToUse;

			// At the lowest stage the white overlay's cycling transition starts. At any higher
			// stage it is made fully transparent and stopped.
			if(spriteToUse == 0) {
				if(!barWhite.isActive) {
					barWhite.ActivateNode("start");
				}
			}
			else if(barWhite.isActive) {
				barWhite.GetComponent<tk2dSlicedSprite>().color = Vector4.zero;
				barWhite.DeactivateAllNodes();
			}
		}
	}

	public void CheckBlinkingBarByMove(int move) {
		// currentMove holds the lowest move count seen so far, and each new low blinks the bar
		// once. If currentMove is 3 and 5 moves are bought, the count becomes 8, and blinking
		// resumes only when it drops below 3.
		if(currentMove > move) {
			currentMove = move;
			bar.ActivateNode("start");
		}
	}



}
