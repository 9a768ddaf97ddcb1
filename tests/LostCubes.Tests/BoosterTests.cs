using System;
using System.Linq;
using GameScene;
using LostCubesHost;
using Xunit;
using static LostCubes.Tests.Steps;

namespace LostCubes.Tests
{
	// Boosters, charms and hearts (issue 10): bought with gold in the brief, in the game, in the shop and on the map.
	// Data: BoosterData.xml (start VH 15 / colour 20 / +5 moves 10; in game shuffle, switch, remove 8, castle;
	// charms FreezeTime 60, MoreHeartSlots 120), UserInfo.xml (100 gold, 5 hearts), GameConfig (refill 100 gold).
	public class BoosterTests
	{
		/// <summary>
		/// GameConstraint is the number of moves left on a move level. The cast truncates, which
		/// matters only on a timed level.
		/// </summary>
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
			// Choosing boosters in the brief charges nothing; the gold goes at Play.
			Assert.Equal(100, Main.inst.userInfo.gold);

			Game.Tap("ButtonPlay");
			Game.WaitLoaded();
			Game.Wait(3f);

			// 100 - 15 - 10 = 75. Play spends a heart (5 to 4), and the level's 10 moves become
			// 15.
			Assert.Equal(75, Saved().gold);
			Assert.Equal(4, Saved().ticket);
			Assert.Equal(15, Moves());
			Assert.Equal(2, Board().Cast<string>().Count(c => (c[1] == 'h' || c[1] == 'v') && char.IsUpper(c[2])));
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
			Assert.DoesNotContain(Board().Cast<string>(), c => c[1] == 'h' || c[1] == 'v');
		}

		[Fact]
		public void AnInGameBoosterIsUsedOnTheBoardAndPaid()
		{
			ToMap(3);
			Play(1);
			string[,] before = Board();

			Game.Tap("BoosterPanel3/Button");	// remove one fruit, 8
			Game.Wait(0.5f);
			Assert.Equal("BOOSTER_FLY_IN", TopPopup());
			Game.Tap("4,4");
			Game.Wait(3f);

			string[,] after = Board();
			for (int y = 1; y <= 4; y++)
				Assert.Equal(before[y - 1, 4], after[y, 4]);	// the cubes above it fell one cell
			for (int y = 5; y < 9; y++)
				Assert.Equal(before[y, 4], after[y, 4]);
			// 100 - 8 = 92, and the booster costs no move.
			Assert.Equal(92, Saved().gold);
			Assert.Equal(10, Moves());
			Assert.Null(TopPopup());
		}

		[Fact]
		public void PlusBuysFiveMovesForGold()
		{
			ToMap(2);
			Play(1);

			Game.Tap("ButtonPlus");
			Game.Wait(0.5f);
			Assert.Equal("CONFIRM_BUY_CHARM", TopPopup());
			// The confirmation pauses the game until it is answered.
			Assert.False(GameSceeneManager.IsRunning);
			Game.Tap("ButtonBuy");
			Game.Wait(1f);

			// 10 + 5 moves, for 10 gold: 100 - 10 = 90.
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
			// 100 - 60 = 40.
			Assert.Equal(40, Saved().gold);
			// A charm is bought once: its buy button is disabled afterwards.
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

			// The refill fills all 5 slots and costs all 100 gold.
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
			// The open VH bomb is chosen: 100 - 15 = 85 is shown.
			Assert.Contains("\"85\"", Game.Look());
			// Asked directly, a locked booster is still refused.
			Assert.False(BoosterManager.inst.AddStartBooster(BoosterTypeDef.StartWithColorBoom));
		}

		[Fact]
		public void EachBoosterIsOfferedWhereItsUsageTypeSays()
		{
			Start();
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
			// Reading the start boosters hands them over, so a second call returns none.
			Assert.Empty(boosters.GetStartGameBooster());
		}

		[Fact]
		public void InTheGameTooLittleGoldOpensGetGoldAndTheGameGoesOnUnchanged()
		{
			// 5 gold is less than the remove booster (8) and the +5 moves (10).
			ToMap(3, user => user.gold = 5);
			Play(1);
			string[,] before = Board();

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
			Assert.Equal(before, Board());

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
		public void ARefillBoughtFromTheBriefIsStillPaidForAfterPlay()
		{
			// No heart, and none due back soon: the countdown starts now.
			ToMap(2, user => { user.gold = 120; user.ticket = 0; user.lastPlayTime = DateTime.Now.ToFileTime(); });
			Game.Tap("Level2");
			Game.Wait(1f);
			Game.Tap("BoosterPanel1/Button");	// 15
			Game.Tap("ButtonPlay");
			Game.Wait(1f);
			Assert.Equal("NO_TICKET", TopPopup());
			Game.Tap("ButtonBuy");	// 100
			Game.Wait(1f);

			Game.Tap("ButtonPlay");
			Game.WaitLoaded();
			// 120 - 100 (refill) - 15 (booster) = 5. The booster chosen before the refill is still
			// charged, and play spends one of the 5 hearts.
			Assert.Equal(5, Saved().gold);
			Assert.Equal(4, Saved().ticket);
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
			// Capped at TicketSlot, though 100 countdowns have passed.
			Assert.Equal(GameConfig.inst.TicketSlot, Main.inst.userInfo.ticket);

			Main.inst.userInfo.moreTicket = true;	// the MoreHeartSlots charm
			// With the charm, the count rises to the extra slots within half a second and is
			// saved.
			Game.Wait(0.5f);
			Assert.Equal(GameConfig.inst.ExtraTicketSlot, Main.inst.userInfo.ticket);
			Assert.Equal(GameConfig.inst.ExtraTicketSlot, Saved().ticket);
		}
	}
}
