/*
 * An in-game booster button. Setup builds an empty, locked or priced layout much like the briefing
 * button and caches the sparkle border and the animated icon. SwitchButton asks BoosterManager to
 * select the booster and, if it agrees, turns on the icon animation, border, sparkles and the
 * board's booster mode, and spawns a fly-in popup. Deselecting undoes each of these and clears
 * every in-game booster in the manager. Only one in-game booster is active per manager call.
 */
using UnityEngine;

public class BoosterInGameButton : Button
{
    BoosterTypeDef boosterType;
    bool selected = false;
    bool unlocked = false;
    tk2dSprite bg;
    Transform border;
    Transform priceNode;
    Transform animIcon;
    Booster booster;
    AnimatedSpriteController[] sparkles;
    BasePopup relatedPopup = null;

	public void Setup(BoosterTypeDef bt)
	{
        bg = this.gameObject.transform.FindChild("Anim").FindChild("Sprite").GetComponent<tk2dSprite>();
        priceNode = this.transform.FindChild("Anim").FindChild("PriceNode");
        Transform lockNode = this.transform.FindChild("Anim").FindChild("LockNode");

        booster = BoosterManager.inst.GetBooster(bt);
        tk2dTextMesh priceText = priceNode.FindChild("Text").GetComponent<tk2dTextMesh>();
        animIcon = this.transform.FindChild("Anim").FindChild("AnimIcon");
        tk2dAnimatedSprite icon = animIcon.FindChild("Icon").GetComponent<tk2dAnimatedSprite>();
        // The sparkle controllers are collected once here and reused by SetSparkles.
        border = this.transform.FindChild("Anim").FindChild("Border").FindChild("Sparkles");
        sparkles = border.GetComponentsInChildren<AnimatedSpriteController>();
        unlocked = (booster.AvailableAfterLevel < Main.inst.userInfo.GetLastUnlockedLevel());
        icon.Play(bt.ToString());
        disabled = false;
        // The border stays hidden until the booster is selected.
        border.transform.parent.renderer.enabled = false;
        // Stored because SwitchButton and the analytics switch both read it later.
        boosterType = bt;

        if (bt == BoosterTypeDef.None)
        {
            icon.renderer.enabled = false;
            priceNode.localScale = Vector3.zero;
        }
        else if (!unlocked)
        {
            tk2dTextMesh lockText = lockNode.FindChild("Text").GetComponent<tk2dTextMesh>();
            lockText.text = booster.AvailableAfterLevel.ToString();
            lockText.Commit();

            priceNode.localScale = Vector3.zero;
            icon.color = new Vector4(0.28f, 0.28f, 0.5f, 1.0f);
        }
        else
        {
            lockNode.localScale = Vector3.zero;
            priceText.text = booster.Cost.ToString();
            priceText.Commit();
        }
    }

    public override void Reset()
    {
        this.holdTouch = false;
        this._isIntersectRay = false;
    }

    public void SwitchButton(bool forceNoSelect = false)
    {
        if (!unlocked)
        {
            return;
        }

        // Forcing selected to true sends the code down the deselect branch and the flip then
        // leaves it false, so this always ends switched off.
        if (forceNoSelect)
        {
            this.selected = true;
        }

        if(!selected)
        {
            // The manager can refuse the selection; in that case nothing on the button changes.
            if (!BoosterManager.inst.SelectInGameBooster(boosterType))
            {
                return;
            }
        }
        else
        {
            // This clears all in-game boosters, not only this button's.
            BoosterManager.inst.RemoveAllInGameBooster();
        }

        selected = !selected;

        if (selected)
        {
            animIcon.animation.Play();
            border.transform.parent.renderer.enabled = true;
            SetSparkles(true);

			FlurryEventsForSelectingBooster();

            GameScene.GameSceeneManager.boardManager.ActiveInGameBooster(boosterType, true);
            // The popup is kept so that deselecting can despawn it.
            relatedPopup = PopupManager.inst.SpawnPopup(POPUP_TYPE.BOOSTER_FLY_IN, booster.BoosterType.ToString());
        }
        else
        {
            if (relatedPopup != null)
            {
                PopupManager.inst.DespawnPopup(relatedPopup);
            }
            
            GameScene.GameSceeneManager.boardManager.ActiveInGameBooster(boosterType, false);
            border.transform.parent.renderer.enabled = false;
            animIcon.animation.Stop();
            SetSparkles(false);
        }
    }

    void SetSparkles(bool active)
    {
        foreach (AnimatedSpriteController sc in sparkles)
        {
            if (active)
            {
                sc.Play();
            }
            else
            {
                sc.Stop();
            }
        }
    }

    void FlurryEventsForSelectingBooster()
    {
        switch (boosterType)
        {
            case BoosterTypeDef.ShuffleGameBoard:
                FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("SelectShuffleBoard");
                break;
            case BoosterTypeDef.SwitchTwoFruits:
                FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("SelectSwitchFruits");
                break;
            case BoosterTypeDef.RemoveOneFruit:
                FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("SelectRemoveFruit");
                break;
            case BoosterTypeDef.DestroyCastle:
                FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold("SelectDestroyObstacles");
                break;
        }
    }    
}
