/*
 * Row for one pending friend request. Init fills in the name and avatar, and the two-argument form
 * also switches between incoming and outgoing controls. Accept, Decline and Cancel remove and hide
 * the row before the server call, so the row disappears even if the call then reports an error.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolneVo
{
	public class FriendRequestButton : MonoBehaviour
	{
		public FriendRequest request;
		public Image avatar;
		public Text playerName;
		public GameObject[] incoming;
		public GameObject[] outgoing;

		public void Init(FriendRequest req)
		{
			gameObject.SetActive(true);
			request = req;
			SDK_Manager.Instance.GetPic(req.avatar_image, (sprite) =>
			{
				avatar.sprite = sprite;
				Resources.UnloadUnusedAssets();
			}
			);
			playerName.text = req.name;
		}

		public void Init(FriendRequest req, bool incoming)
		{
			gameObject.SetActive(true);
			request = req;
			SDK_Manager.Instance.GetPic(req.avatar_image, (sprite) =>
			{
				avatar.sprite = sprite;
				Resources.UnloadUnusedAssets();
			}
			);
			playerName.text = req.name;
			// this.incoming is the array of controls, while the bare incoming is the parameter
			// flag.
			foreach (var item in this.incoming)
			{
				item.SetActive(incoming);
			}
			foreach (var item in outgoing)
			{
				item.SetActive(!incoming);
			}
		}

		public void Accept()
		{
			NotificationsMenu_CD.Instance.RemoveFriendRequest(this);
			gameObject.SetActive(false);
			SDK_Manager.Instance.GetComponent<AcceptFriendRequest>().Execute(request.member_id, (bool success, string error) =>
			{
				// Any error text is shown as an alert and ends the callback.
				if (!string.IsNullOrEmpty(error))
				{
					Alerts.GenericMessage(error);
					return;
				}
				string name = request.name;
				// Names over 30 characters are shortened to 20 in the message.
				if (name.Length > 30) name = name.Substring(0, 20);
				Alerts.GenericMessage(name + " is now your friend");
			});
		}

		public void Decline()
		{
			NotificationsMenu_CD.Instance.RemoveFriendRequest(this);
			gameObject.SetActive(false);
			SDK_Manager.Instance.GetComponent<DeclineFriendRequest>().Execute(request.member_id, (bool success, string error) =>
			{
				if (!string.IsNullOrEmpty(error))
				{
					Alerts.GenericMessage(error);
					return;
				}
				string name = request.name;
				if (name.Length > 30) name = name.Substring(0, 20);
				Alerts.GenericMessage(name + " Friend Request declined");
			});
		}

		public void Cancel()
		{
			NotificationsMenu_CD.Instance.RemoveFriendRequest(this);
			gameObject.SetActive(false);
			SDK_Manager.Instance.GetComponent<DeleteSentFriendRequest>().Execute(request.member_id, (bool success, string error) =>
			{
				if (!string.IsNullOrEmpty(error))
				{
					Alerts.GenericMessage(error);
					return;
				}
				string name = request.name;
				if (name.Length > 30) name = name.Substring(0, 20);
				Alerts.GenericMessage(name + " Friend Request Canceled");
			});
		}
	}
}
