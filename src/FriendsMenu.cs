/*
 * Runs a paged friends panel with three tabs: the player's friend list with keyword search, a
 * search for non-friends to add, and incoming or outgoing friend requests. Each page change or
 * search sends an asynchronous request through a component on SDK_Manager. The matching Got...
 * callback fills the fixed pool of FriendScript or FriendRequestButton rows and updates
 * searchStatus. currentPage moves ahead before a request is sent, while shownPage keeps the last
 * page that actually loaded; a failed reply copies shownPage back so the paging buttons match what
 * is on screen. subMenu decides which request NextPage and PreviousPage repeat, and Initialize
 * sets Instance and makes the Requests tab start on incoming requests.
 */
using SolneVo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace SolneVo
{
    public class FriendsMenu : Menu
    {

        /// <summary>
        /// Assigned in Initialize; stays null until that has run.
        /// </summary>
        public static FriendsMenu Instance;

        /// <summary>
        /// Fixed pool of rows. Its length is the page size sent to GetFriends, and result i is
        /// written into friends[i].
        /// </summary>
        [SerializeField]
        private FriendScript[] friends;
        /// <summary>
        /// Row pool for the Requests tab; requests past its length are not shown.
        /// </summary>
        [SerializeField]
        private FriendRequestButton[] requests;

        /// <summary>
        /// Next page number from the last successful reply; 0 or less means there is none, which
        /// disables the next button and makes NextPage do nothing.
        /// </summary>
        [SerializeField]
        private int nextPage;

        /// <summary>
        /// Page most recently requested; NextPage and PreviousPage change it before the reply
        /// arrives, so while a request is pending it can differ from shownPage.
        /// </summary>
        [SerializeField]
        private int currentPage;

        /// <summary>
        /// The page the rows show; a failed page request goes back to it.
        /// </summary>
        private int shownPage;

        [SerializeField]
        private Button nextButton;

        [SerializeField]
        private Button previousButton;

        [SerializeField]
        private Text totalFriends;

        /// <summary>
        /// Label holding the chosen search field; Search matches its text against three fixed
        /// strings, and ChangeSearchKeyFriends sets it from a GameObject's name.
        /// </summary>
        [SerializeField]
        private Text dropMenu;

        /// <summary>
        /// Paging re-reads this field, so editing it between pages changes the query used for the
        /// next page.
        /// </summary>
        [SerializeField]
        private InputField searchKey;
        /// <summary>
        /// Container shared by the List and Add tabs; they differ only in whether listObjects or
        /// addObjects are active.
        /// </summary>
        public GameObject friendsListTab;
        public GameObject requeststab;
        /// <summary>
        /// Active on the List tab and inactive on the Add tab; addObjects is the reverse.
        /// </summary>
        public GameObject[] listObjects;
        public GameObject[] addObjects;
        /// <summary>
        /// One status line reused for loading text and empty-result messages on every tab.
        /// </summary>
        public Text searchStatus;

        /// <summary>
        /// List pages through GetFriends; ListSearch (keyword search among friends) and Add (search
        /// among non-friends) both page through SearchFriends.
        /// </summary>
        private enum FriendsSubMenu
        {
            List,
            ListSearch,
            Add,
            Requests
        }
        private FriendsSubMenu subMenu;

        /// <summary>
        /// Kept from the last Search so paging repeats the same query.
        /// </summary>
        private SearchFriends.By searchBy;
        private SearchFriends.IsFriend searchIn;

        /// <summary>
        /// Latest request results; replaced as a whole on each successful fetch.
        /// </summary>
        private List<FriendRequest> friendRequests;

        private bool incomingFriendRequests; //otherwise its outgoing

        public void Initialize()
        {
            Instance = this;
            friendRequests = new List<FriendRequest>();
            incomingFriendRequests = true;
        }

        /// <summary>
        /// Each opening resets to the List tab on page 1 and fetches the first page; rows are
        /// hidden first so stale entries do not show while the request is pending.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            CloseSubMenus();
            friendsListTab.SetActive(true);
            foreach (GameObject g in addObjects)
            {
                g.SetActive(false);
            }
            foreach (GameObject g in listObjects)
            {
                g.SetActive(true);
            }
            subMenu = FriendsSubMenu.List;
            HideAllFriends();

            // Both set to 1, so a failed first load rolls back to page 1 and keeps the previous
            // button disabled.
            currentPage = shownPage = 1;

            searchStatus.gameObject.SetActive(true);
            searchStatus.text = "Getting Your friends...";

            // Page size equals the pool length, so one page never needs more rows than exist.
            SDK_Manager.Instance.GetComponent<GetFriends>().Execute(
                1,
                friends.Length,
                GotFriends
            );
        }

        /// <summary>
        /// Callback for GetFriends; on success the second argument is the total friend count. Rows
        /// are hidden before filling, so a short page leaves no old entries: with 8 rows and 3
        /// results, only friends[0] to friends[2] get new data and the rest stay hidden.
        /// </summary>
        private void GotFriends(bool success, string _totalFriends, Friend[] friendsFound, int next_friends)
        {
            if (success)
            {
                nextPage = next_friends;
                // Only a successful reply confirms the requested page as the one on screen.
                shownPage = currentPage;
                CheckButtonsVisibility(false);
                HideAllFriends();
                if (friendsFound.Length == 0)
                {
                    searchStatus.gameObject.SetActive(true);
                    searchStatus.text = "You have no friends yet, add friends under the ADD tab";
                }
                else
                {
                    searchStatus.gameObject.SetActive(false);
                }
                for (int i = 0; i < friendsFound.Length; i++)
                {
                    friends[i].Init(friendsFound[i], false);
                }
                // Set only on success, so a failed load keeps the previous total.
                this.totalFriends.text = "" + _totalFriends + " Friends";
            }
            else
            {
                // On a failure _totalFriends holds the error.
                Alerts.GenericMessage(_totalFriends);
                // Undo the early page change: requesting page 3 from shownPage 2 and failing sets
                // currentPage back to 2, and the buttons are computed for page 2.
                currentPage = shownPage;
                CheckButtonsVisibility(false);
            }
        }

        /// <summary>
        /// hideAnyWay disables both buttons while a request is in flight, so another page click
        /// cannot start a second request. Otherwise previous is enabled when currentPage is above
        /// 1, and next when nextPage is positive.
        /// </summary>
        private void CheckButtonsVisibility(bool hideAnyWay)
        {
            if (hideAnyWay)
            {
                nextButton.interactable = false;
                previousButton.interactable = false;
            }
            else
            {
                if (currentPage == 1)
                    previousButton.interactable = false;
                else
                    previousButton.interactable = true;

                if (nextPage > 0)
                {
                    nextButton.interactable = true;
                }
                else
                {
                    nextButton.interactable = false;
                }
            }
        }

        private void HideAllFriends()
        {
            for (int i = 0; i < friends.Length; i++)
            {
                friends[i].gameObject.SetActive(false);
            }
        }
        private void HideAllRequests()
        {
            for (int i = 0; i < requests.Length; i++)
            {
                requests[i].gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Same flow as GotFriends for SearchFriends results, except rows get true as the second
        /// Init argument, no total is shown, and a failure also hides searchStatus so
        /// "Searching..." does not remain.
        /// </summary>
        private void GotFriendSearch(bool success, string error, Friend[] friendsFound, int next_friends)
        {
            if (success)
            {
                nextPage = next_friends;
                shownPage = currentPage;
                CheckButtonsVisibility(false);
                HideAllFriends();
                if (friendsFound.Length == 0)
                {
                    searchStatus.gameObject.SetActive(true);
                    searchStatus.text = "No friends found with this keyword";
                }
                else
                {
                    searchStatus.gameObject.SetActive(false);
                }
                for (int i = 0; i < friendsFound.Length; i++)
                {
                    friends[i].Init(friendsFound[i], true);
                }
            }
            else
            {
                Alerts.GenericMessage(error);
                currentPage = shownPage;
                CheckButtonsVisibility(false);
                searchStatus.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Success is judged by error being null or empty, not by the success flag. The requests
        /// parameter hides the field of the same name, so this.requests is the row pool. Each row's
        /// Init receives the current incomingFriendRequests value.
        /// </summary>
        private void GotFriendRequests(bool success, FriendRequest[] requests, string error)
        {
            if (!string.IsNullOrEmpty(error))
            {
                SDK_Manager.Debug(error);
                Alerts.GenericMessage(error);
            }
            else
            {
                friendRequests = new List<FriendRequest>(requests);

                if (friendRequests.Count == 0)
                {
                    searchStatus.gameObject.SetActive(true);
                    searchStatus.text = "No Requests Found";
                }
                else
                {
                    searchStatus.gameObject.SetActive(false);
                }

                if (friendRequests.Count > 0)
                {
                    // Stops at the shorter length, so requests beyond the pool stay in
                    // friendRequests but are not shown.
                    for (int i = 0; i < this.requests.Length && i < friendRequests.Count; i++)
                    {
                        this.requests[i].Init(friendRequests[i], incomingFriendRequests);
                    }
                }
            }
        }

        private void CloseSubMenus()
        {
            friendsListTab.SetActive(false);
            requeststab.SetActive(false);
        }

        /// <summary>
        /// Wired to the tab toggles. It acts only when the toggle turns on and picks the tab by the
        /// GameObject's name; a name matching no case leaves both tabs closed after CloseSubMenus.
        /// </summary>
        public void OpenSubMenu(GameObject subMenuToOpen)
        {
            if (subMenuToOpen.GetComponent<Toggle>().isOn)
            {
                CloseSubMenus();
                switch (subMenuToOpen.name)
                {
                    case "List":
                        subMenu = FriendsSubMenu.List;
                        friendsListTab.SetActive(true);
                        foreach (GameObject g in addObjects)
                        {
                            g.SetActive(false);
                        }
                        foreach (GameObject g in listObjects)
                        {
                            g.SetActive(true);
                        }
                        HideAllFriends();
                        searchStatus.gameObject.SetActive(true);
                        searchStatus.text = "Getting Your friends...";
                        // The List tab restarts at page 1 each time it is opened.
                        currentPage = shownPage = 1;
                        SDK_Manager.Instance.GetComponent<GetFriends>().Execute(
                            1,
                            friends.Length,
                            GotFriends
                        );
                        break;
                    case "Add":
                        subMenu = FriendsSubMenu.Add;
                        friendsListTab.SetActive(true);
                        foreach (GameObject g in addObjects)
                        {
                            g.SetActive(true);
                        }
                        foreach (GameObject g in listObjects)
                        {
                            g.SetActive(false);
                        }
                        HideAllFriends();
                        searchStatus.gameObject.SetActive(false);
                        break;
                    // Reopens whichever direction was last chosen with the Incoming/Outgoing
                    // toggles.
                    case "Requests":
                        subMenu = FriendsSubMenu.Requests;
                        requeststab.SetActive(true);
                        currentPage = 1;
                        HideAllRequests();
                        searchStatus.gameObject.SetActive(true);
                        if (incomingFriendRequests)
                        {
                            SDK_Manager.Instance.GetComponent<GetFriendRequests>().Execute(GotFriendRequests);
                            searchStatus.text = "Getting Incoming Friend Requests...";
                        }
                        else
                        {
                            SDK_Manager.Instance.GetComponent<GetSentFriendRequests>().Execute(GotFriendRequests);
                            searchStatus.text = "Getting Outgoing Friend Requests...";
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Switches the Requests tab between incoming and outgoing by the toggle's name, hiding old
        /// rows and fetching the chosen list; both directions share GotFriendRequests. Only a
        /// toggle turning on has any effect.
        /// </summary>
        public void ToggleFriendRequest(GameObject toggle)
        {
            if (toggle.GetComponent<Toggle>().isOn)
            {
                switch (toggle.name)
                {
                    case "Incoming":
                        subMenu = FriendsSubMenu.Requests;
                        currentPage = 1;
                        HideAllRequests();
                        SDK_Manager.Instance.GetComponent<GetFriendRequests>().Execute(GotFriendRequests);
                        searchStatus.gameObject.SetActive(true);
                        searchStatus.text = "Getting Incoming Friend Requests...";
                        incomingFriendRequests = true;
                        break;
                    case "Outgoing":
                        subMenu = FriendsSubMenu.Requests;
                        currentPage = 1;
                        HideAllRequests();
                        SDK_Manager.Instance.GetComponent<GetSentFriendRequests>().Execute(GotFriendRequests);
                        searchStatus.gameObject.SetActive(true);
                        searchStatus.text = "Getting Outgoing Friend Requests...";
                        incomingFriendRequests = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Runs only when the last reply reported a next page. ++currentPage moves the page before
        /// the request, e.g. 2 to 3, and a failed reply restores shownPage. Search tabs request 8
        /// results per page with the stored searchBy and searchIn.
        /// </summary>
        public void NextPage()
        {
            if (nextPage > 0)
            {
                // Buttons stay disabled until the callback sets them again.
                CheckButtonsVisibility(true);
                switch (subMenu)
                {
                    case FriendsSubMenu.List:
                        SDK_Manager.Instance.GetComponent<GetFriends>().Execute(
                            ++currentPage,
                            friends.Length,
                            GotFriends
                        );
                        break;
                    case FriendsSubMenu.ListSearch:
                    case FriendsSubMenu.Add:
                        SDK_Manager.Instance.GetComponent<SearchFriends>().Execute(
                            searchKey.text,
                            searchBy,
                            8,
                            ++currentPage,
                            searchIn,
                            GotFriendSearch
                        );
                        break;
                    case FriendsSubMenu.Requests:

                        break;
                }
            }
        }

        /// <summary>
        /// Mirrors NextPage; the currentPage &gt; 1 guard keeps the page from going below 1.
        /// </summary>
        public void PreviousPage()
        {
            if (currentPage > 1)
            {
                CheckButtonsVisibility(true);
                switch (subMenu)
                {
                    case FriendsSubMenu.List:
                        SDK_Manager.Instance.GetComponent<GetFriends>().Execute(
                            --currentPage,
                            friends.Length,
                            GotFriends
                        );
                        break;
                    case FriendsSubMenu.ListSearch:
                    case FriendsSubMenu.Add:
                        SDK_Manager.Instance.GetComponent<SearchFriends>().Execute(
                            searchKey.text,
                            searchBy,
                            8,
                            --currentPage,
                            searchIn,
                            GotFriendSearch
                        );
                        break;
                    case FriendsSubMenu.Requests:

                        break;
                }
            }
        }

        /// <summary>
        /// Stops with a message when settings block offline challenges; otherwise stores the friend
        /// on Alerts for the prize step. In the MENA region the prize panel is shown; elsewhere
        /// SelectOfflinePrize(0) is called directly.
        /// </summary>
        public void ChallengeOfflineFriend(string friendMid, string friendName)
        {
            if (SDK_Manager.Instance.settings.featureBlocking.blockOfflineChallenge)
            {
                Alerts.GenericMessage("This game doesn't support Offline Challenges");
                return;
            }
            Alerts.Instance.selectedOfflineFriendMid = friendMid;
            Alerts.Instance.selectedOfflineFriendName = friendName;
            if (SDK_Manager.Instance.region == SDK_Manager.Regions.MENA)
                Alerts.Instance.selectPrizeOffline.SetActive(true);
            else
                Alerts.Instance.SelectOfflinePrize(0);
        }

        /// <summary>
        /// A search started from List or ListSearch looks among friends, and any other tab searches
        /// non-friends, so a search from Add stays in Add. It resets to page 1, maps the dropMenu
        /// label to a search field and sends the query.
        /// </summary>
        public void Search()
        {
            if (subMenu == FriendsSubMenu.List || subMenu == FriendsSubMenu.ListSearch)
            {
                searchIn = SearchFriends.IsFriend.y;
                subMenu = FriendsSubMenu.ListSearch;
            }
            else
            {
                searchIn = SearchFriends.IsFriend.n;
                subMenu = FriendsSubMenu.Add;
            }

            currentPage = shownPage = 1;
            // A label matching no case leaves searchBy at its previous value.
            switch (dropMenu.text)
            {
                case "PUBLIC DISPLAY NAME":
                    searchBy = SearchFriends.By.name;
                    break;
                case "USERNAME":
                    searchBy = SearchFriends.By.username;
                    break;
                case "EMAIL":
                    searchBy = SearchFriends.By.email;
                    break;
            }
            searchStatus.gameObject.SetActive(true);
            searchStatus.text = "Searching...";

            SDK_Manager.Instance.GetComponent<SearchFriends>().Execute(
                searchKey.text,
                searchBy,
                8,
                currentPage,
                searchIn,
                GotFriendSearch
            );
            // Old rows are hidden while the search runs; GotFriendSearch fills them.
            HideAllFriends();
        }

        /// <summary>
        /// Search only recognises the three exact names shown there.
        /// </summary>
        public void ChangeSearchKeyFriends(GameObject newKey)
        {
            dropMenu.text = newKey.name;
        }
    }
}
