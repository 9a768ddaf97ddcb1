using System;
using System.Collections.Generic;
using System.Linq;
using GameScene;
using LostCubesHost;
using Xunit;

namespace LostCubes.Tests
{
	// Boosters, charms and hearts (issue 10): bought with gold in the brief, in the game, in the shop and on the map.
	// Data: BoosterData.xml (start VH 15 / colour 20 / +5 moves 10; in game shuffle, switch, remove 8, castle;
	// charms FreezeTime 60, MoreHeartSlots 120), UserInfo.xml (100 gold, 5 hearts), GameConfig (refill 100 gold).
	public class BoosterTests
	{
		// A player whose levels 1..last are open, those before `last` passed with three stars, on the map.
		// `setUp` changes the player's data before the map opens, as a saved game would have it.
		internal static string ToMap(int last, Action<UserInfo> setUp = null)
		{
			string dir = StartTests.Start();
			UserInfo user = Main.inst.userInfo;
			for (int id = 1; id <= last; id++)
			{
				user.SetLevelUnlocked(id, true);
				if (id < last)
					user.SetLevelHiscore(id, 2000);
			}
			if (setUp != null)
				setUp(user);
			Game.Tap("ButtonPlay");
			Game.WaitLoaded();
			return dir;
		}

		// Level 1 (passed: no tutorial) from the map to the running game, through its brief.
		static void PlayLevelOne(params string[] boosterButtons)
		{
			Game.Tap("Level1");
			Game.Wait(1f);
			foreach (string button in boosterButtons)
				Game.Tap(button);
			Game.Tap("ButtonPlay");
			Game.WaitLoaded();
			Game.Wait(3f);
			Assert.True(GameSceeneManager.IsRunning);
		}

		// The player's data as saved in the user's folder.
		internal static UserInfo Saved()
		{
			return XML.DeserializeObject(XML.LoadUserXML("UserInfo.xml"), "UserInfo") as UserInfo;
		}

		// The name of the popup on top, or null.
		internal static string TopPopup()
		{
			string line = Game.Look().Split('\n').FirstOrDefault(l => l.StartsWith("popup "));
			return line == null ? null : line.Substring(6, line.IndexOf(':') - 6);
		}

		// The board as `look` shows it: the cube of each cell, [y][x].
		static List<string[]> Board()
		{
			List<string> lines = Game.Look().Split('\n').ToList();
			int header = lines.FindIndex(l => l.StartsWith("board ("));
			return lines.Skip(header + 1).Take(9)
				.Select(l => Enumerable.Range(0, 9).Select(x => l.Substring(3 + x * 5, 2)).ToArray()).ToList();
		}

		static int Moves()
		{
			return (int)GameSceeneManager.boardManager.GameConstraint;
		}

		// ---------------------------------------------------------------- the jobs

		[Fact]
		public void StartBoostersAreChargedAtPlayAndAppliedInTheGame()
		{
			ToMap(3);
			Game.Tap("Level1");
			Game.Wait(1f);
			Game.Tap("BoosterPanel1/Button");	// two H/V bombs, 15
			Game.Tap("BoosterPanel3/Button");	// five more moves, 10
			Assert.Contains("\"75\"", Game.Look());	// the brief shows the gold that will be left
			Assert.Equal(100, Main.inst.userInfo.gold);

			Game.Tap("ButtonPlay");
			Game.WaitLoaded();
			Game.Wait(3f);

			Assert.Equal(75, Saved().gold);
			Assert.Equal(4, Saved().ticket);
			Assert.Equal(15, Moves());
			Assert.Equal(2, Board().SelectMany(row => row).Count(c => (c[0] == 'h' || c[0] == 'v') && char.IsUpper(c[1])));
		}

