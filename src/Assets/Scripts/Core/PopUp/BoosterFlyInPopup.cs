/*
 * Shows a bar that describes a booster. Init parses param as a BoosterTypeDef name and fetches
 * that booster from BoosterManager; Start reads booster, so Init must have run before it. Start
 * places the bar low on the screen, picks localized text for four booster types and plays the icon
 * animation named after the type. It then queues the bar for the BasePopup reveal. ProcessInput
 * returns false, so the bar never reports input as handled.
 */
using UnityEngine;

public class BoosterFlyInPopup : BasePopup 
{
	Button buttonClose;
	Button buttonBuy;
	tk2dTextMesh titleText;
	tk2dTextMesh objectiveText;
	tk2dAnimatedSprite icon;
	
	// Use this for initialization
	void Start (){
		if (GUIManager.inst != null)
		{
			// The bar's y is 380 scaled units below half the screen height, and its z is 6 less
			// than the bottom GUI's z.
			transform.position = new Vector3(transform.position.x, Screen.height / 2 - 380 * Main.APP_SCALE, GUIManager.inst.bottomGUI.position.z - 6);
			transform.localScale = Vector3.one;
		}
		
		node = transform.FindChild("TransformNode");
		
		objectiveText = node.FindChild("Text").GetComponent<tk2dTextMesh>();
		// Only these four types get new text; any other type keeps the text from the scene.
		if (booster.BoosterType == BoosterTypeDef.ShuffleGameBoard) {
			objectiveText.text = Localization.res.ShuffleGameBoardText.ToUpper ();
		} else if (booster.BoosterType == BoosterTypeDef.SwitchTwoFruits) {
			objectiveText.text = Localization.res.SwitchTwoFruitsText.ToUpper ();
		} else if (booster.BoosterType == BoosterTypeDef.RemoveOneFruit) {
			objectiveText.text = Localization.res.RemoveOneFruitText.ToUpper ();
		} else if (booster.BoosterType == BoosterTypeDef.DestroyCastle) {
			objectiveText.text = Localization.res.DestroyCastleText.ToUpper ();
		}
		objectiveText.Commit ();

		icon = node.FindChild ("Booster").GetComponent<tk2dAnimatedSprite>();
		icon.Play (booster.BoosterType.ToString());
		destroyAnimName = "BARbottom-Out";
		toShow = true;
	}
	
	string param;
	Booster booster;
	
	public override void Init(string param)
	{
		base.Init(param);
		this.param = param;
		// Enum.Parse throws ArgumentException when param is not a BoosterTypeDef name.
		this.booster = BoosterManager.inst.GetBooster((BoosterTypeDef)System.Enum.Parse(typeof(BoosterTypeDef), param));
	}
 
	public override bool ProcessInput (bool pressed, bool hold, bool released, Ray ray)
	{
		return false;
	}

	/// <summary>
	/// Logs an analytics event only for FreezeTime and MoreHeartSlots. Other booster types log
	/// nothing.
	/// </summary>
	void FlurryGetBoosterEvent(BoosterTypeDef boosterType)
	{
		switch (boosterType)
		{
		case BoosterTypeDef.FreezeTime:
			FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndPlayersCurrentGold("GetFreezeTime");
			break;

		case BoosterTypeDef.MoreHeartSlots:
			FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndPlayersCurrentGold("GetHeartBucket");
			break;
		}
	}
}
