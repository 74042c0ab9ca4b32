/*
 * Fills one row of the notifications list for an offline challenge request and handles the row's
 * buttons. Set picks the prize art and the fee and reward text from the prize code. It then shows
 * the other party's name and avatar, depending on whether the local member is the challenged side,
 * and enables buttons from the status code. Each action passes the request to the multiplayer
 * layer or the reject service, then removes this row from the notifications menu.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace SolneVo
{
	public class ChallengeRequestButton : MonoBehaviour
	{
		public ChallengeRequest challengeRequest;
		public Image avatar;
		public Text challengeFrom;
		public Text playerName;
		public Text fee;
		public Text rewardPoints;
		public Image prize;
		public Image feeImage;

		public GameObject acceptBtn;
		public GameObject refuseBtn;
		public GameObject cancelBtn;
		public GameObject playBtn;
		public GameObject challengeRejected;

		public void Set(ChallengeRequest req)
		{
			challengeRequest = req;
			gameObject.SetActive(true);
			// Status 3 means rejected, and the same status hides every action button below.
			challengeRejected.SetActive(req.status == 3);
			// Each paid prize code scales a fee of 60 and a reward of 50, so "5" gives Fee 300 and
			// RP 250. Any other code, null included, falls to the practice entry, which is paid
			// with an energy point.
			switch (req.prize)
			{
				case "1": prize.sprite = NotificationsMenu_CD.Instance.prize1; feeImage.sprite = NotificationsMenu_CD.Instance.token; fee.text = "Fee: 60"; rewardPoints.text = "RP: 50"; break;
				case "5": prize.sprite = NotificationsMenu_CD.Instance.prize5; feeImage.sprite = NotificationsMenu_CD.Instance.token; fee.text = "Fee: 300"; rewardPoints.text = "RP: 250"; break;
				case "10": prize.sprite = NotificationsMenu_CD.Instance.prize10; feeImage.sprite = NotificationsMenu_CD.Instance.token; fee.text = "Fee: 600"; rewardPoints.text = "RP: 500"; break;
				case "20": prize.sprite = NotificationsMenu_CD.Instance.prize20; feeImage.sprite = NotificationsMenu_CD.Instance.token; fee.text = "Fee: 1200"; rewardPoints.text = "RP: 1000"; break;
				default: prize.sprite = NotificationsMenu_CD.Instance.prizePractice; feeImage.sprite = NotificationsMenu_CD.Instance.energyPoint; fee.text = "Fee: 1"; rewardPoints.text = "RP: 1"; break;
			}
			// When competitorMid equals the local member ID, the local member was challenged. The
			// row then shows the challenger and, while pending, offers accept or refuse.
			if (req.competitorMid.Equals(SDK_Manager.Instance.memberID.ToString()))
			{
				string Shortname = req.username;
				// Names longer than 30 characters are cut to 30.
				if (Shortname.Length > 30) Shortname = Shortname.Substring(0, 30);
				playerName.text = Shortname;
				SDK_Manager.Instance.GetPic(challengeRequest.avatarImage, (sprite) =>
				{
					avatar.sprite = sprite;
					Resources.UnloadUnusedAssets();
				}
				);
				challengeFrom.text = "Match Request from";
				switch (req.status)
				{
					case 1: { acceptBtn.SetActive(true); refuseBtn.SetActive(true); cancelBtn.SetActive(false); playBtn.SetActive(false); }; break;
					// An accepted challenge can be played until a winner is recorded; a non-empty
					// winnerUsername hides Play.
					case 2: { acceptBtn.SetActive(false); refuseBtn.SetActive(false); cancelBtn.SetActive(false); playBtn.SetActive(true); if (!string.IsNullOrEmpty(req.winnerUsername)) playBtn.SetActive(false); }; break;
					case 3: { acceptBtn.SetActive(false); refuseBtn.SetActive(false); cancelBtn.SetActive(false); playBtn.SetActive(false); }; break;
				}
			}
			else
			{
				// Otherwise the local member sent the challenge, so the competitor is shown and a
				// pending request can only be cancelled.
				string Shortname = req.competitorUsername; if (Shortname.Length > 30) Shortname = Shortname.Substring(0, 30);
				playerName.text = Shortname;
				SDK_Manager.Instance.GetPic(challengeRequest.competitorAvatarImage, (sprite) =>
				{
					avatar.sprite = sprite;
					Resources.UnloadUnusedAssets();
				}
				);
				challengeFrom.text = "Match Request to";
				switch (req.status)
				{
					case 1: { acceptBtn.SetActive(false); refuseBtn.SetActive(false); cancelBtn.SetActive(true); playBtn.SetActive(false); }; break;
					case 2: { acceptBtn.SetActive(false); refuseBtn.SetActive(false); cancelBtn.SetActive(false); playBtn.SetActive(true); if (!string.IsNullOrEmpty(req.winnerUsername)) playBtn.SetActive(false); }; break;
					case 3: { acceptBtn.SetActive(false); refuseBtn.SetActive(false); cancelBtn.SetActive(false); playBtn.SetActive(false); }; break;
				}
			}
		}

		public void AcceptChallenge()
		{
			// Accepting passes true as the second argument, while PlayChallenge passes false for a
			// challenge that was already accepted.
			MultiplayerManager.Instance.PlayOfflineChallenge(challengeRequest, true);
			NotificationsMenu_CD.Instance.RemoveChallengeRequest(this);
		}

		public void PlayChallenge()
		{
			MultiplayerManager.Instance.PlayOfflineChallenge(challengeRequest, false);
			NotificationsMenu_CD.Instance.RemoveChallengeRequest(this);
		}

		public void RefuseChallenge()
		{
			// The reject result is ignored. The member in mid is then told to reload their offline
			// requests.
			SDK_Manager.Instance.GetComponent<ChallengeTournamentReject>().Execute(challengeRequest.id.ToString(), (a, b) => { });
			MultiplayerManager.Instance.TellPlayerToLoadOfflineRequests(challengeRequest.mid.ToString());
			NotificationsMenu_CD.Instance.RemoveChallengeRequest(this);
		}

		public void CancelChallenge()
		{
			SDK_Manager.Instance.GetComponent<ChallengeTournamentReject>().Execute(challengeRequest.id.ToString(), (a, b) => { });
			// Cancelling also resets the bottom bar points, and it notifies the competitor rather
			// than the member in mid.
			BottomBarScript.Instance.ResetPoints();
			MultiplayerManager.Instance.TellPlayerToLoadOfflineRequests(challengeRequest.competitorMid.ToString());
			NotificationsMenu_CD.Instance.RemoveChallengeRequest(this);
		}
	}
}
