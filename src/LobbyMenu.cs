/*
 * Shows which of the player's friends are in the multiplayer room "The Lobby", refreshing every
 * refreshRate seconds while enabled. In championship mode the room's users come from
 * MultiplayerManager as Friend objects; otherwise the room's user IDs go through FilterFriendsIds
 * and its reply supplies the friends. Both paths keep a row that already shows a friend still
 * present, hide rows for friends who left, and put new arrivals into the freed rows. The
 * refreshing flag prevents overlapping refreshes, and ChangePage steps through friendsInLobby one
 * pool-sized page at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace SolneVo
{
	public class LobbyMenu : Menu
	{
        /// <summary>
        /// Assigned in Initialize; stays null until that has run.
        /// </summary>
        public static LobbyMenu Instance;        
        public RectTransform grid;
        [SerializeField]
        private Button nextButton;
        [SerializeField]
        private Button previousButton;
        /// <summary>
        /// Row pool; its length is the page size ChangePage uses.
        /// </summary>
        [SerializeField]
        private FriendScript[] friends;
        /// <summary>
        /// Seconds between automatic refreshes.
        /// </summary>
        [SerializeField]
        private float refreshRate;
        [SerializeField]
        private Text noOnlineFriendsFound;
        [SerializeField]
        private GameObject helpPopUp;
        /// <summary>
        /// Friends found by the latest successful refresh; paging reads from it.
        /// </summary>
        private List<Friend> friendsInLobby;
        private int pageIndex;
        private int totalPages;
        /// <summary>
        /// Countdown to the next refresh; OnEnable sets it to refreshRate, so the first timed
        /// refresh follows the immediate one by a full period.
        /// </summary>
        private float timer;
        /// <summary>
        /// True while a refresh runs; on the FilterFriendsIds path it stays set until the
        /// asynchronous reply arrives.
        /// </summary>
        private bool refreshing;        

        /// <summary>
        /// Working lists for one refresh: rows not matched to a present friend, and present friends
        /// not yet on a row.
        /// </summary>
        List<FriendScript> friendScripts;
        List<Friend> newFriends;
        List<string> users;
        private string[] userIDs;

        public void Initialize()
        {
            Instance = this;
            friendsInLobby = new List<Friend>();
        }

        /// <summary>
        /// Hides all rows and refreshes at once; Refresh calls this to rebuild the lobby view.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            for (int i = 0; i < friends.Length; i++)
            {
                friends[i].gameObject.SetActive(false);
            }
            timer = refreshRate;
            refreshing = false;
            noOnlineFriendsFound.gameObject.SetActive(false);
            helpPopUp.SetActive(false);
            RefreshFriendsList();
        }

        /// <summary>
        /// When the countdown runs out during a refresh it checks again after 1 second instead of a
        /// full period, e.g. with refreshRate 10 and a slow reply it retries at about 11, 12 and so
        /// on until refreshing clears.
        /// </summary>
        void Update()
        {
            timer -= Time.deltaTime;
            if (timer < 0)
            {
                if (!refreshing)
                {
                    timer = refreshRate;
                    RefreshFriendsList();
                }
                else
                {
                    timer = 1;
                }
            }
        }

        public void OnBackButton()
        {
            MenuManager.Instance.SwitchTo(MenuManager.Instance.main);
        }

        public void Refresh()
        {
            OnEnable();
        }

        /// <summary>
        /// Disconnects from SmartFox through MultiplayerManager and hides all rows, then clears
        /// refreshing and restarts the countdown so the next timed refresh can run.
        /// </summary>
        public void ExtremeRefresh()
        {
            MultiplayerManager.Instance.DisconnectSmartFox(true);
            for (int i = 0; i < friends.Length; i++)
            {
                friends[i].gameObject.SetActive(false);
            }
            timer = refreshRate;
            refreshing = false;
        }

        /// <summary>
        /// Ignored while another refresh is running.
        /// </summary>
        public void RefreshFriendsList()
        {
            if (!refreshing)
            {
                refreshing = true;
                if (SDK_Manager.Instance.championshipMode)
                {
                    // Championship mode gets Friend objects directly, so no server filtering is
                    // needed and this branch finishes before returning.
                    friendsInLobby = MultiplayerManager.Instance.GetUsersInRoomChampionMode("The Lobby");
                    if (friendsInLobby != null && friendsInLobby.Count > 0)
                    {
                        pageIndex = 0;
                        // Start with every row and every lobby friend unmatched, then remove pairs
                        // that already match by member_id.
                        friendScripts = new List<FriendScript>(friends);
                        newFriends = new List<Friend>(friendsInLobby);
                        foreach (FriendScript f in friends)
                        {
                            var foundFriend = false;
                            for (var j = 0; j < friendsInLobby.Count && !foundFriend; j++)
                            {
                                // A row is kept only if it already holds a friend whose member_id
                                // is in the lobby. With rows showing A and B and lobby A and C,
                                // row A stays, row B is hidden, and C is later placed in row B as
                                // the first unmatched row.
                                if (f.friend != null && friendsInLobby[j].member_id.Equals(f.friend.member_id))
                                {
                                    foundFriend = true;
                                    friendScripts.Remove(f);
                                    newFriends.Remove(friendsInLobby[j]);
                                    f.gameObject.SetActive(true);
                                }
                            }
                            if (!foundFriend)
                            {
                                f.gameObject.SetActive(false);
                            }
                        }
                        if (friendsInLobby.Count == 0)
                        {
                            noOnlineFriendsFound.gameObject.SetActive(true);
                        }
                        else
                        {
                            noOnlineFriendsFound.gameObject.SetActive(false);
                        }

                        if (friendScripts.Count > 0)
                        {
                            // Stops at the shorter list, so friends beyond the free rows get no
                            // row.
                            for (int t = 0; t < newFriends.Count && t < friendScripts.Count; t++)
                            {
                                if (!friendScripts[t].gameObject.activeSelf)
                                {
                                    friendScripts[t].Init(newFriends[t], false);
                                }
                            }
                        }
                        CheckButtonsVisibilty();
                    }
                    else
                    {
                        // No users: hide every row and clear the list so paging has nothing to
                        // show.
                        for (int i = 0; i < friends.Length; i++)
                        {
                            friends[i].gameObject.SetActive(false);
                        }
                        friendsInLobby = new List<Friend>();
                        noOnlineFriendsFound.gameObject.SetActive(true);
                        CheckButtonsVisibilty();
                    }
                    refreshing = false;
                }
                else
                {
                    // Outside championship mode the room yields plain user IDs, which
                    // FilterFriendsIds narrows to the player's friends.
                    users = MultiplayerManager.Instance.GetUsersInRoom("The Lobby");
                    if (users != null && users.Count > 0)
                    {
                        userIDs = users.ToArray();
                        SDK_Manager.Instance.GetComponent<FilterFriendsIds>().Execute(userIDs,
                        req =>
                        {
                            // A request error or an error inside the result is only logged;
                            // friendsInLobby and the rows keep their previous state.
                            if (!string.IsNullOrEmpty(req.error))
                            {
                                SDK_Manager.Debug(req.error);
                            }
                            else if (!string.IsNullOrEmpty(req.result.error))
                            {
                                SDK_Manager.Debug(req.result.error);
                            }
                            else
                            {
                                pageIndex = 0;
                                friendsInLobby = new List<Friend>(req.result.friends);
                                friendScripts = new List<FriendScript>(friends);
                                newFriends = new List<Friend>(friendsInLobby);
                                foreach (FriendScript f in friends)
                                {
                                    var foundFriend = false;
                                    for (var i = 0; i < friendsInLobby.Count && !foundFriend; i++)
                                    {
                                        if (f.friend != null && friendsInLobby[i].member_id.Equals(f.friend.member_id))
                                        {
                                            foundFriend = true;
                                            friendScripts.Remove(f);
                                            newFriends.Remove(friendsInLobby[i]);
                                            f.gameObject.SetActive(true);
                                        }
                                    }
                                    if (!foundFriend)
                                    {
                                        f.gameObject.SetActive(false);
                                    }
                                }

                                if (friendsInLobby.Count == 0)
                                {
                                    noOnlineFriendsFound.gameObject.SetActive(true);
                                }
                                else
                                {
                                    noOnlineFriendsFound.gameObject.SetActive(false);
                                }

                                if (friendScripts.Count > 0)
                                {
                                    for (int i = 0; i < newFriends.Count && i < friendScripts.Count; i++)
                                    {
                                        if (!friendScripts[i].gameObject.activeSelf)
                                        {
                                            friendScripts[i].Init(newFriends[i], false);
                                        }
                                    }
                                }
                                CheckButtonsVisibilty();
                            }
                            // Cleared on success and on both error paths, so the next timed
                            // refresh can proceed.
                            refreshing = false;
                        }
                        );
                    }
                    else
                    {
                        // An empty room hides every slot and empties friendsInLobby.
                        for (int i = 0; i < friends.Length; i++)
                        {
                            friends[i].gameObject.SetActive(false);
                        }
                        friendsInLobby = new List<Friend>();
                        noOnlineFriendsFound.gameObject.SetActive(true);
                        CheckButtonsVisibilty();
                        refreshing = false;
                    }
                }
            }
        }        

        /// <summary>
        /// Moves one page, clamps to the valid range and redraws rows from friendsInLobby. With 10
        /// friends and 4 rows totalPages is 3; page index 2 starts at item 8 and fills 2 rows.
        /// </summary>
        public void ChangePage(bool increase)
        {
            if (increase)
                pageIndex++;
            else
                pageIndex--;
            totalPages = (int)Mathf.Ceil((float)friendsInLobby.Count / (float)friends.Length);
            pageIndex = Mathf.Clamp(pageIndex, 0, totalPages - 1);


            for (int i = 0; i < friends.Length; i++)
            {
                friends[i].gameObject.SetActive(false);
            }

            int startIndex = pageIndex * friends.Length;

            int count = Mathf.Clamp(friendsInLobby.Count - startIndex, 0, friends.Length);

            for (int i = 0; i < count; i++)
            {
                friends[i].Init(friendsInLobby[startIndex + i], false);
            }

            CheckButtonsVisibilty();
        }

        /// <summary>
        /// Recomputes totalPages and clamps pageIndex into range. With no friends both buttons are
        /// disabled and pageIndex returns to 0; with one page both are disabled, because index 0 is
        /// both first and last.
        /// </summary>
        private void CheckButtonsVisibilty()
        {
            totalPages = (int)Mathf.Ceil((float)friendsInLobby.Count / (float)friends.Length);
            if (totalPages == 0)
            {
                previousButton.interactable = false;
                nextButton.interactable = false;
                pageIndex = 0;
            }
            else
            {
                pageIndex = Mathf.Clamp(pageIndex, 0, totalPages - 1);
                if (pageIndex == 0)
                {
                    previousButton.interactable = false;
                }
                else
                {
                    previousButton.interactable = true;
                }
                if (pageIndex == totalPages - 1)
                {
                    nextButton.interactable = false;
                }
                else
                {
                    nextButton.interactable = true;
                }
            }
        }
        
        /// <summary>
        /// Records the chosen friend on Alerts as a new challenge rather than a change to an
        /// existing one. In MENA the prize panel opens; other regions call SelectOnlinePrize(0)
        /// directly.
        /// </summary>
        public void ChallengeFriend(string friendMid, string friendName)
        {
            Alerts.Instance.modifyingOnlineChallenge = false;
            Alerts.Instance.selectedOnlineFriendMid = friendMid;
            Alerts.Instance.selectedOnlineFriendName = friendName;
            if (SDK_Manager.Instance.region == SDK_Manager.Regions.MENA)
                Alerts.Instance.selectPrize.SetActive(true);
            else
                Alerts.Instance.SelectOnlinePrize(0);
        }

        public void Help()
        {
            helpPopUp.SetActive(true);
        }
    }
}
