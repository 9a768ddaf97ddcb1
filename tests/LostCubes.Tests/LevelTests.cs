using System;
using System.Linq;
using GameScene;
using GameScene.Utils.Board;
using LostCubesHost;
using UnityEngine;
using Xunit;
using static LostCubes.Tests.Steps;

namespace LostCubes.Tests
{
	// A level from the map to its end, through the game's own screens and messages: the map (its buttons, pan
	// and zoom), its BRIEF, Play, BRIEF_MSG starting the game, the no-move banner, the end of the game (bonus,
	// win / lose), play on, retry, pause.
	public class LevelTests
	{
		// Until the popup is on top and has shown its texts and buttons.
		static void WaitForPopup(string popup)
		{
			// Being on top comes before the popup has laid out its texts and buttons; the half
			// second lets Look and Tap find them.
			WaitFor(() => TopPopup() == popup);
			Game.Wait(0.5f);
		}

		[Fact]
		public void TappingALevelOpensItsBriefAndPlaySpendsAHeartThenBriefMsgStartsTheGame()
		{
			ToMap(7);
			// Read before the tap on Play, so the heart it spends shows as exactly one less.
			int hearts = Main.inst.userInfo.ticket;

			Game.Tap("Level8");	// locked
			Game.Wait(1f);
			Assert.DoesNotContain("popup", Game.Look());

			Game.Tap("Level7");
			Game.Wait(1f);
			Assert.Equal("BRIEF", TopPopup());
			Assert.Contains("\"LEVEL 7\"", Game.Look());

			Game.Tap("ButtonPlay");
			// The heart goes at the tap itself, before the game scene loads, and is already in the
			// save.
			Assert.Equal(hearts - 1, Main.inst.userInfo.ticket);
			Assert.Equal(hearts - 1, Saved().ticket);
			Game.WaitLoaded();
			Game.Wait(1f);
			// Loaded and showing BRIEF_MSG, the level does not run yet; it runs only once that
			// popup is gone.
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
			// Read after Play has spent its heart, so the win's refund shows as exactly one more.
			int hearts = Main.inst.userInfo.ticket;

			// the last move made 2500 (stars at 800/1600/2400)
			GameSceeneManager.boardManager.Score = 2500;
			// No moves left ends the game at once; 2500 is past the third star's 2400, so it is a
			// three-star win.
			GameSceeneManager.boardManager.GameConstraint = 0;
			// DEBRIEF comes first, then SUMMARY_WIN; by the time the summary is up the save holds
			// the hiscore and the unlock.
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

			// No moves left with the score still 0 below the target: the game is lost.
			GameSceeneManager.boardManager.GameConstraint = 0;
			WaitForPopup("FAIL_CONFIRM1");
			Assert.Contains("\"YOU RAN OUT OF MOVE!\"", Game.Look());
			// Only one FAIL_CONFIRM popup: the end of the game opens it once.
			Assert.Single(Game.Look().Split('\n').Where(l => l.StartsWith("popup FAIL_CONFIRM")));
			Assert.False(GameSceeneManager.IsRunning);

			// too little gold: GET_GOLD first; the gold bought there pays when it closes
			Main.inst.userInfo.gold = 5;
			Game.Tap("ButtonContinue");
			Game.Wait(1f);
			Assert.Equal("GET_GOLD", TopPopup());
			// Opening GET_GOLD pays nothing yet, so the moves stay at 0 until it closes.
			Assert.Equal(0, GameSceeneManager.boardManager.GameConstraint);
			Main.inst.userInfo.gold = 15;
			Game.Tap("ButtonClose");
			Game.Wait(1f);

			// Closing GET_GOLD pays for play on with the gold there by then: 15 - 10 = 5 left, and
			// five moves added.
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

			// The score row comes first, then each target as collected / needed. A met target (12
			// / 12) gets the enabled check box and an unmet one (3 / 12) the disabled one.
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
			// With lastPlayTime now, no time has passed for a heart to come back, so retry finds
			// none.
			Main.inst.userInfo.lastPlayTime = DateTime.Now.ToFileTime();
			Game.Tap("ButtonRetry");
			Game.Wait(1f);
			Assert.Equal("NO_TICKET", TopPopup());
			// Without a heart, retry never reaches the level's brief.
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
			// Here GameConstraint is the level's clock in seconds.
			float clock = GameSceeneManager.GameConstraint;
			Game.Wait(2f);
			Assert.Equal(clock, GameSceeneManager.GameConstraint);

			Game.Tap("ButtonClose");
			Game.Wait(1f);
			Assert.True(GameSceeneManager.IsRunning);
			// Once OPTION is closed, a second of play takes more than half a second off the clock.
			Assert.True(GameSceeneManager.GameConstraint < clock - 0.5f);

			// the application paused gets no frames: the clock stands, and goes on once resumed
			clock = GameSceeneManager.GameConstraint;
			Game.Pause();
			Game.Wait(5f);
			Assert.Equal(clock, GameSceeneManager.GameConstraint);
			Game.Resume();
			Game.Wait(1f);
			Assert.True(GameSceeneManager.GameConstraint < clock - 0.5f);

			Game.Tap("ButtonPause");
			Game.Wait(0.5f);
			// Quitting from the pause popup ends the level as a loss.
			Game.Tap("ButtonQuit");
			WaitForPopup("SUMMARY_FAIL");
			Assert.Contains("\"YOU PRESSED THE QUIT BUTTON\"", Game.Look());
		}

