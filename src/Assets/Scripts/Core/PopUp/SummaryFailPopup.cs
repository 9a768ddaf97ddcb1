/*
 * Level failed popup. Init is called by PopupManager right after instantiation, so it runs before
 * Start, and it marks the popup as a quit when its parameter is "Quit". Start fills in the title,
 * score and heading, picks a failure message from the level's objective and constraint, logs a
 * matching analytics event with score and progress details, and registers the give up and retry
 * buttons. In ProcessInput, retry restarts the level when a ticket is available and otherwise
 * opens the no ticket popup. Give up clears the popups and returns to level select.
 */
using UnityEngine;
using System.Collections.Generic;


public class SummaryFailPopup : BasePopup {
	#region Fields
	
	Button buttonRetry;
	Button buttonQuit;
	
	tk2dTextMesh titleText;
	tk2dTextMesh objectiveText;
	
	bool isQuit;
	
	#endregion
	
	#region MonoBehaviour methods
	void Start () 
	{	
		
		node = transform.FindChild("TransformNode");
		// friendNode is a separate child from node, and only its highscore heading is set here.
		friendNode = transform.FindChild("FriendTransformNode");
		//Cache all the buttons
		buttonRetry = node.FindChild("ButtonRetry").gameObject.GetComponent<Button>();
		buttonQuit 	= node.FindChild("ButtonQuit").gameObject.GetComponent<Button>();
		titleText 	= node.FindChild("Title").gameObject.GetComponent<tk2dTextMesh>();
		// The title is the localized level word followed by the level id.
		titleText.text = Localization.res.Level.ToUpper() + " " + Main.inst.currentLevelData.id;
		titleText.Commit();
		
		tk2dTextMesh title = friendNode.FindChild("HighscoreText").GetComponent<tk2dTextMesh>();
		title.text = Localization.res.Hiscores.ToUpper();
		title.Commit();

		
		tk2dTextMesh scoreDesText = node.FindChild("Text3").gameObject.GetComponent<tk2dTextMesh>();
		scoreDesText.text = Localization.res.Score.ToUpper() + ":";
		scoreDesText.Commit();
		tk2dTextMesh text1 = node.FindChild("Text1").gameObject.GetComponent<tk2dTextMesh>();
		text1.text = Localization.res.YouFailed.ToUpper();
		text1.Commit();
		tk2dTextMesh scoreText = node.FindChild("ScoreText").GetComponent<tk2dTextMesh>();
		// The shown score comes from GameSceeneManager, while the analytics below read
		// boardManager.Score.
		scoreText.text = GameScene.GameSceeneManager.Score.ToString("#,0");
		scoreText.Commit();
		objectiveText = node.FindChild("Text2").gameObject.GetComponent<tk2dTextMesh>();
		
		tk2dAnimatedSprite objective = node.FindChild("Objective").GetComponent<tk2dAnimatedSprite>();
        string des = string.Empty;

        Dictionary<string, string> evtParams = new Dictionary<string, string>();

        evtParams.Add("LevelNumber", Main.inst.userInfo.levelId.ToString());
        
        // This needs an object named "GameScreenElements" with a BoardManager in the scene, so the
        // popup can only open over the game screen.
        GameScene.Utils.Board.BoardManager boardManager = GameObject.Find("GameScreenElements").GetComponent<GameScene.Utils.Board.BoardManager>();
        
        // A quit hides the objective sprite and reports FailCause "Quit". An objective other than
        // the three listed logs no event. A ReachScore level logs an event only for the MoveCount
        // or TimeAttack constraint.
        if (isQuit)
        {
            des = Localization.res.FailQuit.ToUpper();
            objective.renderer.enabled = false;
            evtParams.Add("FailCause", "Quit");
            switch (Main.inst.currentLevelData.objective)
            {
                case LevelData.OBJECTIVE.DestroyGel:
                    evtParams.Add("ScoreObtained", boardManager.Score.ToString());
                    evtParams.Add("SandLeft", boardManager.JellyCount.ToString());
                    FlurryUtility.logEventWithParameters("SandFail", evtParams);
                    break;
                case LevelData.OBJECTIVE.DropToBottom:
                    evtParams.Add("ScoreObtained", boardManager.Score.ToString());
                    string cocktailStatus = string.Empty;
                    // Builds one "[reached-required]" pair per target. For example, a board count
                    // of 3 against a target of 5, then 0 against 2, gives "[3-5][0-2]". GameTarget
                    // must have at least as many entries as targetNumber.
                    for (int i = 0; i < Main.inst.currentLevelData.targetNumber.Count; i++)
                    {
                        cocktailStatus += "[" + boardManager.GameTarget[i] + "-" + Main.inst.currentLevelData.targetNumber[i] + "]";
                    }
                    evtParams.Add("CocktailStatus", cocktailStatus);
                    FlurryUtility.logEventWithParameters("CocktailFail", evtParams);
                    break;
                case LevelData.OBJECTIVE.ReachScore:
                    var level = Main.inst.currentLevelData;
                    evtParams.Add("ScoreObtained", boardManager.Score.ToString());
                    // The remaining score is the first score target minus the board score. For
                    // example, 5000 - 4200 gives "800". The value goes negative if the score has
                    // passed the target.
                    evtParams.Add("ScoreLeftToWin", (Main.inst.currentLevelData.scoreTarget[0] - boardManager.Score).ToString());
                    if (level.constraint == LevelData.CONSTRAINT.MoveCount)
                    {
                        FlurryUtility.logEventWithParameters("MoveFail", evtParams);
                    }
                    else if (level.constraint == LevelData.CONSTRAINT.TimeAttack)
                    {
                        FlurryUtility.logEventWithParameters("TimeFail", evtParams);
                    }
                    
                    break;
            }
        }
        else
        {
		switch (Main.inst.currentLevelData.objective)
		{
		case LevelData.OBJECTIVE.DestroyGel:
                        evtParams.Add("ScoreObtained", boardManager.Score.ToString());
                    evtParams.Add("SandLeft", boardManager.JellyCount.ToString());
                // Reaching the first score target means the score was not the problem, so the loss
                // is put down to the constraint running out. Otherwise the message depends on
                // whether moves or time was the constraint.
                if (GameScene.GameSceeneManager.Score >= Main.inst.currentLevelData.scoreTarget[0])
                {
                    des = Localization.res.FailSand.ToUpper();
                    evtParams.Add("FailCause", "Constraint Expire");
                }
                else if (Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.MoveCount)
                {
                    des = Localization.res.FailMoveScore.ToUpper();
                    evtParams.Add("FailCause", "Score");
                }
                else
                {
                    des = Localization.res.FailTimeScore.ToUpper();
                    evtParams.Add("FailCause", "Score");
                }
                FlurryUtility.logEventWithParameters("SandFail", evtParams);
                objective.Play("sand");
                break;
			case LevelData.OBJECTIVE.DropToBottom:
                        evtParams.Add("ScoreObtained", boardManager.Score.ToString());
                        string cocktailStatus = string.Empty;
                        for (int i = 0; i < Main.inst.currentLevelData.targetNumber.Count; i++)
                        {
                            cocktailStatus += "[" + boardManager.GameTarget[i] + "-" + Main.inst.currentLevelData.targetNumber[i] + "]";
                        }
                        evtParams.Add("CocktailStatus", cocktailStatus);
                if (GameScene.GameSceeneManager.Score >= Main.inst.currentLevelData.scoreTarget[0])
                {
                    des = Localization.res.FailBringDown.ToUpper();
                    evtParams.Add("FailCause", "Constraint Expire");
                }
                else if (Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.MoveCount)
                {
                    des = Localization.res.FailMoveScore.ToUpper();
                    evtParams.Add("FailCause", "Score");
                }
                else
                {
                    des = Localization.res.FailTimeScore.ToUpper();
                    evtParams.Add("FailCause", "Score");
                }
                FlurryUtility.logEventWithParameters("CocktailFail", evtParams);
                // The objective sprite plays the clip named after the first target type.
                objective.Play(Main.inst.currentLevelData.targetType[0].ToString());
                break;
                case LevelData.OBJECTIVE.DestroyCube:
                        evtParams.Add("ScoreObtained", boardManager.Score.ToString());
                        string orderStatus = string.Empty;
                        for (int i = 0; i < Main.inst.currentLevelData.targetNumber.Count; i++)
                        {
                            orderStatus += "[" + boardManager.GameTarget[i] + "-" + Main.inst.currentLevelData.targetNumber[i] + "]";
                        }
                        evtParams.Add("OrderStatus", orderStatus);
                        if (GameScene.GameSceeneManager.Score >= Main.inst.currentLevelData.scoreTarget[0])
                        {
                            des = Localization.res.FailOrder.ToUpper();
                            evtParams.Add("FailCause", "Constraint Expire");
                        }
                        else if (Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.MoveCount)
                        {
                            des = Localization.res.FailMoveScore.ToUpper();
                            evtParams.Add("FailCause", "Score");
                        }
                        else
                        {
                            des = Localization.res.FailTimeScore.ToUpper();
                            evtParams.Add("FailCause", "Score");
                        }
                        // This objective is reported under the same "CocktailFail" event name as
                        // DropToBottom, with "OrderStatus" in place of "CocktailStatus".
                        FlurryUtility.logEventWithParameters("CocktailFail", evtParams);
                        objective.Play(Main.inst.currentLevelData.targetType[0].ToString());
                        break;
			case LevelData.OBJECTIVE.ReachScore:
                        // Here the cause is always the score. The event name follows the
                        // constraint: MoveCount logs "MoveFail", and any other constraint logs
                        // "TimeFail".
                        evtParams.Add("FailCause", "Score");
                        evtParams.Add("ScoreObtained", boardManager.Score.ToString());
                        evtParams.Add("ScoreLeftToWin", (Main.inst.currentLevelData.scoreTarget[0] - boardManager.Score).ToString());
                if (Main.inst.currentLevelData.constraint == LevelData.CONSTRAINT.MoveCount)
                {
                    des = Localization.res.FailMoveScore.ToUpper();
                    FlurryUtility.logEventWithParameters("MoveFail", evtParams);
                }
                else
                {
                    des = Localization.res.FailTimeScore.ToUpper();
                    FlurryUtility.logEventWithParameters("TimeFail", evtParams);
                }

                // For ReachScore the sprite is hidden, as in the quit path, so no clip is played.
                objective.renderer.enabled = false;
				break;
			}
        }
		
		// If the objective matched no case, des stays empty and the label is cleared.
		objectiveText.text = des;
		objectiveText.Commit();
		
		buttonQuit.SetText(Localization.res.GiveUp.ToUpper());
		buttonRetry.SetText(Localization.res.Retry.ToUpper());

		//Add button to button list, for custom touch processing
		btnList.Add(buttonQuit);
		btnList.Add(buttonRetry);
		
		
		
		toShow = true;
	}

