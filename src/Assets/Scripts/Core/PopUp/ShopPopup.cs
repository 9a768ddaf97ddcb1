/*
 * Shop popup for the heart slot and freeze time boosters. Start finds the buttons and labels,
 * shows each booster's cost from BoosterManager, and disables the buy buttons for boosters the
 * user already owns. A buy tap logs an analytics event and opens a confirm popup, passing it the
 * booster type name and BuyCharm as its callback. BuyCharm then spends gold, flags the booster as
 * owned, saves the user info and passes the result on to this popup's own callback.
 */
using UnityEngine;

public class ShopPopup : BasePopup {
	#region Fields
	
	Button buttonClose;
	Button buttonBuyHeart;
	Button buttonInfoHeart;
	Button buttonBuyTime;
	Button buttonInfoTime;
	Button buttonBuyPaint;
	Button buttonInfoPaint;
	
	
	tk2dTextMesh titleText;
	tk2dTextMesh objectiveText;
	tk2dTextMesh timeText;
	
	System.DateTime lastPlayTime;
	
	Booster heartBooster;
	Booster freezeBooster;
	Booster paintBooster;
	
	#endregion
	
	#region MonoBehaviour methods
	void Start () {
		node = transform.FindChild("TransformNode");

		//Cache all the buttons
		buttonClose 	= node.FindChild("PanelTitle").FindChild("ButtonClose").gameObject.GetComponent<Button>();
		buttonBuyHeart 	= node.FindChild("Panel1").FindChild("ButtonBuy").gameObject.GetComponent<Button>();
		buttonBuyTime	= node.FindChild("Panel2").FindChild("ButtonBuy").gameObject.GetComponent<Button>();
		
		heartBooster 	= BoosterManager.inst.GetBooster(BoosterTypeDef.MoreHeartSlots);
		freezeBooster 	= BoosterManager.inst.GetBooster(BoosterTypeDef.FreezeTime);
		
		// Costs are shown as plain numbers with no thousands separator.
		buttonBuyHeart.SetText("" + heartBooster.Cost);
		buttonBuyTime.SetText("" + freezeBooster.Cost);

		tk2dTextMesh title = node.FindChild("PanelTitle").FindChild("Title").gameObject.GetComponent<tk2dTextMesh>();
		title.text = Localization.res.ShopTitle.ToUpper();
		title.Commit();
		tk2dTextMesh lifeText = node.FindChild("Panel1").FindChild("Text").gameObject.GetComponent<tk2dTextMesh>();
		lifeText.text = Localization.res.ShopLife.ToUpper();
		lifeText.Commit();
		tk2dTextMesh freezeTimeText = node.FindChild("Panel2").FindChild("Text").gameObject.GetComponent<tk2dTextMesh>();
		freezeTimeText.text = Localization.res.ShopFreezeTime.ToUpper();
		freezeTimeText.Commit();
		DisplayUpdate();
		btnList.Add(buttonClose);
		btnList.Add(buttonBuyHeart);
		btnList.Add(buttonBuyTime);

		// lastPlayTime is stored as a Windows file time and converted to a local DateTime here.
		lastPlayTime = System.DateTime.FromFileTime(Main.inst.userInfo.lastPlayTime);
		toShow = true;
	}

	#endregion
	
	/// <summary>
	/// The confirm popup calls this with the booster type name it was given. Each booster is
	/// matched and paid for separately, and a purchase needs gold at least equal to the cost. For
	/// example, with 100 gold and a cost of 100 the purchase goes through and leaves 0. The user
	/// info is saved and the callback is invoked even when nothing was bought.
	/// </summary>
	public void BuyCharm(string charm)
	{
		if (charm.Equals(heartBooster.BoosterType.ToString())  && Main.inst.userInfo.gold >= heartBooster.Cost)
		{
			Main.inst.userInfo.moreTicket = true;
			Main.inst.userInfo.gold -= heartBooster.Cost;
			buttonBuyHeart.disabled = true;
		}

		if (charm.Equals(freezeBooster.BoosterType.ToString()) && Main.inst.userInfo.gold >= freezeBooster.Cost)
		{
			Main.inst.userInfo.freezeTime = true;
			Main.inst.userInfo.gold -= freezeBooster.Cost;
			buttonBuyTime.disabled = true;
		}
		
		UserInfoManager.Save();
				
		if (callback!=null)
		{
			callback(string.Empty);
		}
		
	}

	/// <summary>
	/// This only reads the ownership flags and never enables a button again.
	/// </summary>
	void DisplayUpdate()
	{
		if (Main.inst.userInfo.moreTicket)
		{
			buttonBuyHeart.disabled = true;
		}
		
		if (Main.inst.userInfo.freezeTime)
		{
			buttonBuyTime.disabled = true;

		}
		
		if (Main.inst.userInfo.paintOne && buttonBuyPaint != null)
		{
			buttonBuyPaint.disabled = true;		
		}
	}

	public override void Update()
	{
		base.Update();
		
	}

	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
		{
			PopupManager.inst.DespawnPopup(this);
			return true;
		}
		else if (buttonBuyHeart != null && buttonBuyHeart.ProcessInput(pressed, hold, released, ray))
		{
			FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndPlayersCurrentGold("SelectHeartBucket");
			PopupManager.inst.SpawnPopup(POPUP_TYPE.CONFIRM_BUY_CHARM, heartBooster.BoosterType.ToString(), BuyCharm);
			return true;
		}
		else if (buttonBuyTime != null && buttonBuyTime.ProcessInput(pressed, hold, released, ray))
		{
			FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndPlayersCurrentGold("SelectFreezeTime");
			PopupManager.inst.SpawnPopup(POPUP_TYPE.CONFIRM_BUY_CHARM, freezeBooster.BoosterType.ToString(), BuyCharm);
			return true;
		}
		return false;
	}
}
