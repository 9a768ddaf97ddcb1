/*
 * Shows a bonus message that closes itself. Start sets the "BONUSscaleOut" exit animation and
 * starts TerminateMeSelf. That coroutine plays the finalize sound, waits ShowTime seconds and asks
 * PopupManager to despawn the popup. Despawning adds the message-out sound to the base exit slide.
 */
using UnityEngine;
using System.Collections;

public class BonusMessagePopup : BasePopup {
	tk2dTextMesh text1;
	public float ShowTime;
	private string endType;
	
	// Use this for initialization
	void Start () 
	{
		destroyAnimName = "BONUSscaleOut";

		node = transform.FindChild("TransformNode" );
		StartCoroutine(TerminateMeSelf());
	}
	
	//----------------------------- Overridable Methods ------------------------
	
	public override void Init(string param)
	{
		endType=param;
		AudioManager.inst.PlayGUISfx(GUI_SFX.MSG_IN, 0);
	}
	
	
	IEnumerator TerminateMeSelf()
	{
        AudioManager.inst.PlayGUISfx(GUI_SFX.FINALIZE, 0);
        yield return new WaitForSeconds(ShowTime);
        PopupManager.inst.DespawnPopup(this);
	}
	
	public override void DespawnPopup ()
	{
		base.DespawnPopup ();
		AudioManager.inst.PlayGUISfx(GUI_SFX.MSG_OUT, 0);
	}
}
