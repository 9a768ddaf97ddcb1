/*
 * Asks the player to confirm buying one booster. Init parses param as a BoosterTypeDef name and
 * looks up the Booster. Start needs that Booster for the cost label, title, description and icon
 * animation, so Init must run first. Buy closes the popup. With enough gold it hands param to the
 * callback and logs an acquisition event; otherwise it forwards param and the callback to the
 * get-gold popup.
 */
using System;
using UnityEngine;
using GameScene;

public class ConfirmBuyCharmPopup : BasePopup {

    private Button buttonClose;
	private Button buttonBuy;

    private tk2dTextMesh titleText;
    private tk2dTextMesh objectiveText;

    private tk2dAnimatedSprite icon;

    private string param;

    /// <summary>
    /// Set by Init from param; Start and ProcessInput both read it.
    /// </summary>
    private Booster booster;

	/// <summary>
	/// Set for FreezeTime and MoreHeartSlots. It picks which view-gold event is logged when gold
	/// runs short.
	/// </summary>
	bool IsBeach;

	void Start () {


        node = transform.FindChild("TransformNode");
        //initialize gui stuff
        buttonClose = node.FindChild("ButtonClose").gameObject.GetComponent<Button>();
		buttonBuy = node.FindChild("ButtonBuy").gameObject.GetComponent<Button>();
		
		buttonBuy.SetText(booster.Cost.ToString());

        titleText = node.FindChild("Title").GetComponent<tk2dTextMesh>();
        objectiveText = node.FindChild("Text").GetComponent<tk2dTextMesh>();
        

        // Booster types other than these four keep the prefab's texts, and IsBeach stays false for
        // them.
        if (booster.BoosterType == BoosterTypeDef.FreezeTime) {
            titleText.text = Localization.res.ShopFreezeTime.ToUpper();
            objectiveText.text = Localization.res.ShopFreezeTimeDesc.ToUpper();
			IsBeach = true;
        } else if (booster.BoosterType == BoosterTypeDef.MoreHeartSlots) {
            titleText.text = Localization.res.ShopLife.ToUpper();
            objectiveText.text = Localization.res.ShopLifeDesc.ToUpper();
			IsBeach = true;
        } else if (booster.BoosterType == BoosterTypeDef.TenMoreSecond) {
            titleText.text = Localization.res.TenMoreSecondTitle.ToUpper();
            objectiveText.text = Localization.res.TenMoreSecondText.ToUpper();
        } else if (booster.BoosterType == BoosterTypeDef.FiveMoreMove) {
            titleText.text = Localization.res.FiveMoreMoveTitle.ToUpper();
            objectiveText.text = Localization.res.FiveMoreMoveText.ToUpper();
        }

        titleText.Commit();
        objectiveText.Commit();
        icon = node.FindChild("Booster").GetComponent<tk2dAnimatedSprite>();
        // The icon plays a clip named after the enum value, so clip names must match
        // BoosterTypeDef names.
        icon.Play(booster.BoosterType.ToString());
		
        btnList.Add(buttonClose);
		btnList.Add(buttonBuy);
        toShow = true;
	}

    public override void Init(string param) {
        base.Init(param);
        this.param = param;
        // Enum.Parse throws when param is not a BoosterTypeDef name.
        booster = BoosterManager.inst.GetBooster((BoosterTypeDef) Enum.Parse(typeof(BoosterTypeDef), param));
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray) {
        if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray)) {
            PopupManager.inst.DespawnPopup(this, false, false);
            // Resumes only when a game scene manager exists, so the popup also closes cleanly
            // outside gameplay.
            if (GameSceeneManager.inst != null)
                GameSceeneManager.inst.Resume();
            return true;
        }

		if (buttonBuy != null && buttonBuy.ProcessInput( pressed, hold, released, ray )) {
			PopupManager.inst.DespawnPopup(this, false, false);
            
            // This popup only checks the balance; the purchase itself is done by the callback.
            if (Main.inst.userInfo.gold >= booster.Cost) {
                callback(param);
                FlurryGetBoosterEvent(booster.BoosterType);
            } else {
                if (IsBeach) {
                    FlurryCustomEventManager.inst.LogViewGoldEvent("ViewGoldBeachShop");
                } else if (booster.BoosterType == BoosterTypeDef.TenMoreSecond || booster.BoosterType == BoosterTypeDef.FiveMoreMove) {
                    FlurryCustomEventManager.inst.LogViewGoldEvent("ViewGoldGameplay");
                } 

                // The popup is already despawned here. param and callback are passed on unchanged.
                PopupManager.inst.SpawnPopup(POPUP_TYPE.GET_GOLD, param, callback);
            }
			
			return true;
		}
       
        return false;
    }

    /// <summary>
    /// Only FreezeTime and MoreHeartSlots log an acquisition event; other types log nothing.
    /// </summary>
    private void FlurryGetBoosterEvent(BoosterTypeDef boosterType) {
        switch (boosterType) {
            case BoosterTypeDef.FreezeTime:
                FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndPlayersCurrentGold("GetFreezeTime");
                break;

            case BoosterTypeDef.MoreHeartSlots:
                FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndPlayersCurrentGold("GetHeartBucket");
                break;
        }
    }
}
