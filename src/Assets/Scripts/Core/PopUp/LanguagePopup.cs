/*
 * Lets the player choose a UI language and marks the current one with a check sprite. Start
 * collects the language buttons and places the check. A press stores the matching code in
 * GameSetting, saves it, reinitializes Localization and asks PopupManager to set text on popups.
 * SetAllText refreshes this popup's title.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LanguagePopup : BasePopup
{
    private Button buttonClose;
    private tk2dTextMesh titleText;
    private tk2dTextMesh objectiveText;
    private List<Button> lanBtnList;
    private Transform check;

    private void Start()
    {
        node = transform.FindChild("TransformNode");
        buttonClose = node.FindChild("ButtonClose").gameObject.GetComponent<Button>();
        titleText = node.FindChild("Title").GetComponent<tk2dTextMesh>();

		this.lanBtnList = new List<Button>();

		this.check = node.FindChild ("CheckSprite");

        // The loop bound is 1, so only Button1 is collected and lanBtnList holds one entry.
        for (int i = 1; i <= 1; i++)
		{
			var btn = node.FindChild ("Button" + i).gameObject.GetComponent<Button> ();
			// hard code set the check sprite 
			var isSelect = false;
			if (i == 1 && Localization.code.Equals ("en-US")) {isSelect = true;}
			if (i == 2 && Localization.code.Equals ("da-DK")) {isSelect = true;}
			if (i == 3 && Localization.code.Equals ("es-ES")) {isSelect = true;}
			if (isSelect) {
				// The check takes the button's x and y with a fixed z of -0.6.
				this.check.localPosition = new Vector3(btn.transform.localPosition.x, btn.transform.localPosition.y, -0.6F);
			}
            this.lanBtnList.Add(btn);
        }

        SetAllText();

        btnList.AddRange(lanBtnList);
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
        // Buttons are counted from 1 so that i matches the language index used below.
        for (int i = 1; i <= lanBtnList.Count; i++)
        {
            if (lanBtnList[i - 1] != null && lanBtnList[i - 1].ProcessInput(pressed, hold, released, ray))
            {
                bool set = false;

				if (i == 1) { GameSetting.inst.languageCode = "en-US"; set = true; }
				if (i == 2) { GameSetting.inst.languageCode = "da-DK"; set = true; }
				if (i == 3) { GameSetting.inst.languageCode = "es-ES"; set = true; }

				if (set)
				{
					GameSetting.Save();
					Localization.Init(GameSetting.inst.languageCode);
					// If the code after Init is en-US the check goes on the first button;
					// otherwise it goes on the pressed one.
					if (Localization.code.Equals("en-US"))
					{
						this.check.localPosition = new Vector3(this.lanBtnList[0].transform.localPosition.x, this.lanBtnList[0].transform.localPosition.y, -0.6F);
					}
					else
					{
						this.check.localPosition = new Vector3(this.lanBtnList[i - 1].transform.localPosition.x, this.lanBtnList[i - 1].transform.localPosition.y, -0.6F);
					}
				}

                // Text is refreshed after any language-button press, whether or not a code was
                // set.
                PopupManager.inst.SetTextAllPopup();
            }
        }
        return false;
    }

	public override void SetAllText()
	{
		this.titleText.text = Localization.res.Languages.ToUpper();
		this.titleText.Commit();
	}
}
