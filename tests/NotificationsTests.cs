/*
 * Checks the Notifications screen for hosts that share one StubServer: the badge count, the
 * challenge, friend-request and history rows, and the match details view. Play starts whichever
 * action the caller names on the first challenge row, finishes the game with a given score and
 * waits for the score to be posted; Reopen reloads the lists between steps. The tests move two
 * hosts step by step, so each command on one host depends on what the other host did just before
 * it.
 */
using Xunit;

namespace SolneVo.Tests
{
	public class NotificationsTests
	{
		// Back to the main menu and into Notifications: the lists load again.
		static string Reopen(Host host, string text)
		{
			host.Do("toggle Play", "toggle Notifications");
			return host.Expect(text);
		}

		static void Play(Host host, string row, string score)
		{
			// row names the method to call on challenge row 0, for example AcceptChallenge for the
			// receiver or PlayChallenge for the sender.
			host.Do("call NotificationsMenu_CD.challengeRows[0]." + row);
			host.Expect("screen GameScreen");
			host.Do("game finish " + score);
			// The game counts as finished once the score post appears.
			host.Expect("Score posted");
		}

		[Fact]
		public void CountFollowsTheRowsAndAChallengeReloadsTheListLive()
		{
			using (StubServer server = new StubServer())
			using (Host alice = new Host(server))
			using (Host bob = new Host(server))
			{
				alice.LogIn("alice");
				// The badge starts at 1 because a friend request is already waiting.
				alice.Expect("Notifications/count \"1\"");
				alice.Do("toggle Notifications");
				alice.Expect("friendRequestRows[0]/playerName \"Oscar Olsen\"");
				bob.LogIn("bob");
				bob.Do("toggle Friends");
				bob.Expect("friends[0]/nameText \"Alice Archer\"");
				// Prize 1 carries a fee of 60 and 50 reward points, as the row checks below show.
				bob.Do("call FriendsMenu.friends[0].OfflineChallenge", "press OfflinePrize1");
				bob.Expect("Match Request sent to Alice Archer");

				// The challenge reloads Alice's open list live.
				string rows = alice.Expect("challengeRows[0]/refuseBtn");
				// The badge rises from 1 to 2: the waiting friend request plus the new challenge.
				Assert.Contains("Notifications/count \"2\"", rows);
				Assert.Contains("challengeRows[0]/challengeFrom \"Match Request from\"", rows);
				Assert.Contains("challengeRows[0]/playerName \"Bob Baker\"", rows);
				Assert.Contains("challengeRows[0]/fee \"Fee: 60\"", rows);
				Assert.Contains("challengeRows[0]/rewardPoints \"RP: 50\"", rows);
				Assert.Contains("challengeRows[0]/prize [image prize1]", rows);
				Assert.Contains("challengeRows[0]/feeImage [image token]", rows);
				Assert.Contains("challengeRows[0]/acceptBtn", rows);
				Assert.Contains("friendRequestRows[0]/playerName \"Oscar Olsen\"", rows);
				Assert.Contains("friendRequestRows[0]/incoming[0]", rows);

				// The sender's row: cancel only, and not counted.
				bob.Do("press OK", "toggle Notifications");
				rows = bob.Expect("challengeRows[0]/cancelBtn");
				Assert.Contains("challengeRows[0]/challengeFrom \"Match Request to\"", rows);
				Assert.Contains("challengeRows[0]/playerName \"Alice Archer\"", rows);
				Assert.DoesNotContain("Notifications/count", rows);

				alice.Do("call NotificationsMenu_CD.friendRequestRows[0].Decline");
				// Declining the friend request brings the badge back to 1.
				Assert.Contains("Notifications/count \"1\"", alice.Expect("Oscar Olsen Friend Request declined"));
				alice.Do("press OK", "call NotificationsMenu_CD.challengeRows[0].RefuseChallenge");
				string screen = alice.Show();
				// With nothing left, the count label disappears instead of showing 0, and the
				// 'Rows[0]/' check covers every row list at once.
				Assert.DoesNotContain("Notifications/count", screen);
				Assert.DoesNotContain("Rows[0]/", screen);
			}
		}

