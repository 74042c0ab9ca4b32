/*
 * Covers rankings, the store and several smaller screens: the friends and global ranking tabs,
 * ordinals for members outside the listed rows, energy refills and match-point purchases, the
 * loading page while the API never answers, push notifications, sound toggling, level loading, and
 * the ad offered after a free match. Some tests first build their own input: a generated members
 * file, a prefs file holding an old Time, or a loopback listener that never replies. Turned and
 * PlayFreeSmartMatch are helpers, each used by one test: one extracts the '[turned' marker from a
 * screen and the other runs a free smart match.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace SolneVo.Tests
{
	public class RankingsStoreAndSmallPartsTests
	{
		[Fact]
		public void RankingsListFriendsThenGlobalWinnersWithTheOwnRowOnlyInRegion2()
		{
			using (StubServer server = new StubServer())
			using (Host bob = new Host(server))
			using (Host carol = new Host(server))
			{
				carol.LogIn("carol");
				carol.Do("toggle Rankings");
				// Carol's region gets a coming-soon message instead of the rankings screen.
				Assert.DoesNotContain("screen RankingsMenu", carol.Expect("Rankings Coming Soon"));

				bob.LogIn("bob");
				bob.Do("toggle Rankings");
				string screen = bob.Expect("player/nameText \"Bob Baker\"");
				// Friends tab: Alice is first with rank1, $40 and a challenge button, and Bob's
				// own row comes second, marked 'you' with an online status.
				foreach (string line in new[] { "[0]/nameText \"Alice Archer\"", "[0]/winnings \"$40\"", "[0]/rankImage [image rank1]", "[0]/challengeButton", "[1]/you", "[1]/onlineStatus" })
				{
					Assert.Contains("prefabs" + line, screen);
				}
				// Only the own row shows an online status and has no challenge button, and there
				// is no third row.
				Assert.DoesNotContain("prefabs[0]/onlineStatus", screen);
				Assert.DoesNotContain("prefabs[1]/challengeButton", screen);
				Assert.DoesNotContain("prefabs[2]", screen);
				Assert.Contains("player/rankImage [image rank2]", screen);

				bob.Do("toggle Tabs/Global");
				// Global tab: Frank Fischer sits at index 3, Bob is at index 2 and his rank image
				// becomes rank3.
				screen = bob.Expect("prefabs[3]/nameText \"Frank Fischer\"");
				Assert.Contains("prefabs[0]/nameText \"Dave the", screen);
				Assert.Contains("prefabs[2]/you", screen);
				Assert.Contains("player/rankImage [image rank3]", screen);
			}
		}

		[Fact]
		public void OwnRowBeyondTheRowsShowsItsOrdinalAndAnUnrankedMemberNotRankedYet()
		{
			string members = Path.GetTempFileName();
			// Thirteen region-2 members: u1 to u12 have winnings of 100 - i (99 down to 88) and
			// u13 has 0, so u12 ranks 12th and u13 has no rank.
			File.WriteAllText(members, "{\"members\":[" + string.Join(",", Enumerable.Range(1, 13).Select(i => "{\"id\":" + i + ",\"username\":\"u" + i
				+ "\",\"email\":\"u" + i + "@x.io\",\"password\":\"u" + i + "123\",\"name\":\"U" + i + "\",\"region\":2,\"avatar\":\"images/avatar/1.png\","
				+ "\"flag\":\"images/flag/2.png\",\"winnings\":" + (i < 13 ? 100 - i : 0) + "}")) + "]}");
			using (StubServer server = new StubServer(members))
			using (Host ranked = new Host(server))
			using (Host unranked = new Host(server))
			{
				unranked.LogIn("u13");
				unranked.Do("toggle Rankings");
				// A member with no winnings shows 'Not Ranked Yet' in the own row.
				Assert.Contains("player/you", unranked.Expect("player/winnings \"Not Ranked Yet\""));

				ranked.LogIn("u12");
				ranked.Do("toggle Rankings");
				// On the first tab u12 has the rank1 image.
				ranked.Expect("player/rankImage [image rank1]");
				ranked.Do("toggle Tabs/Global");
				// On the Global tab u12 is 12th, beyond the listed rows that end with U10 at index
				// 9, so the rank is shown as ordinal text instead of an image.
				string screen = ranked.Expect("player/rankText \"12th\"");
				Assert.Contains("prefabs[9]/nameText \"U10\"", screen);
				Assert.DoesNotContain("player/rankImage", screen);
			}
			File.Delete(members);
		}

		[Fact]
		public void StoreEnergyBarAddEnergyAndMatchPointsDeclinedThenPaid()
		{
			string prefs = Path.GetTempFileName();
			// The stored Time is one hour in the past, and the host that reads this file shows the
			// energy bar half full.
			File.WriteAllText(prefs, "{\"ints\":{\"Time\":" + (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 3600) + "}}");
			using (StubServer server = new StubServer())
			using (Host carol = new Host(server, prefs))
			using (Host alice = new Host(server))
			{
				carol.LogIn("carol");
				carol.Do("toggle Store");
				string screen = carol.Expect("main/energyBar [slider 0.5");
				// A half-full bar offers neither the full-energy button nor the match-points
				// button.
				Assert.DoesNotContain("energyFilledButton", screen);
				Assert.DoesNotContain("matchPointsButton", screen);

				alice.LogIn("alice");
				alice.Do("toggle Store");
				// A full bar offers AddEnergy, which adds 5 energy points (10 to 15) and empties
				// the bar.
				Assert.Contains("main/energyBar [slider 1]", alice.Expect("main/energyFilledButton"));
				alice.Do("call StoreMenu.AddEnergy");
				Assert.Contains("freePointsText \"15\"", alice.Expect("5 Energy Points Added!"));
				Assert.DoesNotContain("energyFilledButton", alice.Expect("main/energyBar [slider 0]"));

				alice.Do("press OK", "call StoreMenu.OpenMatchPointsOptions", "call StoreMenu.BuyMatchPoints 30");
				// The $30 purchase is declined, and the match-points button stays.
				Assert.Contains("[image money30]", alice.Expect("purchase $30 of Match Points with your eWallet funds?"));
				alice.Do("call StoreMenu.ConfirmPurchase", "set Password alice123", "press Pay");
				Assert.Contains("main/matchPointsButton", alice.Expect("Payment declined"));

				// This test endpoint allows payment for member 1, so the next purchase goes
				// through.
				server.Get("test/allow-payment?member=1");
				alice.Do("press OK", "call StoreMenu.OpenMatchPointsOptions", "call StoreMenu.BuyMatchPoints 10", "call StoreMenu.ConfirmPurchase", "set Password alice123", "press Pay");
				// $10 buys 1000 match points: 3000 + 1000 = 4000, with free points unchanged at
				// 15.
				alice.Expect("You just added 1000 Match Points to your account!");
				Assert.Contains("freePointsText \"15\"", alice.Expect("matchPointsText \"4000\""));
			}
			File.Delete(prefs);
		}

		[Fact]
		public void LoadingPageSpinsShowsItsCloseButtonAfter15SecondsAndCloses()
		{
			// A listener on a free loopback port that never accepts or answers is used as the API
			// address, so the loading page stays up.
			TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
			silent.Start();
			using (StubServer server = new StubServer())
			using (Host host = new Host(server, null, "--api http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/"))
			{
				string first = host.Expect("image [turned");
				Assert.DoesNotContain("closeButton", first);
				// The close button comes only after a delay, so Expect gets 30 as its second
				// argument; by then the spinner's turned value must differ from the first one.
				string later = host.Expect("closeButton [button]", 30);
				Assert.NotEqual(Turned(first), Turned(later));
				host.Do("press closeButton");
				Assert.DoesNotContain("loading page:", host.Show());
			}
			// The listener is stopped after the host is disposed.
			silent.Stop();
		}

		static string Turned(string screen)
		{
			// Takes the last '[turned' marker up to but not including its ']', for example
			// '[turned 90' from 'image [turned 90]'; a ']' must follow, because IndexOf would
			// return -1 and make Substring throw.
			int at = screen.LastIndexOf("[turned");
			return screen.Substring(at, screen.IndexOf(']', at) - at);
		}

		[Fact]
		public void PushSlidesThePanelInWithItsTextAndOutAfterItsVisibleTime()
		{
			using (StubServer server = new StubServer())
			using (Host host = new Host(server))
			{
				// No push panel is shown before a push arrives.
				Assert.DoesNotContain("push panel:", host.Expect("screen MainMenu"));
				// A visible position that a + (b - a) misses by rounding.
				host.Do("set PushNotificationManager.visiblePosition 0 0.1 0", "push Bob challenged you");
				Assert.Contains("message \"Bob challenged you\"", host.Expect("push panel:"));
				// After six seconds of waiting, the panel has slid out.
				host.Do("wait 6");
				Assert.DoesNotContain("push panel:", host.Show());
			}
		}

		[Fact]
		public void SoundToggleMutesAndUnmutesAndLevelLoaderClickLoadsItsLevel()
		{
			using (StubServer server = new StubServer())
			using (Host host = new Host(server))
			{
				Assert.Contains("LevelButton", host.Expect("screen MainMenu"));
				// Clicking the level button logs the level it loads.
				host.Do("click LevelButton");
				host.Printed("[LoadLevel] Level1");
				// Call results are printed as '= value': the first toggle mutes to 0 and the
				// second restores 1.
				host.Do("call SolneVoSettings.ToggleAllSound", "call AudioListener.get_volume");
				host.Printed("= 0");
				host.Do("call SolneVoSettings.ToggleAllSound", "call AudioListener.get_volume");
				host.Printed("= 1");
			}
		}

		[Fact]
		public void FreeMatchResultsOfferAnAdUnlessInChampionshipMode()
		{
			using (StubServer server = new StubServer())
			using (Host host = new Host(server))
			{
				host.LogIn("bob");
				// Ads are switched on for this host only.
				host.Do("set SolneVoSettings.adsEnabled true");
				PlayFreeSmartMatch(host);
				host.Expect("adButton [button]");
				host.Do("press adButton");
				host.Printed("[Ad] shown");
				// Once it is pressed, the ad button is gone.
				Assert.DoesNotContain("adButton [", host.Show());
				// The results rejoin the lobby a moment later; a match started before that ends as single player.
				host.Printed("Joined room The Lobby", 2);

				// In championship mode the same free match ends on PlacedMenu with no ad button.
				host.Do("toggle Extended", "call ExtendedMenu.ToggleChampionship");
				host.Expect("screen MainMenu");
				PlayFreeSmartMatch(host);
				Assert.DoesNotContain("adButton [", host.Expect("screen PlacedMenu"));
			}
		}

		static void PlayFreeSmartMatch(Host host)
		{
			// Prize0 on the tiers screen starts a free match, which then ends with a score of 10.
			host.Do("call MainMenu.GoToTiers", "press Prize0");
			host.Expect("screen GameScreen");
			host.Do("game finish 10");
		}
	}
}
