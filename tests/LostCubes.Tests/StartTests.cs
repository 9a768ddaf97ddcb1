/*
 * Checks booting: the first screen, the files written to the data folder, and how a second Start
 * on the same folder reads, rebuilds or replaces the save. Start(dir) reuses a folder, so the
 * earlier boot's files are still there. Saved() reads UserInfo.xml back from disk.
 */
using System.IO;
using LostCubesHost;
using Xunit;
using static LostCubes.Tests.Steps;

namespace LostCubes.Tests
{
	// The game boots as the program joins it: Main.Start, its data, the Welcome screen.
	public class StartTests
	{
		[Fact]
		public void BootShowsWelcomeAndWritesTheUsersData()
		{
			string dir = Start();

			string screen = Game.Look();
			Assert.Contains("scene: WelcomeScreen", screen);
			Assert.Contains("music: MENU_MAP", screen);
			Assert.Contains("popup WELCOME", screen);
			foreach (string file in new[] { "GameSetting.xml", "UserInfo.xml", "GameConfig.xml", "LevelData/ChapterData.xml", "LevelData/Level1.xml" })
				Assert.True(File.Exists(Path.Combine(dir, file)), file);
		}

		[Fact]
		public void ASecondStartReadsTheSavedDataBack()
		{
			string dir = Start();
			Main.inst.userInfo.gold = 4321;
			UserInfoManager.Save();
			// Boot must re-create the deleted settings file while still reading the saved gold of
			// 4321.
			File.Delete(Path.Combine(dir, "GameSetting.xml"));

			Start(dir);
			Assert.Equal(4321, Main.inst.userInfo.gold);
			Assert.True(File.Exists(Path.Combine(dir, "GameSetting.xml")));
			Assert.Equal(8, LevelDataManager.levelCount);
			Assert.Equal(2, LevelDataManager.ChapterCount);
		}

		[Fact]
		public void AnUnreadableSaveIsReplacedByTheDefaultPlayer()
		{
			string dir = Start();
			// Truncated XML that cannot be parsed.
			File.WriteAllText(Path.Combine(dir, "UserInfo.xml"), "<UserInfo><gold>43");

			Start(dir);
			Assert.Contains("popup WELCOME", Game.Look());
			// The replacement player has only level 1 unlocked.
			Assert.True(Saved().GetLevelUnlocked(1));
			Assert.False(Saved().GetLevelUnlocked(2));
		}

		[Fact]
		public void AnOlderSaveGetsTheMissingLevelsAndEveryLevelBeforeItsLastOpenOneUnlocked()
		{
			string dir = Start();
			UserInfo saved = Main.inst.userInfo;
			// Removes levels 6 to 999 and keeps ids of 1000 or more, so 5 regular levels remain.
			// Level 3 becomes the last open one.
			saved.userLevelData.RemoveAll(l => l.levelId > 5 && l.levelId < 1000);
			saved.userLevelData.Find(l => l.levelId == 3).unlocked = true;
			UserInfoManager.Save();

			Start(dir);
			UserInfo user = Main.inst.userInfo;
			// After reload there are 8 levels again. Level 2, before level 3, is unlocked, and
			// level 4, after it, stays locked.
			Assert.Equal(8, user.userLevelData.FindAll(l => l.levelId < 1000).Count);
			Assert.True(user.userLevelData.Find(l => l.levelId == 2).unlocked);
			Assert.False(user.userLevelData.Find(l => l.levelId == 4).unlocked);
		}

		[Fact]
		public void TappingPlayOnTheFirstRunGoesStraightIntoLevelOne()
		{
			Start();
			// On a first run, Play skips the map and loads level 1 directly.
			Game.Tap("ButtonPlay");
			Game.WaitLoaded();
			Game.Wait(1f);
			string screen = Game.Look();
			Assert.Contains("scene: GameSceeneManager", screen);
			Assert.Contains("level 1:", screen);
		}
	}
}
