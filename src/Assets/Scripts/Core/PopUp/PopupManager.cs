/*
 * Tracks the open popups in a list kept across scene loads, newest first, and is the one place
 * that creates and removes them and routes input to them. SpawnPopup instantiates a prefab under
 * the current scene, runs Init and puts the popup at the front, and ProcessInput feeds only that
 * front popup. DespawnPopup only starts a popup's own close. Update destroys the popups whose
 * close has finished and tells the scene manager once the list is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupManager : MessageHandler {

	public static PopupManager inst;
	
	public Transform popupShadowPrefab;
	public Transform[] popupPrefab;
	
	
	GameObject shadow;

	List<BasePopup> popups;
	/// <summary>
	/// Holds the popups Update has finished, kept apart so that popups is not changed while it is
	/// being iterated.
	/// </summary>
	List<BasePopup> desPopups;
	public static float delayShowingButton = 0.5f;

	void Awake()
	{
		inst = this;
		DontDestroyOnLoad(this);
		popups = new List<BasePopup>();
		desPopups = new List<BasePopup>();
	}

	void Update () {
		
		foreach (BasePopup p in popups)
		{
			if (p.IsFinishedDestroy())
			{
				Destroy(p.gameObject);
				desPopups.Add(p);
			}
		}

		foreach (BasePopup p in desPopups)
		{
			popups.Remove(p);		
			if (popups.Count == 0)
			{
				MessageData msgData = new MessageData();
				msgData.EventType 	= (int)SceneMessageDefine.MessageEventType.POPUP_CLEAR;
				msgData.From 		= (int)SceneMessageDefine.MessageHandlerDef.POPUP_MANAGER;
				msgData.To 			= (int)SceneMessageDefine.MessageHandlerDef.SCENE_MANAGER;
				SceneManager.inst.PushMessageData(msgData);
			}
		}
		desPopups.Clear();
	}
		
	public bool IsClean()
	{
		return popups.Count == 0;
	}
	
	public BasePopup SpawnPopup(POPUP_TYPE type, string param="", System.Action<string> callback = null)
	{
		// popupPrefab must be ordered to match the POPUP_TYPE values, because the enum value is
		// used as the index.
		return SpawnPopup(popupPrefab[(int)type], param, callback);
	}
		
	public BasePopup SpawnPopup(Transform prefab, string param="", System.Action<string> callback = null)
	{
		// Each popup that is not already closing pushes the new one 6 units further along -z. With
		// none open z is -16, and with two open it is -28.
		Vector3 pos     = new Vector3(Screen.width/2, Screen.height/2, -16 - popups.FindAll(m => !m.toDestroy).Count*6);
		
		Transform trans = Instantiate(prefab, pos, Quaternion.identity) as Transform;
		
		trans.parent = SceneManager.inst.currentScene.transform;
		trans.transform.localScale = Vector3.one;
		// Only screens wider than 2:3 are rescaled by height. For example, 768x1024 (0.75) is
		// scaled, but 640x1136 (about 0.56) keeps scale 1.
		if ((float)Screen.width/Screen.height > 0.667)
		{
			float scale = Screen.height/(960 * Main.APP_SCALE);
			trans.transform.localScale = new Vector3(scale, scale, 1);
		}
		
		BasePopup pop = trans.GetComponent<BasePopup>();
		
		// Init runs right after instantiation, before Unity calls the popup's Start, so values it
		// sets are ready in Start.
		pop.Init(param);
		
		pop.AddCallback(callback);
		
		popups.Insert(0,trans.GetComponent<BasePopup>());
		return pop;
	}
	
	public void SpawnSpecialPopup(POPUP_TYPE type, string param="",
	                              System.Action<string> callback = null)
	{
		if (shadow == null)
		{	
			Vector3 pos     = new Vector3(Screen.width/2, Screen.height/2, -12);
			Transform trans	= Instantiate(popupShadowPrefab, pos, Quaternion.identity) as Transform;
			trans.parent 	= SceneManager.inst.currentScene.transform;
			shadow 			= trans.gameObject;
		}
		
		SpawnPopup(type, param,callback);
	}
	

	public bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		
		if (popups.Count>0)
		{
			popups[0].ProcessInput(pressed, hold, released, ray);
			return true;
		}
		return false;
	}

	/// <summary>
	/// The closing popup stays in the list until Update removes it. A count of 1 therefore means it
	/// is the last one, and the shadow goes with it.
	/// </summary>
	public void DespawnPopup(BasePopup popup, bool forceClose = false, bool clearShadow = false)
	{
		popup.transform.Translate(0,0,3);
		if (forceClose)
		{
			popup.ForceDespawnPopup();
		}
		else
		{
			popup.DespawnPopup();
		}
		
		if (shadow != null)
		{
			if (clearShadow || popups.Count==1)
			{
				Destroy(shadow);
			}
		}
	}
	
	public void DespawnAllPopup()
	{
		foreach (BasePopup p in popups)
		{
			p.DespawnPopup();
		}

		if (shadow != null)
		{
			Destroy(shadow);
		}
	}

	public void SetTextAllPopup()
	{
		foreach (BasePopup p in popups)
		{
			p.SetAllText();
		}
	}

	/// <summary>
	/// Claims every message addressed to the popup manager, even an event type it ignores. Spawn
	/// events read the popup type from Data[0].
	/// </summary>
	public override bool MessageReciever(MessageData data)
	{
		if (data.To == (int)MessageHandlerDef.POPUP_MANAGER)
		{
			switch (data.EventType)
			{
			case (int)MessageEventType.POPUP_SPAWN:
				SpawnPopup((POPUP_TYPE)data.Data[0]);
				break;
			case (int)MessageEventType.POPUP_SPECIAL_SPAWN:
				SpawnSpecialPopup((POPUP_TYPE)data.Data[0]);
				break;
            case (int)MessageEventType.POPUP_CLEAR:
				DespawnAllPopup();
				break;
			}
			return true;
		}
		return false;
	}

	
}
