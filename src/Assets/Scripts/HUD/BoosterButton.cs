/*
 * A booster-selection button for the pre-level briefing. Setup reads the booster from
 * BoosterManager and picks one of three layouts: empty, locked (showing the unlock level) or
 * purchasable (showing the price). SwitchButton handles a tap by opening an unlock, shop or
 * get-gold popup, or by flipping Selected. DisplayUpdate then registers or removes the start
 * booster in BoosterManager and swaps the price and check marks. GetCurrentCost gives the cost a
 * caller can sum for all selected buttons.
 */
using UnityEngine;

public class BoosterButton : Button
{
    public Color SelectingColor;

    BoosterTypeDef boosterType;    
    public bool Selected;
    
    tk2dSprite bg;
    Transform priceNode;
    Transform checkNode;
    bool unlocked = false;

    int cost = 0;
    System.Action<BoosterButton> updateCostCallback;
    Booster booster;

    public void Setup(BoosterTypeDef bt, System.Action<BoosterButton> callback)
    {
        bg = this.gameObject.transform.FindChild("Anim").FindChild("Sprite").GetComponent<tk2dSprite>();
        priceNode = this.transform.FindChild("Anim").FindChild("PriceNode");
        checkNode = this.transform.FindChild("Anim").FindChild("Check");
        Transform lockNode = this.transform.FindChild("Anim").FindChild("LockNode");

        booster = BoosterManager.inst.GetBooster(bt);
        tk2dTextMesh priceText = priceNode.FindChild("Text").GetComponent<tk2dTextMesh>();
        tk2dAnimatedSprite icon = this.transform.FindChild("Anim").FindChild("Icon").GetComponent<tk2dAnimatedSprite>();

        // For example, a booster available after level 5 is unlocked when the last unlocked level
        // is 6, and still locked when it is 5.
        unlocked = (booster.AvailableAfterLevel < Main.inst.userInfo.GetLastUnlockedLevel());
        icon.Play(bt.ToString());
        disabled = false;

        // The empty slot hides its icon, check mark and price; its lock node is left as it is.
        if (bt == BoosterTypeDef.None)
        {
            icon.renderer.enabled = false;
            checkNode.localScale = Vector3.zero;
            priceNode.localScale = Vector3.zero;
        }
        else if (!unlocked)
        {
            tk2dTextMesh lockText = lockNode.FindChild("Text").GetComponent<tk2dTextMesh>();
            lockText.text = booster.AvailableAfterLevel.ToString();
            lockText.Commit();

            checkNode.localScale = Vector3.zero;
            priceNode.localScale = Vector3.zero;

            icon.color = new Vector4(0.28f, 0.28f, 0.5f, 1.0f);
        }
        else
        {
            lockNode.localScale = Vector3.zero;
            priceText.text = booster.Cost.ToString();
            priceText.Commit();

            // The cost and the cost callback are stored only for unlocked boosters; the locked and
            // empty layouts keep cost 0.
            cost = booster.Cost;
            updateCostCallback = callback;
            Selected = BoosterManager.inst.CheckBoosterAvailable(bt);

            DisplayUpdate();
        }
    }

    public override void Reset()
    {
        this.holdTouch = false;
        this._isIntersectRay = false;
    }

    public void GetGoldCallback( string param )
	{
        // Hands the button back to whoever passed the callback to Setup, after the get-gold or
        // shop popup closes.
        updateCostCallback(this);
	}

    public void ShopCallback(string param)
    {
        DisplayUpdate();
    }

    public void SwitchButton(int gold, bool toGetGold = true)
    {
        if (!unlocked)
        {
            PopupManager.inst.SpawnPopup(POPUP_TYPE.UNLOCK_BOOSTER, booster.AvailableAfterLevel.ToString());
            return;
        }

        // A charm booster never toggles here. It only opens the shop, and only when freeze time is
        // not active and toGetGold is set.
        if ((booster.UsageType & BoosterUsageTypeDef.Charm) > 0)
        {
            if (!Main.inst.userInfo.freezeTime)
            {
                //Flurry Event
                if(toGetGold)
                {
                    FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndPlayersCurrentGold("ViewBeachShopFromBriefing");
                    PopupManager.inst.SpawnPopup(POPUP_TYPE.SHOP, string.Empty, GetGoldCallback);
                }
            }
            return;
        }

        // Only selecting is blocked by gold; deselecting is always allowed. For example, with 40
        // gold and a cost of 50, an unselected button opens get-gold instead.
        if (!Selected && gold < cost)
        {
            if(toGetGold)
            {
                FlurryCustomEventManager.inst.LogViewGoldEvent("ViewGoldBriefing");
                PopupManager.inst.SpawnPopup(POPUP_TYPE.GET_GOLD, string.Empty, GetGoldCallback);
            }
			return;
        }
        
        // Only Selected flips here; BoosterManager and the check and price marks change only when
        // DisplayUpdate runs.
        Selected = !Selected;

		if (Selected)
		{
			//Flurry Events for selecting booster
			switch (booster.BoosterType)
			{
				case BoosterTypeDef.StartWithVHBoom:
				   	FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("SelectVHBombBoost");
					break;
				case BoosterTypeDef.StartWithColorBoom:
				    FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("SelectCBombBoost");
					break;
				case BoosterTypeDef.FiveMoreMove:
				  	FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("SelectAddFiveMoves");
					break;
			}
		}
    }

    public int GetCurrentCost()
    {
        // This is 0 for an active freeze-time charm, because DisplayUpdate sets cost to 0 in that
        // case.
        return Selected ? cost : 0;
    }

    public void DisplayUpdate()
    {
        if (!unlocked) return;

        if ((booster.UsageType & BoosterUsageTypeDef.Charm) > 0)
        {
            // An active freeze-time charm is forced to selected, disabled and free, whatever the
            // player picked.
            if (booster.BoosterType == BoosterTypeDef.FreezeTime && Main.inst.userInfo.freezeTime)
            {
                disabled = true;
                Selected = true;
                cost = 0;
            }
        }

        // Keeps BoosterManager's set of start boosters in step with Selected, adding or removing
        // this booster type.
        if (Selected)
        {
            BoosterManager.inst.AddStartBooster(booster.BoosterType);
        }
        else
        {
            BoosterManager.inst.RemoveBooster(booster.BoosterType);
        }

        checkNode.localScale = Selected ? Vector3.one : Vector3.zero;
        priceNode.localScale = Selected ? Vector3.zero : Vector3.one;

        if (Selected)
        {
            bg.animation.Play("buttoncolor_down");
        }
    }
}
