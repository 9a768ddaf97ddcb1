/*
 * Owns the single UserInfo object and its file UserInfo.xml. Init loads it, or builds it from a
 * debug default or the bundled default. It then adds missing level and chapter border entries and
 * saves when anything changed. Save writes only after data is marked ready. ValidataUserInfo
 * unlocks levels and chapter borders up to the last unlocked level and saves.
 */
using UnityEngine;

public class UserInfoManager
{
    static UserInfo userInfo = new UserInfo();

    /// <summary>
    /// Save does nothing while this is false.
    /// </summary>
    static bool isDataReady = false;

    public static bool unlockAllLevel = false;

    public static UserInfo Init()
    {
        bool bRequestSave = false;

        if (Main.debugGenerateAllData)
        {
            DebugGenerateDefault();
            bRequestSave = true;
        }

        else
        {
            if (!Load())
            {
                CloneFromDefault();
                bRequestSave = true;
            }
        }

        // The current extend user info list is not large enough 
        // If the new version has more levels and the user data file sit on the
        // user device is from previous version, we might need to fill the isset one
        int missingUserDataCount = (LevelDataManager.levelCount - userInfo.userLevelData.FindAll(m => m.levelId < 1000).Count);
        for (int i = missingUserDataCount; i > 0; i -= 1)
        {
            bRequestSave = true;
            userInfo.userLevelData.Add(new UserLevelData() { levelId = LevelDataManager.levelCount - i + 1 });
        }

        for (int i = 1; i <= LevelDataManager.ChapterCount;++i)
        {
            // Each chapter has a border entry with id 10000 plus the chapter number, added if
            // absent.
            int borderId = 10000+i;
            var lvl = userInfo.userLevelData.Find(m=>m.levelId == borderId);
            if (lvl == null)
            {
                userInfo.userLevelData.Add(new UserLevelData() { levelId = borderId });
            }

        }

        // Set here so that the save below works after the default or debug paths, which do not set
        // it themselves.
        isDataReady = true;

        if (bRequestSave == true)
            Save();

        return userInfo;
    }

    public static void Save()
    {
        if(isDataReady)
        {
            var xmlData = XML.SerializeObject(userInfo, "UserInfo");
            XML.CreateUserXML("UserInfo.xml", xmlData);
        }
    }

    static bool Load()
    {
        var xmlData = XML.LoadUserXML("UserInfo.xml");
        // An empty file gives false, and so does a failed deserialize; either sends Init to the
        // bundled default.
        if (xmlData != string.Empty)
        {
            userInfo = XML.DeserializeObject(xmlData, "UserInfo") as UserInfo;
            isDataReady = (userInfo != null);

            if (isDataReady)
                userInfo.Init();

            return isDataReady;
        }

        return false;
    }

    public static void DebugGenerateDefault()
    {
        userInfo.DebugGenerateDefault();
    }

    public static UserInfo CloneFromDefault()
    {
        var xmlData = XML.LoadAppBundleXML("UserInfo.xml");
        // If the bundled file is empty, the current object is kept as it is.
        if(xmlData != string.Empty)
        {
            userInfo = XML.DeserializeObject(xmlData, "UserInfo") as UserInfo;
            userInfo.Init();
        }
        
        return userInfo;
    }

    public static UserInfo ResetToDefault()
    {
        userInfo = new UserInfo();
        userInfo.DebugGenerateDefault();
        
        return userInfo;
    }

    public static bool ValidataUserInfo()
    {
        if(userInfo == null)
        {
            return false;
        }

        var lastUnlockedLevel = userInfo.GetLastUnlockedLevel();
        // Every entry with an id below the last unlocked level is marked unlocked.
        userInfo.userLevelData.FindAll(m => m.levelId < lastUnlockedLevel).ForEach(n => n.unlocked = true);

        var curChapter = LevelDataManager.GetCurrentChapterNo(lastUnlockedLevel);
        var borders = LevelDataManager.GetBorderLevelList();

        for (int i=1;i<=borders.Count;++i)
        {
            // For example, in chapter 3, borders 10001 and 10002 are unlocked with hiscore 3, and
            // 10003 is unlocked only if its border level has a star.
            if (i < curChapter || userInfo.GetLevelStar(borders[i - 1].level) > 0)
            {
                var lvl = userInfo.userLevelData.Find(m => m.levelId == 10000+i);
                 lvl.unlocked = true;
                 if (i < curChapter)
                 {
                     lvl.hiScore = 3;
                 }
            }
        }

        Save();

        return true;
    }
}
