/*
 * Options popup. On start it finds its buttons, switches and labels under the "TransformNode"
 * child, binds the two switches to the music and sound settings, fills in localized text and
 * registers its buttons for touch handling. The prefab has either a quit button or a language
 * button, and the null checks further down tell the two layouts apart. ProcessInput turns taps
 * into popup spawns, despawns, scene loads or switch toggles, and SetAllText can be rerun to
 * relocalize the labels.
 */
using UnityEngine;

public class OptionPopup : BasePopup {

	#region Fields
	
	Button buttonClose;
	Button buttonHow;
	Button buttonMore;
	Button buttonQuit;
	Button buttonLanguage;
	
	Switch swMusic;
	Switch swSFX;
	
	tk2dTextMesh titleText;
	tk2dTextMesh musicText;
	tk2dTextMesh soundText;
	
	tk2dAnimatedSprite flag;

	#endregion

	#region MonoBehaviour methods
	
	void Start () {
		node = transform.FindChild("TransformNode");
		//Cache all the buttons
		buttonClose 	= node.FindChild("ButtonClose").gameObject.GetComponent<Button>();
		buttonHow 		= node.FindChild("ButtonHow").gameObject.GetComponent<Button>();
		
		// A prefab without "ButtonQuit" is treated as having a language button with a flag sprite.
		// Only one of buttonQuit and buttonLanguage is set here, and the null checks below rely on
		// that.
		if (node.FindChild("ButtonQuit") == null)
		{
			buttonLanguage		= node.FindChild("ButtonLanguage").gameObject.GetComponent<Button>();
			flag = buttonLanguage.transform.FindChild("Anim").FindChild("flag").GetComponent<tk2dAnimatedSprite>();
		}
		else
		{
			buttonQuit 		= node.FindChild("ButtonQuit").gameObject.GetComponent<Button>();
		}

		swMusic 		= node.FindChild("TextMusic").FindChild("Switch").FindChild("Slide").GetComponentInChildren<Switch>();
		swSFX 			= node.FindChild("TextSound").FindChild("Switch").FindChild("Slide").GetComponentInChildren<Switch>();

		// Each switch starts from the current GameSetting value, stored under the given key.
		swMusic.AddVar("Music", GameSetting.inst.musicOn);
		swSFX.AddVar("Sound", GameSetting.inst.soundOn);
		
		titleText		= node.FindChild("Title").GetComponent<tk2dTextMesh>();
		musicText		= node.FindChild("TextMusic").GetComponent<tk2dTextMesh>();
		soundText		= node.FindChild("TextSound").GetComponent<tk2dTextMesh>();
		

		// This call reads the three text meshes above, so it must come after their lookups.
		SetAllText();
		
		
		//Add button to button list, for custom touch processing
		btnList.Add(buttonClose);
		btnList.Add(buttonHow);
		
		if (buttonQuit!=null)
		{
			btnList.Add(buttonQuit);
		}
		else
		{
			btnList.Add(buttonLanguage);	
		}
		toShow = true;
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Buttons are tried in order, and only the first one that reports a tap is acted on. The
	/// language branch does not return, so on that tap the switches still get the input and the
	/// method returns false. The switches also get the input whenever no button fired.
	/// </summary>
	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
		{
			PopupManager.inst.DespawnPopup(this);
			MessageData msgData = new MessageData();
			msgData.To 		= (int)SceneMessageDefine.MessageHandlerDef.GAME_MANAGER;
			msgData.From 	= (int)SceneMessageDefine.MessageHandlerDef.POPUP_MANAGER;
			msgData.EventType = (int)SceneMessageDefine.MessageEventType.POPUP_CLOSE;
			SceneManager.inst.PushMessageData(msgData);
			return true;
		}
		else if (buttonHow != null && buttonHow.ProcessInput(pressed, hold, released, ray))
		{
			PopupManager.inst.SpawnPopup(POPUP_TYPE.HOW_TO_PLAY);
			return true;
		}
		else if (buttonMore != null && buttonMore.ProcessInput(pressed, hold, released, ray))
		{
			return true;
		}
		else if (buttonQuit != null && buttonQuit.ProcessInput(pressed, hold, released, ray))
		{
			// In the game scene, quitting closes this popup together with the shadow and opens the
			// debrief popup with "Quit". In any other scene it loads the welcome scene.
			if (SceneManager.inst.currentSceneName == "GameScreen")
			{
				PopupManager.inst.DespawnPopup(this,false,true);
				PopupManager.inst.SpawnPopup(POPUP_TYPE.DEBRIEF, "Quit");
			}
			else
			{
				SceneManager.inst.LoadScene("WelcomeScreen");
			}
			return true;
		}
		else if (buttonLanguage != null && buttonLanguage.ProcessInput(pressed, hold, released, ray))
		{
			PopupManager.inst.SpawnPopup(POPUP_TYPE.LANGUAGES);
		}

		if (swMusic != null)
			swMusic.ProcessInput(pressed, hold, released, ray);
		
		if (swSFX != null)
			swSFX.ProcessInput(pressed, hold, released, ray);
		
		return false;
	}
	
	/// <summary>
	/// This runs once from Start and again for every open popup through
	/// PopupManager.SetTextAllPopup. It reads buttonHow and the labels without null checks, so
	/// Start must have run first.
	/// </summary>
	public override void SetAllText()
	{
		buttonHow.SetText(Localization.res.OptionHowToPlay.ToUpper());
		if (buttonQuit != null) buttonQuit.SetText(Localization.res.OptionQuit.ToUpper());

		if (buttonLanguage != null) 
		{
			buttonLanguage.SetText(Localization.res.Languages.ToUpper());
			// Any code other than "da-DK" falls back to the "us" flag clip.
			if (Localization.code.Equals("en-US"))
			{
				flag.Play("us");
			}
			else if (Localization.code.Equals("da-DK"))
			{
				flag.Play("netherland");				
			}
			else
			{
				flag.Play("us");
			}
			
		}
		
		titleText.text = Localization.res.OptionTitle.ToUpper();
		titleText.Commit();
		
		musicText.text = Localization.res.OptionMusic.ToUpper() + ":";
		musicText.Commit();
		
		soundText.text = Localization.res.OptionSound.ToUpper() + ":";
		soundText.Commit();

	}

	#endregion
}
