/*
 * Checks analytics sessions, the back-key exit alert and Facebook login as the game drives them,
 * reading back what FlurryAndroid, EngineHost and FacebookStandIn record. Each test boots a new
 * data folder with Start. The Facebook tests then point FacebookStandIn.AccountFile into that
 * folder and call ServerUserManager.inst.LoadAllInitialServerUserData. Its success or failure
 * callback writes the local result string, so the test waits half a second before checking it.
 */
using System.IO;
using System.Linq;
using LostCubesHost;
using UnityEngine;
using Xunit;
using static LostCubes.Tests.Steps;

namespace LostCubes.Tests
{
	// Analytics, alerts and Facebook through the plugins' stand-ins, as the game calls them.
	public class ServiceTests
	{
		[Fact]
		public void AnalyticsSessionFollowsLaunchAndPauseAndEventsAreLogged()
		{
			Start();
			Game.Pause();
			Assert.False(FlurryAndroid.SessionActive);

			// A second boot into a new folder must open a session again, and later pause and
			// resume close and reopen it.
			Start();
			Assert.True(FlurryAndroid.SessionActive);
			Game.Pause();
			Assert.False(FlurryAndroid.SessionActive);
			Game.Resume();
			Assert.True(FlurryAndroid.SessionActive);

			Game.Tap("ButtonFollow");
			// A new player's furthest level is 1, so the follow button logs its event with
			// FurthestLevelNumber=1 and opens the configured page.
			Assert.Equal("VisitFB: FurthestLevelNumber=1", FlurryAndroid.LoggedEvents.Last());
			Assert.Equal(GameConfig.inst.FacebookUrl, EngineHost.OpenedUrls.Last());
		}

		[Fact]
		public void BackKeyAsksBeforeExitAndCancelStays()
		{
			Start();
			Game.Key("Escape");
			// The back key raises a confirm alert instead of quitting at once.
			Assert.Contains("alert: Warning \"Do you want to exit game?\" buttons: OK Cancel", Game.Look());

			// Cancel must close the alert, leave the Welcome popup on screen and record no quit
			// request.
			Game.Answer("Cancel");
			Game.Wait(0.5f);
			string screen = Game.Look();
			Assert.DoesNotContain("alert:", screen);
			Assert.Contains("popup WELCOME", screen);
			Assert.False(EngineHost.QuitRequested);
		}

		[Fact]
		public void FacebookLoginGivesMyProfileAndFriendsAndSavesThem()
		{
			string dir = Start();
			FacebookStandIn.AccountFile = Path.Combine(dir, "account.xml");
			// Only the first friend is marked installed, so the friend list asserted below holds
			// just that one.
			File.WriteAllText(FacebookStandIn.AccountFile,
				"<FacebookAccount id=\"1001\" name=\"Ann Example\" first_name=\"Ann\" last_name=\"Example\">"
				+ "<Friend id=\"1002\" name=\"Bob Example\" installed=\"true\" /><Friend id=\"1003\" name=\"Cy Example\" /></FacebookAccount>");
			string result = null;
			ServerUserManager.inst.LoadAllInitialServerUserData(m => result = "ok", e => result = "failed: " + e);
			Game.Wait(0.5f);

			Assert.Equal("ok", result);
			Assert.Equal("Ann Example", ServerUserManager.inst.fbUser.Name);
			Assert.Equal(new[] { "Bob Example" }, ServerUserManager.inst.fbFriendList.Select(f => f.Name));
			// Login writes the profile and the friend list under SocialData in the data folder.
			Assert.Contains("Ann Example", File.ReadAllText(Path.Combine(dir, "SocialData/FacebookUser.xml")));
			Assert.Contains("Bob Example", File.ReadAllText(Path.Combine(dir, "SocialData/FacebookFriendList.xml")));

			SocialManager.FacebookSendTicketRequestToFriendId("1002");
			SocialManager.FacebookSendPassportRequestsToFriends();
			// Only the last two dialogs are compared, since ShownDialogs may hold earlier entries.
			// The passport request goes to no single friend, so it has no to= field.
			Assert.Equal(new[] {
				"apprequests: message=I'm out of tickets could you please send me one?, title=This friend can help you out!, to=1002",
				"apprequests: message=I need to unlock the next episode! Can you please help me out?, title=These friends can help you out!" },
				FacebookStandIn.ShownDialogs.Skip(FacebookStandIn.ShownDialogs.Count - 2));
		}

		[Fact]
		public void FacebookLoginWithoutAnAccountFails()
		{
			string dir = Start();
			// The file named here is never written, so login must fail: no user is set and no
			// SocialData file is created.
			FacebookStandIn.AccountFile = Path.Combine(dir, "no-account.xml");
			string result = null;
			ServerUserManager.inst.LoadAllInitialServerUserData(m => result = "ok", e => result = "failed: " + e);
			Game.Wait(0.5f);

			Assert.StartsWith("failed: No Facebook account", result);
			Assert.Null(ServerUserManager.inst.fbUser);
			Assert.False(File.Exists(Path.Combine(dir, "SocialData/FacebookUser.xml")));
		}
	}
}
