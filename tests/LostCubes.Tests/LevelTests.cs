using System;
using System.IO;
using System.Linq;
using GameScene;
using LostCubesHost;
using UnityEngine;
using Xunit;

namespace LostCubes.Tests
{
	// A level from the map to its end, through the game's own screens and messages: the map's BRIEF, Play,
	// BRIEF_MSG starting the game, the end of the game (win / lose), play on, retry, pause.
	public class LevelTests
	{
		// A saved game with levels 1..last open (as wins would have left it), from the Welcome screen to the map.
		static string OnTheMap(int last)
		{
			string dir = StartTests.Start();
			for (int id = 2; id <= last; id++)
				Main.inst.userInfo.SetLevelUnlocked(id, true);
			Game.Tap("ButtonPlay");
			Game.WaitLoaded();
			return dir;
		}

		// From the map: the level's BRIEF, Play, the GameScreen, until BRIEF_MSG has started the game.
		static void Play(int id)
		{
			Game.Tap("Level" + id);
			Game.Wait(1f);
			Game.Tap("ButtonPlay");
			Game.WaitLoaded();
			WaitFor(() => GameSceeneManager.IsRunning);
		}

		static void WaitFor(Func<bool> done, float maxSeconds = 10f)
		{
			for (float t = 0; t < maxSeconds && !done(); t += EngineHost.FrameStep)
				Game.Frame();
			Assert.True(done(), "waited " + maxSeconds + " s");
		}

		// Until the popup is on top and has shown its texts and buttons.
		static void WaitForPopup(string popup)
		{
			WaitFor(() => OnTop(popup));
			Game.Wait(0.5f);
		}

		static bool OnTop(string popup)
		{
			return Game.Look().Split('\n').FirstOrDefault(l => l.StartsWith("popup ")) is string top && top.StartsWith("popup " + popup + ":");
		}

		static string Saved(string dir)
		{
			return File.ReadAllText(Path.Combine(dir, "UserInfo.xml"));
		}

		[Fact]
		public void TappingALevelOpensItsBriefAndPlaySpendsAHeartThenBriefMsgStartsTheGame()
		{
			string dir = OnTheMap(7);
			int hearts = Main.inst.userInfo.ticket;

			Game.Tap("Level8");	// locked
			Game.Wait(1f);
			Assert.DoesNotContain("popup", Game.Look());

			Game.Tap("Level7");
			Game.Wait(1f);
			Assert.True(OnTop("BRIEF"));
			Assert.Contains("\"LEVEL 7\"", Game.Look());

			Game.Tap("ButtonPlay");
			Assert.Equal(hearts - 1, Main.inst.userInfo.ticket);
			Assert.Contains("<ticket>" + (hearts - 1) + "</ticket>", Saved(dir));
			Game.WaitLoaded();
			Game.Wait(1f);
			Assert.Contains("level 7: ReachScore, not running", Game.Look());
			Assert.True(OnTop("BRIEF_MSG"));

			WaitFor(() => GameSceeneManager.IsRunning);
			Assert.DoesNotContain("popup", Game.Look());
		}

		[Fact]
		public void WinningSavesTheHighScoreUnlocksTheNextLevelRefundsTheHeartOnceAndNextGoesToTheMap()
		{
			string dir = OnTheMap(7);
			Play(7);
			int hearts = Main.inst.userInfo.ticket;

			// the last move made 2500 (stars at 800/1600/2400)
			GameSceeneManager.boardManager.Score = 2500;
			GameSceeneManager.boardManager.GameConstraint = 0;
			WaitForPopup("DEBRIEF");
			WaitForPopup("SUMMARY_WIN");

			Assert.False(GameSceeneManager.IsRunning);
			Assert.Equal(hearts + 1, Main.inst.userInfo.ticket);
			Assert.Equal(3, Main.inst.userInfo.GetLevelStar(7));
			Assert.True(Main.inst.userInfo.GetLevelUnlocked(8));
			string saved = Saved(dir);
			Assert.Contains("<levelId>7</levelId>\n      <unlocked>true</unlocked>\n      <hiScore>2500</hiScore>", saved.Replace("\r", ""));
			Assert.Contains("<levelId>8</levelId>\n      <unlocked>true</unlocked>", saved.Replace("\r", ""));

			Game.Tap("ButtonNext");
			// the house ad's loader: its Continue button scales in once the map is loaded behind it
			WaitFor(() => Game.FindLive("ButtonContinue") is GameObject button && button.transform.FindChild("Anim").animation.IsPlaying("ScaleIN"));
			Game.Tap("ButtonContinue");
			Game.WaitLoaded();
			Assert.Contains("open: Level1 Level2 Level3 Level4 Level5 Level6 Level7(3*) Level8", Game.Look());
		}