		[Fact]
		public void AStartBoosterWithTooLittleGoldOpensGetGoldAndChargesNothing()
		{
			ToMap(3, user => user.gold = 12);
			Game.Tap("Level1");
			Game.Wait(1f);
			Game.Tap("BoosterPanel1/Button");	// 15 gold
			Game.Wait(1f);
			Assert.Equal("GET_GOLD", TopPopup());

			Game.Tap("ButtonClose");
			Game.Wait(1f);
			Assert.Equal("BRIEF", TopPopup());
			Game.Tap("ButtonPlay");
			Game.WaitLoaded();
			Game.Wait(3f);

			Assert.Equal(12, Saved().gold);
			Assert.Equal(10, Moves());
			Assert.DoesNotContain(Board().SelectMany(row => row), c => c[0] == 'h' || c[0] == 'v');
		}

		[Fact]
		public void AnInGameBoosterIsUsedOnTheBoardAndPaid()
		{
			ToMap(3);
			PlayLevelOne();
			List<string[]> before = Board();

			Game.Tap("BoosterPanel3/Button");	// remove one fruit, 8
			Game.Wait(0.5f);
			Assert.Equal("BOOSTER_FLY_IN", TopPopup());
			Game.Tap("4,4");
			Game.Wait(3f);

			List<string[]> after = Board();
			for (int y = 1; y <= 4; y++)
				Assert.Equal(before[y - 1][4], after[y][4]);	// the cubes above it fell one cell
			for (int y = 5; y < 9; y++)
				Assert.Equal(before[y][4], after[y][4]);
			Assert.Equal(92, Saved().gold);
			Assert.Equal(10, Moves());
			Assert.Null(TopPopup());
		}

		[Fact]
		public void PlusBuysFiveMovesForGold()
		{
			ToMap(2);
			PlayLevelOne();

			Game.Tap("ButtonPlus");
			Game.Wait(0.5f);
			Assert.Equal("CONFIRM_BUY_CHARM", TopPopup());
			Assert.False(GameSceeneManager.IsRunning);
			Game.Tap("ButtonBuy");
			Game.Wait(1f);

			Assert.Equal(15, Moves());
			Assert.True(GameSceeneManager.IsRunning);
			Assert.Equal(90, Saved().gold);
		}

		[Fact]
		public void ACharmIsBoughtInTheShop()
		{
			ToMap(2);
			Game.Tap("ShopPanel/Button");
			Game.Wait(1f);
			Game.Tap("Panel2/ButtonBuy");	// FreezeTime, 60
			Game.Wait(1f);
			Assert.Equal("CONFIRM_BUY_CHARM", TopPopup());
			Game.Tap("ButtonBuy");
			Game.Wait(1f);

			Assert.True(Saved().freezeTime);
			Assert.Equal(40, Saved().gold);
			Assert.Contains("Panel2/ButtonBuy(disabled)", Game.Look());
		}

		[Fact]
		public void HeartsComeBackWithTimeAndARefillIsBought()
		{
			ToMap(2, user =>
			{
				user.ticket = 1;
				user.lastPlayTime = DateTime.Now.AddSeconds(-2.5 * GameConfig.inst.TicketCountDown).ToFileTime();
			});
			Game.Wait(0.5f);
			Assert.Equal(3, Main.inst.userInfo.ticket);	// two countdowns have passed, not three

			Game.Tap("ButtonMoreTicket");
			Game.Wait(1f);
			Assert.Equal("GET_TICKET", TopPopup());
			Game.Tap("ButtonBuy");	// 100 gold
			Game.Wait(1f);

			Assert.Equal(5, Saved().ticket);
			Assert.Equal(0, Saved().gold);
		}

		// ---------------------------------------------------------------- the rules they rest on

		[Fact]
		public void ABoosterOpensOnlyAfterItsLevel()
		{
			ToMap(2);	// last open level 2: the VH bomb (after level 1) is open, the colour bomb (after level 2) is not
			Game.Tap("Level1");
			Game.Wait(1f);

			Game.Tap("BoosterPanel2/Button");
			Game.Wait(1f);
			Assert.Equal("UNLOCK_BOOSTER", TopPopup());
			Game.Tap("ButtonClose");
			Game.Wait(1f);
			Game.Tap("BoosterPanel1/Button");
			Assert.Contains("\"85\"", Game.Look());
			Assert.False(BoosterManager.inst.AddStartBooster(BoosterTypeDef.StartWithColorBoom));
		}

