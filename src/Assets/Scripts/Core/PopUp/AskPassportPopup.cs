/*
 * Shows a popup that offers passports. Start finds the close and buy buttons and the title and
 * description text under the "TransformNode" child. It fills the text from Localization in upper
 * case and queues both buttons for the staggered reveal that BasePopup.Update plays. ProcessInput
 * tries each button in turn and stops at the first one that handles the ray.
 */
using UnityEngine;

public class AskPassportPopup : BasePopup 
{
	Button buttonClose;
	Button buttonBuy;
	Button buttonAsk;
	tk2dTextMesh titleText;
	tk2dTextMesh objectiveText;
	
	// Use this for initialization
	void Start () {
		node = transform.FindChild("TransformNode");
		
		buttonClose = node.FindChild("ButtonClose").gameObject.GetComponent<Button>();
		buttonBuy = node.FindChild("ButtonBuy").gameObject.GetComponent<Button>();
		
		titleText = node.FindChild("Title").gameObject.GetComponent<tk2dTextMesh>();
		titleText.text = Localization.res.AskPassportTitle.ToUpper();
        titleText.Commit();


        tk2dTextMesh objectiveText = node.FindChild("Text").gameObject.GetComponent<tk2dTextMesh>();
		objectiveText.text = Localization.res.AskPassportDesc.ToUpper();
        objectiveText.Commit();
		// Buttons scale in in the order they are added, so buy appears before close.
		btnList.Add(buttonBuy);
		btnList.Add(buttonClose);
		toShow = true;
	}

	public override bool ProcessInput (bool pressed, bool hold, bool released, Ray ray)
	{
		if (buttonClose!=null && buttonClose.ProcessInput(pressed,hold,released,ray))
		{
			PopupManager.inst.DespawnPopup(this);
			return true;
		}
		if (buttonBuy!=null && buttonBuy.ProcessInput(pressed,hold,released,ray))
		{
			// Buying sets the stored passport count to 3 outright. It then sends
			// UPDATE_PASSPORT_NUMBER from the popup manager to the normal menu GUI before the
			// popup is despawned.
			Main.inst.userInfo.passport = 3;
			
			MessageData msg = new MessageData();
			msg.EventType = (int)InGameManager.InGameEvent.UPDATE_PASSPORT_NUMBER;
			msg.From = (int)Main.APP_STATE.MenuScene + (int)MenuSceenManager.ModuleType.POPUP_MANAGER;
			msg.To = (int)Main.APP_STATE.MenuScene + (int)MenuSceenManager.ModuleType.GUI_NORMAL;
			
			SceneManager.inst.PushMessageData(msg);
			
			PopupManager.inst.DespawnPopup(this);
			
			return true;
			
		}
		if (buttonAsk!=null && buttonAsk.ProcessInput(pressed,hold,released,ray))
		{
			PopupManager.inst.SpawnPopup(POPUP_TYPE.COMMING_SOON,string.Empty,null);
			return true;
		}
		return false;
	}
}
