using System.Linq;
using LostCubesHost;
using Xunit;
using static LostCubes.Tests.Steps;

namespace LostCubes.Tests
{
	// Buying gold through the billing stand-in, and the chapter gate (issue 11). The stand-in answers unpaid;
	// only GoogleIAB.MarkPaidForTest makes one purchase succeed. PurchaseItemData.xml: the second offer is
	// com.example.lostcubes.gold55, 55 gold for $4.99. ChapterData.xml: chapter 1 ends at level 4, its gate
	// 10001 needs 3 passports; 10002 is the last chapter's gate.
	public class PurchaseTests
	{
		const string Gold55 = "com.example.lostcubes.gold55";

		static void OpenGetGold()
		{
			Game.Tap("GoldPanel/Button");
			Game.Wait(1f);
			Assert.Equal("GET_GOLD", TopPopup());
		}

		[Fact]
		public void AGoldPurchaseRefusedByTheBillingLeavesTheGoldUnchanged()
		{
			ToMap(2);
			OpenGetGold();
			string offers = Game.Look();
			// GET_GOLD shows five offers, each with a priced buy button.
			Assert.Equal(5, offers.Split(' ').Count(w => w.Contains("/ButtonBuy[$")));
			Assert.Contains("Panel2/ButtonBuy[$4.99]", offers);

			Game.Tap("Panel2/ButtonBuy");
			Game.Wait(0.5f);
			// A purchase that is not paid ends in this alert.
			Assert.Equal("Purchase Cancelled!", EtceteraAndroid.ShownAlert[0]);
			Game.Answer("Ok");
			Game.Wait(1f);

			Assert.Null(TopPopup());
			// The starting 100 gold is unchanged, both in memory and in the save.
			Assert.Equal(100, Main.inst.userInfo.gold);
			Assert.Equal(100, Saved().gold);
		}

		[Fact]
		public void APurchaseMarkedPaidCreditsTheOffersQuantityAndSaves()
		{
			ToMap(2);
			OpenGetGold();

			// Only the next purchase of this offer succeeds.
			GoogleIAB.MarkPaidForTest(Gold55);
			Game.Tap("Panel2/ButtonBuy");
			Game.Wait(4f);

			// A paid purchase shows no alert.
			Assert.Null(EtceteraAndroid.ShownAlert);
			Assert.Null(TopPopup());
			// 100 + 55 = 155.
			Assert.Equal(155, Saved().gold);
		}

		[Fact]
		public void APaidPurchaseFromARefillWithTooLittleGoldCompletesTheRefill()
		{
			// With 50 gold, less than the refill's 100, Buy opens GET_GOLD. A heart spent now does
			// not come back with time.
			ToMap(2, user => { user.gold = 50; user.ticket = 1; user.lastPlayTime = System.DateTime.Now.ToFileTime(); });
			Game.Tap("ButtonMoreTicket");
			Game.Wait(1f);
			Game.Tap("ButtonBuy");
			Game.Wait(1f);
			Assert.Equal("GET_GOLD", TopPopup());

			GoogleIAB.MarkPaidForTest(Gold55);
			Game.Tap("Panel2/ButtonBuy");
			Game.Wait(4f);

			Assert.Equal(5, Saved().gold);	// 50 + 55 - the refill's 100
			// The refill fills the hearts up to TicketSlot.
			Assert.Equal(GameConfig.inst.TicketSlot, Saved().ticket);
		}

		[Fact]
		public void TheChapterGateOpenedWithPassportsUnlocksTheNextChapter()
		{
			ToMap(4, user =>
			{
				user.SetLevelHiscore(4, 2000);	// chapter 1 (levels 1-4) passed, its gate open
				user.SetLevelUnlocked(10001, true);
			});
			Game.Tap("Level10001");
			Game.Wait(1f);
			Assert.Equal("ASK_PASSPORT", TopPopup());
			Game.Tap("ButtonBuy");
			Game.Wait(1f);
			// The unlock is in memory at once; the save comes only after the map's animation.
			Assert.True(Main.inst.userInfo.GetLevelUnlocked(5));

			// the map shows the new chapter (about 11 s of the game's own animation), then saves
			for (int i = 0; i < 40 && !Saved().GetLevelUnlocked(5); i++)
				Game.Wait(0.5f);
			Assert.True(Saved().GetLevelUnlocked(5));
			Assert.Equal(0, Saved().passport);
		}

		[Fact]
		public void TheLastChaptersGateIsComingSoon()
		{
			ToMap(8, user =>
			{
				user.SetLevelHiscore(8, 2000);
				user.SetLevelUnlocked(10001, true);
				user.SetLevelUnlocked(10002, true);
			});
			Game.Tap("Level10002");
			Game.Wait(1f);
			Assert.Equal("COMMING_SOON", TopPopup());
		}
	}
}
