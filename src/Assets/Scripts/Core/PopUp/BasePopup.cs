/*
 * Base behaviour for popups. Subclasses fill btnList and showList and set toShow. Update then
 * plays a "ScaleIN" animation on one entry at a time, all transforms first and then the buttons.
 * The first entry waits the initial 0.3 s of delayShowButton. Each transform after that waits
 * delayGapShow (0.3 s), and each button waits delayGapBtn (0.1 s). DespawnPopup starts the exit
 * slide on node and sets toDestroy. IsFinishedDestroy reads node, so node must be set before it is
 * called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BasePopup : MonoBehaviour {

	protected Transform node;
	protected Transform friendNode;
	private float delayShowButton = 0.3f;
	private float delayGapBtn = 0.1f;
	private float delayGapShow = 0.3f;
	protected List <Button>btnList= new List <Button>();
	protected List <Transform>showList= new List <Transform>();
	protected List <Transform>showRemoveList= new List <Transform>();
	protected List <Button>btnRemoveList= new List <Button>();
	public bool toDestroy = false;
	public bool toShow = false;
	protected string destroyAnimName = "Slide-TopOUT";
	protected System.Action<string> callback;
	//----------------------------- Overridable Methods ------------------------
	
	public virtual void Init(string param)
	{
		AudioManager.inst.PlayGUISfx(GUI_SFX.POPUP, 0);
	}
	
	public void AddCallback(Action<string> cb)
	{
		callback = cb;
	}
	
	// Use this for initialization
	void Start () 
	{
			
	}
	
	public bool IsFinishedDestroy()
	{
		// True once DespawnPopup has run and the exit animation on node is no longer playing.
		return toDestroy && !node.animation.IsPlaying(destroyAnimName);
	}
	
	public virtual  void Update()
	{
		// The entry revealed on the previous frame waits in a remove list because it was picked
		// inside a foreach, and removing from a List while iterating it throws. It is taken out
		// here.
		if (btnRemoveList.Count==1)
		{
			foreach (Button b in btnRemoveList)
			{
				btnList.Remove(b);
			}
			btnRemoveList.Clear();
		}
		
		if (showRemoveList.Count==1)
		{
			foreach (Transform b in showRemoveList)
			{
				showList.Remove(b);
			}
			showRemoveList.Clear();
		}
		
		if (delayShowButton<=0)
		{
			if (toShow)
			{
				foreach (Transform t in showList)
				{
					// A shown transform whose parent is named like "Star2" plays the matching star
					// sound (1 to 3) and a star burst 0.1 in front of it on z.
					if (t.parent.name.Contains("Star"))
					{
						string starNumberString = t.parent.name.Replace("Star", string.Empty);
						if (starNumberString.Equals("1"))
							AudioManager.inst.PlayGUISfx(GUI_SFX.STAR1, 0);
						else if (starNumberString.Equals("2"))
							AudioManager.inst.PlayGUISfx(GUI_SFX.STAR2, 0);
						else if (starNumberString.Equals("3"))
							AudioManager.inst.PlayGUISfx(GUI_SFX.STAR3, 0);
						SFXManager.inst.PlayParticleFX(PARTICLE_FX_TYPE.STAR_BURST, t.position.x, t.position.y, t.position.z - 0.1f);
					}
					t.animation.Play("ScaleIN");
					showRemoveList.Add(t);
					delayShowButton = delayGapShow;
					// Only the first remaining entry is handled per pass. Returning ends this
					// frame's work once the wait for the next entry is set.
					return;
				}
				foreach (Button b in btnList)
				{
					b.transform.FindChild("Anim").animation.Play("ScaleIN");
					btnRemoveList.Add(b);
					delayShowButton = delayGapBtn;
					return;
				}
				// Both lists are empty, so the reveal is over.
				toShow = false;
				delayShowButton = 0;
			}
		} else
		{
			delayShowButton -= Time.deltaTime;
		}
	}
	//spawn animation, opposite is Despawn, for putting any fade in animation
	public void SpawnPopup()
	{
	}
	
	public virtual bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		return true;
	}
	
	public virtual void DespawnPopup()
	 {
		if (node!=null)
			node.animation.Play (destroyAnimName);
		// A second node, if a subclass set one, slides out downward at the same time.
		if (friendNode!=null)
			friendNode.animation.Play("Slide-BottomOUT");
		toDestroy = true;
	}
	
	public virtual void ForceDespawnPopup()
	{
		Destroy(gameObject);
	}
	
	public virtual void SetAllText()
	{
	}
	
}
