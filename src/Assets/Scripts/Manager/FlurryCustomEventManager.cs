/*
 * Builds Flurry analytics events with player context, such as the furthest unlocked level, the
 * current level, gold, the attempt count and the product id. It sends them as non-timed events
 * through FlurryUtility. Game code reaches it through the static inst that Awake sets.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlurryCustomEventManager : MonoBehaviour
{
	public static FlurryCustomEventManager inst;

	private void Awake()
	{
		// The last component to wake becomes inst; calls through inst fail until one has woken.
		inst = this;
	}

	public void LogEventWithFurthestLevelNumberAndPlayersCurrentGold(string eventName)
	{
		// Each call builds a fresh dictionary; every value is turned into a string before it is
		// sent.
		Dictionary<string, string> flurryParam = new Dictionary<string, string>();
		flurryParam.Add("FurthestLevelNumber", Main.inst.userInfo.GetLastUnlockedLevel().ToString());
		flurryParam.Add("PlayersCurrentGold", Main.inst.userInfo.gold.ToString());
		FlurryUtility.logEventWithParameters(eventName, flurryParam, false);
	}

	public void LogBuyGoldEvent(string productId)
	{
		Dictionary<string, string> flurryParam = new Dictionary<string, string>();
		flurryParam.Add("ProductID", productId);
		flurryParam.Add("FurthestLevelNumber", Main.inst.userInfo.GetLastUnlockedLevel().ToString());
		FlurryUtility.logEventWithParameters("BuyGold", flurryParam, false);
	}

	public void LogSuccessFirstEvent()
	{
		Dictionary<string, string> flurryParam = new Dictionary<string, string>();
		flurryParam.Add("LevelNumber", Main.inst.userInfo.levelId.ToString());
		flurryParam.Add("AttemptCount", Main.inst.userInfo.GetLevelPlayCount(Main.inst.userInfo.levelId).ToString());
		FlurryUtility.logEventWithParameters("SuccessFirst", flurryParam, false);
	}

	public void LogViewGoldEvent(string eventName)
	{
		// Sends the same parameters as LogEventWithFurthestLevelNumber, under the caller's event
		// name.
		LogEventWithFurthestLevelNumber(eventName);
	}

	public void LogEventWithFurthestLevelNumber(string eventName)
	{
		Dictionary<string, string> flurryParam = new Dictionary<string, string>();
		flurryParam.Add("FurthestLevelNumber", Main.inst.userInfo.GetLastUnlockedLevel().ToString());
		FlurryUtility.logEventWithParameters(eventName, flurryParam, false);
	}

	public void LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold(string eventName)
	{
		Dictionary<string, string> flurryParam = new Dictionary<string, string>();
		flurryParam.Add("FurthestLevelNumber", Main.inst.userInfo.GetLastUnlockedLevel().ToString());
		flurryParam.Add("CurrentLevel", Main.inst.userInfo.levelId.ToString());
		flurryParam.Add("PlayersCurrentGold", Main.inst.userInfo.gold.ToString());
		FlurryUtility.logEventWithParameters(eventName, flurryParam, false);
	}
}
