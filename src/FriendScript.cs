/*
 * List entry for a friend or a search result. Init stores the Friend and shows the name, the
 * avatar and, where an online indicator exists, the online state. The stored friend is cleared on
 * disable. The buttons start challenges through LobbyMenu or FriendsMenu unless that feature is
 * blocked in settings, or they send a friend request.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolneVo
{
	public class FriendScript : MonoBehaviour
	{
		[SerializeField]
		private Image image;
		[SerializeField]
		private Text nameText;
		[SerializeField]
		private GameObject onlineStatus;

		public GameObject sendFriendRequestBtn;
		public GameObject challengeButton;

		internal Friend friend;

		void OnDisable()
		{
			// A disabled entry keeps no Friend until Init runs again.
			friend = null;
		}

		public void Init(Friend friend, bool searchResult)
		{
			this.friend = friend;
			gameObject.SetActive(true);
			nameText.text = friend.name;
			if (onlineStatus)
			{
				onlineStatus.SetActive(MultiplayerManager.Instance.IsOnline(friend.member_id));
			}
			SDK_Manager.Instance.GetPic(friend.avatar_image, (sprite) =>
			{
				image.sprite = sprite;
				Resources.UnloadUnusedAssets();
			}
			);
			// Friend-list entries always offer a challenge. Search results offer a challenge only
			// when is_friend is "1" and a request only when it is "0", so any other value hides
			// both.
			if (sendFriendRequestBtn)
			{
				if (!searchResult)
				{
					challengeButton.SetActive(true);
					sendFriendRequestBtn.SetActive(false);
				}
				else
				{
					challengeButton.SetActive(friend.is_friend == "1");
					sendFriendRequestBtn.SetActive(friend.is_friend == "0");
				}
			}
		}

		public void Challenge()
		{
			if (SDK_Manager.Instance.settings.featureBlocking.blockOnlineChallenge)
			{
				Alerts.GenericMessage("This game doesn't support Real Time Challenge");
				return;
			}
			// Passes the displayed name text, not friend.name.
			LobbyMenu.Instance.ChallengeFriend(friend.member_id, nameText.text);
		}

		public void OfflineChallenge()
		{
			if (SDK_Manager.Instance.settings.featureBlocking.blockOfflineChallenge)
			{
				Alerts.GenericMessage("This game doesn't support Offline Challenges");
				return;
			}
			FriendsMenu.Instance.ChallengeOfflineFriend(friend.member_id, nameText.text);
		}

		public void SendFriendRequest()
		{
			// The friend is captured in a local because OnDisable can null the field before the
			// callback runs.
			Friend friend = this.friend;
			SDK_Manager.Instance.GetComponent<SendFriendRequest>().Execute(friend.member_id, (bool success, string error) =>
			{
				if (!string.IsNullOrEmpty(error))
				{
					Alerts.GenericMessage(error);
					return;
				}
				string name = friend.name;
				// Names over 30 characters are shortened to 20 in the message.
				if (name.Length > 30) name = name.Substring(0, 20);
				if (success)
				{
					Alerts.GenericMessage("Friend Request sent to " + name);
					sendFriendRequestBtn.SetActive(false);
				}
				else
				{
					Alerts.GenericMessage("Friend Request was NOT sent to " + name);
				}
			});
		}
	}
}
