/*
 * Shows a timed message bar. Init plays the in sound. Start plays the bar's in animation and
 * starts a coroutine that plays the finalize sound and despawns after ShowTime seconds. Despawning
 * plays the out sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NoMoveMessagePopup : BasePopup
{

    private tk2dTextMesh text1;

    public float ShowTime;
    private string endType;

    private void Start()
    {
        // Replaces the out-animation name with the bar's own clip.
        destroyAnimName = "BARtop-Out";

        node = transform.FindChild("TransformNode");

        node.animation.Play("BARtop-In");
        StartCoroutine(TerminateMeSelf());
    }

    public override void Init(string param)
    {
        endType = param;
        AudioManager.inst.PlayGUISfx(GUI_SFX.MSG_IN, 0F);
    }

    private IEnumerator TerminateMeSelf()
    {
        AudioManager.inst.PlayGUISfx(GUI_SFX.FINALIZE, 0F);
        yield return new WaitForSeconds(ShowTime);
        PopupManager.inst.DespawnPopup(this, false, false);
    }

    public override void DespawnPopup()
    {
        base.DespawnPopup();
        AudioManager.inst.PlayGUISfx(GUI_SFX.MSG_OUT, 0F);
    }
}
