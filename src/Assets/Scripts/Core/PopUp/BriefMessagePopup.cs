/*
 * Shows the level briefing bar. Start picks the text and icon from the current level's objective,
 * plays "BARtop-In" and starts TerminateMeSelf. After ShowTime seconds that coroutine despawns the
 * bar and turns the game GUI on. It then sends START_GAME from the popup manager to the game data
 * module.
 */
using UnityEngine;
using System.Collections;

public class BriefMessagePopup : BasePopup {
	tk2dTextMesh text1;
	public float ShowTime;
	
	// Use this for initialization
	void Start () 
	{
		destroyAnimName = "BARtop-Out";
		node = transform.FindChild("TransformNode" );
		text1 = node.FindChild("Text").GetComponent<tk2dTextMesh>();

		LevelData ld = Main.inst.currentLevelData;
		tk2dSprite sprite = node.FindChild("Sprite").gameObject.GetComponent<tk2dSprite>();
		switch (Main.inst.currentLevelData.objective)
		{
			case LevelData.OBJECTIVE.DestroyGel:
				text1.text = Localization.res.InfoSandBriefing.ToUpper ();
				break;
			case LevelData.OBJECTIVE.DropToBottom:
				text1.text = Localization.res.InfoBringDownBriefing.ToUpper ();
				sprite.SetSprite ("item1");
				break;
			case LevelData.OBJECTIVE.DestroyCube:
				text1.text = Localization.res.InfoOrderBriefing.ToUpper ();
				sprite.SetSprite ("item1");
				break;
			case LevelData.OBJECTIVE.ReachScore:
				int levelHiscore = Main.inst.userInfo.GetLevelHiscore (ld.id);
				// The score shown is the larger of the stored high score and the first score
				// target, with group separators. A high score of 12500 against a target of 10000
				// shows "12,500".
				string targetScore = (levelHiscore > ld.scoreTarget[0]) ? levelHiscore.ToString ("#,0") : ld.scoreTarget[0].ToString ("#,0");
				if (ld.constraint == LevelData.CONSTRAINT.MoveCount)
					text1.text = Localization.res.InfoMoveScoreBriefing.Replace ("{0}", targetScore).ToUpper ();
				else
					text1.text = Localization.res.InfoTimeScoreBriefing.Replace ("{0}", targetScore).ToUpper ();
				
				// With the icon hidden, the text moves to local x = 0.
				text1.transform.localPosition = new Vector3 (0.0f, text1.transform.localPosition.y, text1.transform.localPosition.z);
				sprite.renderer.enabled = false;
				break;
			
			// Objectives not listed keep the text and icon from the scene.
			default:
				break;
			}
		text1.Commit();
		node.animation.Play("BARtop-In");
		StartCoroutine(TerminateMeSelf());
	}
	
	//----------------------------- Overridable Methods ------------------------
	IEnumerator TerminateMeSelf()
	{
		yield return new WaitForSeconds(ShowTime);
		PopupManager.inst.DespawnPopup(this);
		GameScene.GameSceeneManager.inst.SetShowGUI(true);
		MessageData msg = new MessageData();
		// A module address is the app state plus the module type. Here the receiver is game data
		// and the sender is the popup manager.
		msg.To = (int)Main.APP_STATE.GameScene+(int)GameModule.ModuleUtil.ModuleType.GAME_DATA;
		msg.From = (int)Main.APP_STATE.GameScene + (int)GameModule.ModuleUtil.ModuleType.POPUP_MANAGER;
		msg.EventType = (int)InGameManager.InGameEvent.START_GAME;
		SceneManager.inst.PushMessageData(msg);
		
	}
	
	public override void Init(string param)
	{
		AudioManager.inst.PlayGUISfx(GUI_SFX.MSG_IN, 0);
	}
	
	public override void DespawnPopup ()
	{
		base.DespawnPopup ();
		AudioManager.inst.PlayGUISfx(GUI_SFX.MSG_OUT, 0);
	}
}
