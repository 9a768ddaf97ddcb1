/*
 * Save data for each player: currencies, the ticket countdown time, unlock flags and one
 * UserLevelData record per level and per chapter. Level records use ids 1 to levelCount and
 * chapter records use 10000 plus the chapter number; the < 10000 tests keep chapter records out of
 * level queries. Lookups by id dereference the result of List.Find, so callers must pass an id
 * that has a record, except for SetLevelHiscore.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;

public class UserLevelData
{
	public int levelId;
	public bool unlocked;
	public int hiScore;
	public int playCount;
	
	public void Reset() {
		unlocked = false;
		hiScore = 0;
	}
	
	public void DebugGenerateDefault() {
		Reset();
	}
}

public class UserInfo
{ 
	public List<UserLevelData> userLevelData = new List<UserLevelData>();
	/// <summary>
	/// Not written to the save file.
	/// </summary>
	[XmlIgnore]
    public int levelId;
	[XmlIgnore]
    public string levelName;
	public bool isPassLevel;
	
	public int ticket;
	public int passport;
	public int gold;
	
	public long lastPlayTime;
	
	public bool facebookLiked;
	public bool freezeTime;
	public bool moreTicket;
	public bool paintOne;
	
	public void Init() {
	}
	
	public void DebugGenerateDefault() {
		ticket = 5;
		passport = 0;
		gold = 0;
		isPassLevel = false;
		lastPlayTime = DateTime.Now.ToFileTime();
		UserLevelData lData = new UserLevelData();
        for (int x = 1; x <= LevelDataManager.levelCount; x++) {
			lData = new UserLevelData();
            lData.levelId = x;
            lData.DebugGenerateDefault();
            // Only level 1 starts unlocked; chapter 1 is treated the same way below.
            lData.unlocked = (x == 1)?true:false;
			userLevelData.Add(lData);
        }
		for (int x = 1; x <= LevelDataManager.ChapterCount; x++) {
			lData = new UserLevelData();
            // For example, chapter 2 gets id 10002, which LevelDataManager.GetCurrentChapterNo
            // maps back to 2.
            lData.levelId = 10000 + x;
            lData.DebugGenerateDefault();
            lData.unlocked = (x == 1)?true:false;
			userLevelData.Add(lData);
        }
	}
	
	public bool GetLevelUnlocked ( int id )
    {
		if (UserInfoManager.unlockAllLevel)
			return true;
        return userLevelData.Find(m => m.levelId == id).unlocked;
    }
	
	public int GetLastUnlockedLevel() {
		// FindLast depends on list order; with records in the order DebugGenerateDefault adds
		// them, the first branch gives levelCount.
		if (UserInfoManager.unlockAllLevel)
			return userLevelData.FindLast(m => m.levelId > 0 && m.levelId < 10000).levelId;
		else
			return userLevelData.FindLast(m => m.unlocked && m.levelId < 10000).levelId;
	}
	
	public void SetLevelUnlocked ( int id, bool levelUnlocked )
    {
		userLevelData.Find(m => m.levelId == id).unlocked = levelUnlocked;
    }
	
	public bool SetLevelHiscore ( int id , int score )
    {
		var l = userLevelData.Find(m => m.levelId == id);
        // Only ever raises the score; returns false for an unknown id or for a score that is not
        // higher.
        if (l!=null && l.hiScore < score)
        {
            l.hiScore = score;
			return true;
        }
		return false;
    }
	
    public int GetLevelHiscore(int id)
    {
        return userLevelData.Find(m => m.levelId == id).hiScore;
    }
	
	public void InscreaseLevelPlayCount ( int id )
    {
		userLevelData.Find(m => m.levelId == id).playCount++;
	}
	
	public int GetLevelPlayCount(int id)
    {
		return userLevelData.Find(m => m.levelId == id).playCount;
	}
	
	public int GetLevelStar(LevelData levelData) {
		
		UserLevelData d = userLevelData.Find(m => m.levelId == levelData.id);
		// Uses strict comparisons: with targets 1000, 2000 and 3000, a hiScore of 2500 gives 2
		// stars and exactly 3000 still gives 2; scoreTarget needs at least three entries.
		if (d.hiScore > levelData.scoreTarget[2])
			return 3;
		else if (d.hiScore  > levelData.scoreTarget[1])
			return 2;
		else if (d.hiScore  > levelData.scoreTarget[0])
			return 1;
		
		return 0;
	}
	
	public int GetLevelStar(int id) {
		// Reads Level{id}.xml from the user folder on each call instead of using
		// LevelDataManager's array.
		LevelData levelData = LevelDataManager.LoadLevel(id);
		return GetLevelStar(levelData);
		
	}
	
	private object forLock = new object();
	public TimeSpan UpdateTicket() {
		lock(forLock) {
			// && binds tighter than ||, so tickets regenerate when below the extra slot count with
			// moreTicket set, or when below the normal slot count.
			if (moreTicket && ticket < GameConfig.inst.ExtraTicketSlot 
			|| ticket < GameConfig.inst.TicketSlot) {
				DateTime lt = DateTime.FromFileTime(Main.inst.userInfo.lastPlayTime);
				// For example, a 600-second countdown with the last time 400 seconds ago leaves
				// 200 seconds.
				TimeSpan diff = lt.AddSeconds(GameConfig.inst.TicketCountDown) - DateTime.Now;	
				if (diff.TotalSeconds <= 0) {
					ticket++;
					
					// Advances from the old time, not from now, so each call adds one ticket even
					// when several periods have passed.
					lt = lt.AddSeconds(GameConfig.inst.TicketCountDown);
					lastPlayTime = lt.ToFileTime();
					UserInfoManager.Save();
				}
				return diff;
			}
			return new TimeSpan(0);
		}
	}
	
	public void FullfillTicket() {
		lock(forLock) {
			// Refills to the slot limit and restarts the countdown from now.
			ticket = moreTicket?GameConfig.inst.ExtraTicketSlot:GameConfig.inst.TicketSlot;
			Main.inst.userInfo.lastPlayTime = DateTime.Now.ToFileTime();
			UserInfoManager.Save();
		}
	}
}
