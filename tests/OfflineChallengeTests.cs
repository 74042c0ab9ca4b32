/*
 * Checks offline challenges, in which each player plays the same challenge at a separate time:
 * prize fees and refunds in match points, accepting, playing, refusing and cancelling rows, the
 * shared seed, speed-hack handling, and the messages shown when points run short. Challenge sends
 * a request with a chosen prize to the friend listed first, Reopen reloads the Notifications
 * lists, and Seed reads the seed that a game logged when it started. Each test keeps two hosts on
 * one StubServer and switches between them, so the order of steps is part of each scenario.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace SolneVo.Tests
{
	public class OfflineChallengeTests
	{
		// Back to the main menu and into Notifications: the lists load again.
		static string Reopen(Host host, string text)
		{
			host.Do("toggle Play", "toggle Notifications");
			return host.Expect(text);
		}

		static string Seed(Host host)
		{
			// Printed is checked first so that Output holds the start line; the regex takes the
			// digits after 'seed', and gives an empty string when they are absent.
			host.Printed("[Game] started");
			return Regex.Match(host.Output, @"\[Game\] started, matched later, seed (\d+)").Groups[1].Value;
		}

		static void Challenge(Host host, string friend, string prize)
		{
			host.Do("toggle Friends");
			host.Expect(friend);
			// The friend is taken as row 0 of the friends list, so callers pass the name of the
			// friend listed first.
			host.Do("call FriendsMenu.friends[0].OfflineChallenge");
			// Seeing OfflinePrize0 confirms that the prize popup is open before a prize is
			// pressed.
			host.Expect("OfflinePrize0");
			host.Do("press OfflinePrize" + prize);
			host.Expect("Match Request sent to " + friend);
			host.Do("press OK");
		}

		[Fact]
		public void PrizeChallengeIsPlayedOnOneSeedAndTheWinnerDecided()
		{
			using (StubServer server = new StubServer())
			using (Host alice = new Host(server))
			using (Host bob = new Host(server))
			{
				alice.LogIn("alice");
				bob.LogIn("bob");
				Challenge(alice, "Bob Baker", "5");
				// Prize 5 costs 300 match points: 3000 - 300 = 2700.
				alice.Expect("matchPointsText \"2700\"");
				bob.Expect("Notifications/count \"1\"");
				bob.Do("toggle Notifications");
				string row = bob.Expect("challengeRows[0]/acceptBtn");
				Assert.Contains("challengeRows[0]/fee \"Fee: 300\"", row);

				bob.Do("call NotificationsMenu_CD.challengeRows[0].AcceptChallenge");
				bob.Expect("screen GameScreen");
				bob.Do("game finish 40");
				string placed = bob.Expect("Score posted, Challenging Alice Archer");
				// Bob's score is posted first while he is still challenging Alice; prize 5 carries
				// 250 reward points.
				Assert.Contains("rewardPoints \"Reward Points: 250\"", placed);

				Reopen(alice, "challengeRows[0]/playBtn");
				alice.Do("call NotificationsMenu_CD.challengeRows[0].PlayChallenge");
				alice.Expect("screen GameScreen");
				// Equal seeds show that both players got the same game.
				Assert.Equal(Seed(bob), Seed(alice));
				alice.Do("game finish 30");
				alice.Expect("Score posted, Challenging Bob Baker");

				// Bob's 40 beats Alice's 30, so Alice's row shows prize5 as lost and Bob's row
				// shows won5 with no rematch.
				string lost = Reopen(alice, "historyRows[0]/youWon [image youLost]");
				Assert.Contains("historyRows[0]/prize [image prize5]", lost);
				string won = Reopen(bob, "historyRows[0]/youWon [image youWon]");
				Assert.Contains("historyRows[0]/prize [image won5]", won);
				Assert.DoesNotContain("rematchButton", won);

				// A lost row offers a rematch: region 2 picks the prize first.
				alice.Do("call NotificationsMenu_CD.historyRows[0].Rematch");
				alice.Expect("popup selectPrizeOffline");
			}
		}

		[Fact]
		public void RefusedRequestShowsRejectedAndCancelledOneGivesTheFeeBack()
		{
			using (StubServer server = new StubServer())
			using (Host alice = new Host(server))
			using (Host bob = new Host(server))
			{
				alice.LogIn("alice");
				bob.LogIn("bob");
				// Bob looks at the screen before the request comes: it shows up live.
				bob.Do("toggle Notifications");
				bob.Expect("screen NotificationsMenu");
				Challenge(alice, "Bob Baker", "0");
				alice.Do("toggle Notifications");
				alice.Expect("challengeRows[0]/cancelBtn");
				// The request appears on Bob's open screen with the badge at 1, without a reopen.
				Assert.Contains("Notifications/count \"1\"", bob.Expect("challengeRows[0]/refuseBtn"));
				bob.Do("call NotificationsMenu_CD.challengeRows[0].RefuseChallenge");
				Assert.DoesNotContain("challengeRows[0]/", bob.Show());
				// Alice's row turns to rejected without her reopening the screen.
				alice.Expect("challengeRows[0]/challengeRejected");

				Challenge(alice, "Bob Baker", "1");
				// Prize 1 has a fee of 60: 3000 - 60 = 2940.
				alice.Expect("matchPointsText \"2940\"");
				string rows = Reopen(alice, "challengeRows[0]/cancelBtn");
				Assert.Contains("challengeRows[0]/fee \"Fee: 60\"", rows);
				// The new request is row 0, and the rejected one has moved down to row 1.
				Assert.Contains("challengeRows[1]/challengeRejected", rows);
				alice.Do("call NotificationsMenu_CD.challengeRows[0].CancelChallenge");
				alice.Do("toggle Play");
				// Cancelling returns the 60, bringing the total back to 3000, and the free points
				// read 10.
				string menu = alice.Expect("matchPointsText \"3000\"");
				Assert.Contains("freePointsText \"10\"", menu);
				// A new request reloads Bob's list: the cancelled one is gone from it.
				Challenge(alice, "Bob Baker", "0");
				// Bob's list holds only the new request with its fee of 1; neither the refused nor
				// the cancelled request is listed.
				Assert.DoesNotContain("challengeRows[1]", bob.Expect("challengeRows[0]/fee \"Fee: 1\""));
			}
		}

		[Fact]
		public void Region1SendsPracticeAtOnceAndASpeedHackPostsOne()
		{
			using (StubServer server = new StubServer())
			using (Host carol = new Host(server))
			using (Host alice = new Host(server))
			{
				carol.LogIn("carol");
				alice.LogIn("alice");
				carol.Do("toggle Friends");
				carol.Expect("Alice Archer");
				carol.Do("call FriendsMenu.friends[0].OfflineChallenge");
				// No prize popup appears, and the request goes out at once.
				Assert.DoesNotContain("selectPrizeOffline", carol.Expect("Match Request sent to Alice Archer"));
				// With blockOfflineChallenge set, the same call only shows the unsupported
				// message.
				carol.Do("press OK", "set SolneVoSettings.featureBlocking.blockOfflineChallenge true", "call FriendsMenu.friends[0].OfflineChallenge");
				carol.Expect("This game doesn't support Offline Challenges");
				carol.Do("press OK");

				// A badge of 2 counts Carol's request plus the friend request Alice already had.
				alice.Expect("Notifications/count \"2\"");
				alice.Do("toggle Notifications");
				// The practice request has a fee of 1.
				Assert.Contains("challengeRows[0]/fee \"Fee: 1\"", alice.Expect("challengeRows[0]/acceptBtn"));
				alice.Do("call NotificationsMenu_CD.challengeRows[0].AcceptChallenge");
				alice.Expect("screen GameScreen");
				alice.Do("game finish 50");
				alice.Expect("Score posted, Challenging Carol Chen");

				Reopen(carol, "challengeRows[0]/playBtn");
				carol.Do("call NotificationsMenu_CD.challengeRows[0].PlayChallenge");
				carol.Expect("screen GameScreen");
				// The detector needs six checks of a clock running too fast, one a second.
				carol.Do("speedhack 3", "wait 8", "speedhack 1", "game finish 80");
				// The detected speed hack replaces Carol's 80 with the lowest possible score.
				carol.Expect("Speed Hack detected, lowest score possible posted, Challenging Alice Archer");

				Reopen(carol, "historyRows[0]/youWon [image youLost]");
				carol.Do("call NotificationsMenu_CD.historyRows[0].MoreDetails");
				// The details confirm 1 for Carol against Alice's 50.
				string details = carol.Expect("DetailedMatchResult/playerScore \"1\"");
				Assert.Contains("DetailedMatchResult/competitorScore \"50\"", details);
			}
		}

		[Fact]
		public void TooFewPointsShowTheBottomBarsMessages()
		{
			using (StubServer server = new StubServer())
			using (Host mallory = new Host(server))
			{
				mallory.LogIn("mallory");
				mallory.Do("toggle Rankings");
				mallory.Expect("prefabs[0]/nameText \"Alice Archer\"");
				// Mallory fails twice: prize 0 for lack of energy, then prize 5 for being 300
				// match points short.
				mallory.Do("call RankingsMenu.prefabs[0].OfflineChallenge", "press OfflinePrize0");
				mallory.Expect("You don't have enough Energy Points to play this match.");
				mallory.Do("call RankingsMenu.prefabs[0].OfflineChallenge", "press OfflinePrize5");
				mallory.Expect("You need 300 more Match Points to play this match.");
				// OK on the match-points message opens the Store.
				mallory.Do("press OK");
				mallory.Expect("screen StoreMenu");
			}
		}
	}
}
