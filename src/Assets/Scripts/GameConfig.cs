/*
 * Holds tuning values (ticket slots and countdown, gold and ticket prices, text timings, ad and
 * link settings, score multipliers) in one static instance read from GameConfig.xml.
 * LoadGameConfig must run before any instance data is read. While forceCopy is true it replaces
 * the user copy with the bundled file on every load, then deserializes it and sorts the score
 * table. GetScoreMultiply depends on that sorted order. Save writes the instance back, or a
 * default object if nothing was loaded.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using UnityEngine;

public class GameConfig
{
	[XmlIgnore]
	public static GameConfig inst;

	public int TicketSlot = 5;
	
	public int ExtraTicketSlot = 8;

	public int TicketCountDown = 30;
	
	public float GetGoldTextTime = 1f;

	public float GetGoldTextDelay = 0.5f;

	public float GetGoldCallbackDelay = 1f;
	
	public int[] GoldSale = new int[]{10 , 55 , 315 , 700 , 1200};
	
	public int TicketSale = 100;

	public float DestroyPercentToSpawnBall = 0.25f;

	public float StaticAdsRemainingTime = 3.1f;

	public float EndGameDelay = 1;

	public string StaticAdsAndroidUrl = "https://play.google.com/store/apps/details?id=com.example.lostcubes";

	public string StaticAdsiPhoneUrl = "https://itunes.apple.com/en/app/lost-cubes/id000000000";

	public string FacebookUrl = "https://www.facebook.com/ExampleGamePage";

	public int FacebookProfileSize = 100;

	[XmlIgnore]
	public static bool forceCopy = true;

	public static void LoadGameConfig () {

		string xmlString = XML.LoadUserXML ("GameConfig.xml");
					
		// With forceCopy left true, edits to the user file are overwritten by the bundled copy
		// each start; an empty user file also triggers the copy.
		if (forceCopy || xmlString == string.Empty) {
			xmlString = XML.LoadAppBundleXML ("GameConfig.xml");
			XML.CreateUserXML ("GameConfig.xml", xmlString);
		}
		
		inst = XML.DeserializeObject (xmlString , "GameConfig") as GameConfig;

		// Sorting ascending by length is what lets GetScoreMultiply stop at the first entry longer
		// than the requested length.
		inst.ScoreMultiplier.Sort((a,b) => a.length.CompareTo(b.length));
	}

	public static void Save ()
	{
		string xmlStr;
		// The fallback object sets only some fields explicitly; the rest take their field
		// initializers.
		if(inst != null)
			xmlStr = XML.SerializeObject(inst , "GameConfig");  
		else 
			xmlStr = XML.SerializeObject(new GameConfig{
		                                             	TicketSlot = 5 , 
		                                             	TicketCountDown = 30 , 
														GoldSale = new int[]{10 , 55 , 315 , 700 , 1200},
		                                             } , "GameConfig");  
		
		XML.CreateUserXML("GameConfig.xml" , xmlStr);	

	}


	public List<ScoreMultiplyConfig> ScoreMultiplier;

	public class ScoreMultiplyConfig 
	{
		public int length;
		public float multiply;
	}

	/// <summary>
	/// Returns the multiply of the last sorted entry whose length is at most the given length, or 1
	/// if none qualifies; with entries (3, 1.5) and (5, 2), length 4 gives 1.5, length 5 gives 2
	/// and length 2 gives 1. It reads the static inst, not this object.
	/// </summary>
	public float GetScoreMultiply(int length)
	{
		float multiply = 1f;
		foreach(ScoreMultiplyConfig config in inst.ScoreMultiplier)
		{
			if(config.length > length)
				break;
			multiply = config.multiply;
		}

		return multiply;
	}

}
