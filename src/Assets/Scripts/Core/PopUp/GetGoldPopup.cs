/*
 * Shows five gold packs from PurchaseUtility.ItemList, lets the player buy one, then animates the
 * gold total before closing. Start fills each panel's price, quantity and save label and registers
 * the buttons. ProcessInput either credits gold directly in the editor or hands the item to
 * PurchaseUtility.PurchaseItem. Purchase results come back as messages in
 * PurchaseUtility.OutputMessageList, which Update reads every frame. Most outcomes end in a
 * coroutine that sets goldRunning to block input, despawns the popup, invokes callback with the
 * param given to Init and sets toDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PurchaseEventType = PurchaseUtility.PurchaseEventType;

public class GetGoldPopup : BasePopup
{
    private Button buttonClose;
    /// <summary>
    /// The five buy buttons in panel order; ProcessInput scans them to find the pressed one.
    /// </summary>
    private List<ButtonBuyItem> buttonBuy;
    private Switch switchSound;
    private tk2dTextMesh titleText;
    private tk2dTextMesh objectiveText;
    private tk2dTextMesh mainGoldText;
    /// <summary>
    /// The param passed to Init. It is handed back to callback and compared with booster names to
    /// decide whether the shadow is cleared on despawn.
    /// </summary>
    private string param;
    /// <summary>
    /// Set when a gold coroutine starts, and from then on ProcessInput ignores all input; nothing
    /// in this class clears it again.
    /// </summary>
    private bool goldRunning;

    private void Start()
    {
        node = transform.FindChild("TransformNode");
        buttonClose = node.FindChild("PanelTitle").FindChild("ButtonClose").gameObject.GetComponent<Button>();
        titleText = node.FindChild("PanelTitle").FindChild("Title").gameObject.GetComponent<tk2dTextMesh>();
        titleText.text = Localization.res.GetMoreGoldTitle.ToUpper();
        titleText.Commit();

        mainGoldText = node.FindChild("PanelGold").FindChild("Text").gameObject.GetComponent<tk2dTextMesh>();
        mainGoldText.text = Main.inst.userInfo.gold.ToString();
        mainGoldText.Commit();

        btnList.Add(buttonClose);

        //init item data
        buttonBuy = new List<ButtonBuyItem>();
        // Panels are named Panel1 to Panel5 and panel i shows ItemList[i - 1], so ItemList must
        // hold at least five items.
        for (int i = 1; i <= 5; i++)
		{
            var buyButton = node.FindChild("Panel" + i).FindChild("ButtonBuy").
                GetComponent<ButtonBuyItem>();
            buyButton.SetText("$" + PurchaseUtility.ItemList[i - 1].Price);
            var amountText = node.FindChild("Panel" + i).FindChild("TextAmount").GetComponent<tk2dTextMesh>();
            amountText.text = string.Empty + PurchaseUtility.ItemList[i - 1].Quantity;
            amountText.Commit();
            var coinText = node.FindChild("Panel" + i).FindChild("TextGoldCoins").GetComponent<tk2dTextMesh>();
            coinText.text = Localization.res.GetMoreGoldCoins.ToUpper();
            coinText.Commit();
            //init iap
            buyButton.SetPurchaseItemData(PurchaseUtility.ItemList[i - 1]);

            // Panel1 has no save label. Panels 2 to 5 put a fixed percentage into the {0} slot of
            // the localized text; for example, panel 4 gets 55.
            if (i >= 2)
            {
                var saveText = node.FindChild("Panel" + i).FindChild("TextSave").GetComponent<tk2dTextMesh>();
				int save = 33;
                if (i == 3) { save = 40; }
                if (i == 4) { save = 55; }
                if (i == 5) { save = 60; }
                saveText.text = Localization.res.GetMoreGoldSave.ToUpper().Replace("{0}", save.ToString());
                saveText.Commit();
            }

            buttonBuy.Add(buyButton);
            btnList.Add(buyButton);
        }

        toShow = true;

        var goldNode = node.FindChild("PanelGold");
        // Moves the gold panel to the point (Screen.width, Screen.height) while keeping its own z.
        goldNode.transform.position = new Vector3(Screen.width, Screen.height, goldNode.transform.position.z);
        InitStoreKit();
    }

    /// <summary>
    /// Success path: animates the gold text, waits for the animation plus GetGoldTextDelay,
    /// despawns, waits GetGoldCallbackDelay and then calls back.
    /// </summary>
    private IEnumerator UpdateGold()
    {
        goldRunning = true;
        var goldTransition = mainGoldText.GetComponent<Transition>();
        // Adds a NUMBER transition from startTime 0 over GetGoldTextTime toward the gold total
        // held in target.x, so gold must already be credited before this coroutine starts.
        var goldTextNode = goldTransition.AddNode(string.Empty);
        goldTextNode.duration = GameConfig.inst.GetGoldTextTime;
        goldTextNode.type = TRANS_TYPE.NUMBER;
        goldTextNode.startTime = 0f;
        goldTextNode.target = new Vector4(Main.inst.userInfo.gold, 0, 0f, 0f);
        goldTransition.CommitNode(goldTextNode);

        yield return new WaitForSeconds(GameConfig.inst.GetGoldTextTime + GameConfig.inst.GetGoldTextDelay);

        // The shadow is kept only when param equals the FreezeTime or MoreHeartSlots booster name;
        // for example, "FreezeTime" gives clearShadow false, while any other param, null included,
        // clears it.
        var clearShadow = !(param == BoosterTypeDef.FreezeTime.ToString() || param == BoosterTypeDef.MoreHeartSlots.ToString());
        PopupManager.inst.DespawnPopup(this, false, clearShadow);
        yield return new WaitForSeconds(GameConfig.inst.GetGoldCallbackDelay);
        if (callback != null) { callback(param); }
        // toDestroy is set last, after the callback has run.
        toDestroy = true;
    }

    /// <summary>
    /// Error path: starts the same number transition but despawns at once without waiting for it,
    /// then waits delaySecond (0 from both callers in Update) before calling back.
    /// </summary>
    private IEnumerator UpdateGoldForError(float delaySecond)
    {
        goldRunning = true;
        var goldTransition = mainGoldText.GetComponent<Transition>();
        var goldTextNode = goldTransition.AddNode(string.Empty);
        goldTextNode.duration = GameConfig.inst.GetGoldTextTime;
        goldTextNode.type = TRANS_TYPE.NUMBER;
        goldTextNode.startTime = 0f;
        goldTextNode.target = new Vector4(Main.inst.userInfo.gold, 0, 0f, 0f);
        goldTransition.CommitNode(goldTextNode);

        var clearShadow = !(param == BoosterTypeDef.FreezeTime.ToString() || param == BoosterTypeDef.MoreHeartSlots.ToString());
        PopupManager.inst.DespawnPopup(this, false, clearShadow);
        yield return new WaitForSeconds(delaySecond);
        if (callback != null) { callback(param); }
        toDestroy = true;
    }

    /// <summary>
    /// Plays the node's destroy clip and slides friendNode out, skipping whichever is absent; the
    /// base method is not called.
    /// </summary>
    public override void DespawnPopup()
    {
        if (node != null) { node.animation.Play(destroyAnimName); }
        if (friendNode != null) { friendNode.animation.Play("Slide-BottomOUT"); }
    }

    /// <summary>
    /// Keeps param after the base class handles it, for the callback and the shadow rule.
    /// </summary>
    public override void Init(string param)
    {
        base.Init(param);
        this.param = param;
    }

    public void InitStoreKit()
    {
    }

    public void DisableStoreKitEventListener()
    {
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        // While a gold coroutine runs, every press is swallowed and false is returned.
        if (goldRunning) { return false; }

        // Closing despawns and invokes callback with param right away, with no change to gold.
        if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
        {
            DisableStoreKitEventListener();
            var clearShadow = !(param == BoosterTypeDef.FreezeTime.ToString() || param == BoosterTypeDef.MoreHeartSlots.ToString());
            PopupManager.inst.DespawnPopup(this, false, clearShadow);
            toDestroy = true;
            if (callback != null) { callback(param); }
            return true;
        }

        // Every buy button is checked, and the method returns false after this loop even when one
        // was pressed.
        foreach (var button in buttonBuy)
        {
            if (button.ProcessInput(pressed, hold, released, ray))
            {
                // In the Unity editor the item's Quantity is added and saved directly and the
                // success coroutine runs; on a device the item goes to PurchaseItem and the result
                // arrives later through Update.
                if (Application.isEditor)
                {
                    Main.inst.userInfo.gold += button.GetPurchaseItemData().Quantity;
                    UserInfoManager.Save();
                    StartCoroutine(UpdateGold());
                }
                else
                {
                    Debug.LogWarning("GetGoldPopup.ProcessInput PressButton : " + button.GetPurchaseItemData().Id);
                    PurchaseUtility.PurchaseItem(button.GetPurchaseItemData());
                }
            }
        }

        return false;
    }

    public override void Update()
    {
        base.Update();

        // Messages addressed to this popup are counted only to decide whether to log the list's
        // size.
        var filteredMessage = PurchaseUtility.OutputMessageList.Where(x => x.To == (int)ObservableTypeDef.GUI_GET_GOLD_POPUP).ToList();
        if (filteredMessage.Count > 0) { Debug.LogWarning("GetGoldPopup.Update PurchaseUtility.OutputMessageList Total: " + PurchaseUtility.OutputMessageList.Count); }

        // The handling loop walks the whole list and acts on messages whose From is
        // AUDIO_MANAGER_CONTROLLER, whatever their To.
        foreach (var message in PurchaseUtility.OutputMessageList)
        {
            if (message.From == (int)ObservableTypeDef.AUDIO_MANAGER_CONTROLLER)
            {
				//process buy success
				if ((PurchaseEventType)message.EventType == PurchaseEventType.PurchaseSuccess)
				{
					Debug.LogWarning("GetGoldPopup.Update GetBuyItem: " + message.Data[0]);
					// Data[1] must hold the PurchaseItemData. Its Quantity is credited and saved
					// before the coroutine reads the total; for example, 500 gold plus a 100-coin
					// item animates to 600.
					var selectItem = (PurchaseItemData)message.Data[1];
					Debug.LogWarning("GetGoldPopup.Update GetCoin: " + selectItem.Quantity);
					Main.inst.userInfo.gold += selectItem.Quantity;
					UserInfoManager.Save();
					FlurryCustomEventManager.inst.LogBuyGoldEvent(selectItem.Id);
					StartCoroutine(UpdateGold());
				}
                else if ((PurchaseEventType)message.EventType == PurchaseEventType.PurchaseFail) //Error
                {
                    // A failed purchase closes the popup through the error coroutine with no gold
                    // added.
                    Debug.LogWarning("GetGoldPopup.Update Message PurchaseEventType.PurchaseFail Error " + message.Data[0]);					
                    StartCoroutine(UpdateGoldForError(0f));
                }
				else if ((PurchaseEventType)message.EventType == PurchaseEventType.PurchaseNotSupport) //Error
				{
					Debug.LogWarning("GetGoldPopup.Update Message PurchaseEventType.PurchaseNotSupport Error " + message.Data[0]);
					// Runs the success coroutine without crediting gold, so the text animates to
					// the unchanged total.
					StartCoroutine(UpdateGold());
				}	
				else if ((PurchaseEventType)message.EventType == PurchaseEventType.QueryInventoryFailed) //Error
				{
					Debug.LogWarning("GetGoldPopup.Update Message PurchaseEventType.QueryInventoryFailed Error " + message.Data[0]);
					StartCoroutine(UpdateGoldForError(0f));
				}
                else if ((PurchaseEventType)message.EventType == PurchaseEventType.ConsumeItemFail) //Error
                {
                    // Only logged: no coroutine starts, so the popup stays open and input stays
                    // enabled.
                    Debug.LogWarning("GetGoldPopup.Update Message PurchaseEventType.ConsumeItemFail Error " + message.Data[0]);
                }
            }
        }
        // Runs every frame after the loop, including frames where no message matched.
        PurchaseUtility.ClearMessageData();
    }
}
