using Xunit;

namespace SolneVo.Tests
{
	public class FriendsTests
	{
		/// <summary>
		/// Picks the search field by its label, sets the keyword and runs the search, then returns
		/// the first screen showing until, so the asserts read the finished result.
		/// </summary>
		static string Search(Host host, string label, string key, string until)
		{
			host.Do("press " + label, "set FriendsMenu.searchKey " + key, "call FriendsMenu.Search");
			return host.Expect(until);
		}

		[Fact]
		public void ListPagesFriendsWithOnlineStatusAndSearchesAmongThem()
		{
			using (StubServer server = new StubServer())
			using (Host bob = new Host(server))
			using (Host alice = new Host(server))
			{
				// Bob logs in first so he is online when Alice's list loads; as her first friend
				// he is the only row with an online status.
				bob.LogIn("bob");
				alice.LogIn("alice");
				alice.Do("toggle Friends", "show");
				// The total can appear while the loading status is still up, so the rows are read
				// from a later screen.
				string screen = alice.Expect("10 Friends");
				Assert.Contains("searchStatus \"Getting Your friends...\"", screen);
				screen = alice.Show();
				// Ten friends page as 8 and 2: the first page ends at index 7 and only Next can be
				// pressed.
				Assert.Contains("friends[7]/nameText \"Ivan Ivanov\"", screen);
				Assert.DoesNotContain("friends[8]", screen);
				Assert.Contains("friends[0]/onlineStatus", screen);
				Assert.DoesNotContain("friends[1]/onlineStatus", screen);
				Assert.Contains("nextButton [button]", screen);
				Assert.Contains("previousButton [button, not interactable]", screen);

				// A failed page request says why and leaves the shown page and its buttons.
				alice.Do("set SDK_Manager.sessionID expired", "press nextButton");
				screen = alice.Expect("genericText \"Invalid session\"");
				Assert.Contains("friends[7]/nameText \"Ivan Ivanov\"", screen);
				Assert.Contains("nextButton [button]", screen);
				Assert.Contains("previousButton [button, not interactable]", screen);
				// Alice's real session goes back so the next page request goes through.
				alice.Do("press OK", "set SDK_Manager.sessionID " + server.SessionOf("alice"));

				alice.Do("press nextButton");
				screen = alice.Expect("friends[1]/nameText \"Mallory Moneyless\"");
				Assert.Contains("friends[0]/nameText \"Judy Jones\"", screen);
				Assert.DoesNotContain("friends[2]", screen);
				Assert.Contains("nextButton [button, not interactable]", screen);
				Assert.Contains("previousButton [button]", screen);
				alice.Do("press previousButton");
				alice.Expect("friends[0]/nameText \"Bob Baker\"");

				// Upper-case HART finding Heidi Hart shows the search ignores case; results keep
				// the challenge button of friend rows.
				screen = Search(alice, "PUBLIC DISPLAY NAME", "HART", "friends[0]/nameText \"Heidi Hart\"");
				Assert.Contains("friends[0]/challengeButton", screen);
				Assert.DoesNotContain("friends[1]", screen);
				Search(alice, "USERNAME", "judy", "friends[0]/nameText \"Judy Jones\"");
				// Every friend's e-mail matches, so the result pages like the full list: 8 rows,
				// then 2.
				screen = Search(alice, "EMAIL", "example.com", "friends[7]/nameText");
				Assert.Contains("nextButton [button]", screen);
				alice.Do("press nextButton");
				screen = alice.Expect("friends[1]/nameText \"Mallory Moneyless\"");
				Assert.Contains("friends[1]/challengeButton", screen);
				Assert.DoesNotContain("friends[2]", screen);
				// Oscar is a member but not Alice's friend, so a friends search finds nothing.
				Search(alice, "USERNAME", "oscar", "No friends found with this keyword");
				// An empty keyword gets a prompt instead of a search.
				Search(alice, "USERNAME", string.Empty, "genericText \"Please enter a keyword to search\"");
			}
		}

		[Fact]
		public void AddTabSearchesOtherMembersAndSendsARequest()
		{
			using (StubServer server = new StubServer())
			using (Host oscar = new Host(server))
			{
				oscar.LogIn("oscar");
				oscar.Do("toggle Friends");
				// With no friends the list shows a hint, and the pager cannot move.
				string screen = oscar.Expect("You have no friends yet, add friends under the ADD tab");
				Assert.Contains("totalFriends \"0 Friends\"", screen);
				Assert.Contains("nextButton [button, not interactable]", screen);

				oscar.Do("toggle Add");
				// On the Add tab the search runs over other members, and rows offer a friend
				// request instead of a challenge; 11 matches page as 8 and 3.
				screen = Search(oscar, "EMAIL", "example", "friends[7]/sendFriendRequestBtn");
				Assert.DoesNotContain("challengeButton", screen);
				oscar.Do("press nextButton");
				screen = oscar.Expect("previousButton [button]");
				Assert.Contains("friends[2]/sendFriendRequestBtn", screen);
				Assert.DoesNotContain("friends[3]", screen);
				Search(oscar, "USERNAME", "zzz", "No friends found with this keyword");

				Search(oscar, "PUBLIC DISPLAY NAME", "green", "friends[0]/nameText \"Grace Green\"");
				oscar.Do("call FriendsMenu.friends[0].SendFriendRequest");
				screen = oscar.Expect("genericText \"Friend Request sent to Grace Green\"");
				Assert.Contains("friends[0]/nameText \"Grace Green\"", screen);
				// The row stays after sending, but its send button is gone.
				Assert.DoesNotContain("sendFriendRequestBtn", screen);
				oscar.Do("press OK", "call FriendsMenu.friends[0].SendFriendRequest");
				oscar.Expect("genericText \"Friend Request already sent\"");
				// The row is hidden before the answer comes.
				oscar.Do("press OK");
				Search(oscar, "PUBLIC DISPLAY NAME", "hart", "friends[0]/nameText \"Heidi Hart\"");
				// Switching tab at once must not lose the answer popup for the send.
				oscar.Do("call FriendsMenu.friends[0].SendFriendRequest", "toggle Tabs/List");
				oscar.Expect("genericText \"Friend Request sent to Heidi Hart\"");
			}
		}