		[Fact]
		public void EachBoosterIsOfferedWhereItsUsageTypeSays()
		{
			StartTests.Start();
			BoosterManager boosters = BoosterManager.inst;
			Assert.Equal(new[] { BoosterTypeDef.StartWithVHBoom, BoosterTypeDef.StartWithColorBoom, BoosterTypeDef.FiveMoreMove },
				boosters.GetAvailableBooster(LevelData.OBJECTIVE.ReachScore, LevelData.CONSTRAINT.MoveCount, BoosterUsageTypeDef.StartGame));
			Assert.Equal(BoosterTypeDef.FreezeTime,
				boosters.GetAvailableBooster(LevelData.OBJECTIVE.ReachScore, LevelData.CONSTRAINT.TimeAttack, BoosterUsageTypeDef.StartGame)[2]);
			Assert.Equal(new[] { BoosterTypeDef.ShuffleGameBoard, BoosterTypeDef.SwitchTwoFruits, BoosterTypeDef.RemoveOneFruit, BoosterTypeDef.DestroyCastle },
				boosters.GetAvailableBooster(LevelData.OBJECTIVE.ReachScore, LevelData.CONSTRAINT.MoveCount, BoosterUsageTypeDef.InGame));

			// a start booster chosen is given to one game only; an in-game booster is never a start booster
			Assert.True(boosters.AddStartBooster(BoosterTypeDef.FiveMoreMove));
			Assert.False(boosters.AddStartBooster(BoosterTypeDef.ShuffleGameBoard));
			Assert.Equal(new[] { BoosterTypeDef.FiveMoreMove }, boosters.GetStartGameBooster());
			Assert.Empty(boosters.GetStartGameBooster());
		}

		[Fact]
		public void InTheGameTooLittleGoldOpensGetGoldAndTheGameGoesOnUnchanged()
		{
			ToMap(3, user => user.gold = 5);
			PlayLevelOne();
			List<string[]> before = Board();

			// an in-game booster: GET_GOLD when it is used; closed, nothing is removed
			Game.Tap("BoosterPanel3/Button");
			Game.Wait(0.5f);
			Game.Tap("4,4");
			Game.Wait(0.5f);
			Assert.Equal("GET_GOLD", TopPopup());
			Assert.False(GameSceeneManager.IsRunning);
			Game.Tap("ButtonClose");
			Game.Wait(1f);
			Assert.True(GameSceeneManager.IsRunning);
			Assert.Equal(before.Select(r => string.Join(" ", r)), Board().Select(r => string.Join(" ", r)));

			// "+": GET_GOLD after the confirmation; closed, no moves are added
			Game.Tap("ButtonPlus");
			Game.Wait(0.5f);
			Game.Tap("ButtonBuy");
			Game.Wait(0.5f);
			Assert.Equal("GET_GOLD", TopPopup());
			Game.Tap("ButtonClose");
			Game.Wait(1f);
			Assert.Equal(10, Moves());
			Assert.True(GameSceeneManager.IsRunning);
			Assert.Equal(5, Main.inst.userInfo.gold);
		}

		[Fact]
		public void HeartsComeBackOnlyUpToTheirSlots()
		{
			ToMap(2, user =>
			{
				user.ticket = 3;
				user.lastPlayTime = DateTime.Now.AddSeconds(-100 * GameConfig.inst.TicketCountDown).ToFileTime();
			});
			Game.Wait(0.5f);
			Assert.Equal(GameConfig.inst.TicketSlot, Main.inst.userInfo.ticket);

			Main.inst.userInfo.moreTicket = true;	// the MoreHeartSlots charm
			Game.Wait(0.5f);
			Assert.Equal(GameConfig.inst.ExtraTicketSlot, Main.inst.userInfo.ticket);
			Assert.Equal(GameConfig.inst.ExtraTicketSlot, Saved().ticket);
		}
	}
}
