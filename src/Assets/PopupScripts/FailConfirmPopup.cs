/*
 * Shown when a level is failed or the player asks to quit. Init maps param to a fail type and
 * title. Start lays out the score, sand and target rows with check marks, and picks the continue
 * booster from the level's constraint. Play On either sends a new-match request (quit case) or
 * selects and uses the five-move or ten-second booster, with GetMore receiving the result. End
 * Game logs the outcome, asks the battle scene to end the match and opens the debrief popup.
 * GetMatchedPopupType picks one of four prefab variants by row count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameScene;

public class FailConfirmPopup : BasePopup {

	private Button buttonPlayOn;
	private Button buttonEnd;

    private tk2dTextMesh titleText;

    /// <summary>
    /// Chosen in Start from the level constraint and used by Play On.
    /// </summary>
    private BoosterTypeDef boosterType;
    
    private enum FailType {
        QUIT,
        TIME,
        MOVE,
        BOMB,
    }

    private string theTitle;
    private FailType failType;

    private static Dictionary<string, int> cp;
   
	void Start () {
		LevelData curData = Main.inst.currentLevelData;
        node = transform.FindChild("TransformNode");
        buttonPlayOn = node.FindChild("Panel1").FindChild("ButtonContinue").gameObject.GetComponent<Button>();
        buttonEnd = node.FindChild("ButtonEnd").gameObject.GetComponent<Button>();

        titleText = node.FindChild("Title").gameObject.GetComponent<tk2dTextMesh>();
        titleText.text = theTitle;
        titleText.Commit();

        // The quit variant hides the booster icon and moves the Play On button to x = 0.
        if (failType == FailType.QUIT) {
            node.FindChild("Panel1").FindChild("Icon").renderer.enabled = false;
			buttonPlayOn.transform.localPosition = new Vector3(0f, buttonPlayOn.transform.localPosition.y, -0.1f);
        }

        

		tk2dTextMesh objective = node.FindChild("Text").gameObject.GetComponent<tk2dTextMesh>();
		objective.text = Localization.res.FailProgress.ToUpper() + ":";
		objective.Commit();


        Transform objScore = node.FindChild("Objective1");

        tk2dTextMesh scoreText = objScore.FindChild("Text").GetComponent<tk2dTextMesh>();
        scoreText.text = GameSceeneManager.Score.ToString("#,0") + " / " + curData.scoreTarget[0].ToString("#,0");
        scoreText.Commit();

        tk2dAnimatedSprite tickButton = objScore.FindChild("CheckBox").GetComponent<tk2dAnimatedSprite>();
        // Objective1 is the score row. Its check mark turns on once the score reaches the first
        // score target.
        if (GameSceeneManager.Score >= curData.scoreTarget[0]) {
            tickButton.Play("enable");
        } else {
            tickButton.Play("disable");
        }

        // Number of rows before the target rows: 1 for the score row, 2 when the sand row is also
        // shown.
        int offset = 1;

        if (curData.objective == LevelData.OBJECTIVE.DestroyGel) {
            Transform objJelly = node.FindChild("Objective2");

            tk2dTextMesh jellyText = objJelly.FindChild("Text").GetComponent<tk2dTextMesh>();
            tk2dAnimatedSprite jellyIcon = objJelly.FindChild("Objective").GetComponent<tk2dAnimatedSprite>();

            // Shows cleared over total. For example, with 20 at start and 5 left it shows "15 /
            // 20"; the check turns on once nothing is left.
            jellyText.text = (GameSceeneManager.JellyMaxCount - GameSceeneManager.JellyCount) + " / " + GameSceeneManager.JellyMaxCount;
            tk2dAnimatedSprite goodIcon = objJelly.FindChild("CheckBox").GetComponent<tk2dAnimatedSprite>();

            jellyIcon.Play("sand");

            if (GameSceeneManager.JellyCount <= 0)
                goodIcon.Play("enable");
            else
                goodIcon.Play("disable");

            jellyText.Commit();

            offset ++;
        }

        // Target i goes into Objective(i + offset). With sand shown, the first target fills
        // Objective3. Rows missing from the prefab are skipped, so a smaller prefab simply shows
        // fewer targets.
        for (int i = 1; i <= GameSceeneManager.GameTarget.Count; i++) {


            Transform objTarget = node.FindChild("Objective" + (i + offset));

            if (objTarget != null) {
                tk2dTextMesh curText = objTarget.FindChild("Text").GetComponent<tk2dTextMesh>();
                tk2dAnimatedSprite curIcon = objTarget.FindChild("Objective").GetComponent<tk2dAnimatedSprite>();

                tk2dAnimatedSprite goodIcon = objTarget.FindChild("CheckBox").GetComponent<tk2dAnimatedSprite>();

                curText.text = GameSceeneManager.GameTarget[i -1] + " / " + curData.targetNumber[i -1];


                // The icon clip is named after the target type value.
                curIcon.Play( Main.inst.currentLevelData.targetType[i -1].ToString() );

                if (GameSceeneManager.GameTarget[i -1] >= curData.targetNumber[i -1])
                    goodIcon.Play("enable");
                else
                    goodIcon.Play("disable");

                curText.Commit();
            }

        }

        // Move-count levels offer five more moves; any other constraint offers ten more seconds.
        // GetMore applies the matching amount.
        boosterType = Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.MoveCount ? (BoosterTypeDef.FiveMoreMove): (BoosterTypeDef.TenMoreSecond);

        tk2dAnimatedSprite booster = node.FindChild("Panel1").FindChild("Booster").FindChild("Icon").GetComponent<tk2dAnimatedSprite>();

        booster.Play(boosterType.ToString());
        
        // Clears any booster selection before the player decides.
        GUIManager.inst.UnSelectAllBooster();


		buttonPlayOn.SetText(Localization.res.PLayOn.ToUpper());
		buttonEnd.SetText(Localization.res.EndGame.ToUpper());

		btnList.Add (buttonPlayOn);
		btnList.Add (buttonEnd);
        toShow = true;
	}
    
    public override void Init(string param) {
        base.Init(param);
        // An unknown param leaves failType at its default, QUIT (the first enum value), and leaves
        // theTitle null.
        switch (param) {
            case "Quit":
                failType = FailType.QUIT;
                theTitle = Localization.res.FailQuit.ToUpper();
                break;

            case "Move":
                failType = FailType.MOVE;
                theTitle = Localization.res.FailMove.ToUpper();
                break;

            case "Time":
                failType = FailType.TIME;
                theTitle = Localization.res.FailTime.ToUpper();
                break;

            case "Bomb":
                failType = FailType.BOMB;
                theTitle = Localization.res.FailBomb.ToUpper();
                break;

            default:
                break;
        }
        

    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray) {
		if ( buttonPlayOn != null && buttonPlayOn.ProcessInput( pressed, hold, released, ray )) {
            // In the quit variant, Play On closes the popup and sends a NewMatchRequest from the
            // HUD to the battle scene.
            if (failType == FailType.QUIT) {
                PopupManager.inst.DespawnPopup(this, false, false);
                MessageData message = new MessageData();
                message.To = (int)GameScene.SceneID.Battle;
                message.From = (int)GameScene.SceneID.HUD;
                message.EventType = (int)GameScene.Utils.Messaging.EventType.NewMatchRequest;
                SceneManager.inst.PushMessageData(message);
            } else {
                // The booster is selected before it is used. The outcome arrives later through
                // GetMore, and this popup stays open until then.
                BoosterManager.inst.SelectInGameBooster(boosterType);
                if (boosterType == BoosterTypeDef.FiveMoreMove) {
                    FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("SelectAddFiveMoves");
                } else if (boosterType == BoosterTypeDef.TenMoreSecond) {
                    FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("SelectAddTenSeconds");
                }
                

                BoosterManager.inst.UseInGameBooster(boosterType, GetMore);
            }
			return true;
		}

		if ( buttonEnd != null && buttonEnd.ProcessInput( pressed, hold, released, ray )) {

            Dictionary<string, string> evtParams = new Dictionary<string,string>();

            evtParams.Add("LevelNumber", Main.inst.userInfo.levelId.ToString());
            
            
            if ( failType == FailType.QUIT) {
                FlurryUtility.logEventWithParameters("EndGameQuit", evtParams, false);
            } else {
                FlurryUtility.logEventWithParameters("EndGameFail", evtParams, false);
            }
            
            // The end-match request is pushed before this popup despawns. The debrief popup then
            // gets "Quit" or "Fail", and DebriefMessagePopup treats both as a loss.
            MessageData message = new MessageData();
			message.To = (int)GameScene.SceneID.Battle;
			message.From = (int)GameScene.SceneID.HUD;

			message.EventType = (int)GameScene.Utils.Messaging.EventType.EndMatchRequest;
            
			SceneManager.inst.PushMessageData(message);

            PopupManager.inst.DespawnPopup(this, false, true);
            PopupManager.inst.SpawnPopup(POPUP_TYPE.DEBRIEF, failType == FailType.QUIT ? "Quit" : "Fail", null);
		}

        return false;
	}


    /// <summary>
    /// Counts the objective rows besides score: the targets, plus one when jellyMax &gt; 0. A count
    /// of 0 gives FAIL_CONFIRM1, 1 gives FAIL_CONFIRM2 and 2 gives FAIL_CONFIRM3; anything else
    /// gives FAIL_CONFIRM4. For example, 2 targets with sand gives 3, so FAIL_CONFIRM4.
    /// </summary>
    public static POPUP_TYPE GetMatchedPopupType(int targetNumber, int jellyMax = 0) {
        if (jellyMax > 0)
            targetNumber++;

        if (targetNumber == 0)
            return POPUP_TYPE.FAIL_CONFIRM1;
        else if (targetNumber == 1)
            return POPUP_TYPE.FAIL_CONFIRM2;
        else if (targetNumber == 2)
            return POPUP_TYPE.FAIL_CONFIRM3;
        else
            return POPUP_TYPE.FAIL_CONFIRM4;
    }

    /// <summary>
    /// Result callback for UseInGameBooster. In-game boosters are cleared whether or not the use
    /// succeeded, and on failure the popup stays open. On success the constraint grows by 5 or 10,
    /// matching the booster chosen in Start. The popup then closes, the game resumes in PlayState,
    /// and FinalDelay and EndGameDelay are reset to zero.
    /// </summary>
    public void GetMore(bool success) {
        BoosterManager.inst.RemoveAllInGameBooster();
        if (success) {
            if (Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.MoveCount) {
                GameSceeneManager.boardManager.GameConstraint += 5f;
                FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("GetAddFiveMoves");
            } else {
                GameSceeneManager.boardManager.GameConstraint += 10f;
                FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("GetAddTenSeconds");
            }

            PopupManager.inst.DespawnPopup(this, false, false);

            GameSceeneManager.inst.Resume();
            GameSceeneManager.boardManager.CurrentState = GameScene.Utils.Board.BoardManager.BoardState.PlayState;
            GameSceeneManager.inst.FinalDelay = 0;
            GameSceeneManager.inst.EndGameDelay = 0;
        }
    }
   
}
