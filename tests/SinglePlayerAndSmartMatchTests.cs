/*
 * Tests for single-player games and smart matches, each driving one or more scripted `Host`
 * clients against a shared `StubServer` through text commands and checking the rendered screen
 * text and the server's point balances. `PlaySmartMatch` is the common path: tiers menu, then a
 * tier's challenge, then the game screen, then a final score. In the two-player tests, scores are
 * compared against whoever finished first in the same tier. Each test builds its own server, so
 * balances start fresh per test.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace SolneVo.Tests
{
	public class SinglePlayerAndSmartMatchTests
	{
		// The member's points as the server holds them.
		static string Points(StubServer server, string username)
		{
			// The balance is read from the server by session id, not from the client's screen, so
			// it shows what was actually charged or paid; tests match substrings of the returned
			// JSON.
			return server.Get("api/GamePoints?sid=" + server.SessionOf(username));
		}

		// From the tiers screen a tier's smart match; the game opens and the player finishes with the score.
		static string PlaySmartMatch(Host host, int prize, int score)
		{
			host.Do("call MainMenu.GoToTiers");
			host.Expect("screen TiersMenu");
			// The argument is the tier's prize. The tests below show 0 as a practice tier paid in
			// free points and 5 as a paid tier costing 300 match points.
			host.Do("call MultiplayerManager.OnSmartChallenge " + prize);
			string game = host.Expect("screen GameScreen");
			host.Do("game finish " + score);
			// Returns the game screen as captured before finishing, since that text carries the
			// seed callers use to tell whether two players got the same game.
			return game;
		}

		[Fact]
		public void SinglePlayerGoesFromTheGameToItsEndScreenAndRejoinsTheLobby()
		{
			using (StubServer server = new StubServer())
			using (Host host = new Host(server))
			{
				host.LogIn("alice");
				host.Do("call MainMenu.SinglePlay");
				string screen = host.Expect("screen GameScreen");
				// While a game runs, neither bar is drawn; the end screen below brings the bottom
				// bar back.
				Assert.DoesNotContain("top bar:", screen);
				Assert.DoesNotContain("bottom bar:", screen);
				Assert.Contains("[Game] started, single player", screen);
				host.Do("game score 5", "game finish 42");
				screen = host.Expect("screen SinglePlayerEndMenu");
				Assert.Contains("bottom bar:", screen);
				// The count of 2 covers the lobby join at login plus the rejoin after the
				// single-player end screen.
				host.Printed("JoinLobby()", 2);
				// A single-player game leaves both balances at their starting 3000 and 10.
				Assert.Contains("\"matchPoints\":3000,\"freePoints\":10", Points(server, "alice"));

				// The block flag is read on each `SinglePlay` call, so setting it mid-session is
				// enough to refuse the next game.
				host.Do("set SolneVoSettings.featureBlocking.blockSinglePlayer true", "call MainMenu.SinglePlay");
				Assert.DoesNotContain("screen GameScreen", host.Expect("This game doesn't support Single Player mode"));
			}
		}

		[Fact]
		public void TiersRefuseAMemberWithoutPointsOrWhenSmartMatchesAreBlocked()
		{
			using (StubServer server = new StubServer())
			using (Host host = new Host(server))
			{
				host.LogIn("mallory");
				host.Do("call MainMenu.GoToTiers");
				host.Expect("screen TiersMenu");
				// With 0 free points even the practice tier is refused, and the player stays on
				// the tiers menu.
				host.Do("call MultiplayerManager.OnSmartChallenge 0");
				Assert.Contains("screen TiersMenu", host.Expect("You don't have enough Energy Points to play this match."));
				host.Do("press OK", "call MainMenu.GoToTiers", "call MultiplayerManager.OnSmartChallenge 5");
				// The shortfall is the whole 300 fee, because the balance is 0.
				string screen = host.Expect("You need 300 more Match Points to play this match.");
				Assert.DoesNotContain("screen GameScreen", screen);
				Assert.DoesNotContain("loading page:", screen);

				// Blocking smart matches refuses entry to the tiers menu itself, and a direct
				// `OnSmartChallenge` call is refused too.
				host.Do("press OK", "set SolneVoSettings.featureBlocking.blockSmartMatch true", "call MainMenu.GoToTiers");
				Assert.DoesNotContain("screen TiersMenu", host.Expect("This game doesn't support Smart Matches"));
				host.Do("press OK", "call MultiplayerManager.OnSmartChallenge 1");
				host.Expect("This game doesn't support Smart Matches");
				// None of the refusals charged anything.
				Assert.Contains("\"matchPoints\":0,\"freePoints\":0", Points(server, "mallory"));
			}
		}

		[Fact]
		public void PaidSmartMatchRefundsAZeroScoreAndPaysTheSecondToFinishWhenTheyWin()
		{
			using (StubServer server = new StubServer())
			using (Host alice = new Host(server))
			using (Host bob = new Host(server))
			{
				alice.LogIn("alice");
				bob.LogIn("bob");
				string seed = Regex.Match(PlaySmartMatch(alice, 5, 100), @"seed \d+").Value;
				// Alice finishes first, so no opponent score exists yet and her result waits.
				string screen = alice.Expect("Score posted, you\\nwill get matched later");
				Assert.Contains("rewardPoints \"Reward Points: 250\"", screen);

				// An equal seed shows Bob was put into Alice's game. His 200 beats her posted 100.
				Assert.Equal(seed, Regex.Match(PlaySmartMatch(bob, 5, 200), @"seed \d+").Value);
				screen = bob.Expect("Cash Won: $5.00");
				Assert.Contains("rewardPoints \"Reward Points: 250\"", screen);
				// Bob's match points are 3000 minus the 300 fee.
				Assert.Contains("\"matchPoints\":2700,\"freePoints\":10,\"rewardPoints\":310,\"cash\":30", Points(server, "bob"));
				bob.Do("call PlacedMenu.OnNext");
				Assert.Contains("cashText \"$30\"", bob.Expect("matchPointsText \"2700\""));
				bob.Do("toggle Notifications");
				Assert.Contains("historyRows[0]/youWon [image youWon]", bob.Expect("historyRows[0]/playerName \"Alice Archer\""));
				alice.Do("call PlacedMenu.OnNext", "toggle Notifications");
				Assert.Contains("historyRows[0]/youWon [image youLost]", alice.Expect("historyRows[0]/playerName \"Bob Baker\""));

				// A zero score: the fee goes back.
				alice.Printed("Joined room The Lobby", 2);
				// Alice's balance goes 2700 after the first fee, then 2400 after this fee, then
				// back to 2700 once the zero score triggers the refund.
				PlaySmartMatch(alice, 5, 0);
				screen = alice.Expect("Error happened! Fee Refunded.");
				Assert.Contains("Previous balance: 2400, current balance: 2700", screen);
				Assert.DoesNotContain("Reward Points", screen);
				alice.Printed("\nTrue\n");
				Assert.Contains("\"matchPoints\":2700,\"freePoints\":10,\"rewardPoints\":370,\"cash\":40", Points(server, "alice"));
			}
		}

		[Fact]
		public void PracticeSmartMatchWinReadsPracticeOrTournamentInChampionshipMode()
		{
			using (StubServer server = new StubServer())
			using (Host heidi = new Host(server))
			using (Host judy = new Host(server))
			{
				heidi.LogIn("heidi");
				judy.LogIn("judy");
				// A zero score refunds the practice fee too, and the placed screen still offers
				// play again.
				PlaySmartMatch(heidi, 0, 0);
				Assert.Contains("Error happened!\\nFee Refunded", heidi.Expect("screen PlacedMenu"));
				heidi.Expect("playAgainButton [button]");
				PlaySmartMatch(heidi, 0, 10);
				heidi.Expect("Score posted, you\\nwill get matched later");
				heidi.Expect("playAgainButton [button]");

				// Judy's 20 beats Heidi's waiting 10, which settles that practice match.
				PlaySmartMatch(judy, 0, 20);
				Assert.Contains("rewardPoints \"Reward Points: 1\"", judy.Expect("Practice Won!"));
				// One free point is spent on the entry: 10 becomes 9.
				Assert.Contains("\"freePoints\":9,\"rewardPoints\":1,\"cash\":0", Points(server, "judy"));
				judy.Expect("playAgainButton [button]");

				PlaySmartMatch(judy, 0, 5);
				judy.Expect("Score posted, you\\nwill get matched later");
				heidi.Do("call ExtendedMenu.ToggleChampionship");
				heidi.Expect("screen MainMenu");
				// In championship mode, Heidi's 50 against Judy's waiting 5 reads as a tournament
				// win instead of a practice win.
				PlaySmartMatch(heidi, 0, 50);
				heidi.Expect("Tournament Won!");
				// Heidi's free points: the refunded zero-score entry costs nothing, then 10
				// becomes 9, then 8 after the two scored entries.
				Assert.Contains("\"freePoints\":8,\"rewardPoints\":2,\"cash\":0", Points(server, "heidi"));
			}
		}
	}
}
