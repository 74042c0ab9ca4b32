/*
 * Tests for start-up, login, logout and top-bar navigation, each running a scripted `Host` against
 * a `StubServer`. Several tests reuse the host's prefs file across host instances to check that
 * the stored session is written, read back at start-up or forgotten.
 */
using System.IO;
using Xunit;

namespace SolneVo.Tests
{
	public class StartAndLoginTests
	{
		[Fact]
		public void StartWithoutSessionShowsMainMenuWithLoginAndNoBars()
		{
			using (StubServer server = new StubServer())
			using (Host host = new Host(server))
			{
				string screen = host.Expect("screen MainMenu");
				Assert.Contains("loginButton [button]", screen);
				// Without a session the lobby button is shown but not interactable.
				Assert.Contains("LobbyButton [button, not interactable]", screen);
				Assert.DoesNotContain("top bar:", screen);
				Assert.DoesNotContain("bottom bar:", screen);
			}
		}

		[Fact]
		public void LoginOpensMenuWithBarsAndLobbyAndRestartLogsInAgain()
		{
			using (StubServer server = new StubServer())
			{
				string prefs;
				using (Host host = new Host(server))
				{
					// The prefs path is kept outside the `using` block so the file can be read
					// after this host is disposed and handed to a new one.
					prefs = host.prefs;
					host.LogIn("alice");
					string screen = host.Show();
					Assert.Contains("screen MainMenu", screen);
					Assert.Contains("top bar:", screen);
					Assert.Contains("\"3000\"", screen);
					Assert.Contains("LobbyButton [button]", screen);
				}
				// After the host closes, the session id is in the prefs file.
				Assert.Contains("SessionID", File.ReadAllText(prefs));
				// A host started with the saved prefs logs in from the stored session without the
				// login screen and joins the lobby.
				using (Host again = new Host(server, prefs))
				{
					again.Expect("bottom bar:");
					again.Printed("Joined room The Lobby");
				}
			}
		}

		[Fact]
		public void LoginErrorsStayOnTheLoginScreen()
		{
			using (StubServer server = new StubServer())
			using (Host host = new Host(server))
			{
				host.Expect("screen MainMenu");
				// Only the username is set, so the empty password is refused with no error message
				// and no loading page.
				host.Do("call MainMenu.Login", "set LoginMenu.usernameInput alice", "call LoginMenu.OnLogin");
				string screen = host.Expect("screen LoginMenu");
				Assert.DoesNotContain("loading page:", screen);
				Assert.DoesNotContain("errorMessage \"", screen);

				host.Do("set LoginMenu.passwordInput wrong", "call LoginMenu.OnLogin");
				screen = host.Expect("Wrong username or password");
				Assert.Contains("screen LoginMenu", screen);
				Assert.DoesNotContain("loading page:", screen);
			}
		}

		[Fact]
		public void StoredSessionTheServerNoLongerKnowsOpensLoginWithItsError()
		{
			string prefs;
			using (StubServer server = new StubServer())
			using (Host host = new Host(server))
			{
				prefs = host.prefs;
				host.LogIn("bob");
			}
			// A fresh stub server does not know the session saved by the first one, so start-up
			// falls back to the login screen with the server's error.
			using (StubServer restarted = new StubServer())
			using (Host host = new Host(restarted, prefs))
			{
				Assert.Contains("screen LoginMenu", host.Expect("Invalid session"));
			}
		}

		[Fact]
		public void ReceivedSessionLogsTheMemberIn()
		{
			using (StubServer server = new StubServer())
			using (Host host = new Host(server))
			{
				host.Expect("screen MainMenu");
				// The `sid` command hands the client a session from outside, which logs the member
				// in as a normal login would.
				host.Do("sid " + server.SessionOf("bob"));
				Assert.Contains("screen MainMenu", host.Expect("bottom bar:"));
				host.Printed("Joined room The Lobby");
			}
		}

		[Fact]
		public void LogoutForgetsTheSession()
		{
			using (StubServer server = new StubServer())
			{
				string prefs;
				using (Host host = new Host(server))
				{
					prefs = host.prefs;
					host.LogIn("alice");
					host.Do("toggle Extended", "call ExtendedMenu.Logout");
					string screen = host.Expect("screen LoginMenu");
					Assert.DoesNotContain("bottom bar:", screen);
					Assert.DoesNotContain("top bar:", screen);
					host.Printed("Disconnecting from SmartFox");
				}
				// Logout removed the session from prefs, so the next host starts logged out.
				Assert.DoesNotContain("SessionID", File.ReadAllText(prefs));
				using (Host again = new Host(server, prefs))
				{
					Assert.Contains("loginButton [button]", again.Expect("screen MainMenu"));
				}
			}
		}

		[Fact]
		public void TopBarSwitchesScreensAndEscapeOnTheMainMenuAsksBeforeQuitting()
		{
			using (StubServer server = new StubServer())
			using (Host host = new Host(server))
			{
				host.LogIn("alice");
				host.Do("toggle Store");
				host.Expect("screen StoreMenu");
				host.Do("toggle Friends");
				Assert.DoesNotContain("screen StoreMenu", host.Expect("screen FriendsMenu"));
				host.Do("toggle Play");
				host.Expect("screen MainMenu");

				// Back on the main menu another way (championship mode): the Play tab is on again.
				host.Do("toggle Notifications", "toggle Extended", "call ExtendedMenu.ToggleChampionship");
				// The Play tab is checked against the state it is left in when the championship
				// toggle returns to the main menu.
				Assert.Contains("Play [toggle on]", host.Expect("screen MainMenu"));
				host.Do("toggle Notifications");
				host.Expect("screen NotificationsMenu");
				host.Do("toggle Play");
				host.Expect("screen MainMenu");

				// On the main menu, escape asks for confirmation first; "No" closes the dialog and
				// keeps the app running.
				host.Do("escape");
				host.Expect("Are you sure you want to quit?");
				host.Do("press No");
				Assert.DoesNotContain("Are you sure", host.Show());
				// Only "Yes" on the dialog exits the host.
				host.Do("escape", "press Yes");
				host.Exited();
			}
		}
	}
}
