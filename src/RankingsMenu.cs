/*
 * Leaderboard screen with a friends tab and a global tab. Each tab change hides every row and asks
 * the matching tournament component for as many entries as there are rows. GotRankings then fills
 * those rows and the separate row for the viewing player. A response is used only if its tab is
 * still selected, so a late answer for the other tab is dropped.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolneVo
{
    public class RankingsMenu : Menu
    {
        RankingsSubMenu subMenu;
        public PlayerRankPrefab[] prefabs;
        public PlayerRankPrefab player;

        public Sprite[] sprites;
        public PlayerRank[] ranks;

        enum RankingsSubMenu { Friends, Global }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Opening the screen always starts on the friends tab.
            subMenu = RankingsSubMenu.Friends;
            for (int i = 0; i < prefabs.Length; i++)
            {
                prefabs[i].gameObject.SetActive(false);
            }
            SDK_Manager.Instance.GetComponent<ChallengeTournamentTopWinnerFriends>().Execute(prefabs.Length, (r, e) => { if (subMenu == RankingsSubMenu.Friends) GotRankings(r, e); });
        }


        void GotRankings(PlayerRank[] _ranks, string error)
        {
            if (!string.IsNullOrEmpty(error))
            {
                SDK_Manager.Debug(error);
            }
            else
            {
                ranks = _ranks;
                bool foundSelf = false;

                // Fills at most as many rows as exist. Rows past the returned count stay hidden
                // from the reset before the request, and an error leaves every row hidden.
                for (int i = 0; i < ranks.Length && i < prefabs.Length; i++)
                {
                    prefabs[i].Init(ranks[i], prefabs.Length, sprites);
                }
                // Searches the whole result, not just the shown rows; if several entries are
                // marked as the player, the last one wins.
                for (int i = 0; i < ranks.Length; i++)
                {
                    if (ranks[i].me > 0)
                    {
                        player.Init(ranks[i], prefabs.Length, sprites);
                        foundSelf = true;
                    }
                }
                if (!foundSelf)
                {
                    player.PlayerNotRanked();
                }
            }
        }

        public void OpenSubMenu(GameObject subMenuToOpen)
        {
            // Does nothing for a toggle that is off, and names other than "Friends" and "Global"
            // are ignored.
            if (subMenuToOpen.GetComponent<Toggle>().isOn)
            {
                switch (subMenuToOpen.name)
                {
                    case "Friends":
                        subMenu = RankingsSubMenu.Friends;
                        for (int i = 0; i < prefabs.Length; i++)
                        {
                            prefabs[i].gameObject.SetActive(false);
                        }
                        SDK_Manager.Instance.GetComponent<ChallengeTournamentTopWinnerFriends>().Execute(prefabs.Length, (r, e) => { if (subMenu == RankingsSubMenu.Friends) GotRankings(r, e); });
                        break;
                    case "Global":
                        subMenu = RankingsSubMenu.Global;
                        for (int i = 0; i < prefabs.Length; i++)
                        {
                            prefabs[i].gameObject.SetActive(false);
                        }
                        SDK_Manager.Instance.GetComponent<ChallengeTournamentTopWinners>().Execute(prefabs.Length, (r, e) => { if (subMenu == RankingsSubMenu.Global) GotRankings(r, e); });
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
