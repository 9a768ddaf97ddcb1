/*
 * Shown when tickets run out: a countdown to the next ticket, plus offers to buy a refill with
 * gold or ask friends. Update calls UpdateTicket every frame, shows the returned span and disables
 * buy once tickets reach their cap. Buying spends TicketSale gold and calls FullfillTicket. When
 * gold is short it spawns the gold popup with "FullTicket" and GetGoldCallback, which retries the
 * purchase.
 */
using System;
using UnityEngine;

public class NoTicketPopup : BasePopup
{
    private Button buttonClose;
    private Button buttonBuy;
    private Button buttonAsk;
    private tk2dTextMesh titleText;
    private tk2dTextMesh objectiveText;
    private tk2dTextMesh timeText;
    private DateTime lastPlayTime;

    private void Start()
    {
        node = transform.FindChild("TransformNode");
        buttonClose = node.FindChild("ButtonClose").gameObject.GetComponent<Button>();
        buttonBuy = node.FindChild("Panel1").FindChild("ButtonBuy").gameObject.GetComponent<Button>();
        buttonAsk = node.FindChild("Panel2").FindChild("ButtonAsk").gameObject.GetComponent<Button>();
        timeText = node.FindChild("TimerNode").FindChild("Hole").FindChild("Text").GetComponent<tk2dTextMesh>();
        titleText = node.FindChild("Title").gameObject.GetComponent<tk2dTextMesh>();
        titleText.text = Localization.res.NoMoreTicketTitle.ToUpper();
        titleText.Commit();

        var bodyText = node.FindChild("TextDesc").gameObject.GetComponent<tk2dTextMesh>();
        bodyText.text = Localization.res.NoMoreTicketBody.ToUpper();
        bodyText.Commit();

        var header1 = node.FindChild("Panel1").FindChild("TextHeader").gameObject.GetComponent<tk2dTextMesh>();
        header1.text = Localization.res.NoMoreTicketBuy.ToUpper();
        header1.Commit();

        var header2 = node.FindChild("Panel2").FindChild("TextHeader").gameObject.GetComponent<tk2dTextMesh>();
        header2.text = Localization.res.NoMoreTicketAsk.ToUpper();
        header2.Commit();

        var mainText = node.FindChild("TimerNode").FindChild("Text").gameObject.GetComponent<tk2dTextMesh>();
        mainText.text = Localization.res.NoMoreTicketWaitingTime.ToUpper();
        mainText.Commit();

        buttonAsk.SetText(Localization.res.NoMoreTicketAskBtn.ToUpper());
        buttonBuy.SetText(GameConfig.inst.TicketSale.ToString());

        btnList.Add(buttonBuy);
        btnList.Add(buttonAsk);
        btnList.Add(buttonClose);

        // DateTime.FromFileTime reads lastPlayTime as a Windows file time and converts it to local
        // time.
        lastPlayTime = DateTime.FromFileTime(Main.inst.userInfo.lastPlayTime);

        toShow = true;
    }

    public override void Update()
    {
        base.Update();

        // UpdateTicket runs every frame and returns the span shown in the timer.
        var timeSpan = Main.inst.userInfo.UpdateTicket(); 

        // Shows the Minutes and Seconds components as mm:ss; for example, 4 min 7 s gives "04:07".
        // Any hours component is not shown, so 1:02:03 reads "02:03".
        timeText.text = timeSpan.Minutes.ToString("00") + ":" + timeSpan.Seconds.ToString("00");
        timeText.Commit();

        if (buttonBuy.disabled == false)
        {
            // The cap is ExtraTicketSlot with moreTicket, else TicketSlot; for example, moreTicket
            // false, TicketSlot 5 and ticket 5 disables buy. The button is not re-enabled in this
            // class.
            if (Main.inst.userInfo.moreTicket && Main.inst.userInfo.ticket >= GameConfig.inst.ExtraTicketSlot || Main.inst.userInfo.moreTicket == false && Main.inst.userInfo.ticket >= GameConfig.inst.TicketSlot)
            {
                buttonBuy.disabled = true;
            }
        }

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
            // Gold is checked before deducting, so the balance never drops below zero here.
            if (Main.inst.userInfo.gold >= GameConfig.inst.TicketSale)
            {
                Main.inst.userInfo.gold -= GameConfig.inst.TicketSale;
                Main.inst.userInfo.FullfillTicket();
                PopupManager.inst.DespawnPopup(this, false, false);
            }
            else
            {
                // When gold is short, the gold popup is spawned with "FullTicket" and
                // GetGoldCallback so the refill can finish later.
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
        // Completes the refill only if gold now covers TicketSale; otherwise this popup stays open
        // unchanged.
        if (param == "FullTicket" && Main.inst.userInfo.gold >= GameConfig.inst.TicketSale)
        {
            Main.inst.userInfo.gold -= GameConfig.inst.TicketSale;
            Main.inst.userInfo.FullfillTicket();
            PopupManager.inst.DespawnPopup(this, false, false);
        }
    }
}
