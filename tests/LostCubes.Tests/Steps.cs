using System;
using System.IO;
using System.Linq;
using GameScene;
using GameScene.Utils.Board;
using LostCubesHost;
using UnityEngine;
using Xunit;

// The host's Game is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LostCubes.Tests
{
	// What the tests do through the game's own screens, and what they read back from the screen and the save.
	internal static class Steps
	{
		internal static string NewDataDir()
		{
			// A fresh GUID per call gives each test its own folder, which is not removed here.
			string dir = Path.Combine(Path.GetTempPath(), "lostcubes-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		// Boots as the program does and waits for the first scene.
		internal static string Start(string dir = null)
		{
			dir = dir ?? NewDataDir();
			Game.Boot(dir);
			Game.WaitLoaded();
			return dir;
		}

		// A player whose levels 1..last are open, those before `last` passed (a high score of 2000), on the map.
		// `setUp` changes the player's data before the map opens, as a saved game would have it.
		internal static void ToMap(int last, Action<UserInfo> setUp = null)
		{
			Start();
			UserInfo user = Main.inst.userInfo;
			for (int id = 1; id <= last; id++)
			{
				user.SetLevelUnlocked(id, true);
				if (id < last)
					user.SetLevelHiscore(id, 2000);
			}
			// This runs before ButtonPlay so the map is built from the changed data.
			if (setUp != null)
				setUp(user);
			Game.Tap("ButtonPlay");
			Game.WaitLoaded();
		}

		// From the map: the level's BRIEF, Play (on `board` in place of the level's own), the GameScreen,
		// past the level's tutorial until BRIEF_MSG has started the game, and a second more for the board to settle.
		internal static BoardManager Play(int level, string board = null)
		{
			Game.Tap("Level" + level);
			Game.Wait(1f);
			if (board != null)
				Main.inst.currentLevelData.boardName = board;
			Game.Tap("ButtonPlay");
			Game.WaitLoaded();
			// This counts game time in frame steps, not wall time. If the game has not started
			// after 10 s, the assert below fails.
			for (float t = 0; t < 10f && !GameSceeneManager.IsRunning; t += EngineHost.FrameStep)
			{
				if (TutorialManager.inst.IsOn() && Game.FindLive("ButtonNext") != null)
					Game.Tap("ButtonNext");
				Game.Frame();
			}
			Assert.True(GameSceeneManager.IsRunning);
			Game.Wait(1f);
			return GameSceeneManager.boardManager;
		}

		// Runs frames until `done` (at most 10 s of game time).
		internal static void WaitFor(Func<bool> done)
		{
			for (float t = 0; t < 10f && !done(); t += EngineHost.FrameStep)
				Game.Frame();
			Assert.True(done(), "waited 10 s");
		}

		// One drag over board cells, then the board settles.
		internal static void Move(params string[] cells)
		{
			Game.Drag(cells);
			Game.Wait(4f);
		}

		// The board as `look` shows it, [y, x]: cage mark, cube, floor mark (" Ap " an Apple, "#Ap:" a caged
		// Apple on DoubleGel, " ## " a wall).
		internal static string[,] Board()
		{
			string[] lines = Game.Look().Split('\n');
			int top = Array.FindIndex(lines, l => l.StartsWith("board ("));
			string[,] cells = new string[9, 9];
			for (int y = 0; y < 9; y++)
				for (int x = 0; x < 9; x++)
					cells[y, x] = lines[top + 1 + y].Substring(2 + 5 * x, 4);
			return cells;
		}

		// The name of the popup on top, or null.
		internal static string TopPopup()
		{
			string line = Game.Look().Split('\n').FirstOrDefault(l => l.StartsWith("popup "));
			// "popup " is 6 characters long, and the name runs up to the first colon.
			return line == null ? null : line.Substring(6, line.IndexOf(':') - 6);
		}

		// The player's data as saved in the user's folder.
		internal static UserInfo Saved()
		{
			return XML.DeserializeObject(XML.LoadUserXML("UserInfo.xml"), "UserInfo") as UserInfo;
		}
	}
}
