/*
 * Fills one match-history entry from a History record and handles that entry's buttons. Init must
 * run first, because it activates the object and stores the record that the friend request,
 * rematch and details actions read later. Images and texts are chosen from the won flag, the
 * competitor's friend state and the prize tier, with every sprite taken from the notifications
 * menu.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace SolneVo
{
    public class MatchResult : MonoBehaviour
    {
        public History history;
        public Image avatar;
        public Image youWon;
        public Text playerName;
        public Text timeSpan;
        public Image prize;
        public Text rewardPoints;
        public GameObject friendRequest;
        public GameObject friendRequestSent;
        public GameObject rematchButton;

        static Dictionary<string, int> memory;

        public void Init(History _history)
        {
            gameObject.SetActive(true);

            history = _history;

            // The avatar arrives through a callback that sets the sprite and then unloads unused
            // assets, so it may finish after Init has returned.
            SDK_Manager.Instance.GetPic(history.competitor.avatar_image, delegate (Sprite sprite) {
                avatar.sprite = sprite;
                Resources.UnloadUnusedAssets();
                });

            youWon.sprite = history.won > 0 ? NotificationsMenu_CD.Instance.youWon : NotificationsMenu_CD.Instance.youLost;
            playerName.text = history.competitor.name;
            timeSpan.text = SDK_Manager.TimeSpanFromUnixTimeStamp(history.completeDate);

            // Rematch is offered only when won is exactly 0.
            rematchButton.SetActive(history.won == 0);
            // The two friend widgets never show together: with isFriend parsed as 0,
            // friendRequestSent 0 shows the send button and 1 shows the sent marker; any nonzero
            // isFriend hides both.
            friendRequest.SetActive(int.Parse(history.competitor.isFriend) == 0 && history.competitor.friendRequestSent == 0);

            friendRequestSent.SetActive(int.Parse(history.competitor.isFriend) == 0 && history.competitor.friendRequestSent == 1);
            // The switch below still sets the reward text, but its label stays hidden.
            rewardPoints.gameObject.SetActive(false);

            // prize is a string tier code; any unknown value, including null, falls to the
            // practice images and "1 RP Won". RP is fifty times the tier, e.g. "10"
            // gives 500 RP.
            switch(history.prize) {
                case "1":
                    prize.sprite = history.won > 0 ? NotificationsMenu_CD.Instance.won1 : NotificationsMenu_CD.Instance.prize1;
                    rewardPoints.text = "50 RP Won";
                    break;
                case "5":
                    prize.sprite = history.won > 0 ? NotificationsMenu_CD.Instance.won5 : NotificationsMenu_CD.Instance.prize5;
                    rewardPoints.text = "250 RP Won";
                    break;
                case "10":
                    prize.sprite = history.won > 0 ? NotificationsMenu_CD.Instance.won10 : NotificationsMenu_CD.Instance.prize10;
                    rewardPoints.text = "500 RP Won";
                    break;
                case "20":
                    prize.sprite = history.won > 0 ? NotificationsMenu_CD.Instance.won20 : NotificationsMenu_CD.Instance.prize20;
                    rewardPoints.text = "1000 RP Won";
                    break;
                default:
                    prize.sprite = history.won > 0 ? NotificationsMenu_CD.Instance.wonPractice : NotificationsMenu_CD.Instance.prizePractice;
                    rewardPoints.text = "1 RP Won";
                    break;
            }

        }

        public void SendFriendRequest()
        {
            SDK_Manager.Instance.GetComponent<SendFriendRequest>().Execute(history.competitor.mid, delegate (bool success, string error)
            {
                // A non-empty error takes precedence over the success flag and leaves the friend
                // widgets unchanged.
                if (!string.IsNullOrEmpty(error))
                {
                    Alerts.GenericMessage(error);
                }
                else
                {
                    string name = history.competitor.name;
                    // Long names are shortened for the alert: a 35-character name shows only its
                    // first 20 characters, while a name of 30 or fewer is kept whole.
                    if (name.Length > 30)
                        name = name.Substring(0, 20);
                    if (success)
                    {
                        Alerts.GenericMessage("Friend Request sent to " + name);
                        // On success the widgets switch to the sent state, matching what Init
                        // shows once friendRequestSent is 1.
                        friendRequest.SetActive(false);
                        friendRequestSent.SetActive(true);
                    }
                    else
                    {
                        Alerts.GenericMessage("Friend Request was NOT sent to " + name);
                    }
                }
            });
        }

        public void Rematch()
        {

            // If the settings block offline challenges, only a message is shown.
            if (SDK_Manager.Instance.settings.featureBlocking.blockOfflineChallenge)
            {
                Alerts.GenericMessage("This game doesn't support Offline Challenges");
            }
            else
            {
                FriendsMenu.Instance.ChallengeOfflineFriend(history.competitor.mid, history.competitor.name);
            }
            

        }

        public void MoreDetails()
        {
            DetailedMatchResult.Instance.Show(history);
        }
    }
}
