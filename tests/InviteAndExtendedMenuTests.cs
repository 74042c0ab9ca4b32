/*
 * Drives the app through Host instances that share one StubServer, and checks the extended menu:
 * invite sharing by mail, SMS, Twitter and Facebook, registering a new member through a friend's
 * invite link, theme choice, championship mode and the share-the-love button. Each test sends
 * commands with Do, reads screen dumps from Expect and Show, and checks log lines through Printed
 * and Output. The invite link is recovered from one host's log and becomes the command-line
 * argument of another host, so the steps must run in order. Hosts and servers are disposed by
 * using blocks.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace SolneVo.Tests
{
	public class InviteAndExtendedMenuTests
	{
		/// <summary>
		/// The member's invite link, as the host printed it when it was made.
		/// </summary>
		static string Link(Host host)
		{
			// Checking the prefix with Printed first means the match below reads output that
			// already holds the link line; the capture stops at the first whitespace, and with no
			// match Groups[1].Value is empty.
			host.Printed("[Branch] link ");
			return Regex.Match(host.Output, @"\[Branch\] link (\S+)").Groups[1].Value;
		}

		[Fact]
		public void InvitesOpenTheMembersLinkByMailSmsTwitterAndFacebook()
		{
			using (StubServer server = new StubServer())
			using (Host host = new Host(server))
			{
				host.LogIn("alice");
				host.Do("toggle Extended", "call ExtendedMenu.Email");
				string link = Link(host);
				// The query is percent-encoded: '%3D' is '=', '%26' is '&', and the space in the
				// name appears as '%2520', which is '%20' encoded once more.
				Assert.StartsWith("solnevo://invite/referrer%3D1%26referrerName%3DAlice%2520Archer%26referrerPic%3D", link);
				// Mail and SMS use the same sentence with the link appended unchanged at its end;
				// Twitter uses its own text and adds a language parameter after the link.
				host.Printed("[OpenURL] mailto:?subject=Invitation to Play Game&body=Alice Archer is inviting you to play Game. Download it now via this link " + link);
				host.Do("call ExtendedMenu.SMS");
				host.Printed("[OpenURL] sms:?body=Alice Archer is inviting you to play Game. Download it now via this link " + link);
				host.Do("call ExtendedMenu.Twitter");
				host.Printed("[OpenURL] http://twitter.com/intent/tweet?text=Try this cool game Game " + link + "&lang=en");
				// The first share initializes and logs in to Facebook, the second shares at once.
				host.Do("call ExtendedMenu.Facebook", "call ExtendedMenu.Facebook");
				// The count of 2 expects the share line twice in the log, once for each Facebook
				// call.
				host.Printed("[FB.ShareLink] " + link + " | Become a SolneVo member | Try this cool game Game", 2);
				// Neither share may raise the generic popup.
				Assert.DoesNotContain("popup genericPopup", host.Show());
			}
		}

		[Fact]
		public void FriendsLinkRegistersANewMemberWhoBecomesTheReferrersFriend()
		{
			using (StubServer server = new StubServer())
			using (Host dave = new Host(server))
			{
				dave.LogIn("dave");
				dave.Do("call ExtendedMenu.Email");
				// Here dave is the referrer, and its mail body carries the link the guest will
				// open.
				dave.Printed("[OpenURL] mailto:");
				// A mail app ends the body at the next '&': the link at its end must be whole.
				string body = Regex.Match(dave.Output, @"\[OpenURL\] mailto:[^&\r\n]*&body=([^&\r\n]*)").Groups[1].Value;
				// The last space-separated word of the body is the link, and it is passed to the
				// guest as its --invite argument; null gives the guest no prefs file.
				using (Host guest = new Host(server, null, "--invite " + body.Substring(body.LastIndexOf(' ') + 1)))
				{
					// The referrer's public name is cut to 30 characters.
					string screen = guest.Expect("referrerImage [image http://127.0.0.1:" + server.httpPort + "/images/avatar/4.png]");
					// The text is the 30-character name followed by ' wants to play with you!',
					// which is why 'Long-' is followed by a space.
					Assert.Contains("referrerText \"Dave the Extraordinarily Long- wants to play with you!", screen);
					Assert.Contains("referrerNameText \"Dave the Extraordinarily Long-\"", screen);
					// The invite screen has no top bar.
					Assert.DoesNotContain("top bar:", screen);
					guest.Do("press Next");
					// Next leads to the registration form without the congratulations box.
					Assert.DoesNotContain("congratulationsBox", guest.Expect("registerBox/emailInput"));

					// Each attempt below hits one error: empty fields, a space in the email,
					// differing passwords, then an email that is already registered; after each OK
					// only the field at fault is changed.
					guest.Do("call RegisterMenu.OnRegister");
					guest.Expect("Please fill all the fields");
					guest.Do("press OK", "set RegisterMenu.emailInput new guy@example.com", "set RegisterMenu.passwordInput pw1", "set RegisterMenu.passwordConfirmInput pw1", "call RegisterMenu.OnRegister");
					guest.Expect("email and password should not contain spaces");
					guest.Do("press OK", "set RegisterMenu.emailInput newguy@example.com", "set RegisterMenu.passwordConfirmInput pw2", "call RegisterMenu.OnRegister");
					guest.Expect("Password mismatch");
					guest.Do("press OK", "set RegisterMenu.emailInput bob@example.com", "set RegisterMenu.passwordConfirmInput pw1", "call RegisterMenu.OnRegister");
					guest.Expect("This e-mail is already registered");
					guest.Do("press OK", "set RegisterMenu.emailInput newguy@example.com", "call RegisterMenu.OnRegister");
					guest.Expect("Thank you for registering");
					// Right after registering, the prefs file still holds the referrer.
					Assert.Contains("\"referrer\"", File.ReadAllText(guest.prefs));

					guest.Do("press OK");
					Assert.Contains("screen MainMenu", guest.Expect("bottom bar:"));
					guest.Printed("[Branch] identity 13");
					guest.Printed("Joined room The Lobby");
					// After OK and the move to the main menu, the prefs hold a SessionID and no
					// longer hold the referrer.
					string prefs = File.ReadAllText(guest.prefs);
					Assert.Contains("SessionID", prefs);
					Assert.DoesNotContain("\"referrer\"", prefs);
					guest.Do("toggle Friends");
					// The friends list shows the referrer's full name rather than the 30-character
					// cut, and it counts one friend.
					Assert.Contains("\"1 Friends\"", guest.Expect("friends[0]/nameText \"Dave the Extraordinarily Long-Named Champion\""));
				}
			}
		}

		[Fact]
		public void ChosenThemeSetsBackgroundAndLoadingPageAndSurvivesARestart()
		{
			using (StubServer server = new StubServer())
			{
				string prefs;
				using (Host host = new Host(server))
				{
					// The prefs path is kept so that a second host can start from the same file
					// after this one is disposed.
					prefs = host.prefs;
					host.LogIn("alice");
					Assert.Contains("Background [image theme0]", host.Show());
					// Activating the loading object brings up the loading page, and its image also
					// follows the chosen theme.
					host.Do("toggle Extended", "call ExtendedMenu.ChooseTheme 2", "call SDK_Manager.loading.SetActive true");
					Assert.Contains("Background [image theme2]", host.Expect("LoadingPage [image theme2]"));
				}
				// The new host reads the same prefs and opens with theme2 without the theme being
				// chosen again.
				using (Host again = new Host(server, prefs))
				{
					Assert.Contains("Background [image theme2]", again.Expect("bottom bar:"));
				}
			}
		}

		[Fact]
		public void ChampionshipModeListsChampionsPlaysWithoutPrizesAndTogglesBack()
		{
			using (StubServer server = new StubServer())
			using (Host alice = new Host(server))
			using (Host oscar = new Host(server))
			{
				alice.LogIn("alice");
				oscar.LogIn("oscar");
				// Alice turns championship mode on while Oscar is still off, so her lobby starts
				// empty.
				alice.Do("toggle Extended", "call ExtendedMenu.ToggleChampionship");
				alice.Expect("screen MainMenu");
				// No other champion yet: the lobby says so.
				alice.Do("call MainMenu.GoToLobby");
				// With nobody listed, the next-page button is not interactable.
				Assert.Contains("nextButton [button, not interactable]", alice.Expect("No online friends found"));
				oscar.Do("toggle Extended", "call ExtendedMenu.ToggleChampionship");
				oscar.Expect("screen MainMenu");
				// Oscar is no friend of Alice's: the lobby lists him as a champion-mode player.
				alice.Expect("friends[0]/nameText \"Oscar Olsen\"");
				// In this mode a challenge skips the prize popup and goes straight to Oscar.
				alice.Do("call LobbyMenu.friends[0].Challenge");
				Assert.DoesNotContain("popup selectPrize", alice.Expect("Challenge sent to Oscar Olsen"));
				oscar.Expect("popup requestReceivedPopup");
				alice.Do("press CancelRequest");

				// A second ToggleChampionship turns the mode off, and after that the Store shows
				// the match-points button.
				alice.Do("toggle Play", "toggle Extended", "call ExtendedMenu.ToggleChampionship");
				alice.Expect("screen MainMenu");
				alice.Do("toggle Store");
				alice.Expect("main/matchPointsButton");
			}
		}

		[Fact]
		public void ShareTheLoveButtonNeedsAllowEspAndTheServersConsent()
		{
			// The second server reads a temporary copy of members.json in which each espGames list
			// is emptied; the pattern ends at the first ']'.
			string members = Path.GetTempFileName();
			File.WriteAllText(members, Regex.Replace(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "members.json")), @"""espGames"": \[[^\]]*\]", @"""espGames"": []"));
			try
			{
				using (StubServer server = new StubServer())
				using (StubServer noEsp = new StubServer(members))
				using (Host allowed = new Host(server))
				using (Host notAllowed = new Host(server))
				using (Host refused = new Host(noEsp))
				{
					// The setting is changed once the main menu is up and before the host logs in.
					notAllowed.Expect("screen MainMenu");
					notAllowed.Do("set SolneVoSettings.allowESP false");
					allowed.LogIn("alice");
					notAllowed.LogIn("bob");
					refused.LogIn("alice");
					foreach (Host host in new[] { allowed, notAllowed, refused })
					{
						host.Do("toggle Extended");
					}
					// Either allowESP turned off or an empty espGames list on the server is enough
					// to hide the button.
					Assert.DoesNotContain("shareTheLoveBtn", notAllowed.Expect("main/logoutButton"));
					Assert.DoesNotContain("shareTheLoveBtn", refused.Expect("main/logoutButton"));
					allowed.Expect("main/shareTheLoveBtn [button]");
					allowed.Do("press shareTheLoveBtn");
					string screen = allowed.Show();
					// After the press, shareTheLove is listed on its own line and none of the main
					// menu's entries remain.
					Assert.Contains("  shareTheLove" + System.Environment.NewLine, screen);
					Assert.DoesNotContain("main/", screen);
				}
			}
			finally
			{
				// The temporary members file is removed even when an assertion fails.
				File.Delete(members);
			}
		}
	}
}
