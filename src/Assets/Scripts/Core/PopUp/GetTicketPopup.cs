/*
 * Offers a ticket refill for gold, or asking friends. Start fills the localized texts and puts the
 * TicketSale price on the buy button. Pressing buy with enough gold spends TicketSale and calls
 * FullfillTicket. Otherwise it spawns the gold popup, handing it "FullTicket" and GetGoldCallback,
 * which repeats the same check and purchase. Update disables the buy button once tickets reach
 * their cap.
 */
using System;
using UnityEngine;

public class GetTicketPopup : BasePopup
{
    private Button buttonClose;
    private Button buttonBuy;
    private Button buttonAsk;
    private tk2dTextMesh titleText;
    private tk2dTextMesh objectiveText;

    private void Start()
    {
        node = transform.FindChild("TransformNode");
        buttonClose = node.FindChild("ButtonClose").gameObject.GetComponent<Button>();
        buttonBuy = node.FindChild("Panel1").FindChild("ButtonBuy").gameObject.GetComponent<Button>();
        buttonAsk = node.FindChild("Panel2").FindChild("ButtonAsk").gameObject.GetComponent<Button>();
        titleText = node.FindChild("Title").gameObject.GetComponent<tk2dTextMesh>();
        titleText.text = Localization.res.GetMoreTicketTitle.ToUpper();
        titleText.Commit();

        var bodyText = node.FindChild("TextDesc").gameObject.GetComponent<tk2dTextMesh>();
        bodyText.text = Localization.res.GetMoreTicketBody.ToUpper();
        bodyText.Commit();

        var header1 = node.FindChild("Panel1").FindChild("TextHeader").gameObject.GetComponent<tk2dTextMesh>();
        header1.text = Localization.res.GetMoreTicketBuy.ToUpper();
        header1.Commit();

        var header2 = node.FindChild("Panel2").FindChild("TextHeader").gameObject.GetComponent<tk2dTextMesh>();
        header2.text = Localization.res.GetMoreTicketAsk.ToUpper();
        header2.Commit();

        buttonAsk.SetText(Localization.res.GetMoreTicketAskBtn.ToUpper());
        // The button shows the same TicketSale value that is checked and deducted on purchase.
        buttonBuy.SetText(GameConfig.inst.TicketSale.ToString());

        btnList.Add(buttonBuy);
        btnList.Add(buttonAsk);
        btnList.Add(buttonClose);

        toShow = true;
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
        {
            PopupManager.inst.DespawnPopup(this, false, false);
            return true;
        }

        if (buttonBuy != null && buttonBuy.ProcessInput(pressed, hold, released, ray))
        {
            // With TicketSale 30 and 50 gold, 30 is spent and 20 is left; with 20 gold the gold
            // popup opens instead.
            if (Main.inst.userInfo.gold >= GameConfig.inst.TicketSale)
            {
                Main.inst.userInfo.gold -= GameConfig.inst.TicketSale;
                Main.inst.userInfo.FullfillTicket();
                PopupManager.inst.DespawnPopup(this, false, false);
            }
            else
            {
                // The spawned gold popup receives "FullTicket" and GetGoldCallback, so the refill
                // can finish after gold is bought.
                PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.GET_GOLD, "FullTicket", GetGoldCallback);
            }
            return true;
        }

        if (buttonAsk != null && buttonAsk.ProcessInput(pressed, hold, released, ray))
        {
            PopupManager.inst.SpawnPopup(POPUP_TYPE.COMMING_SOON, string.Empty, null);
            return true;
        }

        return false;
    }

    public void GetGoldCallback(string param)
    {
        // Nothing happens unless param is "FullTicket" and gold now covers TicketSale; otherwise
        // this popup stays open unchanged.
        if (param == "FullTicket" && Main.inst.userInfo.gold >= GameConfig.inst.TicketSale)
        {
            Main.inst.userInfo.gold -= GameConfig.inst.TicketSale;
            Main.inst.userInfo.FullfillTicket();
            PopupManager.inst.DespawnPopup(this, false, false);
        }
    }

    public override void Update()
    {
        base.Update();
        if (buttonBuy.disabled == false)
        {
            // The cap is ExtraTicketSlot when moreTicket is set, else TicketSlot. && binds tighter
            // than ||, so each half pairs a flag with its own cap. The button is not re-enabled in
            // this class.
            if (Main.inst.userInfo.moreTicket && Main.inst.userInfo.ticket >= GameConfig.inst.ExtraTicketSlot || Main.inst.userInfo.moreTicket == false && Main.inst.userInfo.ticket >= GameConfig.inst.TicketSlot)
            {
                buttonBuy.disabled = true;
            }
        }
    }
}
