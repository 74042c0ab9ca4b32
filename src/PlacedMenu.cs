/*
 * Shows the end-of-match results screen and reports the outcome to the tournament services.
 * OnEnable resets shared state and works out the reward points. It then routes by match kind: an
 * offline challenge request, a smart match scored later, or a real-time match, which splits
 * further on cheating flags, non-score games and scored games. Each outcome method sets the place
 * sprites and message text, credits local reward points (and in some win paths cash), and calls a
 * finalize or refund component with TournamentWinnerResult as its callback. NonScoreGame and
 * RealTimeMatchResponse end by rejoining the lobby and scheduling ResetPoints.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace SolneVo
{
    public class PlacedMenu : Menu
    {
        /// <summary>
        /// Set only by Initialize, so code that reaches the results screen through Instance needs
        /// Initialize to have run first.
        /// </summary>
        public static PlacedMenu Instance;

        public Image place, playerPlace, competitorPlace;
        public Text cash;
        public Text rewardPoints, playerName, competitorName, playerScore, competitorScore;
        public Image playerPic, competitorPic;
        public Image playerFlag, competitorFlag;
        /// <summary>
        /// Objects turned on at every enable and hidden again for the offline challenge,
        /// get-matched-later and zero-score paths.
        /// </summary>
        public GameObject[] smartMatchDisabled;
        public Sprite firstPlaceSprite, secondPlaceSprite;
        public GameObject playAgainButton, adButton;

        /// <summary>
        /// Snapshots taken in OnEnable: prizeValue copies the current prize, and rewardPts is
        /// derived from it.
        /// </summary>
        int prizeValue, rewardPts;
        /// <summary>
        /// Competitor ID and name captured when the screen opens, so Play Again targets this
        /// match's competitor even if MultiplayerManager's values change afterwards.
        /// </summary>
        string compIDPlayAgain, compNamePlayAgain;

        public void Initialize()
        {
            Instance = this;
            // Score labels are hidden for games with no score; in this file only Initialize sets
            // their active state, so the choice holds for every later showing.
            playerScore.gameObject.SetActive(!SDK_Manager.Instance.settings.nonScoreGame);
            competitorScore.gameObject.SetActive(!SDK_Manager.Instance.settings.nonScoreGame);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Recording is stopped as soon as results show, but only when match recording is
            // enabled in settings.
            if (SDK_Manager.Instance.settings.recordMatches)
            {
                RecordingManager.StopRecording();
            }
            for (int i = 0; i < smartMatchDisabled.Length; i++)
            {
                smartMatchDisabled[i].SetActive(true);
            }
            // Normal time is restored so that ResetPoints, whose WaitForSeconds runs on scaled
            // time, fires after the expected delay.
            Time.timeScale = 1;
            compIDPlayAgain = MultiplayerManager.CompetitorMemberID.ToString();
            compNamePlayAgain = MultiplayerManager.CompetitorName;
            prizeValue = SDK_Manager.Instance.currentPrizeValue;
            // Paid matches earn 50 reward points per prize unit (a prize of 3 gives 150) and free
            // matches earn 1. The ad button can only appear for free matches with ads enabled, and
            // championship mode hides it in either case.
            if (prizeValue > 0)
            {
                adButton.SetActive(false);
                rewardPts = SDK_Manager.Instance.currentPrizeValue * 50;
            }
            else
            {
                adButton.SetActive(SDK_Manager.Instance.settings.adsEnabled);
                rewardPts = 1;
            }
            if (SDK_Manager.Instance.championshipMode)
            {
                adButton.SetActive(false);
            }
            // Hidden by default; each outcome path that writes a message turns it back on.
            cash.gameObject.SetActive(false);
            MultiplayerManager.Instance.gameStarted = false;
            Alerts.Instance.modifyingOnlineChallenge = false;
            // A pending challenge request ID takes priority over get-matched-later. The real-time
            // check below runs regardless of which of these branches ran.
            if (!string.IsNullOrEmpty(MultiplayerManager.ChallengeRequestID))
            {
                OfflineChallengeRequestPlay();
            }
            else if (MultiplayerManager.GetMatchedLater)
            {
                #region offline match challenged, get match later

                // A zero score in a smart match counts as an error and is refunded instead of
                // posted.
                if (MultiplayerManager.PlayerScore == 0)
                {
                    for (int i = 0; i < smartMatchDisabled.Length; i++)
                    {
                        smartMatchDisabled[i].SetActive(false);
                    }
                    MatchError();
                }
                else
                {
                    GetMatchedLater();
                }

                #endregion
            }

            // Non-real-time matches rejoin the lobby here. For real-time matches, the non-score
            // and scored result paths rejoin it themselves once the outcome is known.
            if (MultiplayerManager.RealTimeMatch)
            {
                RealTimeMatch();
            }
            else
            {
                MultiplayerManager.Instance.JoinLobbyDelayed();
            }
        }

        void Update()
        {
            // Escape first closes any open request alert and leaves the screen only when
            // CloseActiveRequest returns false.
            if (Input.GetKeyDown(KeyCode.Escape) && !Alerts.CloseActiveRequest())
            {
                OnNext();
            }
        }

        void OfflineChallengeRequestPlay()
        {
            for (int i = 0; i < smartMatchDisabled.Length; i++)
            {
                smartMatchDisabled[i].SetActive(false);
            }

            playerName.text = SDK_Manager.Instance.memberName;
            playerScore.text = MultiplayerManager.PlayerScore.ToString();
            competitorName.text = MultiplayerManager.CompetitorName;
            cash.gameObject.SetActive(true);
            // The name is cut to its first 30 characters for the status line only; competitorName
            // still gets the full name.
            string compName = MultiplayerManager.CompetitorName.Length > 30 ? MultiplayerManager.CompetitorName.Substring(0, 30) : MultiplayerManager.CompetitorName;
            rewardPoints.text = "Reward Points: " + rewardPts;
            // Reward points are credited locally straight away, before the server call returns.
            SDK_Manager.Instance.rewardPoints += rewardPts;

            // A detected speed hack posts a score of 1 instead of the real score; the challenge is
            // sent either way.
            if (MultiplayerManager.PlayerCheat)  //Player Cheated
            {
                SDK_Manager.Instance.GetComponent<ChallengeTournamentPlay>()
                    .Execute(1, SDK_Manager.Instance.currentPrizeValue, rewardPts, MultiplayerManager.ChallengeRequestID, TournamentWinnerResult);
                cash.text = "Speed Hack detected, lowest score possible posted, Challenging " + compName;
            }
            else   //Player not cheat
            {
                SDK_Manager.Instance.GetComponent<ChallengeTournamentPlay>()
                    .Execute(MultiplayerManager.PlayerScore, SDK_Manager.Instance.currentPrizeValue, rewardPts, MultiplayerManager.ChallengeRequestID, TournamentWinnerResult);
                cash.text = "Score posted, Challenging " + compName;
            }
            MultiplayerManager.Instance.TellPlayerToLoadOfflineRequests(MultiplayerManager.CompetitorMemberID.ToString());
        }

        void GetMatchedLater()
        {
            // The loading overlay stays up until the finalize callback runs, on both the cheat and
            // the normal branch.
            SDK_Manager.Instance.loading.SetActive(true);

            for (int i = 0; i < smartMatchDisabled.Length; i++)
            {
                smartMatchDisabled[i].SetActive(false);
            }

            playerName.text = SDK_Manager.Instance.memberName;
            playerScore.text = MultiplayerManager.PlayerScore.ToString();
            cash.gameObject.SetActive(true);
            rewardPoints.text = "Reward Points: " + rewardPts;
            SDK_Manager.Instance.rewardPoints += rewardPts;

            if (MultiplayerManager.PlayerCheat)  //Player Cheated
            {
                cash.text = "Speed Hack detected, lowest score possible posted, you\nwill get matched later";
                SDK_Manager.Instance.GetComponent<ChallengeTournamentFinalizeSmartMatch>().Execute(1, rewardPts, MultiplayerManager.TournamentID, (success, winner, error) =>
                {
                    SDK_Manager.Instance.loading.SetActive(false);
                });
            }
            else   //Player not cheat
            {
                cash.text = "Score posted, you\nwill get matched later";
                SDK_Manager.Instance.GetComponent<ChallengeTournamentFinalizeSmartMatch>().Execute(MultiplayerManager.PlayerScore, rewardPts, MultiplayerManager.TournamentID, (success, winner, error) =>
                {
                    SDK_Manager.Instance.loading.SetActive(false);
                    // Only a win changes the message; when the winner differs from the member ID,
                    // the "Score posted" text stays. The IDs are compared as strings.
                    if (winner.Equals(SDK_Manager.Instance.memberID.ToString()))
                    {
                        if (SDK_Manager.Instance.currentPrizeValue > 0)
                        {
                            cash.text = "Cash Won: $" + SDK_Manager.Instance.currentPrizeValue + ".00";
                        }
                        else if (SDK_Manager.Instance.championshipMode)
                        {
                            cash.text = "Tournament Won!";
                        }
                        else
                        {
                            cash.text = "Practice Won!";
                        }
                    }
                });
            }
        }

        void RealTimeMatch()
        {
            // Cheat flags are checked before the game type. A player speed hack overrides
            // everything, and a competitor hack counts only when the player is clean.
            if (MultiplayerManager.PlayerCheat)
            {
                PlayerSpeedHackRealTime();
            }
            else if (MultiplayerManager.CompetitorCheat)
            {
                CompetitorSpeedHackRealTime();
            }
            else if (SDK_Manager.Instance.settings.nonScoreGame)
            {
                NonScoreGame();
            }
            else
            {
                #region send final score
                // Scored real-time matches only show loading and send the score here. In this file
                // the overlay is hidden by ResetPoints, which RealTimeMatchResponse schedules.
                SDK_Manager.Instance.loading.SetActive(true);
                MultiplayerManager.Instance.SendMyFinalScore();
                #endregion
            }
        }

        void PlayerSpeedHackRealTime()
        {
            // Hides every place and reward visual. Nothing is posted, refunded or credited on this
            // path.
            place.gameObject.SetActive(false);
            playerPlace.gameObject.SetActive(false);
            competitorPlace.gameObject.SetActive(false);
            rewardPoints.gameObject.SetActive(false);
            cash.gameObject.SetActive(true);

            cash.text = "Speed Hack detected! You lost!";
        }

        void CompetitorSpeedHackRealTime()
        {
            // Handled as a full win: places, reward points, and for paid matches the prize added
            // to local cash.
            rewardPoints.gameObject.SetActive(true);
            place.gameObject.SetActive(true);
            playerPlace.gameObject.SetActive(true);
            competitorPlace.gameObject.SetActive(true);
            place.sprite = firstPlaceSprite;
            playerPlace.sprite = firstPlaceSprite;
            competitorPlace.sprite = secondPlaceSprite;
            cash.gameObject.SetActive(true);

            cash.text = "Competitor used Speed Hack so you win!";
            rewardPoints.text = "Reward Points: " + rewardPts;
            SDK_Manager.Instance.rewardPoints += rewardPts;
            if (SDK_Manager.Instance.currentPrizeValue > 0)
            {
                cash.text += "\nCash Won: $" + SDK_Manager.Instance.currentPrizeValue + ".00";
                SDK_Manager.Instance.cash += SDK_Manager.Instance.currentPrizeValue;
            }
            // Finalizes with the player's real score and reports the competitor in one-element
            // arrays: their member ID, a score of 1 and the same reward points.
            SDK_Manager.Instance.GetComponent<ChallengeTournamentWinnerFinalize>().Execute(
                MultiplayerManager.PlayerScore, rewardPts, new int[] { MultiplayerManager.CompetitorMemberID }, new int[] { 1 }, new int[] { rewardPts },
                MultiplayerManager.TournamentID, TournamentWinnerResult
            );
        }

        #region Non Score Game
        void NonScoreGame()
        {
            // An Error or None status, or the MatchError flag, ends in a refund; surrender flags
            // are checked only after that.
            if (MultiplayerManager.CurrentMatchResultStatus == MatchResultStatus.Error || MultiplayerManager.MatchError || MultiplayerManager.CurrentMatchResultStatus == MatchResultStatus.None)
            {
                MatchError();
            }
            else if (MultiplayerManager.PlayerSurrendered)
            {
                PlayerSurenderred();
            }
            else if (MultiplayerManager.CompetitorSurrendered)
            {
                CompetitorSurrenderedNonScore();
            }
            else if (MultiplayerManager.CurrentMatchResultStatus == MatchResultStatus.Draw)
            {
                place.gameObject.SetActive(false);
                playerPlace.gameObject.SetActive(false);
                competitorPlace.gameObject.SetActive(false);
                rewardPoints.gameObject.SetActive(false);
                cash.gameObject.SetActive(true);

                if (prizeValue > 0)
                {
                    // The balances shown are computed locally. With 100 before the match and a
                    // prize value of 2, it reads previous 100, current 220.
                    cash.text = "Draw! Fee Refunded.\nPrevious balance: " + MultiplayerManager.BalanceBeforeMatch + ", current balance: " + (MultiplayerManager.BalanceBeforeMatch + (prizeValue * 60));
                }
                else
                {
                    cash.text = "Draw!\nFee Refunded";
                }
                // Draws are refunded through the same component as errors and ties.
                SDK_Manager.Instance.GetComponent<ChallengeTournamentRefund>().Execute(MultiplayerManager.TournamentID, TournamentWinnerResult);
            }
            else
            {
                rewardPoints.gameObject.SetActive(true);
                place.gameObject.SetActive(true);
                playerPlace.gameObject.SetActive(true);
                competitorPlace.gameObject.SetActive(true);
                if (MultiplayerManager.CurrentMatchResultStatus == MatchResultStatus.PlayerWon)
                {
                    place.sprite = firstPlaceSprite;
                    playerPlace.sprite = firstPlaceSprite;
                    competitorPlace.sprite = secondPlaceSprite;
                    rewardPoints.text = "Reward Points: " + rewardPts;
                    SDK_Manager.Instance.rewardPoints += rewardPts;
                    cash.gameObject.SetActive(true);

                    if (SDK_Manager.Instance.currentPrizeValue > 0)
                    {
                        cash.text = "Cash Won: $" + SDK_Manager.Instance.currentPrizeValue + ".00";
                    }
                    else if (SDK_Manager.Instance.championshipMode)
                    {
                        cash.text = "Tournament Won!";
                    }
                    else
                    {
                        cash.text = "Practice Won!";
                    }
                    // With no real scores, the win is posted as 10 for the player and 0 for the
                    // competitor.
                    SDK_Manager.Instance.GetComponent<ChallengeTournamentWinnerFinalize>().Execute(10, rewardPts, new int[] { MultiplayerManager.CompetitorMemberID }, new int[] { 0 }, new int[] { rewardPts }, MultiplayerManager.TournamentID, TournamentWinnerResult);
                }
                else if (MultiplayerManager.CurrentMatchResultStatus == MatchResultStatus.CompetitorWon)
                {
                    // A loss only reverses the places. Nothing is credited or posted from this
                    // side.
                    cash.gameObject.SetActive(false);
                    place.sprite = secondPlaceSprite;
                    playerPlace.sprite = secondPlaceSprite;
                    competitorPlace.sprite = firstPlaceSprite;
                }
            }
            playerName.text = SDK_Manager.Instance.memberName;
            competitorName.text = MultiplayerManager.CompetitorName;
            // Real-time non-score paths must rejoin here, because OnEnable skips JoinLobbyDelayed
            // for real-time matches.
            MultiplayerManager.Instance.JoinLobbyDelayed();
            StartCoroutine(ResetPoints());
        }

        void CompetitorSurrenderedNonScore()
        {
            rewardPoints.gameObject.SetActive(true);
            place.gameObject.SetActive(true);
            playerPlace.gameObject.SetActive(true);
            competitorPlace.gameObject.SetActive(true);
            place.sprite = firstPlaceSprite;
            playerPlace.sprite = firstPlaceSprite;
            competitorPlace.sprite = secondPlaceSprite;
            cash.gameObject.SetActive(true);

            cash.text = "Congratulations! The other player forfeit the game so you win!";
            rewardPoints.text = "Reward Points: " + rewardPts;
            SDK_Manager.Instance.rewardPoints += rewardPts;
            if (SDK_Manager.Instance.currentPrizeValue > 0)
            {
                cash.text += "\nCash Won: $" + SDK_Manager.Instance.currentPrizeValue + ".00";
                SDK_Manager.Instance.cash += SDK_Manager.Instance.currentPrizeValue;
            }
            // Matches CompetitorSurrendered except that the player's score is posted as a fixed
            // 10, because non-score games carry no real score.
            SDK_Manager.Instance.GetComponent<ChallengeTournamentWinnerFinalize>().Execute(10, rewardPts, new int[] { MultiplayerManager.CompetitorMemberID }, new int[] { 1 }, new int[] { rewardPts }, MultiplayerManager.TournamentID, TournamentWinnerResult);
        }
        #endregion

        public void RealTimeMatchResponse()
        {
            // A zero score on either side is treated as a failed match and refunded, ahead of the
            // surrender checks.
            if (MultiplayerManager.MatchError || MultiplayerManager.PlayerScore == 0 || MultiplayerManager.CompetitorScore == 0)
            {
                MatchError();
            }
            else if (MultiplayerManager.PlayerSurrendered)
            {
                PlayerSurenderred();
            }
            else if (MultiplayerManager.CompetitorSurrendered)
            {
                CompetitorSurrendered();
            }
            else if (!SDK_Manager.Instance.settings.untimedGame && MultiplayerManager.MatchTime < 50)
            {
                MatchError();
            }
            else
            {
                rewardPoints.gameObject.SetActive(true);

                // Equal scores go to Tie, which refunds the fee and leaves the place images
                // hidden.
                if (MultiplayerManager.PlayerScore == MultiplayerManager.CompetitorScore)
                {
                    Tie();
                }
                else
                {
                    place.gameObject.SetActive(true);
                    playerPlace.gameObject.SetActive(true);
                    competitorPlace.gameObject.SetActive(true);
                    if (MultiplayerManager.PlayerScore > MultiplayerManager.CompetitorScore)
                    {
                        PlayerWon();
                    }
                    else if (MultiplayerManager.PlayerScore < MultiplayerManager.CompetitorScore)
                    {
                        CompetitorWon();
                    }

                    // The same amount as rewardPts: 50 per prize unit, or 1 for free matches. The
                    // winner was credited in PlayerWon, so only the loser is credited here. A tie
                    // skips this, so ties earn no points.
                    if (SDK_Manager.Instance.currentPrizeValue > 0)
                    {
                        rewardPoints.text = "Reward Points: " + (SDK_Manager.Instance.currentPrizeValue * 50);
                        if (MultiplayerManager.PlayerScore < MultiplayerManager.CompetitorScore)
                            SDK_Manager.Instance.rewardPoints += (SDK_Manager.Instance.currentPrizeValue * 50);
                    }
                    else
                    {
                        rewardPoints.text = "Reward Points: 1";
                        if (MultiplayerManager.PlayerScore < MultiplayerManager.CompetitorScore)
                            SDK_Manager.Instance.rewardPoints += 1;
                    }
                }
            }

            // Names and scores are filled on every path, including errors and surrenders.
            playerName.text = SDK_Manager.Instance.memberName;
            competitorName.text = MultiplayerManager.CompetitorName;
            playerScore.text = MultiplayerManager.PlayerScore.ToString();
            competitorScore.text = MultiplayerManager.CompetitorScore.ToString();

            MultiplayerManager.Instance.JoinLobbyDelayed();
            StartCoroutine(ResetPoints());
        }

        /// <summary>
        /// Waits 1.5 seconds of scaled time, then refreshes points and hides the loading overlay
        /// shown for scored matches.
        /// </summary>
        IEnumerator ResetPoints()
        {
            yield return new WaitForSeconds(1.5f);
            BottomBarScript.Instance.ResetPointsFromAPI();
            SDK_Manager.Instance.loading.SetActive(false);
        }

        void MatchError()
        {
            place.gameObject.SetActive(false);
            playerPlace.gameObject.SetActive(false);
            competitorPlace.gameObject.SetActive(false);
            rewardPoints.gameObject.SetActive(false);
            cash.gameObject.SetActive(true);

            // Uses the prizeValue captured in OnEnable, so the refund text reflects the prize at
            // the moment the screen opened.
            if (prizeValue > 0)
            {
                cash.text = "Error happened! Fee Refunded.\nPrevious balance: " + MultiplayerManager.BalanceBeforeMatch + ", current balance: " + (MultiplayerManager.BalanceBeforeMatch + (prizeValue * 60));
            }
            else
            {
                cash.text = "Error happened!\nFee Refunded";
            }
            SDK_Manager.Instance.GetComponent<ChallengeTournamentRefund>().Execute(MultiplayerManager.TournamentID, TournamentWinnerResult);
        }

        void PlayerSurenderred()
        {
            // A forfeit by the player only shows a message. Nothing is posted, refunded or
            // credited here.
            place.gameObject.SetActive(false);
            playerPlace.gameObject.SetActive(false);
            competitorPlace.gameObject.SetActive(false);
            rewardPoints.gameObject.SetActive(false);
            cash.gameObject.SetActive(true);

            cash.text = "Forfeit!";
        }

        void CompetitorSurrendered()
        {
            // Same as CompetitorSpeedHackRealTime apart from the forfeit message: it posts the
            // player's real score and a competitor score of 1.
            rewardPoints.gameObject.SetActive(true);
            place.gameObject.SetActive(true);
            playerPlace.gameObject.SetActive(true);
            competitorPlace.gameObject.SetActive(true);
            place.sprite = firstPlaceSprite;
            playerPlace.sprite = firstPlaceSprite;
            competitorPlace.sprite = secondPlaceSprite;
            cash.gameObject.SetActive(true);

            cash.text = "Congratulations! The other player forfeit the game so you win!";
            rewardPoints.text = "Reward Points: " + rewardPts;
            SDK_Manager.Instance.rewardPoints += rewardPts;
            if (SDK_Manager.Instance.currentPrizeValue > 0)
            {
                cash.text += "\nCash Won: $" + SDK_Manager.Instance.currentPrizeValue + ".00";
                SDK_Manager.Instance.cash += SDK_Manager.Instance.currentPrizeValue;
            }
            SDK_Manager.Instance.GetComponent<ChallengeTournamentWinnerFinalize>().Execute(MultiplayerManager.PlayerScore, rewardPts, new int[] { MultiplayerManager.CompetitorMemberID }, new int[] { 1 }, new int[] { rewardPts }, MultiplayerManager.TournamentID, TournamentWinnerResult);
        }

        void Tie()
        {
            place.gameObject.SetActive(false);
            playerPlace.gameObject.SetActive(false);
            competitorPlace.gameObject.SetActive(false);
            cash.gameObject.SetActive(true);

            if (prizeValue > 0)
            {
                cash.text = "Tie! Fee Refunded.\nPrevious balance: " + MultiplayerManager.BalanceBeforeMatch + ", current balance: " + (MultiplayerManager.BalanceBeforeMatch + (prizeValue * 60));
            }
            else
            {
                cash.text = "Tie!\nFee Refunded";
            }
            SDK_Manager.Instance.GetComponent<ChallengeTournamentRefund>().Execute(MultiplayerManager.TournamentID, TournamentWinnerResult);
        }

        /// <summary>
        /// Credits rewardPts locally and finalizes with both real scores. Unlike the surrender and
        /// speed hack wins, it only shows the prize and does not add it to local cash.
        /// </summary>
        void PlayerWon()
        {
            place.sprite = firstPlaceSprite;
            playerPlace.sprite = firstPlaceSprite;
            competitorPlace.sprite = secondPlaceSprite;
            rewardPoints.text = "Reward Points: " + rewardPts;
            SDK_Manager.Instance.rewardPoints += rewardPts;
            cash.gameObject.SetActive(true);

            if (SDK_Manager.Instance.currentPrizeValue > 0)
            {
                cash.text = "Cash Won: $" + SDK_Manager.Instance.currentPrizeValue + ".00";
            }
            else if (SDK_Manager.Instance.championshipMode)
            {
                cash.text = "Tournament Won!";
            }
            else
            {
                cash.text = "Practice Won!";
            }
            SDK_Manager.Instance.GetComponent<ChallengeTournamentWinnerFinalize>().Execute(
                MultiplayerManager.PlayerScore, rewardPts, new int[] { MultiplayerManager.CompetitorMemberID }, new int[] { MultiplayerManager.CompetitorScore }, new int[] { rewardPts }, 
                MultiplayerManager.TournamentID, TournamentWinnerResult
            );
        }

        void CompetitorWon()
        {
            // Only swaps the place sprites and hides the cash text; the loser's reward points are
            // handled back in RealTimeMatchResponse.
            cash.gameObject.SetActive(false);
            place.sprite = secondPlaceSprite;
            playerPlace.sprite = secondPlaceSprite;
            competitorPlace.sprite = firstPlaceSprite;
        }

        /// <summary>
        /// Shared callback for every finalize and refund call here. Any non-empty error raises an
        /// alert, with extra guidance only for the exact text "Connection error". On success it
        /// logs the flag and refreshes points.
        /// </summary>
        public void TournamentWinnerResult(bool succes, string error)
        {
            if (!string.IsNullOrEmpty(error))
            {
                if (error.Equals("Connection error"))
                {
                    Alerts.GenericMessage(error + ":\nPlease shut down the game and check your connection then restart the game, the game then will attempt to resend your score");
                }
                else
                {
                    Alerts.GenericMessage(error);
                }
            }
            else
            {
                SDK_Manager.Debug(succes);
                BottomBarScript.Instance.ResetPointsFromAPI();
            }
        }

        public void OnPlayAgain()
        {
            // While a request alert is open, that alert is closed instead and no challenge is
            // sent.
            if (!Alerts.CloseActiveRequest())
            {
                LobbyMenu.Instance.ChallengeFriend(compIDPlayAgain, compNamePlayAgain);
            }
        }

        public void OnNext()
        {
            MenuManager.Instance.SwitchTo(MenuManager.Instance.main);
        }

        public void ShowAd()
        {
            SDK_Manager.Instance.ShowAd();
            // Hidden after one use, and only shown again when OnEnable runs.
            adButton.SetActive(false);
        }
    }
}
