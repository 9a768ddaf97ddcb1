/*
 * Pause popup shown during a level. Start looks up the retry, quit and resume buttons directly
 * under the popup root and writes the current level's name into the "Level" label. Each button
 * pushes a message to the game manager and despawns the popup. Retry and resume send a close
 * message, and retry also reloads the game scene. Quit sends a clear message and loads the level
 * select scene.
 */
using UnityEngine;


public class PausePopup : BasePopup {
	#region Fields
	
	Button buttonRetry;
	Button buttonQuit;
	Button buttonResume;
	Switch switchSound;
		
	#endregion
	
	#region MonoBehaviour methods
	void Start () 
	{	
		//Cache all the buttons
		buttonRetry = transform.FindChild("ButtonRetry").gameObject.GetComponent<Button>();
		buttonQuit = transform.FindChild("ButtonQuit").gameObject.GetComponent<Button>();
		buttonResume = transform.FindChild("ButtonResume").gameObject.GetComponent<Button>();
		tk2dTextMesh text = transform.FindChild("Level").gameObject.GetComponent<tk2dTextMesh>();
		text.text = Main.inst.currentLevelData.name;
		text.Commit();
	}
	
	void Update () {
		
	}
	#endregion
	
	#region Public methods
	
	/// <summary>
	/// Returns true only when one of the three buttons handled the tap. Only the first button in
	/// order that fires is acted on.
	/// </summary>
	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (buttonRetry != null && buttonRetry.ProcessInput(pressed, hold, released, ray))
		{
			MessageData msgData = new MessageData();
			msgData.To 		= (int)SceneMessageDefine.MessageHandlerDef.GAME_MANAGER;
			msgData.From 	= (int)SceneMessageDefine.MessageHandlerDef.POPUP_MANAGER;
			msgData.EventType = (int)SceneMessageDefine.MessageEventType.POPUP_CLOSE;
			SceneManager.inst.PushMessageData(msgData);
			
			PopupManager.inst.DespawnPopup(this);
			SceneManager.inst.LoadScene("GameScreen");
			return true;
		}
		else if (buttonQuit != null && buttonQuit.ProcessInput(pressed, hold, released, ray))
		{
			MessageData msgData = new MessageData();
			msgData.To 		= (int)SceneMessageDefine.MessageHandlerDef.GAME_MANAGER;
			msgData.From 	= (int)SceneMessageDefine.MessageHandlerDef.POPUP_MANAGER;
			msgData.EventType = (int)SceneMessageDefine.MessageEventType.POPUP_CLEAR;
			SceneManager.inst.PushMessageData(msgData);

			PopupManager.inst.DespawnPopup(this);
			SceneManager.inst.LoadScene("LevelSelect");
			return true;
		}
		else if (buttonResume != null && buttonResume.ProcessInput(pressed, hold, released, ray))
		{
			MessageData msgData = new MessageData();
			msgData.To 		= (int)SceneMessageDefine.MessageHandlerDef.GAME_MANAGER;
			msgData.From 	= (int)SceneMessageDefine.MessageHandlerDef.POPUP_MANAGER;
			msgData.EventType = (int)SceneMessageDefine.MessageEventType.POPUP_CLOSE;
			SceneManager.inst.PushMessageData(msgData);
			PopupManager.inst.DespawnPopup(this);
			return true;
		}

		return false;
	}
	
	#endregion
}