		[Fact]
		public void HistoryRowsAndDetailsOfferFriendRequestAndRematch()
		{
			using (StubServer server = new StubServer())
			using (Host bob = new Host(server))
			using (Host dave = new Host(server, null, "--non-score"))
			{
				bob.LogIn("bob");
				dave.LogIn("dave");
				// Bob finds Dave through the Global rankings tab rather than among his friends.
				bob.Do("toggle Rankings");
				bob.Expect("Alice Archer");
				bob.Do("toggle Global");
				bob.Expect("prefabs[0]/nameText \"Dave the");
				bob.Do("call RankingsMenu.prefabs[0].OfflineChallenge", "press OfflinePrize1");
				bob.Expect("Match Request sent to Dave the Extraordinarily Long-Named Champion");
				bob.Do("press OK", "toggle Notifications");
				// Bob's own row cuts the name to 30 characters.
				bob.Expect("challengeRows[0]/playerName \"Dave the Extraordinarily Long-\"");

				dave.Expect("Notifications/count \"1\"");
				dave.Do("toggle Notifications");
				dave.Expect("challengeRows[0]/acceptBtn");
				// Dave accepts and scores 10, then Bob plays the same challenge, scores 20 and
				// wins.
				Play(dave, "AcceptChallenge", "10");
				Reopen(bob, "challengeRows[0]/playBtn");
				Play(bob, "PlayChallenge", "20");

				string won = Reopen(bob, "historyRows[0]/youWon [image youWon]");
				Assert.Contains("historyRows[0]/playerName \"Dave the Extraordinarily Long-Named Champion\"", won);
				Assert.Contains("historyRows[0]/prize [image won1]", won);
				Assert.Contains(" ago\"", won);
				// The winner's row offers a friend request and no rematch.
				Assert.Contains("historyRows[0]/friendRequest", won);
				Assert.DoesNotContain("friendRequestSent", won);
				Assert.DoesNotContain("rematchButton", won);
				bob.Do("call NotificationsMenu_CD.historyRows[0].SendFriendRequest");
				// The confirmation popup cuts the name shorter, to 20 characters.
				Assert.Contains("historyRows[0]/friendRequestSent", bob.Expect("Friend Request sent to Dave the Extraordina\""));

				bob.Do("press OK", "call NotificationsMenu_CD.historyRows[0].MoreDetails");
				// The winner's details show 'Won: $1', both scores and the first-place image, and
				// no rematch button.
				string details = bob.Expect("DetailedMatchResult/cash \"Won: $1\"");
				Assert.Contains("DetailedMatchResult/rewardPoints \"Reward Points: 50\"", details);
				Assert.Contains("DetailedMatchResult/playerScore \"20\"", details);
				Assert.Contains("DetailedMatchResult/competitorScore \"10\"", details);
				Assert.Contains("DetailedMatchResult/place [image firstPlaceSprite]", details);
				Assert.DoesNotContain("DetailedMatchResult/rematchBtn", details);

				// The loser's row offers a rematch, and Bob's friend request has arrived in Dave's
				// list.
				string lost = Reopen(dave, "historyRows[0]/youWon [image youLost]");
				Assert.Contains("historyRows[0]/rematchButton", lost);
				dave.Expect("friendRequestRows[0]/playerName \"Bob Baker\"");
				dave.Do("call NotificationsMenu_CD.historyRows[0].MoreDetails");
				// The loser's details show the amount without 'Won:' and leave out the player
				// score.
				details = dave.Expect("DetailedMatchResult/cash \"$1\"");
				Assert.Contains("DetailedMatchResult/rematchBtn", details);
				Assert.DoesNotContain("DetailedMatchResult/playerScore", details);
				dave.Do("call DetailedMatchResult.SendFriendRequest");
				Assert.Contains("DetailedMatchResult/friendRequestSent", dave.Expect("Friend Request sent to Bob Baker"));
				dave.Do("press OK", "call DetailedMatchResult.Rematch");
				// Rematch opens the offline prize popup; after that popup and the details are
				// closed, no details remain on screen.
				dave.Expect("popup selectPrizeOffline");
				dave.Do("press ClosePrize", "call DetailedMatchResult.Close");
				Assert.DoesNotContain("DetailedMatchResult/", dave.Show());
			}
		}
	}
}
