/*
 * Shows a popup with a close button, a button that opens the configured social page, and an
 * optional clickable mail text. ProcessInput checks Close, then the social button, then the mail
 * text's collider.
 */
using System.Collections.Generic;
using UnityEngine;
using GameScene;

public class CommingSoonPopup : BasePopup {

    private Transform mail;
    private Button buttonClose;
	private Button buttonFB;

    private tk2dTextMesh titleText;
    private tk2dTextMesh objectiveText;

	void Start () {


        node = transform.FindChild("TransformNode");
        //initialize gui stuff
        buttonClose = node.FindChild("ButtonClose").gameObject.GetComponent<Button>();
		buttonFB = node.FindChild("ButtonFB").gameObject.GetComponent<Button>();
		

        // Bg2 is optional. Without it, mail stays null and the mail check in ProcessInput is
        // skipped.
        if (node.FindChild("Bg2") != null)
            mail = node.FindChild("Bg2").FindChild("Text2");

        LevelData curData = Main.inst.currentLevelData;


        btnList.Add(buttonClose);
        btnList.Add(buttonFB);
        toShow = true;
	}

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray) {
        if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray)) {
           
            PopupManager.inst.DespawnPopup(this, false, false);
            return true;
        }

		if (buttonFB != null && buttonFB.ProcessInput( pressed, hold, released, ray)) {
            // The visit event is logged only on the first press, because facebookLiked stays set
            // afterwards. The URL opens on every press.
            if (!Main.inst.userInfo.facebookLiked) {
                Main.inst.userInfo.facebookLiked = true;

                Dictionary<string,string> flurryPara = new Dictionary<string, string>();
                flurryPara.Add("FurthestLevelNumber", Main.inst.userInfo.GetLastUnlockedLevel().ToString());
                FlurryUtility.logEventWithParameters("VisitFB", flurryPara, false);
            }

            Application.OpenURL(GameConfig.inst.FacebookUrl	);
			
			return true;
		}

        if (mail != null) {
            // The mail text uses its own collider rather than a Button. It reacts when the ray
            // hits that collider on a press, and it does not consume the input.
            if (mail.collider.bounds.IntersectRay( ray ) && pressed ) {
                Debug.Log("Mail");
                Application.OpenURL("mailto:feedback@studio.example?subject=Juice%20Fruit%20Feedback");
            }

        }

       
        return false;
    }
}
