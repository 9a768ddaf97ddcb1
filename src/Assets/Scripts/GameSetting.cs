/*
 * Keeps the player's language code and sound and music flags in one static instance. The instance
 * is loaded from the user's GameSetting.xml, or created with defaults and saved at once when that
 * file is empty. SetSwitch changes one flag and writes the file after every call.
 */
using System;
using System.Xml.Serialization;

using UnityEngine;

public class GameSetting
{
	[XmlIgnore]
	public static GameSetting inst;

	public string languageCode = "en-US";
	
	public bool soundOn = true;
	
	public bool musicOn = true;
	
	public static void LoadGameSetting () {

		string xmlString = XML.LoadUserXML ("GameSetting.xml");

		if(xmlString != string.Empty)
			inst = XML.DeserializeObject (xmlString , "GameSetting") as GameSetting;
		else 
		{
			inst = new GameSetting();
			Save();
		}
				
		
	}
	
	public static void Save ()
	{
		string xmlStr = XML.SerializeObject(inst , "GameSetting");

		XML.CreateUserXML("GameSetting.xml" , xmlStr);
		
	}

	/// <summary>
	/// Any kind other than "Music" or "Sound" changes nothing but still rewrites the file.
	/// </summary>
	public static void SetSwitch(string kind , bool val)
	{
		if(kind.Equals("Music"))
		{
			inst.musicOn = val;
			// Only music takes effect here, by silencing or restoring the background source; the
			// sound flag is just stored.
			AudioManager.inst.audioSourceBGM.volume = val ? 1 : 0;
		}
		else if(kind.Equals("Sound"))
		{
			inst.soundOn = val;
		}
		Save();
	}

}
