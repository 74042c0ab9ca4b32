/*
 * Tests real-time matches between hosts that share one StubServer, alongside members driven by raw
 * SmartFox connections that write one JSON message per line. InLobby and Stranger log such members
 * into the lobby, and Stranger also returns a sender for private messages; Challenge, Accept,
 * Declare and BackInLobby script the usual steps between two hosts. Steps alternate between hosts
 * and wait on a screen or a log line before moving on, because each host reacts to the other's
 * messages. The tests cover lobby paging and refresh, refused, cancelled and modified challenges,
 * busy players and lag, paused and forfeited matches, speed hacks, and matches decided by a
 * declared status.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace SolneVo.Tests
{
	public class RealTimeMatchTests
	{
		// Members in "The Lobby" without a host: bare SmartFox logins, kept till the server ends.
		static readonly List<TcpClient> present = new List<TcpClient>();

		static void InLobby(StubServer server, params int[] ids)
		{
			foreach (int id in ids)
			{
				TcpClient c = new TcpClient("127.0.0.1", server.sfsPort);
				StreamWriter w = new StreamWriter(c.GetStream()) { AutoFlush = true };
				// The user field carries the member id as a string, and unlike Stranger no name
				// variable is set.
				w.WriteLine("{\"t\":\"login\",\"user\":\"" + id + "\",\"zone\":\"SolneVo\"}");
				w.WriteLine("{\"t\":\"join\",\"room\":\"The Lobby\"}");
				present.Add(c);
			}
		}

		// A member's bare SmartFox login in "The Lobby", named as the SDK reads it: sends private messages
		// to the users who were in the lobby when it joined (by member id).
		static System.Action<string, string, string> Stranger(StubServer server, int id)
		{
			TcpClient c = new TcpClient("127.0.0.1", server.sfsPort);
			present.Add(c);
			StreamReader r = new StreamReader(c.GetStream());
			StreamWriter w = new StreamWriter(c.GetStream()) { AutoFlush = true };
			w.WriteLine("{\"t\":\"login\",\"user\":\"" + id + "\",\"zone\":\"SolneVo\"}");
			// Sets the name the SDK reads to 'Stranger' and the avatar to empty before joining.
			w.WriteLine("{\"t\":\"setVars\",\"vars\":[{\"n\":\"name\",\"t\":\"s\",\"v\":\"Stranger\"},{\"n\":\"avatar\",\"t\":\"s\",\"v\":\"\"}]}");
			w.WriteLine("{\"t\":\"join\",\"room\":\"The Lobby\"}");
			JsonNode m;
			// Reads one reply per line until the roomJoin message and skips everything before it;
			// the room.users list of that message is kept for the sender below.
			while ((string)(m = JsonNode.Parse(r.ReadLine()))["t"] != "roomJoin")
			{
			}
			JsonArray users = m["room"]["users"].AsArray();
			// The returned action finds the user whose name equals the given member string and
			// sends it a pm carrying the message and the data parsed as JSON; First throws if no
			// such user was in the room at join time.
			return (member, message, data) => w.WriteLine(new JsonObject { ["t"] = "pm", ["message"] = message, ["data"] = JsonNode.Parse(data),
				["to"] = (int)users.First(u => (string)u["name"] == member)["id"] }.ToJsonString());
		}

		static Host Player(StubServer server, string name, string options = "")
		{
			// The null prefs and the options string go to the new host, which logs in before it is
			// returned.
			Host h = new Host(server, null, options);
			h.LogIn(name);
			return h;
		}

		static void Challenge(Host from, Host to, string id, string name, string prize, string shown)
		{
			// ChallengeFriend takes the member id and then the name; a null prize skips the popup,
			// for challenges that go out without a prize choice.
			from.Do("call LobbyMenu.ChallengeFriend " + id + " " + name);
			if (prize != null)
			{
				// Seeing OnlinePrize20 confirms that the prize popup is shown before a prize is
				// pressed.
				from.Expect("OnlinePrize20");
				from.Do("press OnlinePrize" + prize);
			}
			from.Expect("Challenge sent to " + name);
			// shown is any part of the invitee's popup text that must appear, such as 'a $1
			// match!'.
			to.Expect(shown);
		}

		static void Accept(Host inviter, Host invitee)
		{
			// Both hosts must show Playing before any match step starts.
			invitee.Do("press Accept");
			inviter.Expect("Playing");
			invitee.Expect("Playing");
		}

		// The n-th status goes out once the host's own "start" updates are back (one resets "finished"):
		// its own n-th sync is back, not counting the other host's.
		static void Declare(Host h, string name, string status, int n)
		{
			h.Do("game custom sync " + n);
			h.Printed(name + " sent me this PM:c_u\n", n);
			h.Do("game status " + status);
		}

		// A rematch waits till both hosts are back in the lobby: till then an invite is refused.
		static void BackInLobby(int times, params Host[] hosts)
		{
			foreach (Host h in hosts)
			{
				// times counts lobby joins since login: the join at login is 1 and each finished
				// match adds one, so after the first match it is 2.
				h.Printed("Joined room The Lobby", times);
			}
		}

		[Fact]
		public void LobbyShowsOnlineFriendsInPagesAndRefreshes()
		{
			using (StubServer server = new StubServer())
			using (Host alice = Player(server, "alice"))
			{
				alice.Do("call MainMenu.GoToLobby");
				Assert.Contains("nextButton [button, not interactable]", alice.Expect("No online friends found"));
				// Five bare logins, after which the first page holds four rows (index 3).
				InLobby(server, 12, 4, 5, 6, 7);
				alice.Expect("friends[3]/nameText");
				// A fifth friend while the four slots are full: the refresh opens a second page.
				InLobby(server, 8);
				alice.Expect("nextButton [button]");
				alice.Do("set LobbyMenu.refreshRate 600", "call LobbyMenu.Refresh");
				string screen = alice.Expect("friends[3]/nameText");
				Assert.Contains("nextButton [button]", screen);
				Assert.Contains("previousButton [button, not interactable]", screen);
				// The second page holds a single row, and previous becomes usable.
				alice.Do("press nextButton");
				screen = alice.Show();
				Assert.Contains("friends[0]/nameText", screen);
				Assert.DoesNotContain("friends[1]/nameText", screen);
				Assert.Contains("previousButton [button]", screen);
				alice.Do("press previousButton");
				alice.Expect("friends[3]/nameText");
				alice.Do("call LobbyMenu.Help");
				alice.Expect("helpPopUp");

				// ExtremeRefresh with a rate of 1 disconnects from SmartFox and rejoins the lobby,
				// which is the second join since login, and the friends are listed again.
				alice.Do("set LobbyMenu.refreshRate 1", "call LobbyMenu.ExtremeRefresh");
				alice.Printed("Disconnecting from SmartFox");
				alice.Printed("Joined room The Lobby", 2);
				alice.Expect("friends[3]/nameText");
			}
		}

		[Fact]
		public void ChallengeRefusedCancelledModifiedThenPlayedWonAndTied()
		{
			using (StubServer server = new StubServer())
			using (Host alice = Player(server, "alice", "--untimed"))
			using (Host bob = Player(server, "bob", "--untimed"))
			{
				alice.Do("call MainMenu.GoToLobby");
				alice.Expect("Bob Baker");
				alice.Do("call LobbyMenu.friends[0].Challenge", "press OnlinePrize5");
				alice.Expect("Challenge sent to Bob Baker");
				// The popup names the challenger and the $5 prize, and shows the challenger's
				// avatar.
				bob.Expect("Alice Archer challenges you to a $5 match!");
				bob.Expect("avatar/1.png]");
				bob.Do("press Refuse");
				alice.Expect("Bob Baker declined your challenge");

				alice.Do("press OK");
				Challenge(alice, bob, "2", "Bob Baker", "1", "a $1 match!");
				alice.Do("press CancelRequest");
				// Cancelling sends Bob a Cancel Challenge PM, which closes his request popup.
				bob.Printed("PM:Cancel Challenge");
				Assert.DoesNotContain("requestReceivedPopup", bob.Show());

				Challenge(alice, bob, "2", "Bob Baker", "1", "a $1 match!");
				// Modify lets Bob reply with a $5 prize, which reaches Alice as a new challenge;
				// in Accept(bob, alice) it is Alice who accepts.
				bob.Do("press Modify", "press OnlinePrize5");
				alice.Expect("Bob Baker challenges you to a $5 match!");
				Accept(bob, alice);
				// Bob, now the inviter, creates room C2 and Alice joins it.
				bob.Printed("Creating room C2");
				alice.Printed("Joined room C2");
				// For each host, builds a string from the printed call result after '= ' plus the
				// 'seed N' text from its log; equal strings mean the two hosts share the
				// tournament id and the seed.
				string[] ids = new[] { alice, bob }.Select(h =>
				{
					h.Do("call MultiplayerManager.get_TournamentID");
					return Regex.Match(h.Expect("Playing"), "\n= (\\S+)").Groups[1].Value
						+ Regex.Match(h.Output, "seed \\d+").Value;
				}).ToArray();
				Assert.Equal(ids[0], ids[1]);

				// Alice's score and a custom combo value reach Bob as a real-time update and a
				// custom update.
				alice.Do("game score 3", "game custom combo 4");
				bob.Printed("RealTimeUpdate 3");
				bob.Printed("CustomUpdate {\"combo\":4}");
				alice.Do("game finish 5");
				bob.Do("game finish 2");
				// Alice's 5 beats Bob's 2: she wins $5 with 250 reward points and her cash goes
				// from $40 to $45, while Bob's $5 fee leaves him 3000 - 300 = 2700.
				Assert.Contains("Reward Points: 250", alice.Expect("Cash Won: $5.00"));
				Assert.Contains("playerPlace [image secondPlaceSprite]", bob.Expect("competitorScore \"5\""));
				alice.Expect("cashText \"$45\"");
				BackInLobby(2, alice, bob);
				bob.Expect("matchPointsText \"2700\"");

				// A paid tie: the balance after the fee, then the refunded one the bottom bar shows.
				bob.Do("press playAgainButton", "press OnlinePrize1");
				alice.Expect("Bob Baker challenges you to a $1 match!");
				Accept(bob, alice);
				alice.Do("game finish 4");
				bob.Do("game finish 4");
				foreach (Host h in new[] { alice, bob })
				{
					// 2700 - 60 = 2640 after the fee, and the refund brings the balance back to
					// 2700 on both hosts.
					h.Expect("Tie! Fee Refunded.\\nPrevious balance: 2640, current balance: 2700");
					h.Expect("matchPointsText \"2700\"");
				}
			}
		}

		[Fact]
		public void RegionOneBusyLagAndShortTimedMatch()
		{
			using (StubServer server = new StubServer())
			using (Host alice = Player(server, "alice"))
			using (Host bob = Player(server, "bob"))
			using (Host carol = Player(server, "carol"))
			using (Host mallory = Player(server, "mallory"))
			{
				// Mallory can't pay the fee: Alice is told and is free for the next challenge.
				Challenge(alice, mallory, "11", "Mallory Moneyless", "5", "a $5 match!");
				// Mallory's accept fails on the fee, and Alice is told the reason.
				mallory.Do("press Accept");
				alice.Expect("Mallory Moneyless doesn't have enough points to play this match");
				alice.Do("press OK");
				Challenge(bob, alice, "1", "Alice Archer", "1", "Bob Baker challenges you to a $1 match!");
				alice.Do("press Refuse");
				bob.Expect("Alice Archer declined your challenge");
				bob.Do("press OK");

				// While Carol's practice challenge is pending on Alice's screen, Bob's challenge
				// to Alice is answered with 'can't receive right now'.
				Challenge(carol, alice, "1", "Alice Archer", null, "Carol Chen challenges you to a Practice match!");
				alice.Do("set MultiplayerManager.pingTime 0.1", "wait 1");
				alice.Show();
				bob.Do("call LobbyMenu.ChallengeFriend 1 Alice Archer", "press OnlinePrize1");
				bob.Expect("Alice Archer can't receive your challenge right now");
				alice.Do("press Refuse");
				carol.Expect("Alice Archer declined your challenge");
				// Carol has not dismissed the declined message, and Alice's challenge to her gets
				// the same answer.
				alice.Do("call LobbyMenu.ChallengeFriend 3 Carol Chen", "press OnlinePrize5");
				alice.Expect("Carol Chen can't receive your challenge right now");

				alice.Do("press OK");
				// With maxAllowedLag at -1, Bob's accept brings a high-lag message to both hosts.
				bob.Do("press OK", "set MultiplayerManager.maxAllowedLag -1");
				Challenge(alice, bob, "2", "Bob Baker", "1", "a $1 match!");
				bob.Do("press Accept");
				bob.Expect("high lag value.\\nIt's not recommended to play");
				alice.Expect("Bob Baker has a high lag value");

				alice.Do("press OK");
				bob.Do("press OK", "set MultiplayerManager.maxAllowedLag 1000");
				// With the limit back at 1000, a practice match is played, and both sides end on
				// 'Error happened! Fee Refunded' with free points at 10.
				Challenge(alice, bob, "2", "Bob Baker", "0", "a Practice match!");
				Accept(alice, bob);
				alice.Do("game finish 5");
				bob.Do("game finish 2");
				alice.Expect("Error happened!\\nFee Refunded");
				bob.Expect("Error happened!\\nFee Refunded");
				alice.Expect("freePointsText \"10\"");
			}
		}

		[Fact]
		public void PauseQuitForfeitsAndSpeedHackLoses()
		{
			using (StubServer server = new StubServer())
			using (Host alice = Player(server, "alice"))
			using (Host bob = Player(server, "bob"))
			{
				// A stranger logged in as member 4 sends private messages to member 1 during the
				// match.
				System.Action<string, string, string> dave = Stranger(server, 4);
				Challenge(alice, bob, "2", "Bob Baker", "1", "a $1 match!");
				Accept(alice, bob);
				// Only the opponent ends the match; an invite mid-match is refused.
				dave("1", "surrender", "[]");
				dave("1", "match error", "[]");
				dave("1", "modify", "[{\"n\":\"prize\",\"t\":\"i\",\"v\":0},{\"n\":\"name\",\"t\":\"s\",\"v\":\"Stranger\"}]");
				// Waits for the last PM to be logged before checking that none of the three raised
				// a challenge popup.
				alice.Printed("Stranger sent me this PM:modify");
				Assert.DoesNotContain("challenges you", alice.Show());
				// Escape opens the pause popup; Continue closes it and play goes on.
				alice.Do("escape");
				alice.Expect("pausePopup");
				alice.Do("press Continue", "game score 2");
				Assert.DoesNotContain("pausePopup", alice.Show());
				bob.Do("game score 1");
				alice.Printed("RealTimeUpdate 1");
				// Quitting from the pause popup forfeits: Alice sees Forfeit and Bob wins the $1
				// prize.
				alice.Do("escape", "press Quit");
				alice.Expect("Forfeit!");
				bob.Expect("The other player forfeit the game so you win!\\nCash Won: $1.00");

				// This is the second lobby join for each host since login.
				BackInLobby(2, alice, bob);
				bob.Do("press playAgainButton", "press OnlinePrize0");
				alice.Expect("a Practice match!");
				Accept(bob, alice);
				// A speed factor of 4 is detected during the match: Alice loses and Bob is told
				// why he won.
				alice.Do("speedhack 4");
				alice.Expect("Speed Hack detected! You lost!");
				bob.Expect("Competitor used Speed Hack so you win!");
			}
		}

		[Fact]
		public void NonScoreMatchEndsByTheDeclaredStatus()
		{
			using (StubServer server = new StubServer())
			using (Host alice = Player(server, "alice", "--non-score"))
			using (Host bob = Player(server, "bob", "--non-score"))
			{
				Challenge(alice, bob, "2", "Bob Baker", "5", "a $5 match!");
				Accept(alice, bob);
				// Bob declares that his competitor won; Alice receives the confirmation PM and
				// takes the $5 prize, raising her cash from $40 to $45.
				Declare(bob, "Bob Baker", "CompetitorWon", 1);
				alice.Printed("PM:I confirm loss");
				Assert.Contains("place [image firstPlaceSprite]", alice.Expect("Cash Won: $5.00"));
				bob.Expect("playerPlace [image secondPlaceSprite]");
				alice.Expect("cashText \"$45\"");

				// Each round pairs a status that Alice declares with the result she then sees:
				// prize 1 only in the Draw round, where the fee is refunded, and prize 0
				// otherwise.
				string[] statuses = { "PlayerWon", "Draw", "Error" };
				string[] results = { "Practice Won!", "Draw! Fee Refunded.", "Error happened!" };
				for (int i = 0; i < 3; i++)
				{
					// Lobby joins grow by one per match, so the rounds wait for 2, 3 and then 4.
					BackInLobby(2 + i, alice, bob);
					alice.Do("press playAgainButton", "press OnlinePrize" + (i == 1 ? "1" : "0"));
					bob.Expect("Alice Archer challenges you");
					Accept(alice, bob);
					// Alice's own syncs come only from her Declare calls, so n runs 1, 2, 3 across
					// the rounds.
					Declare(alice, "Alice Archer", statuses[i], i + 1);
					alice.Expect(results[i]);
				}
				// After the Error round, Bob is also shown the refund.
				bob.Expect("Error happened!\\nFee Refunded");
			}
		}
	}
}
