using System;
using System.Xml.Serialization;

using UnityEngine;

using Object = UnityEngine.Object;

public class MainMenu : BaseScene
{
	public MainMenu()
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
		// Asks the popup layer, on behalf of the game, to spawn the summary win popup.
		MessageData data = new MessageData ();
		data.To = (int)GameUtils.TO_WHOM.Popup;
		data.From   = (int)GameUtils.TO_WHOM.Game ;
		data.EventType = (int)GameUtils.EVENT.Spawn;

		data.Data.Add( POPUP_TYPE.SUMMARY_WIN  );

		SceneManager.inst.PushMessageData(data );
	}
	
	// Process input of Main menu
	public override bool ProcessInput(bool pressed, bool hold, bool released, Vector2 inputPosition, int fingerId)
	{
		Ray ray = GetRay(inputPosition);

		if (pressed)
			Debug.Log(ray);

		// Input always goes to the popups. Returning false means Update never stops early on this
		// screen's input.
		PopupManager.inst.ProcessInput(pressed, hold, released, ray);
		return false;
	}

}
