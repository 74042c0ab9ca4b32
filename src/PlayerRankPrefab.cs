/*
 * Fills one leaderboard row from a PlayerRank: avatar, name, region-dependent winnings, rank
 * sprite or ordinal text, a marker for the viewing player, a challenge button for others, and an
 * online indicator. PlayerNotRanked instead fills the row from the member's own details when they
 * have no rank. OfflineChallenge sends an offline challenge to the row's player unless the feature
 * is blocked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolneVo
{
    public class PlayerRankPrefab : MonoBehaviour
    {
        public PlayerRank playerRank;
        public Image avatar;
        public Text nameText, winnings;
        public GameObject you;
        public Text rankText;
        public Image rankImage;
        public GameObject onlineStatus, challengeButton;

        public void Init(PlayerRank rank, int maxPrefabs, Sprite[] ranksSprite)
        {
            playerRank = rank;
            gameObject.SetActive(true);
            // The avatar loads asynchronously; the callback sets the sprite later and then asks
            // Unity to unload unused assets.
            SDK_Manager.Instance.GetPic(playerRank.avatar_image, (sprite) => {
                avatar.sprite = sprite;
                Resources.UnloadUnusedAssets();
            });
            nameText.text = playerRank.name;

            // Winnings are shown only in the MENA region, and left blank otherwise.
            if (SDK_Manager.Instance.region == SDK_Manager.Regions.MENA)
                winnings.text = "$" + playerRank.winnings;
            else
                winnings.text = string.Empty;

            you.SetActive(playerRank.me > 0);

            // Ranks map to sprites by position, so rank 1 uses the first sprite. Ranks past the
            // sprite count keep whatever sprite the image already had.
            if (playerRank.rank <= ranksSprite.Length)
                rankImage.sprite = ranksSprite[playerRank.rank - 1];

            if (challengeButton)
                challengeButton.SetActive(playerRank.me == 0);

            // Rows without rankText skip this. Only the player's own row, when ranked beyond the
            // listed rows, swaps the sprite for ordinal text; for example, rank 14 with 10 rows
            // shows "14th".
            if (rankText)
                if (playerRank.rank > maxPrefabs && playerRank.me > 0)
                {
                    rankImage.gameObject.SetActive(false);
                    rankText.gameObject.SetActive(true);
                    rankText.text = AddOrdinal(playerRank.rank);
                }
                else
                {
                    rankImage.gameObject.SetActive(true);
                    rankText.gameObject.SetActive(false);
                }
            onlineStatus.SetActive(MultiplayerManager.Instance.IsOnline(playerRank.mid));
        }

        public void PlayerNotRanked()
        {
            gameObject.SetActive(true);
            SDK_Manager.Instance.GetPic(SDK_Manager.Instance.avatarUrl, (sprite) => {
                avatar.sprite = sprite;
                Resources.UnloadUnusedAssets();
            });
            nameText.text = SDK_Manager.Instance.memberName;
            you.SetActive(true);
            rankText.gameObject.SetActive(false);
            rankImage.gameObject.SetActive(false);
            winnings.text = "Not Ranked Yet";
        }

        string AddOrdinal(int num)
        {
            string str = string.Empty;

            // Anything above 100 shows "100+". Otherwise 11 to 13 take "th", and the last digit
            // picks the rest: 1 gives "1st", 22 gives "22nd", 100 gives "100th".
            if (num > 100)
            {
                return "100+";
            }

            switch (num % 100)
            {
                case 11:
                case 12:
                case 13:
                    str += num + "th";
                    break;
            }

            if (str.Equals(string.Empty))
            { 
                switch (num % 10)
                {
                    case 1:
                        str += num + "st";
                        break;
                    case 2:
                        str += num + "nd";
                        break;
                    case 3:
                        str += num + "rd";
                        break;
                    default:
                        str += num + "th";
                        break;
                }
            }

            return str;
        }

        public void OfflineChallenge()
		{
            if (SDK_Manager.Instance.settings.featureBlocking.blockOfflineChallenge)
            {
                Alerts.GenericMessage("This game doesn't support Offline Challenges");
            }
            else
            {
                // Passes the displayed name, which Init set to the ranked player's name.
                FriendsMenu.Instance.ChallengeOfflineFriend(playerRank.mid, nameText.text);
            }
        }
    }
}
