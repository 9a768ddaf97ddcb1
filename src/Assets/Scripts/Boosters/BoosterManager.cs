/*
 * Tracks booster definitions loaded from XML and the player's booster choices for a level. Init
 * loads BoosterData from the user file, but while ForceCopy is true it replaces that with the
 * bundled copy, which it also writes into the user file. Start-game boosters are queued in
 * currentBooster by AddStartBooster and taken out by GetStartGameBooster. In-game boosters go one
 * at a time: SelectInGameBooster stores the choice, then UseInGameBooster either charges gold or
 * opens a gold popup whose result returns through GetGoldCallback. Awake must run before any
 * selection call, and Init before any lookup, because boosterData stays null until Init.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BoosterManager:MonoBehaviour {
	/// <summary>
	/// True makes Init discard any saved copy and reload the bundled one on every start.
	/// </summary>
	public bool ForceCopy = true;
	
	private BoosterData boosterData;
	
	/// <summary>
	/// Start-game boosters chosen for the next level; AddStartBooster adds without duplicates and
	/// GetStartGameBooster removes the eligible ones.
	/// </summary>
	private List<BoosterTypeDef> currentBooster;
	
	private List<BoosterConfig> boosterConfigs;
	public static BoosterManager inst;
	
	void Awake() {
 		inst = this;
		currentBooster = new List<BoosterTypeDef>();
	}
	
	public void Init() {
		
		boosterData = Load();

		if (ForceCopy || boosterData == null) {

			boosterData = CloneFromDefault();
		}
	}
	
	/// <summary>
	/// Returns the first definition with that type, or null when none exists.
	/// </summary>
	public Booster GetBooster(BoosterTypeDef bt) {
		return boosterData.Boosters.Find( delegate(Booster m) {
				return m.BoosterType == bt;
			});
	}
	
	public bool CheckBoosterAvailable(BoosterTypeDef bt) {
		return currentBooster.Contains(bt);
	}
	
	public void RemoveBooster(BoosterTypeDef bt) {
		currentBooster.Remove(bt);
	}
	
	public bool IsBoosterUnlocked(BoosterTypeDef bt) {
		return boosterData.Boosters.Exists( delegate(Booster m) {
			// Strict less-than: a booster with AvailableAfterLevel 10 unlocks only once level 11
			// is the last unlocked level.
			return m.BoosterType == bt && m.AvailableAfterLevel < Main.inst.userInfo.GetLastUnlockedLevel();
		});
	}
	
	//for gamplay
	public List<BoosterTypeDef> GetStartGameBooster() {
		List<BoosterTypeDef> bts = new List<BoosterTypeDef>();
				
		// Hands over chosen boosters that are start-game and unlocked, removing each from the
		// selection so it is used once; the result follows boosterData order.
		foreach(var b in boosterData.Boosters.FindAll( delegate(Booster m) {				
				return (m.UsageType & BoosterUsageTypeDef.StartGame) > 0 
			 	  && m.AvailableAfterLevel < Main.inst.userInfo.GetLastUnlockedLevel();
			})) {
			if (currentBooster.Contains(b.BoosterType)) {
				bts.Add(b.BoosterType);			
				currentBooster.Remove(b.BoosterType);
			}
			
		}
		return bts;
	}
	
	public bool AddStartBooster(  BoosterTypeDef boosterType) {
		// Returns true only when the type is an unlocked start-game booster that was not already
		// chosen; a repeated add returns false.
		if (boosterData.Boosters.Find( delegate(Booster m) {
				return (m.UsageType & BoosterUsageTypeDef.StartGame) > 0 
				  && m.AvailableAfterLevel < Main.inst.userInfo.GetLastUnlockedLevel()
				  && m.BoosterType == boosterType;
			}) != null	) {
			
			if (!currentBooster.Contains(boosterType)) {
				currentBooster.Add(boosterType);
				return true;
			}
		} 
		return false;
	}

	public void InitBoosterConfig() {
		boosterConfigs = new List<BoosterConfig>();
	}
	
	public List<BoosterTypeDef> GetAvailableBooster(LevelData.OBJECTIVE objective, LevelData.CONSTRAINT constraint , int usageType) {
		List<BoosterTypeDef> bts = new List<BoosterTypeDef>();
		// This is a bit test, so usageType 3 (start and in-game) takes this branch only; the start
		// list here is fixed by constraint and not read from boosterData.
		if ((usageType & BoosterUsageTypeDef.StartGame) > 0) {
			bts.Add(BoosterTypeDef.StartWithVHBoom);
			bts.Add(BoosterTypeDef.StartWithColorBoom);
			if (constraint == LevelData.CONSTRAINT.MoveCount ) {
				bts.Add(BoosterTypeDef.FiveMoreMove);
			}else if ( constraint == LevelData.CONSTRAINT.TimeAttack) {
				bts.Add(BoosterTypeDef.FreezeTime);
			}
		} else if (usageType == BoosterUsageTypeDef.InGame) {
			
			foreach(var b in boosterData.Boosters.FindAll( delegate(Booster m) {				
			 	// Exact match, so a definition whose UsageType combines InGame with another bit is
			 	// left out.
			 	return m.UsageType == BoosterUsageTypeDef.InGame;			
			})) {
				bts.Add(b.BoosterType);
			}
		}
			
		return bts;
	}	

	
	//inGameBooster
	public bool UseInGameBooster( BoosterTypeDef bt, System.Action<bool> callback) {
		
		// Returns false unless the same type was chosen first through SelectInGameBooster.
		if (tempBooster == null || tempBooster.BoosterType != bt) 
			return false;
		
		if ( Main.inst.userInfo.gold >= tempBooster.Cost) {
			Main.inst.userInfo.gold -= tempBooster.Cost;
			UserInfoManager.Save();
			callback(true);
			
		} else {
			// Not enough gold: the game is paused and the purchase finishes later in
			// GetGoldCallback, so a true result here means handled, not paid.
			GameScene.GameSceeneManager.inst.Pause();
			if (tempBooster.BoosterType == BoosterTypeDef.TenMoreSecond || tempBooster.BoosterType == BoosterTypeDef.FiveMoreMove)
				FlurryCustomEventManager.inst.LogViewGoldEvent("ViewGoldFailConfirm");
			else
				FlurryCustomEventManager.inst.LogViewGoldEvent("ViewGoldGameplay");
			
			tempCallback = callback;		
			PopupManager.inst.SpawnSpecialPopup( POPUP_TYPE.GET_GOLD, "InGameBooster", GetGoldCallback );
		}	
		return true;
	}
		
	Action<bool> tempCallback;
	Booster tempBooster;
	/// <summary>
	/// Only one in-game booster at a time, so this returns false while one is pending; if
	/// GetBooster finds nothing, tempBooster stays null yet true is returned.
	/// </summary>
	public bool SelectInGameBooster(BoosterTypeDef bt) {
		
	
		if (tempBooster == null) {
			tempBooster = GetBooster(bt);
			return true;	
		} else {		
			return false;
		}
		
	}
	
	public void RemoveAllInGameBooster() {
		tempBooster = null;
		tempCallback = null;
	}
	public bool IsAnyActiveInGameBooster() {
		return tempBooster != null;
	}
	
	
	public void GetGoldCallback( string param) {
	
		// Ignores popups opened for other purposes; retries the charge after the gold popup,
		// reports the outcome, then clears the choice so another booster can be picked.
		if (param == "InGameBooster") {

			bool success = false;
			if ( Main.inst.userInfo.gold >= tempBooster.Cost) {
			 	Main.inst.userInfo.gold -= tempBooster.Cost;
				UserInfoManager.Save();
				success = true;
			}
			
			if (tempCallback != null) {
				
				tempCallback(success);
			}
			
			tempCallback = null;
			tempBooster = null;
		}
	}

		
	//====================
	//  IO   
	//====================
	BoosterData CloneFromDefault() {
		// Copies the raw bundle text into the user file so that Load finds it next time.
		var data = XML.LoadAppBundleXML("BoosterData.xml");
		if (data != string.Empty) {
			//Load Data
			BoosterData objInstance = XML.DeserializeObject(data, "BoosterData") as BoosterData;	
			XML.CreateUserXML("BoosterData.xml", data);
			return objInstance;			
		}		
		return null;
	}
	
	BoosterData DebugGenerate() {
		BoosterData cd = new BoosterData();
		cd.Boosters = new List<Booster>();
		
		cd.Boosters.Add(new Booster());
		
		if (cd != null) {
			string data = XML.SerializeObject(cd, "BoosterData");
			XML.CreateUserXML("BoosterData.xml", data);		
			return cd;
		}
	
		return null;
	}
	
	BoosterData Load() {
		
		var data = XML.LoadUserXML("BoosterData.xml");
		// Empty text means there is no saved file; the null result then lets Init fall back to the
		// default copy.
		if (data != string.Empty) {
			//Load Data
			BoosterData objInstance = XML.DeserializeObject(data, "BoosterData") as BoosterData;			
			return objInstance;			
		}		
		return null;
	}
	
}