		[Fact]
		public void TheMapsTopAndBottomButtonsOpenTheirPopups()
		{
			ToMap(2, user => user.paintOne = true);	// a save that owns the paint charm, which the shop doesn't sell
			foreach (var button in new[] { ("ButtonOption", "OPTION"), ("ButtonMoreTicket", "GET_TICKET"),
				("GoldPanel/Button", "GET_GOLD"), ("ShopPanel/Button", "SHOP"), ("MailPanel/Button", "FEEDBACK") })
			{
				Game.Tap(button.Item1);
				// Close is tapped only once its button has scaled in.
				WaitFor(() => Game.FindLive("ButtonClose") is GameObject close && close.transform.FindChild("Anim").animation.IsPlaying("ScaleIN"));
				Assert.Equal(button.Item2, TopPopup());
				Game.Tap("ButtonClose");
				// The next button is tapped only on the bare map, with no popup left.
				WaitFor(() => PopupManager.inst.IsClean());
			}
		}

		[Fact]
		public void TheMapZoomsWithTwoFingersWithinItsLimitsAndPansWithOneUpToItsEdge()
		{
			ToMap(7);
			LevelSelect scene = SceneManager.inst.currentScene.GetComponent<LevelSelect>();
			Transform map = scene.transform.FindChild("Map");
			Transform level7 = Game.FindLive("Level7").transform;	// the last open level, in the middle of the screen
			Vector3 middle = level7.position;
			float zoom = map.localScale.x;

			// fingers 200 apart, then 240: the map scales by 1.2 about the middle of the screen
			Touches(new Touch(0, new Vector2(220, 480), TouchPhase.Began), new Touch(1, new Vector2(420, 480), TouchPhase.Began));
			Touches(new Touch(0, new Vector2(200, 480), TouchPhase.Moved), new Touch(1, new Vector2(440, 480), TouchPhase.Moved));
			// 240 / 200 = 1.2.
			Assert.Equal(zoom * 1.2f, map.localScale.x, 3);
			// Level 7 sits in the middle of the screen, which the zoom turns about, so it stays
			// put.
			Assert.Equal(middle.x, level7.position.x, 1);
			Assert.Equal(middle.y, level7.position.y, 1);
			// past ZoomMax while held, back within the limits once released
			Touches(new Touch(0, new Vector2(120, 480), TouchPhase.Moved), new Touch(1, new Vector2(520, 480), TouchPhase.Moved));
			Assert.True(map.localScale.x > scene.ZoomMax);
			// Once the fingers lift, the scale springs back to within ZoomMin..ZoomMax.
			Touches(new Touch(0, new Vector2(120, 480), TouchPhase.Ended), new Touch(1, new Vector2(520, 480), TouchPhase.Ended));
			Game.Wait(1f);
			Assert.InRange(map.localScale.x, scene.ZoomMin, scene.ZoomMax);

			// one finger from Level7 100 points up: the map follows and glides on; the level does not open
			float y = map.localPosition.y;
			Touches(new Touch(0, new Vector2(320, 480), TouchPhase.Began));
			for (int i = 1; i <= 10; i++)
				Touches(new Touch(0, new Vector2(320, 480 + 10 * i), TouchPhase.Moved));
			Touches(new Touch(0, new Vector2(320, 580), TouchPhase.Ended));
			// While the finger is held, the map moves exactly with it: ten steps of 10 make 100.
			Assert.Equal(y + 100, map.localPosition.y, 1);
			Game.Wait(1f);
			// After release the map glides on past the 100.
			Assert.True(map.localPosition.y > y + 100);
			Assert.Null(TopPopup());

			// dragged on down, the map stops at its edge
			Touches(new Touch(0, new Vector2(320, 480), TouchPhase.Began));
			// Forty steps of 100 make 4000 down, far past the map's edge.
			for (int i = 1; i <= 40; i++)
				Touches(new Touch(0, new Vector2(320, 480 - 100 * i), TouchPhase.Moved));
			float edge = map.localPosition.y;
			Touches(new Touch(0, new Vector2(320, -4000), TouchPhase.Moved));
			// A further drag no longer moves the map once it is at its edge.
			Assert.Equal(edge, map.localPosition.y);
			Touches(new Touch(0, new Vector2(320, -4000), TouchPhase.Ended));

			// Reset, so that a later test's map does not open at the zoom left here.
			LevelSelect.lastZoomLevel = -1;	// the zoom the next map opens with, kept by the process (the host's Boot keeps it)
		}

