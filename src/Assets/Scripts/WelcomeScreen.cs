using System;
using System.Diagnostics;
using System.Xml.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

public class WelcomeScreen : BaseScene
{
	Button buttonPlay;
	Button buttonSocial;

	public WelcomeScreen()
	{
	}

	public override void Start ()
	{
		base.Start();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (ProcessInput())
			return;
	}

	// Init all thing All event will not appear on screen before these function are not done.
	public override void Init()
	{
		// Shows the welcome popup with no text and no callback.
		PopupManager.inst.SpawnPopup(POPUP_TYPE.WELCOME , string.Empty , null);
		PurchaseUtility.Init();
	}
	
	// Process input of Main menu
	public override bool ProcessInput(bool pressed, bool hold, bool released, Vector2 inputPosition, int fingerId)
	{
		Ray ray = GetRay(inputPosition);

		// Popups get first claim on input. True means a popup consumed it.
		if(PopupManager.inst.ProcessInput(pressed, hold, released, ray))
			return true;

		return false;
	}
	
}
