/*
 * Shows a short win or lose banner at the end of a level, then replaces itself with a summary
 * popup. Init receives the end type and must run before Start. Start plays win or lose music,
 * hides the game GUI and starts a coroutine. The coroutine waits ShowTime seconds, despawns the
 * banner, then spawns SUMMARY_WIN, or SUMMARY_FAIL with the end type passed on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameScene;

public class DebriefMessagePopup : BasePopup {
    private  tk2dTextMesh text1;

    public float ShowTime;

    private string endType;

    void Start () {

        // Any end type other than exactly "Win" counts as a loss, for example "Quit" or "Fail".
        if (endType.Equals("Win")) {
            AudioManager.inst.PlayBGM(BGM.WIN, true);
        } else {
            AudioManager.inst.PlayBGM(BGM.LOSE, true);
        }

        destroyAnimName = "BARtop-Out";

        node = transform.FindChild("TransformNode");
        
        text1 = node.FindChild("Text").GetComponent<tk2dTextMesh>();
        

        LevelData curData = Main.inst.currentLevelData;

        text1.text = endType.Equals("Win") ? Localization.res.DebriefingWin : Localization.res.DebriefingLose;
        text1.text = text1.text.ToUpper();
        text1.Commit();

        GameScene.GameSceeneManager.inst.SetShowGUI( false );

        StartCoroutine(TerminateMeSelf());
	}


    /// <summary>
    /// Only stores the end type. The message-in sound plays here; the matching message-out sound
    /// plays in DespawnPopup.
    /// </summary>
    public override void Init(string param) {
        endType = param;

        AudioManager.inst.PlayGUISfx( GUI_SFX.MSG_IN, 0f );
    }

    /// <summary>
    /// Despawns before spawning the next popup, so the banner and the summary are not shown
    /// together.
    /// </summary>
    IEnumerator TerminateMeSelf() {
        yield return new WaitForSeconds(ShowTime);
        
        PopupManager.inst.DespawnPopup(this, false, false);

       
        if (endType.Equals("Win")) {
            PopupManager.inst.SpawnPopup(POPUP_TYPE.SUMMARY_WIN, string.Empty, null);
        } else {
            PopupManager.inst.SpawnPopup(POPUP_TYPE.SUMMARY_FAIL, endType, null);
        }
    }

    public override void DespawnPopup() {
        base.DespawnPopup();

        AudioManager.inst.PlayGUISfx( GUI_SFX.MSG_OUT, 0f );
    }

   
}
