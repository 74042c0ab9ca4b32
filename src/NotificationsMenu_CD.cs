/*
 * Each time the screen is enabled it reloads challenge requests, incoming friend requests and the
 * first page of history from the server. Each reply fills a fixed set of row components and hides
 * the spare rows. The two request lists are kept here so a removed row and the top-bar count can
 * be updated without another call. History paging keeps the shown page and the server's next page,
 * which decide the two page buttons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SolneVo
{
	/// <summary>
	/// Notifications screen: offline challenge requests, incoming friend requests and a paged
	/// match history. Its lists also feed the pending count on the top bar.
	/// </summary>
	public class NotificationsMenu_CD : Menu
	{
		/// <summary>
		/// Null until Initialize runs.
		/// </summary>
		public static NotificationsMenu_CD Instance;

		// Read by the rows
		public Sprite prize1, prize5, prize10, prize20, prizePractice;
		public Sprite won1, won5, won10, won20, wonPractice;
		public Sprite token, energyPoint;
		public Sprite youWon, youLost;

		public ChallengeRequestButton[] challengeRows;
		public FriendRequestButton[] friendRequestRows;
		public MatchResult[] historyRows;
		public Button nextButton;
		public Button previousButton;
		// The pending count on the top bar
		public Text countText;

		List<ChallengeRequest> challengeRequests = new List<ChallengeRequest>();
		List<FriendRequest> friendRequests = new List<FriendRequest>();
		/// <summary>
		/// nextPage is the page the server reports after the shown one, 0 when there is none.
		/// </summary>
		int currentPage = 1;
		int nextPage;

		public void Initialize()
		{
			Instance = this;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			GetNotifications(1);
		}

		/// <summary>
		/// Reloads the requests and one page of the history.
		/// </summary>
		public void GetNotifications(int page)
		{
			LoadRequests();
			LoadHistory(page);
		}

		public void LoadRequests()
		{
			SDK_Manager sdk = SDK_Manager.Instance;
			// The two requests answer independently, and each reply recounts using the other list
			// as it stands, so the count is right once both have arrived; on an error the old list
			// and rows stay.
			sdk.GetComponent<ChallengeTournamentRequests>().Execute((requests, error) =>
			{
				if (!string.IsNullOrEmpty(error))
				{
					SDK_Manager.Debug(error);
					return;
				}
				challengeRequests = new List<ChallengeRequest>(requests);
				ShowRows(challengeRows, requests, (row, request) => row.Set(request));
				UpdateNotificationsCount();
			});
			sdk.GetComponent<GetFriendRequests>().Execute((success, requests, error) =>
			{
				if (!string.IsNullOrEmpty(error))
				{
					SDK_Manager.Debug(error);
					return;
				}
				friendRequests = new List<FriendRequest>(requests);
				ShowRows(friendRequestRows, requests, (row, request) => row.Init(request, true));
				UpdateNotificationsCount();
			});
		}

		void LoadHistory(int page)
		{
			// The buttons stay off while a page loads, and also after a failed load.
			nextButton.interactable = false;
			previousButton.interactable = false;
			SDK_Manager.Instance.GetComponent<ChallengeTournamentHistory>().Execute(page, historyRows.Length, (history, next, error) =>
			{
				if (!string.IsNullOrEmpty(error))
				{
					SDK_Manager.Debug(error);
					return;
				}
				// Only a successful reply moves the page, e.g. page 2 with next 3 turns both
				// buttons on, while page 1 with next 0 turns both off.
				currentPage = page;
				nextPage = next;
				ShowRows(historyRows, history, (row, match) => row.Init(match));
				nextButton.interactable = nextPage > 0;
				previousButton.interactable = currentPage > 1;
			});
		}

		// Filling a row shows it
		static void ShowRows<TRow, TItem>(TRow[] rows, TItem[] items, Action<TRow, TItem> fill) where TRow : Component
		{
			// Every row is hidden before it is filled, so with 5 rows and 3 items the last 2 stay
			// hidden; items beyond the rows are not shown.
			for (int i = 0; i < rows.Length; i++)
			{
				rows[i].gameObject.SetActive(false);
				if (i < items.Length)
				{
					fill(rows[i], items[i]);
				}
			}
		}

		public void NextPage()
		{
			if (nextPage > 0)
			{
				LoadHistory(nextPage);
			}
		}

		public void PreviousPage()
		{
			if (currentPage > 1)
			{
				LoadHistory(currentPage - 1);
			}
		}

		public void RemoveChallengeRequest(ChallengeRequestButton row)
		{
			// Matching by id removes every entry with that id.
			challengeRequests.RemoveAll(request => request.id == row.challengeRequest.id);
			row.gameObject.SetActive(false);
			UpdateNotificationsCount();
		}

		public void RemoveFriendRequest(FriendRequestButton row)
		{
			friendRequests.RemoveAll(request => request.member_id == row.request.member_id);
			row.gameObject.SetActive(false);
			UpdateNotificationsCount();
		}

		/// <summary>
		/// Pending items: challenges waiting for the member's answer and incoming friend requests.
		/// </summary>
		public void UpdateNotificationsCount()
		{
			// E.g. 2 friend requests plus 3 challenges, one with status 1 addressed to this
			// member, gives 3; competitorMid is compared as text.
			int count = friendRequests.Count;
			string me = SDK_Manager.Instance.memberID.ToString();
			foreach (ChallengeRequest request in challengeRequests)
			{
				if (request.status == 1 && request.competitorMid == me)
				{
					count++;
				}
			}
			countText.text = count.ToString();
			// The badge is hidden at 0.
			countText.gameObject.SetActive(count > 0);
		}
	}
}