	/// <summary>
	/// Only the exact parameter "Quit" sets isQuit. Start reads the flag, which works because Init
	/// runs first.
	/// </summary>
	public override void Init (string param)
	{
		base.Init (param);
		if (param.Equals("Quit"))
		{
			isQuit = true;
		}
	}
	
	#endregion
	
	#region Public methods
	
	/// <summary>
	/// Retry first lets UpdateTicket refresh the ticket count, then logs "PressRetry". With at
	/// least one ticket, this popup closes and the in-game brief opens with "RetryInstant". With no
	/// tickets, the no ticket popup opens with a shadow on top, and this popup stays open
	/// underneath.
	/// </summary>
	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (buttonRetry != null && buttonRetry.ProcessInput(pressed, hold, released, ray))
		{
			Main.inst.userInfo.UpdateTicket();

            Dictionary<string, string> evtParams = new Dictionary<string, string>();

            evtParams.Add("LevelNumber", Main.inst.userInfo.levelId.ToString());
            FlurryUtility.logEventWithParameters("PressRetry", evtParams);
            
			if (Main.inst.userInfo.ticket > 0)
			{
                PopupManager.inst.DespawnPopup(this);
				PopupManager.inst.SpawnPopup(POPUP_TYPE.BRIEF_IN_GAME,"RetryInstant");
			}
			else
			{				
                PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.NO_TICKET);
			}
			return true;
		}
		else if (buttonQuit != null && buttonQuit.ProcessInput(pressed, hold, released, ray))
		{
				// Give up logs the event, tells the game manager to clear the popups and loads
				// level select with the second argument set to true.
				Dictionary<string, string> evtParams = new Dictionary<string, string>();

                evtParams.Add("LevelNumber", Main.inst.userInfo.levelId.ToString());
                FlurryUtility.logEventWithParameters("GiveUp", evtParams);
                
				MessageData msgData = new MessageData();
				msgData.To 		= (int)SceneMessageDefine.MessageHandlerDef.GAME_MANAGER;
				msgData.From 	= (int)SceneMessageDefine.MessageHandlerDef.POPUP_MANAGER;
				msgData.EventType = (int)SceneMessageDefine.MessageEventType.POPUP_CLEAR;
				SceneManager.inst.PushMessageData(msgData);

				SceneManager.inst.LoadScene("LevelSelect",true);
				return true;
		}
		return false;
	}
	
	
	
	#endregion
}
