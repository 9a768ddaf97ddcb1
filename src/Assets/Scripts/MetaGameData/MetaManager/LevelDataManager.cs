/*
 * Static store for the chapter layout and each level's data, both kept as XML under LevelData/.
 * Init either builds debug defaults and saves them, or loads the user copies; while forceReplace
 * is true, it swaps each copy for the bundled one and writes it back. levelCount is read from
 * chapterData, so chapterData must be set before levelData is sized or indexed. Level files are
 * numbered from 1, while the array starts at 0.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

public class ChapterData {
	public int levelCount;
	public List<BorderLevel> borderLevelList;
	
	public void DebugGenerateDefault() {
		borderLevelList = new List<BorderLevel>();
		// Levels up to 10 form chapter 1, and levels 11 to 20 form chapter 2, which is marked
		// passportNeeded with requiredPassportNo 3.
		borderLevelList.Add(new BorderLevel { level = 10 });
		borderLevelList.Add(new BorderLevel { level = 20, passportNeeded = true, requiredPassportNo = 3 });
		levelCount = 20;
	}
}

public class BorderLevel {
	[XmlAttribute("level")]
	public int level;
	[XmlAttribute("passportNeeded")]
	public bool passportNeeded;
	[XmlAttribute("requiredPassportNo")]
	public int requiredPassportNo;
}

public class LevelDataManager {
	private static LevelData[] levelData;
	private static ChapterData chapterData;
	
	private static bool forceReplace = true;
	
	public static void Init() {
		if (Main.debugGenerateAllData) {
			chapterData = new ChapterData();
			chapterData.DebugGenerateDefault();
			SaveChapter();
			// levelCount already reflects the chapterData set above, here 20.
			levelData = new LevelData[levelCount];
			DebugGenerateDefault();
			Save();
		} else {
			chapterData = LoadChapterData();
			if (forceReplace || chapterData == null) {
				chapterData = ResetChapterToDefault();
				SaveChapter();
			}
			levelData = new LevelData[levelCount];
			for (int index = 0; index < levelCount; index++) {
				// Files are numbered from 1: index 0 reads Level1.xml.
				LevelData level = LoadLevel(index + 1);
				if (forceReplace || level == null) {
					// Can be null when the bundle has no such file; that null is stored and then
					// passed to SaveLevel.
					level = ResetLevelToDefault(index);
					levelData[index] = level;
					SaveLevel(index);
				} else {
					levelData[index] = level;
				}
			}
		}
	}
	
	static void Save() {
		for (int index = 0; index < levelCount; index++) {
			SaveLevel(index);
		}
	}
	
	public static void SaveLevel(int index) {
		string data = XML.SerializeObject(levelData[index], "LevelData");
		XML.CreateUserXML("LevelData/Level" + (index + 1) + ".xml", data);
	}
	
	public static LevelData LoadLevel(int id) {
		string data = XML.LoadUserXML("LevelData/Level" + id + ".xml");
		if (data != string.Empty) {
			return XML.DeserializeObject(data, "LevelData") as LevelData;
		}
		return null;
	}
	
	[XmlIgnore]
	public static int levelCount {
		get {
			// Zero before chapter data exists, so the level loops run no times.
			return chapterData != null ? chapterData.levelCount : 0;
		}
	}
	
	public static void DebugGenerateDefault() {
		for (int index = 1; index <= levelCount; index++) {
			if (levelData[index - 1] == null) {
				levelData[index - 1] = new LevelData();
			}
			levelData[index - 1].DebugGenerateDefault(index);
		}
	}
	
	public static LevelData ResetLevelToDefault(int index) {
		Utils.LogWarning("Reset level data Level" + (index + 1) + " to default");
		string data = XML.LoadAppBundleXML("LevelData/Level" + (index + 1) + ".xml");
		if (data != string.Empty) {
			return XML.DeserializeObject(data, "LevelData") as LevelData;
		}
		return null;
	}
	
	public static void SaveChapter() {
		string data = XML.SerializeObject(chapterData, "ChapterData");
		XML.CreateUserXML("LevelData/ChapterData.xml", data);
	}
	
	public static ChapterData LoadChapterData() {
		string data = XML.LoadUserXML("LevelData/ChapterData.xml");
		if (data != string.Empty) {
			return XML.DeserializeObject(data, "ChapterData") as ChapterData;
		}
		return null;
	}
	
	public static ChapterData ResetChapterToDefault() {
		string data = XML.LoadAppBundleXML("LevelData/ChapterData.xml");
		if (data != string.Empty) {
			return XML.DeserializeObject(data, "ChapterData") as ChapterData;
		}
		return null;
	}
	
	public static int GetCurrentChapterNo(int currentLevelNo) {
		if (chapterData != null) {
			// Ids above 10000 are chapter entries (see UserInfo), e.g. 10002 gives chapter 2.
			if (currentLevelNo > 10000) {
				return currentLevelNo % 10000;
			}
			// Finds the first border at or above the level: with borders 10 and 20, level 15 gives
			// index 1, so chapter 2; past the last border FindIndex gives -1 and the result is 0.
			int index = chapterData.borderLevelList.FindIndex(m => currentLevelNo <= m.level);
			return index + 1;
		}
		return -1;
	}
	
	public static int ChapterCount {
		get {
			return chapterData != null ? chapterData.borderLevelList.Count : 0;
		}
	}
	
	public static BorderLevel GetChapterBorder(int currentLevelNo) {
		if (currentLevelNo > 10000) {
			// The index is id % 1000 - 1, e.g. 10002 gives borderLevelList[1].
			return chapterData != null ? chapterData.borderLevelList[currentLevelNo % 1000 - 1] : null;
		}
		// Null when the level is past every border.
		return chapterData != null ? chapterData.borderLevelList.Find(m => currentLevelNo <= m.level) : null;
	}
	
	public static List<BorderLevel> GetBorderLevelList() {
		return chapterData.borderLevelList;
	}
}
