using UnityEngine;
using System.Collections.Generic;

public class BoosterData {
	public List<Booster> Boosters;
}

public class Booster {
	public int UsageType = BoosterUsageTypeDef.StartGame; //apakah digunakan saat starting?
	public BoosterTypeDef BoosterType = BoosterTypeDef.FreezeTime; //tipe booster apa
	public int Cost = 9; //biaya booster gold
	public int AvailableAfterLevel = 10; //available mulai dari level
}

/// <summary>
/// Values are bit flags, so one UsageType can combine them; 3 means both start-game and in-game.
/// </summary>
public struct BoosterUsageTypeDef {
	public static int StartGame = 1;
	public static int InGame = 2;
	public static int Charm = 4;
}
