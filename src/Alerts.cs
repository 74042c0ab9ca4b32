/*
 * Runs every popup in the scene through one static instance: Initialize stores it, and
 * GenericMessage, Yes_No, PauseMessage and CloseActiveRequest read it, so Initialize must run
 * before any of them. Each static helper sets a popup's text, keeps its callbacks and shows it.
 * The parameterless handlers hide the popup and run the kept callback. The challenge handlers pass
 * the member's choices to MultiplayerManager, and SelectOfflinePrize checks the member's points
 * through SDK_Manager before posting an offline request. The pause popup stops game time until
 * OnContinue or OnQuit start it again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SolneVo
{
	/// <summary>
	/// The popups: messages, yes/no, pause, and the real-time and offline challenge dialogs. The
	/// buttons call the public parameterless handlers.
	/// </summary>
	public class Alerts : MonoBehaviour
	{
		public static Alerts Instance;

		public GameObject genericPopup;
		public Text genericText;
		public GameObject yesNoPopup;
		public Text yesNoText;
		public GameObject pausePopup;

		// Children of the sent/received popups (the popup is their parent)
		public GameObject requestSentMsg;
		public Text requestSentText;
		public GameObject requestReceivedMsg;
		public Text requestReceivedText;
		public Image requestReceivedAvatar;

		public GameObject selectPrize;
		public GameObject selectPrizeOffline;
		public GameObject cantLogin;

		public string selectedOnlineFriendMid;
		public string selectedOnlineFriendName;
		public string selectedOfflineFriendMid;
		public string selectedOfflineFriendName;
		public bool modifyingOnlineChallenge;

		/// <summary>
		/// onGenericClose is cleared when it runs or when CloseAnyPopup is called; onYes, onNo and
		/// onContinue stay until the next popup of that kind replaces them.
		/// </summary>
		Action onGenericClose, onYes, onNo, onContinue;

		public void Initialize()
		{
			Instance = this;
		}

		/// <summary>
		/// Both popups are found as the parent of their message child, so each child must sit
		/// directly under its popup object.
		/// </summary>
		GameObject RequestSentPopup { get { return requestSentMsg.transform.parent.gameObject; } }
		GameObject RequestReceivedPopup { get { return requestReceivedMsg.transform.parent.gameObject; } }

		public static void GenericMessage(string message, Action onClose = null)
		{
			Instance.genericText.text = message;
			Instance.onGenericClose = onClose;
			Instance.genericPopup.SetActive(true);
		}

		// For the developer: logged, not shown
		public static void Error(string message)
		{
			SDK_Manager.Debug("Error: " + message);
		}

		public static void Yes_No(string message, Action no, Action yes)
		{
			Instance.yesNoText.text = message;
			Instance.onNo = no;
			Instance.onYes = yes;
			Instance.yesNoPopup.SetActive(true);
		}

		public static void PauseMessage(Action onContinuePlay = null)
		{
			Instance.onContinue = onContinuePlay;
			Instance.pausePopup.SetActive(true);
			// A time scale of 0 freezes scaled time; OnContinue and OnQuit both set it back to 1.
			Time.timeScale = 0;
		}

		/// <summary>
		/// Closes an open challenge dialog (cancelling or refusing it); false when none was open.
		/// </summary>
		public static bool CloseActiveRequest()
		{
			// The order of checks is sent, then received, then the prize pickers, and only the
			// first open dialog is closed. Closing the pickers also refuses a received challenge
			// when a modification is under way.
			if (Instance.RequestSentPopup.activeSelf)
			{
				Instance.OnCancelRequest();
				return true;
			}
			if (Instance.RequestReceivedPopup.activeSelf)
			{
				Instance.OnRefuse();
				return true;
			}
			if (Instance.selectPrize.activeSelf || Instance.selectPrizeOffline.activeSelf)
			{
				Instance.OnClosePrize();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Hides the message and challenge popups but leaves the pause and cantLogin popups as they
		/// are. onGenericClose is dropped without running.
		/// </summary>
		public void CloseAnyPopup()
		{
			genericPopup.SetActive(false);
			onGenericClose = null;
			yesNoPopup.SetActive(false);
			RequestSentPopup.SetActive(false);
			RequestReceivedPopup.SetActive(false);
			selectPrize.SetActive(false);
			selectPrizeOffline.SetActive(false);
		}

		public void OnGenericClose()
		{
			genericPopup.SetActive(false);
			// The callback is taken and cleared before it runs, so a callback that opens a new
			// GenericMessage keeps the onClose it just set.
			Action close = onGenericClose;
			onGenericClose = null;
			if (close != null)
			{
				close();
			}
		}

		public void OnYes()
		{
			yesNoPopup.SetActive(false);
			if (onYes != null)
			{
				onYes();
			}
		}

		public void OnNo()
		{
			yesNoPopup.SetActive(false);
			if (onNo != null)
			{
				onNo();
			}
		}

		public void OnContinue()
		{
			pausePopup.SetActive(false);
			Time.timeScale = 1;
			if (onContinue != null)
			{
				onContinue();
			}
		}

		/// <summary>
		/// Quitting surrenders a real-time match; other matches end with the score so far.
		/// </summary>
		public void OnQuit()
		{
			pausePopup.SetActive(false);
			Time.timeScale = 1;
			// A real-time match is surrendered; any other match sends PlayerScore to GameUpdate
			// with the second argument true.
			if (CD_Manager.RealTimeMatch)
			{
				CD_Manager.Surrender();
			}
			else
			{
				CD_Manager.GameUpdate(CD_Manager.PlayerScore, true);
			}
		}

		public void OnCloseCantLogin()
		{
			cantLogin.SetActive(false);
		}

		#region Real-time challenge
		public void SelectOnlinePrize(int prize)
		{
			selectPrize.SetActive(false);
			SDK_Manager.Instance.currentPrizeValue = prize;
			requestSentText.text = "Challenge sent to " + selectedOnlineFriendName + ", waiting for an answer...";
			// Shown first: a high lag closes it again inside the call
			RequestSentPopup.SetActive(true);
			// OnModify sets this flag, which sends a modified request to the inviter instead of a
			// new challenge.
			if (modifyingOnlineChallenge)
			{
				MultiplayerManager.Instance.ModifyChallengeRequest(selectedOnlineFriendMid);
			}
			else
			{
				MultiplayerManager.Instance.ChallengeOnlineFriend(selectedOnlineFriendMid);
			}
		}

		public void OnClosePrize()
		{
			selectPrize.SetActive(false);
			selectPrizeOffline.SetActive(false);
			if (modifyingOnlineChallenge)
			{
				// The received challenge is still open: leaving the picker refuses it
				modifyingOnlineChallenge = false;
				MultiplayerManager.Instance.RefuseChallenge();
			}
		}

		public void OnCancelRequest()
		{
			RequestSentPopup.SetActive(false);
			MultiplayerManager.Instance.CancelChallengeRequest();
		}

		public void OnlineChallengereceived(int prize, string name, string avatar)
		{
			CloseAnyPopup();
			selectedOnlineFriendName = name;
			// A prize of 0 reads as "Practice"; a prize of 5 reads as "$5".
			requestReceivedText.text = name + " challenges you to a " + (prize > 0 ? "$" + prize : "Practice") + " match!";
			SDK_Manager.Instance.GetPic(avatar, sprite =>
			{
				requestReceivedAvatar.sprite = sprite;
				// This runs whenever the picture arrives, which may be after the popup is shown or
				// closed.
				Resources.UnloadUnusedAssets();
			});
			RequestReceivedPopup.SetActive(true);
		}

		public void OnAccept()
		{
			RequestReceivedPopup.SetActive(false);
			MultiplayerManager.Instance.AcceptChallenge();
		}

		public void OnRefuse()
		{
			RequestReceivedPopup.SetActive(false);
			MultiplayerManager.Instance.RefuseChallenge();
		}

		/// <summary>
		/// Answers a received challenge with another prize: the inviter gets a new invite.
		/// </summary>
		public void OnModify()
		{
			RequestReceivedPopup.SetActive(false);
			modifyingOnlineChallenge = true;
			// The inviter's id becomes the target that SelectOnlinePrize sends the modified
			// challenge to.
			selectedOnlineFriendMid = MultiplayerManager.Instance.receivedInvitation.GetUtfString("inviter");
			// Only the MENA region picks a prize; the other regions answer straight away with
			// prize 0.
			if (SDK_Manager.Instance.region == SDK_Manager.Regions.MENA)
			{
				selectPrize.SetActive(true);
			}
			else
			{
				SelectOnlinePrize(0);
			}
		}

		public void MyFriendCantReceiveOnlineChallenge()
		{
			CloseAnyPopup();
			GenericMessage(selectedOnlineFriendName + " can't receive your challenge right now");
		}

		public void MyOnlineRequestWasDeclined()
		{
			CloseAnyPopup();
			GenericMessage(selectedOnlineFriendName + " declined your challenge");
		}
		#endregion

		/// <summary>
		/// Sends an offline challenge to the selected friend once the member has the fee.
		/// </summary>
		public void SelectOfflinePrize(int prize)
		{
			selectPrizeOffline.SetActive(false);
			// The selected friend is copied into locals so that a new selection during the point
			// check can't redirect this request.
			string mid = selectedOfflineFriendMid;
			string name = selectedOfflineFriendName;
			SDK_Manager sdk = SDK_Manager.Instance;
			sdk.CheckPlayerGamePoints(null, (mp, ep, rp, money) =>
			{
				// Fee check: prize 0 needs at least one energy point; any prize needs prize × 60
				// match points. For example, prize 2 with 100 match points needs 120 and reports
				// 20 missing.
				if (prize == 0 && ep < 1)
				{
					BottomBarScript.Instance.NotEnoughFreePoints();
					return;
				}
				if (prize * 60 > mp)
				{
					BottomBarScript.Instance.NotEnoughMatchPoints(prize * 60 - mp);
					return;
				}
				sdk.loading.SetActive(true);
				sdk.GetComponent<ChallengeTournamentCreateRequest>().Execute(mid, prize, (success, error) =>
				{
					sdk.loading.SetActive(false);
					// A non-empty error counts as failure. On success the friend's id goes to
					// MultiplayerManager and the points are fetched again.
					if (!string.IsNullOrEmpty(error))
					{
						GenericMessage(error);
						return;
					}
					GenericMessage("Match Request sent to " + name);
					MultiplayerManager.Instance.TellPlayerToLoadOfflineRequests(mid);
					BottomBarScript.Instance.ResetPointsFromAPI();
				});
			});
		}
	}
}
