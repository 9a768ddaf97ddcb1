/*
 * Popup announcing a booster unlock: Init stores the level text, Start fills in the localized
 * title and body with {0} in the body replaced by that level, and the close button despawns the
 * popup.
 */
using UnityEngine;

public class UnlockBoosterPopup : BasePopup
{
	private Button		buttonClose;
	private tk2dTextMesh	titleText, objectiveText;

	private string		level;

	private void Start()
	{
        node = transform.FindChild("TransformNode");

		buttonClose = node.FindChild("ButtonClose").gameObject.GetComponent< Button >();

		titleText = node.FindChild("Title").GetComponent< tk2dTextMesh >();
		titleText.text = Localization.res.UnlockBoosterTitle.ToUpper();
		titleText.Commit();

		objectiveText = node.FindChild("Text").GetComponent< tk2dTextMesh >();
		// Init must run before Start; otherwise level is still null here and {0} is simply
		// removed.
		objectiveText.text = Localization.res.UnlockBoosterBody.Replace("{0}",level).ToUpper();
		objectiveText.Commit();

		btnList.Add(buttonClose);

        toShow = true;
	}

	public override void Init(string param)
	{
		base.Init(param);
		level = param;
	}

	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
		{
			PopupManager.inst.DespawnPopup(this, false);
			
			return true;
		}

        return false;
	}
}