		[Fact]
		public void LosingOffersPlayOnWhichBuysFiveMovesWithGoldOrOpensGetGoldFirst()
		{
			OnTheMap(7);
			Play(7);

			GameSceeneManager.boardManager.GameConstraint = 0;
			WaitForPopup("FAIL_CONFIRM1");
			Assert.Contains("\"YOU RAN OUT OF MOVE!\"", Game.Look());
			Assert.Single(Game.Look().Split('\n').Where(l => l.StartsWith("popup FAIL_CONFIRM")));
			Assert.False(GameSceeneManager.IsRunning);

			// too little gold: GET_GOLD first; the gold bought there pays when it closes
			Main.inst.userInfo.gold = 5;
			Game.Tap("ButtonContinue");
			Game.Wait(1f);
			Assert.True(OnTop("GET_GOLD"));
			Assert.Equal(0, GameSceeneManager.boardManager.GameConstraint);
			Main.inst.userInfo.gold = 15;
			Game.Tap("ButtonClose");
			Game.Wait(1f);

			Assert.Equal(5, GameSceeneManager.boardManager.GameConstraint);
			Assert.Equal(5, Main.inst.userInfo.gold);
			Assert.True(GameSceeneManager.IsRunning);
			Assert.DoesNotContain("popup", Game.Look());
		}

		[Fact]
		public void LosingACollectLevelShowsEachTargetInItsOwnRow()
		{
			OnTheMap(5);
			Play(5);	// Apple x12, Grape x12

			GameSceeneManager.boardManager.GameTarget[0] = 3;
			GameSceeneManager.boardManager.GameTarget[1] = 12;
			GameSceeneManager.boardManager.GameConstraint = 0;
			WaitForPopup("FAIL_CONFIRM3");	// score + two targets

			Assert.Contains("\"0 / 200\" \"3 / 12\" \"12 / 12\"", Game.Look());
			foreach (var row in new[] { ("Objective2", "Apple", "disable"), ("Objective3", "Grape", "enable") })
			{
				Transform objective = Game.FindLive(row.Item1).transform;
				Assert.Equal(row.Item2, objective.FindChild("Objective").GetComponent<tk2dAnimatedSprite>().ClipName);
				Assert.Equal(row.Item3, objective.FindChild("CheckBox").GetComponent<tk2dAnimatedSprite>().ClipName);
			}
		}

		[Fact]
		public void RetryAfterALossWithoutAHeartOpensNoTicket()
		{
			OnTheMap(7);
			Play(7);
			GameSceeneManager.boardManager.GameConstraint = 0;
			WaitForPopup("FAIL_CONFIRM1");
			Game.Tap("ButtonEnd");
			WaitForPopup("SUMMARY_FAIL");
			Assert.Contains("\"YOU DID NOT REACH THE TARGET SCORE!\"", Game.Look());

			// the last heart was spent just now
			Main.inst.userInfo.ticket = 0;
			Main.inst.userInfo.lastPlayTime = DateTime.Now.ToFileTime();
			Game.Tap("ButtonRetry");
			Game.Wait(1f);
			Assert.True(OnTop("NO_TICKET"));
			Assert.DoesNotContain("BRIEF_IN_GAME", Game.Look());
		}

		[Fact]
		public void PauseStopsTheClockClosingOptionResumesAndItsQuitEndsTheLevel()
		{
			OnTheMap(2);
			Main.inst.userInfo.SetLevelHiscore(2, 600);	// level 2 (60 s) played before: no tutorial
			Play(2);

			Game.Tap("ButtonPause");
			Game.Wait(0.5f);
			Assert.True(OnTop("OPTION"));
			Assert.False(GameSceeneManager.IsRunning);
			float clock = GameSceeneManager.GameConstraint;
			Game.Wait(2f);
			Assert.Equal(clock, GameSceeneManager.GameConstraint);

			Game.Tap("ButtonClose");
			Game.Wait(1f);
			Assert.True(GameSceeneManager.IsRunning);
			Assert.True(GameSceeneManager.GameConstraint < clock - 0.5f);

			Game.Tap("ButtonPause");
			Game.Wait(0.5f);
			Game.Tap("ButtonQuit");
			WaitForPopup("SUMMARY_FAIL");
			Assert.Contains("\"YOU PRESSED THE QUIT BUTTON\"", Game.Look());
		}

		[Fact]
		public void WhenTheLastPopupClosesTheMapShowsItsBarsAgain()
		{
			OnTheMap(2);
			Transform topBar = GameObject.Find("TopGUI").transform.FindChild("Anim");

			Game.Tap("ButtonOption");
			Game.Wait(1f);
			Assert.True(OnTop("OPTION"));
			Game.Tap("ButtonClose");
			WaitFor(() => PopupManager.inst.IsClean());
			Assert.True(topBar.animation.IsPlaying("BARtop-In"));
		}
	}
}
