using System;
using System.Linq;
using GameScene;
using LostCubesHost;
using UnityEngine;
using Xunit;
using static LostCubes.Tests.Steps;

namespace LostCubes.Tests
{
	// A level from the map to its end, through the game's own screens and messages: the map's BRIEF, Play,
	// BRIEF_MSG starting the game, the end of the game (win / lose), play on, retry, pause.
	public class LevelTests
	{
		// Until the popup is on top and has shown its texts and buttons.
		static void WaitForPopup(string popup)
		{
			WaitFor(() => TopPopup() == popup);
			Game.Wait(0.5f);
		}

		[Fact]
		public void TappingALevelOpensItsBriefAndPlaySpendsAHeartThenBriefMsgStartsTheGame()
		{
			ToMap(7);
			int hearts = Main.inst.userInfo.ticket;

			Game.Tap("Level8");	// locked
			Game.Wait(1f);
			Assert.DoesNotContain("popup", Game.Look());

			Game.Tap("Level7");
			Game.Wait(1f);
			Assert.Equal("BRIEF", TopPopup());
			Assert.Contains("\"LEVEL 7\"", Game.Look());

			Game.Tap("ButtonPlay");
			Assert.Equal(hearts - 1, Main.inst.userInfo.ticket);
			Assert.Equal(hearts - 1, Saved().ticket);
			Game.WaitLoaded();
			Game.Wait(1f);
			Assert.Contains("level 7: ReachScore, not running", Game.Look());
			Assert.Equal("BRIEF_MSG", TopPopup());

			WaitFor(() => GameSceeneManager.IsRunning);
			Assert.DoesNotContain("popup", Game.Look());
		}

		[Fact]
		public void WinningSavesTheHighScoreUnlocksTheNextLevelRefundsTheHeartOnceAndNextGoesToTheMap()
		{
			ToMap(7);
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
			Assert.Equal(2500, Saved().GetLevelHiscore(7));
			Assert.True(Saved().GetLevelUnlocked(8));

			Game.Tap("ButtonNext");
			// the house ad's loader: its Continue button scales in once the map is loaded behind it
			WaitFor(() => Game.FindLive("ButtonContinue") is GameObject button && button.transform.FindChild("Anim").animation.IsPlaying("ScaleIN"));
			Game.Tap("ButtonContinue");
			Game.WaitLoaded();
			Assert.Contains(" Level7(3*) Level8" + Environment.NewLine, Game.Look());
		}

		[Fact]
		public void LosingOffersPlayOnWhichBuysFiveMovesWithGoldOrOpensGetGoldFirst()
		{
			ToMap(7);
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
			Assert.Equal("GET_GOLD", TopPopup());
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
			ToMap(5);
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
			ToMap(7);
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
			Assert.Equal("NO_TICKET", TopPopup());
			Assert.DoesNotContain("BRIEF_IN_GAME", Game.Look());
		}

		[Fact]
		public void PauseStopsTheClockClosingOptionResumesAndItsQuitEndsTheLevel()
		{
			ToMap(2);
			Main.inst.userInfo.SetLevelHiscore(2, 600);	// level 2 (60 s) played before: no tutorial
			Play(2);

			Game.Tap("ButtonPause");
			Game.Wait(0.5f);
			Assert.Equal("OPTION", TopPopup());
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
			ToMap(2);
			Transform topBar = GameObject.Find("TopGUI").transform.FindChild("Anim");

			Game.Tap("ButtonOption");
			Game.Wait(1f);
			Assert.Equal("OPTION", TopPopup());
			Game.Tap("ButtonClose");
			WaitFor(() => PopupManager.inst.IsClean());
			Assert.True(topBar.animation.IsPlaying("BARtop-In"));
		}
	}
}