		// One frame with these touches held.
		static void Touches(params Touch[] touches)
		{
			EngineHost.SetTouches(touches);
			Game.Frame();
		}

		[Fact]
		public void AMoveThatLeavesNoMoveShowsTheBannerShufflesTheBoardAndTheGameGoesOn()
		{
			ToMap(7);
			Play(7, "BoardLastMove");	// three Mangos under a wall row: nothing drops in, and once they clear no three match
			string[,] stuck = Board();

			Game.Drag("0,1", "1,1", "2,1");
			WaitFor(() => TopPopup() == "NO_MOVE_MSG");
			Assert.False(GameSceeneManager.IsRunning);

			WaitFor(() => GameSceeneManager.IsRunning);
			Assert.Null(TopPopup());
			// The shuffle after the banner takes no move: 20 - 1 = 19.
			Assert.Contains("moves 19 (used 1)", Game.Look());
			// Cells run row by row, 9 to a row, so the first 18 are the wall row and the emptied
			// Mango row. Only the rows below them must change.
			Assert.NotEqual(stuck.Cast<string>().Skip(18), Board().Cast<string>().Skip(18));	// rows 2..8
		}

		[Fact]
		public void WinningWithMovesLeftTurnsThemIntoBombsThatScoreAndFireBeforeDebriefWin()
		{
			ToMap(3);
			Play(3, "BoardGel");	// DestroyGel: the three Mangos at the bottom left are on Gel
			BoardManager board = GameSceeneManager.boardManager;
			board.GameConstraint = 4;	// this move and three more

			Game.Drag("0,8", "1,8", "2,8");
			// BONUS shows when the level is won with moves left.
			WaitFor(() => TopPopup() == "BONUS");
			int score = board.Score;
			// Each of the three moves left becomes a bomb, down to 0.
			WaitFor(() => board.GameConstraint == 0);
			// Each bomb scores 3000 as it is placed: 3 * 3000 = 9000.
			Assert.Equal(score + 3 * 3000, board.Score);
			Assert.Equal(3, Bombs());

			WaitForPopup("DEBRIEF");
			Assert.Contains("\"LEVEL COMPLETED, WELL DONE!\"", Game.Look());
			// All the bombs fire before DEBRIEF shows, and their blasts add more score.
			Assert.Equal(0, Bombs());
			Assert.True(board.Score > score + 3 * 3000);
		}

		// H, V and Surround bombs on the board (" hA " an AppleHBomb).
		static int Bombs()
		{
			return Board().Cast<string>().Count(c => "hvs".Contains(c[1]) && char.IsUpper(c[2]));
		}

		[Fact]
		public void AGelLevelIsWonWhenItsLastGelClearsOnTheLastMove()
		{
			ToMap(3);
			Play(3, "BoardGel");
			// Three gels at the start: the DoubleGel is not on this board.
			Assert.Equal(3, GameSceeneManager.JellyCount);
			GameSceeneManager.boardManager.GameConstraint = 1;	// the level's last move

			Game.Drag("0,8", "1,8", "2,8");
			WaitForPopup("DEBRIEF");
			Assert.Contains("\"LEVEL COMPLETED, WELL DONE!\"", Game.Look());
			WaitForPopup("SUMMARY_WIN");
			Assert.Equal(0, GameSceeneManager.JellyCount);
			Assert.Equal(1, Main.inst.userInfo.GetLevelStar(3));	// 480 (stars at 200/1000/2000)
			Assert.True(Saved().GetLevelUnlocked(4));
		}

		[Fact]
		public void WhenTheLastPopupClosesTheMapShowsItsBarsAgain()
		{
			ToMap(2);
			// The bar's Anim plays BARtop-In when the map's bars come back.
			Transform topBar = GameObject.Find("TopGUI").transform.FindChild("Anim");

			Game.Tap("ButtonOption");
			Game.Wait(1f);
			Assert.Equal("OPTION", TopPopup());
			Game.Tap("ButtonClose");
			WaitFor(() => PopupManager.inst.IsClean());
			// Closing the last popup brings the map's top bar back in.
			Assert.True(topBar.animation.IsPlaying("BARtop-In"));
		}
	}
}
