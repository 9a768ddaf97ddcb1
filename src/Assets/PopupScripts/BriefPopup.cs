/*
 * Shows the pre-level brief for Main.inst.currentLevelData. Start fills in localized labels, the
 * earned stars, a target score, the objective helper icon and one booster button per available
 * start-of-game booster, then sets toShow. UpdateCost keeps the gold field at the user's gold
 * minus the current cost of every booster button; that balance is what the gold label shows and
 * what Play writes back to userInfo.gold. ProcessInput tests Play, Close and Info, then each
 * booster button. Play spends a ticket, saves and loads the game scene, or opens the no-ticket
 * popup when none remain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameScene;

public class BriefPopup : BasePopup {

    private Button buttonClose;
    private Button buttonPlay;
    private Button buttonInfo;
    /// <summary>
    /// Filled in Start in the same order as the booster types from BoosterManager. UpdateCost and
    /// ProcessInput iterate it, so Start must run before either of them.
    /// </summary>
    private List<BoosterButton> boosterButtonList;
    Switch switchSound;

    private tk2dTextMesh titleText;
    private tk2dTextMesh objectiveText;
    private tk2dTextMesh currentGoldText;
    /// <summary>
    /// Projected balance: userInfo.gold minus the cost of every booster button, recomputed by
    /// UpdateCost.
    /// </summary>
    private int gold;

	/// <summary>
	/// When true, Play also logs param as an analytics event, and Close loads LevelSelect after
	/// despawning.
	/// </summary>
	public bool IsInGame;

    /// <summary>
    /// Stored by Init and used only as an event name when IsInGame is set.
    /// </summary>
    private string param;

	/// <summary>
	/// Cleared after a successful Play, so later input cannot spend a second ticket while the popup
	/// despawns and the scene loads.
	/// </summary>
	private bool validClick = true;

	void Start () {

        // The high-score label sits under FriendTransformNode; every other element is looked up
        // under node.
        node = transform.FindChild("TransformNode");
		friendNode = transform.FindChild("FriendTransformNode");
        //initialize gui stuff
        buttonClose = node.FindChild("ButtonClose").gameObject.GetComponent<Button>();
        buttonPlay = node.FindChild("ButtonPlay").gameObject.GetComponent<Button>();
        buttonInfo = node.FindChild("ButtonInfo").gameObject.GetComponent<Button>();



        LevelData curData = Main.inst.currentLevelData;

        buttonPlay.SetText(Localization.res.Play.ToUpper());

        tk2dTextMesh highscoreText = friendNode.FindChild("HighscoreText").GetComponent<tk2dTextMesh>();
        highscoreText.text = Localization.res.Hiscores.ToUpper();
        highscoreText.Commit();

        titleText = node.FindChild("Title").gameObject.GetComponent<tk2dTextMesh>();
        titleText.text = Localization.res.Level.ToUpper() + " " + curData.id;
        titleText.Commit();

		currentGoldText = node.FindChild("MyCurrencyNode").FindChild("Text").GetComponent<tk2dTextMesh>();
		
		tk2dTextMesh objective = node.FindChild("Text1").gameObject.GetComponent<tk2dTextMesh>();
		objective.text = Localization.res.Target.ToUpper();
		objective.Commit();

        Transform starGroup = node.FindChild("StarGrp");
        tk2dSprite helperSprite = buttonInfo.GetComponentInChildren<tk2dSprite>();

        // An objective without a case leaves the helper sprite as the prefab set it.
        switch (Main.inst.currentLevelData.objective) {
            case LevelData.OBJECTIVE.DestroyGel:
                helperSprite.SetSprite("Helper_Clear");
                break;

            case LevelData.OBJECTIVE.DropToBottom:
                helperSprite.SetSprite("Helper_Bringdown");
                break;

            case LevelData.OBJECTIVE.ReachScore:
                helperSprite.SetSprite("Helper_Score");
                break;
        }

        int hiscore = Main.inst.userInfo.GetLevelHiscore(curData.id);
        int star = Main.inst.userInfo.GetLevelStar(curData.id);

        // Stars are numbered from Star1. A level with 2 stars enables Star1 and Star2, and a level
        // with 0 stars enables none.
        for (int i = 1; i <= star; i++) {
            tk2dAnimatedSprite thisStar = starGroup.FindChild("Star" + i).GetComponent<tk2dAnimatedSprite>();
            thisStar.Play("enable");
        }

        tk2dTextMesh targetScoreText = node.FindChild("TargetScore").gameObject.GetComponent<tk2dTextMesh>();
        // Shows the higher of the stored high score and the first score target. For example,
        // hiscore 12000 against target 10000 shows "12,000"; a tie shows the target.
        targetScoreText.text = hiscore > curData.scoreTarget[0] ? hiscore.ToString("#,0") : curData.scoreTarget[0].ToString("#,0");
        targetScoreText.Commit(); 
		
        List<BoosterTypeDef> boostTypes = BoosterManager.inst.GetAvailableBooster(curData.objective, curData.constraint, BoosterUsageTypeDef.StartGame);

        boosterButtonList = new List<BoosterButton>();

        // Booster i (counting from 1) binds to child BoosterPanel i, so the prefab needs at least
        // as many panels as there are available boosters. OnFinishBuyGold is handed to each button
        // as its callback.
        for (int i = 1; i <= boostTypes.Count; i++) {
            boosterButtonList.Add(node.FindChild("BoosterPanel" + i).FindChild("Button").GetComponent<BoosterButton>());
            boosterButtonList[i-1].Setup(boostTypes[i - 1], OnFinishBuyGold);
        }

        btnList.Add(buttonClose);
        btnList.Add(buttonInfo);
        btnList.Add(buttonPlay);
        
        // Runs after the list is built, so the gold label starts with the projected balance.
        UpdateCost();
        toShow = true;
	}

    public override void Init(string param) {
        base.Init(param);
        this.param = param;
    }

    /// <summary>
    /// Called by a BoosterButton once gold has been bought. It recomputes the balance so the button
    /// can switch against it, then recomputes again so the label reflects the button's new cost.
    /// </summary>
    private void OnFinishBuyGold(BoosterButton bb) {
        UpdateCost();
        bb.SwitchButton(gold, false);
        bb.DisplayUpdate();
        UpdateCost();
    }

    /// <summary>
    /// Example: 500 gold with boosters costing 100 and 150 gives gold 250. The subtraction is not
    /// clamped.
    /// </summary>
    private void UpdateCost() {
        gold = Main.inst.userInfo.gold;
        foreach (BoosterButton bb in boosterButtonList) {
            gold -= bb.GetCurrentCost();
        }
        currentGoldText.text = gold.ToString("#,0");
        currentGoldText.Commit();

        // The buttons redraw only after the full total is known.
        foreach (BoosterButton bb in boosterButtonList) {
            bb.DisplayUpdate();
        }
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray) {
        if (buttonPlay != null && validClick && buttonPlay.ProcessInput( pressed, hold, released, ray )) {


            // Only a positive ticket count lets the level start.
            if ( Main.inst.userInfo.ticket > 0 ) {

                Dictionary<string,string> flurryPara = new Dictionary<string, string>();
                flurryPara.Add("LevelNumber", Main.inst.currentLevelData.id.ToString());

                FlurryUtility.logEventWithParameters("PressPlay", flurryPara, false);

                // FirstPlay is checked before the play count for this level is incremented further
                // down.
                if(Main.inst.userInfo.GetLevelPlayCount(Main.inst.currentLevelData.id) == 0)
                    FlurryUtility.logEventWithParameters("FirstPlay", flurryPara, false);

                // Playing the last unlocked level logs RetryReturn. An earlier level logs
                // RevisitReturn, with the furthest level added to the parameters.
                if(Main.inst.currentLevelData.id == Main.inst.userInfo.GetLastUnlockedLevel())
                    FlurryUtility.logEventWithParameters("RetryReturn", flurryPara, false);
                else {
                    flurryPara.Add("FurthestLevelNumber", Main.inst.userInfo.GetLastUnlockedLevel().ToString());
                    FlurryUtility.logEventWithParameters("RevisitReturn", flurryPara, false);
                }                

                // lastPlayTime is stamped only when the ticket count, before this decrement, is at
                // or above the slot count for the current mode (ExtraTicketSlot with moreTicket,
                // TicketSlot without). Otherwise it is left unchanged.
                if (Main.inst.userInfo.moreTicket && Main.inst.userInfo.ticket >= GameConfig.inst.ExtraTicketSlot)
                    Main.inst.userInfo.lastPlayTime = DateTime.Now.ToFileTime();
                else if (!Main.inst.userInfo.moreTicket && Main.inst.userInfo.ticket >= GameConfig.inst.TicketSlot)
                    Main.inst.userInfo.lastPlayTime = DateTime.Now.ToFileTime();

                Main.inst.userInfo.ticket -= 1;
                Main.inst.userInfo.InscreaseLevelPlayCount(Main.inst.userInfo.levelId);
                // Recomputes the balance and then commits it to userInfo.gold, so the selected
                // boosters are charged before the save.
                UpdateCost();
                Main.inst.userInfo.gold = gold;
                UserInfoManager.Save();


                Debug.Log("Ticket :" + Main.inst.userInfo.ticket);

				if (IsInGame) {
					FlurryUtility.logEventWithParameters(param, flurryPara, false);
				}

                // The popup despawns and validClick is cleared before the scene load begins.
                PopupManager.inst.DespawnPopup(this, false, false);

                validClick = false;

                AudioManager.inst.PlayGUISfx(GUI_SFX.POPUP, 0f);

                SceneManager.inst.LoadScene( "GameScreen", false );
            } else {
                // With no tickets, the popup stays open and the no-ticket popup is spawned on top
                // of it.
                PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.NO_TICKET, string.Empty, null);
            }



            return true;
        }

        // Close only despawns; it does not touch tickets or gold.
        if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray)) {
            
            PopupManager.inst.DespawnPopup(this, false, false);

			if (IsInGame) {
				SceneManager.inst.LoadScene( "LevelSelect", false );
			}
       
            return true;
        }

        // Info does not return, so the same input still reaches the booster buttons below.
        if (buttonInfo != null && buttonInfo.ProcessInput(pressed, hold, released, ray)) {

            PopupManager.inst.SpawnPopup(POPUP_TYPE.INFO, string.Empty, null);
            
        }

        // Every booster button sees the input. A hit toggles that button against the current
        // projected gold, and the balance is then recomputed.
        foreach (BoosterButton bb in boosterButtonList) {
            if ( bb != null && bb.ProcessInput( pressed, hold, released, ray)) {
                bb.SwitchButton(gold, true);
                UpdateCost();
            }
        }
       
        return false;
    }
}