		[Fact]
		public void AcceptedRequestMakesBothFriends()
		{
			using (StubServer server = new StubServer())
			using (Host oscar = new Host(server))
			using (Host alice = new Host(server))
			{
				oscar.LogIn("oscar");
				alice.LogIn("alice");
				oscar.Do("toggle Friends");
				oscar.Expect("You have no friends yet");
				oscar.Do("toggle Requests");
				oscar.Expect("No Requests Found");
				// Oscar's request to Alice is already there without being sent here, and it is his
				// only one.
				oscar.Do("toggle Outgoing");
				string screen = oscar.Expect("requests[0]/playerName \"Alice Archer\"");
				Assert.Contains("requests[0]/outgoing[0]", screen);
				Assert.DoesNotContain("requests[0]/incoming[0]", screen);

				alice.Do("toggle Friends");
				alice.Expect("10 Friends");
				alice.Do("toggle Requests");
				screen = alice.Expect("requests[0]/playerName \"Oscar Olsen\"");
				Assert.Contains("requests[0]/incoming[0]", screen);
				Assert.DoesNotContain("requests[1]", screen);
				// The incoming request is counted on the Notifications badge.
				Assert.Contains("Notifications/count \"1\"", screen);
				alice.Do("call FriendsMenu.requests[0].Accept");
				screen = alice.Expect("genericText \"Oscar Olsen is now your friend\"");
				Assert.DoesNotContain("requests[0]/playerName", screen);
				Assert.DoesNotContain("Notifications/count", screen);
				alice.Do("press OK", "toggle Tabs/List");
				alice.Expect("11 Friends");
				// Eleven friends page as 8 and 3, so Oscar is third on page two.
				alice.Do("press nextButton");
				alice.Expect("friends[2]/nameText \"Oscar Olsen\"");

				// The accepted request leaves both of Oscar's request lists.
				oscar.Do("toggle Incoming");
				oscar.Expect("No Requests Found");
				oscar.Do("toggle Outgoing");
				oscar.Expect("No Requests Found");
				oscar.Do("toggle Tabs/List");
				screen = oscar.Expect("1 Friends");
				Assert.Contains("friends[0]/nameText \"Alice Archer\"", screen);
			}
		}

		[Fact]
		public void DeclinedAndCanceledRequestsLeaveTheLists()
		{
			using (StubServer server = new StubServer())
			using (Host erin = new Host(server))
			using (Host bob = new Host(server))
			{
				erin.LogIn("erin");
				bob.LogIn("bob");
				erin.Do("toggle Friends");
				erin.Expect("1 Friends");
				erin.Do("toggle Requests");
				erin.Expect("requests[0]/playerName \"Bob Baker\"");
				erin.Do("call FriendsMenu.requests[0].Decline");
				erin.Expect("genericText \"Bob Baker Friend Request declined\"");
				erin.Do("press OK", "toggle Outgoing");
				erin.Expect("No Requests Found");
				erin.Do("toggle Incoming");
				erin.Expect("No Requests Found");

				// Erin's decline also removed the request from Bob's outgoing list.
				bob.Do("toggle Friends");
				bob.Expect("2 Friends");
				bob.Do("toggle Requests");
				bob.Expect("No Requests Found");
				bob.Do("toggle Outgoing");
				bob.Expect("No Requests Found");
				bob.Do("toggle Add");
				Search(bob, "USERNAME", "dave", "sendFriendRequestBtn");
				bob.Do("call FriendsMenu.friends[0].SendFriendRequest");
				// Popups cut the name to its first 20 characters; the request row keeps it whole.
				bob.Expect("genericText \"Friend Request sent to Dave the Extraordina\"");
				bob.Do("press OK", "toggle Requests");
				bob.Expect("requests[0]/playerName \"Dave the Extraordinarily Long-Named Champion\"");
				bob.Do("call FriendsMenu.requests[0].Cancel");
				bob.Expect("genericText \"Dave the Extraordina Friend Request Canceled\"");
				bob.Do("press OK", "toggle Incoming");
				bob.Expect("No Requests Found");
				bob.Do("toggle Outgoing");
				bob.Expect("No Requests Found");
			}
		}
	}
}
