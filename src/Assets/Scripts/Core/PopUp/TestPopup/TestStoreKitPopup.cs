/*
 * StoreKit test popup built like the Flurry one: Start finds the close button and console, clears
 * the console, gathers all Button children into a private list and sets toShow. Input is ignored,
 * and despawning plays the slide-out before setting toDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class TestStoreKitPopup : BasePopup
{
    private Button buttonClose;
    private List< Button > buttonList;
    private tk2dTextMesh titleText, logText;

    private void Start()
    {
        node = transform.FindChild("TransformNode");

        buttonClose = node.FindChild("ButtonClose").gameObject.GetComponent< Button >();

        logText     = node.FindChild("Console").gameObject.GetComponent< tk2dTextMesh >();
        logText.text = string.Empty;
        logText.Commit();

        buttonList = new List< Button >();
        buttonList.AddRange(node.GetComponentsInChildren< Button >());

        toShow = true;
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        return false;
    }

    public override void DespawnPopup()
    {
        node.animation.Play( "Slide-TopOUT" );
        toDestroy = true;
    }
}
