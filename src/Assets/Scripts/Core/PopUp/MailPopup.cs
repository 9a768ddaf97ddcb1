/*
 * Shows a mail panel with a close button and an ask button. Ask opens the coming-soon popup and
 * close despawns this one.
 */
using UnityEngine;

public class MailPopup : BasePopup
{
    private Button buttonClose;
    private Button buttonAsk;
    private tk2dTextMesh titleText;
    private tk2dTextMesh objectiveText;

    private void Start()
    {
        node = transform.FindChild("TransformNode");
        buttonClose = node.FindChild("ButtonClose").gameObject.GetComponent<Button>();
        buttonAsk = node.FindChild("ButtonAsk").gameObject.GetComponent<Button>();
        
        var level = Main.inst.currentLevelData;

        btnList.Add(buttonClose);
        btnList.Add(buttonAsk);

        toShow = true;
    }
	
    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
        {
            PopupManager.inst.DespawnPopup(this, false, false);
            return true;
        }

        if (buttonAsk != null && buttonAsk.ProcessInput(pressed, hold, released, ray))
        {
            // Opens a second popup with no param or callback, and this popup stays open.
            PopupManager.inst.SpawnPopup(POPUP_TYPE.COMMING_SOON, string.Empty, null);
            return true;
        }

        return false;
    }
}
