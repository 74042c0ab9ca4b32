/*
 * Popup that shows one finished match from history: placement sprites, a prize or practice label,
 * reward points, scores, and the competitor's avatar and flag, plus friend request and rematch
 * actions. Initialize must run before other code reads the static Instance. Show stores the
 * history entry so that later button handlers can reach the competitor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolneVo
{
	public class DetailedMatchResult : MonoBehaviour
	{
		public static DetailedMatchResult Instance;

		public Image place;
		public Image playerPlace;
		public Image competitorPlace;
		public Text cash;
		public Text rewardPoints;
		public Text playerName;
		public Text competitorName;
		public Text playerScore;
		public Text competitorScore;
		public Image playerPic;
		public Image competitorPic;
		public Image playerFlag;
		public Image competitorFlag;
		public GameObject sendFriendRequestBtn;
		public GameObject friendRequestSent;
		public GameObject rematchBtn;
		public GameObject closeButton;

		public Sprite firstPlaceSprite;
		public Sprite secondPlaceSprite;

		/// <summary>
		/// History entry from the last Show; SendFriendRequest and Rematch read the competitor from
		/// it.
		/// </summary>
		History match;

		public void Initialize()
		{
			Instance = this;
		}

		public void Show(History history)
		{
			gameObject.SetActive(true);
			match = history;

			SDK_Manager.Instance.GetPic(history.competitor.avatar_image, (sprite) =>
			{
				competitorPic.sprite = sprite;
				Resources.UnloadUnusedAssets();
			});
			SDK_Manager.Instance.GetPic(history.competitor.countryFlag, (sprite) =>
			{
				competitorFlag.sprite = sprite;
				Resources.UnloadUnusedAssets();
			});

			// int.Parse throws on a non-numeric prize. A positive prize gives 50 reward points per
			// unit, so "10" gives 500; zero or less shows 1.
			int prize = int.Parse(history.prize);
			if (prize > 0)
				rewardPoints.text = "Reward Points: " + (prize * 50);
			else rewardPoints.text = "Reward Points: 1";
			competitorName.text = history.competitor.name;

			// Non-score games hide the score texts instead of filling them.
			if (SDK_Manager.Instance.settings.nonScoreGame)
			{
				playerScore.gameObject.SetActive(false);
				competitorScore.gameObject.SetActive(false);
			}
			else
			{
				playerScore.text = history.score;
				competitorScore.text = history.competitor.score;
			}

			// A win hides rematch and centres the close button at x 0. A loss shows rematch and
			// mirrors its x for close, so rematch at 120 puts close at -120.
			if (history.won > 0)
			{
				rematchBtn.SetActive(false);
				Vector3 fromPos = closeButton.transform.localPosition;
				fromPos.x = 0;
				closeButton.transform.localPosition = fromPos;
				place.sprite = firstPlaceSprite;
				playerPlace.sprite = firstPlaceSprite;
				competitorPlace.sprite = secondPlaceSprite;
				if (prize > 0)
					cash.text = "Won: $" + history.prize;
				else cash.text = "Practice Won";
			}
			else
			{
				rematchBtn.SetActive(true);
				Vector3 fromPos = closeButton.transform.localPosition;
				fromPos.x = -rematchBtn.transform.localPosition.x;
				closeButton.transform.localPosition = fromPos;
				place.sprite = secondPlaceSprite;
				playerPlace.sprite = secondPlaceSprite;
				competitorPlace.sprite = firstPlaceSprite;
				if (prize > 0)
					cash.text = "$" + history.prize;
				else cash.text = "Practice";
			}
			// The send button shows only for a non-friend with friendRequestSent 0, and the sent
			// marker only when it is 1; any other value hides both.
			sendFriendRequestBtn.SetActive(int.Parse(history.competitor.isFriend) == 0 && history.competitor.friendRequestSent == 0);
			friendRequestSent.SetActive(int.Parse(history.competitor.isFriend) == 0 && history.competitor.friendRequestSent == 1);
		}

		public void SendFriendRequest()
		{
			SDK_Manager.Instance.GetComponent<SendFriendRequest>().Execute(match.competitor.mid, (bool success, string error) =>
			{
				if (!string.IsNullOrEmpty(error))
				{
					Alerts.GenericMessage(error);
					return;
				}
				string name = match.competitor.name;
				// Names over 30 characters are shortened to 20 in the message.
				if (name.Length > 30) name = name.Substring(0, 20);
				if (success)
				{
					Alerts.GenericMessage("Friend Request sent to " + name);
					sendFriendRequestBtn.SetActive(false);
					friendRequestSent.SetActive(true);
				}
				else
				{
					Alerts.GenericMessage("Friend Request was NOT sent to " + name);
				}
			});
		}

		public void Rematch()
		{
			if (SDK_Manager.Instance.settings.featureBlocking.blockOfflineChallenge)
			{
				Alerts.GenericMessage("This game doesn't support Offline Challenges");
				return;
			}
			FriendsMenu.Instance.ChallengeOfflineFriend(match.competitor.mid, match.competitor.name);
		}

		public void Close()
		{
			gameObject.SetActive(false);
		}
	}
}
