/*
 * Runs the game's multiplayer over a SmartFoxServer client: it connects, logs in with the member
 * ID and reacts to server events that arrive through ProcessEvents in Update. Real-time challenges
 * travel as private messages: invite or modify, then accept or refuse, after which the inviter
 * creates a two-seat room whose "seed" and "owner" variables LoadGameScene reads before both sides
 * switch to the game. During a real-time match each side publishes "ready", "score" and "finished"
 * user variables, which Update polls against countdown timers and then ends the match through
 * solneVoGame.MultiplayerEnded. Smart and offline challenges skip rooms and start straight away
 * from a shared seed. Match state sits in static fields behind read-only getters, and ResetFlags
 * returns it to defaults between matches.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Util;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using Sfs2X.Logging;

namespace SolneVo
{
	public partial class MultiplayerManager : MonoBehaviour
	{
		/// <summary>
		/// The numeric value of each member equals the dollar amount in its name, with FreePlay at
		/// zero.
		/// </summary>
		public enum RoomType
		{
			FreePlay = 0,
			OneDollar = 1,
			FiveDollar = 5,
			TenDollar = 10,
			TwentyDollar = 20
		}

		/// <summary>
		/// Singleton set in Awake. Static getters such as MatchTime and CompetitorScorePlacedMenu
		/// read through it, so they need Awake to have run first.
		/// </summary>
		public static MultiplayerManager Instance;
		
		/// <summary>
		/// State of the current match kept in static fields. Other code reads it through the
		/// getters below, and ResetFlags clears all of it.
		/// </summary>
		static string _RoomID;
		static string _CompetitorName;
		static int _CompetitorMemberID;
		static string _CompetitorAvatar;
		static string _CompetitorFlag;
		public static bool GetMatchedLater { get { return _GetMatchedLater; } }
		public static bool RealTimeMatch { get { return _RealTimeMatch; } }
		public static string RoomID { get { return _RoomID; } }
		public static string CompetitorName { get { return _CompetitorName; } }
		public static int CompetitorMemberID { get { return _CompetitorMemberID; } }
		public static string CompetitorAvatar { get { return _CompetitorAvatar; } }
		public static string CompetitorFlag { get { return _CompetitorFlag; } }
		static bool _GetMatchedLater;
		static bool _RealTimeMatch;
		static bool _PlayerSurrendered;
		static int _PlayerScore;
		static bool _CompetitorSurrendered;

		static int _CompetitorScore;
		static int _Seed;
		static string _ChallengeRequestID;
		static bool _MatchError;
		static bool _PlayerCheat;
		static bool _CompetitorCheat;
		static string _TournamentID;
		static int _BalanceBeforeMatch;
		static MatchResultStatus _CurrentMatchResultStatus;
		static bool _PlayerIsCreator;
		
		public static bool PlayerSurrendered { get { return _PlayerSurrendered; } }
		public static int PlayerScore { get { return _PlayerScore; } }
		public static bool CompetitorSurrendered { get { return _CompetitorSurrendered; } }
		public static int CompetitorScore { get { return _CompetitorScore; } }
		public static int Seed { get { return _Seed; } }
		public static string ChallengeRequestID { get { return _ChallengeRequestID; } }
		public static bool MatchError{ get { return _MatchError; } }
		public static bool PlayerCheat { get { return _PlayerCheat; } }
		public static bool CompetitorCheat { get { return _CompetitorCheat; } }
		public static string TournamentID { get { return _TournamentID; } }
		public static int BalanceBeforeMatch { get { return _BalanceBeforeMatch; } }
		public static MatchResultStatus CurrentMatchResultStatus { get { return _CurrentMatchResultStatus; } }
		public static bool PlayerIsCreator { get { return _PlayerIsCreator; } }
		/// <summary>
		/// Seconds since matchStartTime. Update stamps that time only when both players report
		/// ready, so the value means elapsed play time only after that point.
		/// </summary>
		public static double MatchTime { get { return (DateTime.Now - Instance.matchStartTime).TotalSeconds; } }

		/// <summary>
		/// Reads the competitor's live "score" user variable instead of _CompetitorScore. It relies
		/// on currentCompetitor, which LoadGameScene sets.
		/// </summary>
		public static int CompetitorScorePlacedMenu { get {return Instance.currentCompetitor.GetVariable("score").GetIntValue();}}

		/// <summary>
		/// Average round-trip lag reported by the SmartFox lag monitor through OnPING_PONG. Each
		/// real-time challenge path compares it with maxAllowedLag and refuses to proceed when it
		/// is higher.
		/// </summary>
		public static int Lag { get; private set; }
		public int maxAllowedLag;
		/// <summary>
		/// Copy of Lag kept so the value can be seen in the Unity inspector.
		/// </summary>
		[SerializeField]
		int lag;

		/// <summary>
		/// Game-side callbacks, taken in Awake from MenuManager's game menu. They receive
		/// AllPlayersReady, MultiplayerEnded, GetRealTimeUpdate and GetCustomUpdate.
		/// </summary>
		public ISolneVoGame solneVoGame;

		public LogLevel logLevel = LogLevel.DEBUG;
		public string serverName = "203.0.113.10";
		public int serverPort = 9933;
		string loginErrorMessage = string.Empty;
		string serverConnectionStatusMessage = string.Empty;

		/// <summary>
		/// Interval in seconds between the "ping" user-variable sends in Update.
		/// </summary>
		public float pingTime;
		SmartFox smartFox;
		/// <summary>
		/// False before ConnectSmartFox has created a client, so callers can check it without a
		/// null test.
		/// </summary>
		public bool IsConnected{ get { return smartFox != null && smartFox.IsConnected; }}
		/// <summary>
		/// True while a match is loaded. A "modify" or "invite" from another user is refused with
		/// "Can't receive Challenge" while this is set.
		/// </summary>
		internal bool gameStarted;

		string initialLoadingMessage;

		//network options
		public RoomType roomType;
		/// <summary>
		/// When false, an incoming "invite" is answered with "Can't receive Challenge". It is
		/// cleared while a challenge is pending or a points check is in flight.
		/// </summary>
		bool canAcceptChallenge;
		/// <summary>
		/// The other users of the pending challenge, looked up by user name, which here is the
		/// member ID.
		/// </summary>
		internal User inviter, invitee;
		/// <summary>
		/// Set when the "start" echo finds a room without exactly two users, so the match ends
		/// without charging the fee.
		/// </summary>
		internal bool dontPayFee;

		/// <summary>
		/// Invitation payloads carrying "prize", "inviter", "invitee" and "name". The handlers for
		/// "accept", "join" and "refuse" check whether these are null to see if a challenge is
		/// still pending.
		/// </summary>
		internal ISFSObject receivedInvitation, sentInvitation;

		// Tracking
		float pingTimer;
		/// <summary>
		/// Per-match progress flags, filled from "ready" and "finished" user variables and from
		/// private messages. All are cleared by ResetFlags.
		/// </summary>
		bool playerFinishedGame;
		bool competitorFinishedGame;
		bool playerReady;
		bool competitorReady;
		bool allPlayersReady;
		bool allPlayersFinished;
		User currentCompetitor;		
		bool playerFinalScoreReceived;
		bool competitorFinalScoreReceived;
		ISFSObject competitorData;
		MatchResultStatus competitorStaus;

		/// <summary>
		/// Name of the joined room. It is compared with "The Lobby" to tell lobby from match rooms.
		/// </summary>
		[SerializeField]
		string currentRoom;
		[SerializeField]
		string leftRoom;
		/// <summary>
		/// Ping request built once in Awake and resent on every ping interval.
		/// </summary>
		SetUserVariablesRequest ping;
		/// <summary>
		/// Scratch slot for user variables read in Update's loops.
		/// </summary>
		UserVariable temp;

		/// <summary>
		/// Countdowns in seconds that Update decrements by Time.deltaTime: 8 for the finished
		/// check, 1 between score resends and 10 for the ready check.
		/// </summary>
		float checkingAllPlayersFinishedTimer;
		float sendFinishedTimer;
		float checkingAllPlayersReadyTimer;

		/// <summary>
		/// Set just before a logout so that OnLOGOUT logs straight back in and the lobby is
		/// rejoined.
		/// </summary>
		bool delayedJoinLobby;

		/// <summary>
		/// Counter checked in JoinLobbyLaterCoroutine. At 3 or more it forces a logout and relogin
		/// instead of a plain lobby join, and DisconnectSmartFox zeroes it.
		/// </summary>
		int createdRooms;
		/// <summary>
		/// Stored by DisconnectSmartFox. When true, OnConnectionLost reconnects right away.
		/// </summary>
		bool lobbyLogout;

		DateTime matchStartTime;

		private bool gameHandlesPauseMessages;

		void Awake ()
		{
			Instance = this;	

			canAcceptChallenge = true;

			solneVoGame = MenuManager.Instance.game as ISolneVoGame;

			// The "type" variable is set to "ping", which OnUserVariableUpdate's switch passes to
			// its default case, so pings change no match state.
			List<UserVariable> vars = new List<UserVariable> {
				new SFSUserVariable ("type", "ping"), new SFSUserVariable ("ping", 0)
			};
			ping = new SetUserVariablesRequest (vars);

			CodeStage.AntiCheat.Detectors.SpeedHackDetector.StartDetection (() => {
				_PlayerCheat = true;
				// A member ID of zero means no competitor, which is the value ResetFlags leaves.
				if (!CompetitorMemberID.Equals (0) && IsOnline (CompetitorMemberID.ToString ())) {
					smartFox.Send (new PrivateMessageRequest ("I cheat", smartFox.UserManager.GetUserByName (CompetitorMemberID.ToString ()).Id));
				}
				Alerts.GenericMessage ("Speed Hack detected!");
			}, 1, 5, 30);

        }

		private void Start()
		{
			// When the game handles pause messages itself, Update skips its own Escape-key pause
			// prompt.
			gameHandlesPauseMessages = SDK_Manager.Instance.settings.gameHandlesPauseMessages;
		}

		// Update is called once per frame
		void Update () {
			// Nothing runs until ConnectSmartFox has created the client. The pause check at the
			// end still runs on every frame.
			if (smartFox != null) {


				// Must manually process SmartFoxServer events so Unity is able to handle threads
				smartFox.ProcessEvents();

				if (smartFox.IsConnected) {

					// The timer is set back to zero rather than reduced by pingTime, so each
					// interval starts from the frame of the send.
					pingTimer += Time.deltaTime;
					if (pingTimer > pingTime) {
						pingTimer = 0;
						smartFox.Send (ping);
					}

					if (RealTimeMatch) {
						//Real Time Match Handling
						if (gameStarted && !allPlayersReady && MenuManager.Instance.activeMenu == MenuManager.Instance.game) {
							if (checkingAllPlayersReadyTimer > 0) {
								if (this.smartFox.RoomManager.GetRoomByName (currentRoom).UserCount > 1) {
									// Each room user's "ready" variable is sorted into playerReady
									// or competitorReady by comparing that user with MySelf.
									foreach (User user in smartFox.LastJoinedRoom.UserList) {
										temp = user.GetVariable ("ready");
										if (temp != null) {
											if (!user.Equals (smartFox.MySelf)) {
												competitorReady = temp.GetBoolValue ();
											} else {
												playerReady = temp.GetBoolValue ();
											}
										}

									}
									// Setting allPlayersReady stops this block on later frames.
									// matchStartTime is stamped here, and that stamp is what
									// MatchTime measures from.
									if (competitorReady && playerReady) {
										allPlayersReady = true;
										matchStartTime = DateTime.Now;
										if(SDK_Manager.Instance.settings.recordMatches)
										{
											RecordingManager.Record();
										}
										solneVoGame.AllPlayersReady ();
									}
								}
								checkingAllPlayersReadyTimer -= Time.deltaTime;
							} else {
								// The ready window ran out. The match is marked as an error, the
								// game is told it has ended, and the competitor is told so that
								// their side does the same.
								_MatchError = true;
								solneVoGame.MultiplayerEnded ();

								if (currentCompetitor != null) {
									smartFox.Send (new PrivateMessageRequest ("match error", currentCompetitor.Id));
								}
							}
						}

						// Active only after StartCheckingAllPlayersFinished has armed the 8-second
						// timer. StopCheckingAllPlayersFinished disarms it by zeroing the timer.
						if (checkingAllPlayersFinishedTimer > 0 && !allPlayersFinished) {
							if (SDK_Manager.Instance.settings.nonScoreGame) {
								// Fewer than two users means the opponent has left the room, so
								// the match ends at once.
								if (smartFox.LastJoinedRoom.UserCount < 2) {
									solneVoGame.MultiplayerEnded ();
								} else {
									checkingAllPlayersFinishedTimer -= Time.deltaTime;
									if (checkingAllPlayersFinishedTimer <= 0 && !allPlayersFinished) {
										solneVoGame.MultiplayerEnded ();
									}
								}
							} else {
								if (smartFox.LastJoinedRoom.UserCount < 2) {
									solneVoGame.MultiplayerEnded ();
								} else {
									foreach (User user in smartFox.LastJoinedRoom.UserList) {
										temp = user.GetVariable ("finished");
										if (temp != null) {
											if (!user.Equals (smartFox.MySelf)) {
												competitorFinishedGame = temp.GetBoolValue ();
											}
										}
									}

									// Ends the match when both sides have finished or either side
									// has surrendered. allPlayersFinished makes any later
									// StartCheckingAllPlayersFinished call end the match
									// immediately.
									if ((playerFinishedGame && competitorFinishedGame) || _CompetitorSurrendered || _PlayerSurrendered) {
										StopCheckingAllPlayersFinished ();
										allPlayersFinished = true;
										solneVoGame.MultiplayerEnded ();
									} else if (sendFinishedTimer < 0) {
										sendFinishedTimer = 1;
										smartFox.Send (new SetUserVariablesRequest (new List<UserVariable> { new SFSUserVariable ("type", "update"), new SFSUserVariable ("score", _PlayerScore), new SFSUserVariable ("finished", playerFinishedGame) }));
									}
									checkingAllPlayersFinishedTimer -= Time.deltaTime;
									sendFinishedTimer -= Time.deltaTime;
									// The finished window expired without both sides finishing, so
									// the match ends anyway.
									if (checkingAllPlayersFinishedTimer <= 0 && !allPlayersFinished) {
										solneVoGame.MultiplayerEnded ();
									}
								}
							}
						}
					}
				}
			}

			// Escape opens the pause prompt only during a started match, on the game menu, and
			// when the game does not handle pausing itself.
			if (Input.GetKeyDown(KeyCode.Escape) && !gameHandlesPauseMessages && gameStarted && MenuManager.Instance.activeMenu == MenuManager.Instance.game)
			{
				Alerts.PauseMessage();
			}
		}


		/// <summary>
		/// Publishes the championship flag as the "champion" user variable. The "other" type falls
		/// to the default cases in OnUserVariableUpdate, but GetUsersInRoom and
		/// GetUsersInRoomChampionMode filter players on this flag.
		/// </summary>
		public void ToggleChampionship()
		{
			var vars = new List<UserVariable>();
			vars.Add(new SFSUserVariable("type", "other"));
			vars.Add(new SFSUserVariable("champion", SDK_Manager.Instance.championshipMode));
			smartFox.Send(new SetUserVariablesRequest(vars));
		}

		/// <summary>
		/// If all players have already finished, this ends the match at once. Otherwise it arms the
		/// timers only when they are not already running, so repeated "finished" updates from
		/// either side do not extend the 8-second window.
		/// </summary>
		void StartCheckingAllPlayersFinished ()
		{
			if (allPlayersFinished) {
				solneVoGame.MultiplayerEnded ();
			} else if (checkingAllPlayersFinishedTimer <= 0) {
				checkingAllPlayersFinishedTimer = 8;
				sendFinishedTimer = 1;
			}
		}

		/// <summary>
		/// A zero timer turns off the finished-check block in Update. The resend timer goes back to
		/// 1 for the next arming.
		/// </summary>
		void StopCheckingAllPlayersFinished ()
		{
			checkingAllPlayersFinishedTimer = 0;
			sendFinishedTimer = 1;
		}

		/// <summary>
		/// Sends the player's score to the competitor as a "final score" message. The server echoes
		/// private messages back to the sender, and that echo sets playerFinalScoreReceived in
		/// OnPrivateMessage.
		/// </summary>
		public void SendMyFinalScore ()
		{
			ISFSObject parameters = new SFSObject ();
			parameters.PutInt ("score", _PlayerScore);
			smartFox.Send (new PrivateMessageRequest ("final score", currentCompetitor.Id, parameters));
			StartCoroutine ("CheckingFinalScore");
		}

		/// <summary>
		/// Waits up to 8 seconds for both final scores, checking at the end of each frame and
		/// leaving early once both flags are set. If either score is missing the match is flagged
		/// as an error, and PlacedMenu then gets the result in both cases.
		/// </summary>
		IEnumerator CheckingFinalScore ()
		{
			float timer = 8;
			while (timer > 0) {
				yield return new WaitForEndOfFrame ();
				timer -= Time.deltaTime;
				if (playerFinalScoreReceived && competitorFinalScoreReceived) {
					timer = 0;
				}
			}

			if (!playerFinalScoreReceived || !competitorFinalScoreReceived) {
				_MatchError = true;
			}

			PlacedMenu.Instance.RealTimeMatchResponse ();
		}

		/// <summary>
		/// Starts a smart match after checking the feature block, login state and balance. A prize
		/// of 0 needs the ep value to be above zero, and any other prize needs prizeValue * 60 in
		/// mp. For example, a prize of 5 needs 300, and a balance of 250 reports a shortfall of 50.
		/// </summary>
		public void OnSmartChallenge (int prizeValue)
		{
			if(SDK_Manager.Instance.settings.featureBlocking.blockSmartMatch)
			{
				Alerts.GenericMessage("This game doesn't support Smart Matches");
				return;
			}

			if (SDK_Manager.Instance.isLoggedIn) {
				SDK_Manager.Instance.currentPrizeValue = prizeValue;
				canAcceptChallenge = false;
				// The first callback only re-enables challenges. The second receives the balances
				// and decides whether the match may start.
				SDK_Manager.Instance.CheckPlayerGamePoints (() => {
					canAcceptChallenge = true;
				}, (mp, ep, rp, money) => {
					SDK_Manager.Instance.loading.SetActive (true);
					if (prizeValue == 0) {
						if (ep > 0) {
							OnGetMatchedLater ();
						} else {
							BottomBarScript.Instance.NotEnoughFreePoints ();
						}
					} else if (prizeValue * 60 <= mp) {
						OnGetMatchedLater ();
					} else {
						BottomBarScript.Instance.NotEnoughMatchPoints (SDK_Manager.Instance.currentPrizeValue * 60 - mp);
					}
				});
			}
		}

		/// <summary>
		/// Starts a non-real-time challenge from a stored request. The receiver must first pass the
		/// same points check, and the fee is taken locally before the match starts. The sender only
		/// loads the request's seed and the competitor's details. The request's seed is what keeps
		/// the random sequence the same for both players. Each int.Parse here throws if the field
		/// is not numeric.
		/// </summary>
		public void PlayOfflineChallenge (ChallengeRequest challengeRequest, bool iAmReceiver)
		{
			// Gives the generator a random seed for now. Both paths replace it with the request's
			// seed, the receiver only once the points callback runs.
			UnityEngine.Random.seed = UnityEngine.Random.Range (1, 10000);
			SDK_Manager.Instance.currentPrizeValue = int.Parse (challengeRequest.prize);
			if (iAmReceiver) {
				canAcceptChallenge = false;
				SDK_Manager.Instance.CheckPlayerGamePoints (() => {
					canAcceptChallenge = true;
				}, (mp, ep, rp, money) => {

					SDK_Manager.Instance.loading.SetActive (true);
					UnityEngine.Random.seed = int.Parse (challengeRequest.seed);
					_Seed = UnityEngine.Random.seed;

					if (SDK_Manager.Instance.currentPrizeValue == 0) {
						if (ep > 0) {
							// Takes one free point or prize * 60 match points before the match. A
							// non-empty ChallengeRequestID then sends OnGetMatchedLater straight
							// to loading the game.
							SDK_Manager.Instance.freePoints--;
							_ChallengeRequestID = challengeRequest.id.ToString ();
							_CompetitorName = challengeRequest.username;
							_CompetitorMemberID = int.Parse (challengeRequest.mid);
							OnGetMatchedLater ();
						} else {
							BottomBarScript.Instance.NotEnoughFreePoints ();

						}
					} else if (SDK_Manager.Instance.currentPrizeValue * 60 <= mp) {
						SDK_Manager.Instance.matchPoints -= SDK_Manager.Instance.currentPrizeValue * 60;
						_ChallengeRequestID = challengeRequest.id.ToString ();
						_CompetitorName = challengeRequest.username;
						_CompetitorMemberID = int.Parse (challengeRequest.mid);
						OnGetMatchedLater ();
					} else {
						BottomBarScript.Instance.NotEnoughMatchPoints (SDK_Manager.Instance.currentPrizeValue * 60 - mp);
					}
				});
			} else {

				UnityEngine.Random.seed = int.Parse (challengeRequest.seed);
				_Seed = UnityEngine.Random.seed;
				_ChallengeRequestID = challengeRequest.id.ToString ();
				// The sender side reads the competitor fields, competitorUsername and
				// competitorMid, instead of the receiver's username and mid.
				_CompetitorName = challengeRequest.competitorUsername;
				_CompetitorMemberID = int.Parse (challengeRequest.competitorMid);
				OnGetMatchedLater ();
			}

		}

		public void SetAcceptRequests (bool set)
		{
			canAcceptChallenge = set;
		}

		/// <summary>
		/// Sends a real-time "invite" to an online friend found by member ID. A lag that is too
		/// high, or a friend the client does not know, hides the pending popup and resets all match
		/// state before returning.
		/// </summary>
		public void ChallengeOnlineFriend (string mid)
		{
			if(SDK_Manager.Instance.settings.featureBlocking.blockOnlineChallenge)
			{
				Alerts.GenericMessage("This game doesn't support Real Time Challenges");
				return;
			}

			if (Lag > maxAllowedLag) {
				Alerts.Instance.requestSentMsg.transform.parent.gameObject.SetActive(false);
				Alerts.GenericMessage ("Your current internet connection has a high lag value.\nIt's not recommended to play a Real Time match. You can still challenge Friends under the Friends Tab or play Smart Match instead.");
				ResetFlags ();
				return;
			}
			canAcceptChallenge = false;
			invitee = smartFox.UserManager.GetUserByName (mid);
			if (invitee == null) {
				Alerts.Instance.requestSentMsg.transform.parent.gameObject.SetActive(false);
				Alerts.GenericMessage ("Something went wrong, please try again");
				ResetFlags ();
				return;
			}

			// Both ChallengeOnlineFriend and ModifyChallengeRequest build the invitation with the
			// same keys. The receiver reads "prize" and "name" from it.
			sentInvitation = new SFSObject ();
			sentInvitation.PutInt ("prize", SDK_Manager.Instance.currentPrizeValue);
			sentInvitation.PutUtfString ("inviter", SDK_Manager.Instance.memberID.ToString ());
			sentInvitation.PutUtfString ("invitee", mid);
			sentInvitation.PutUtfString ("name", SDK_Manager.Instance.memberName);

			smartFox.Send (new PrivateMessageRequest ("invite", invitee.Id, sentInvitation));
		}

		/// <summary>
		/// Answers a received invitation. High lag sends "highLag" back to the inviter. Otherwise
		/// the same points rules as OnSmartChallenge apply: a successful check sends "accept",
		/// which makes the inviter create the match room, and a shortfall sends "not enough
		/// points".
		/// </summary>
		public void AcceptChallenge ()
		{
			if (Lag > maxAllowedLag) {
				Alerts.Instance.CloseAnyPopup ();
				Alerts.GenericMessage ("Your current internet connection has a high lag value.\nIt's not recommended to play a Real Time match. You can still challenge Friends under the Friends Tab or play Smart Match instead.");
				if (inviter != null) {
					smartFox.Send (new PrivateMessageRequest ("highLag", inviter.Id));
				}
				ResetFlags ();
				return;
			}

			if (receivedInvitation != null) {
				canAcceptChallenge = false;
				SDK_Manager.Instance.CheckPlayerGamePoints (() => {
					ResetFlags ();
				}, (mp, ep, rp, money) => {
					SDK_Manager.Instance.loading.SetActive (true);
					if (SDK_Manager.Instance.currentPrizeValue == 0) {
						if (ep > 0) {
							canAcceptChallenge = false;
							if (inviter != null) {
								smartFox.Send (new PrivateMessageRequest ("accept", inviter.Id));
							}
						} else {
							SDK_Manager.Instance.loading.SetActive (false);
							BottomBarScript.Instance.NotEnoughFreePoints ();
							if (inviter != null) {
								smartFox.Send (new PrivateMessageRequest ("not enough points", inviter.Id));
							}
							ResetFlags ();
						}
					} else if (SDK_Manager.Instance.currentPrizeValue * 60 <= mp) {
						canAcceptChallenge = false;
						if (inviter != null) {
							smartFox.Send (new PrivateMessageRequest ("accept", inviter.Id));
						}
					} else {
						BottomBarScript.Instance.NotEnoughMatchPoints (SDK_Manager.Instance.currentPrizeValue * 60 - mp);
						if (inviter != null) {
							smartFox.Send (new PrivateMessageRequest ("not enough points", inviter.Id));
						}
						ResetFlags ();
					}
				});
			} else {
				ResetFlags ();
				Alerts.GenericMessage ("Something went wrong, please try again");
				if (inviter != null) {
					smartFox.Send (new PrivateMessageRequest ("error", inviter.Id));
				}
				Alerts.Error ("receivedInvitation is null!");
			}
		}

		/// <summary>
		/// Sends "refuse" to the inviter when an invitation is pending, or "error" when none is.
		/// The match state is reset in both cases.
		/// </summary>
		public void RefuseChallenge ()
        {
            if (receivedInvitation != null)
            {
                smartFox.Send(new PrivateMessageRequest("refuse", inviter.Id));
                receivedInvitation = null;
                inviter = null;
            }
            else
            {
                Alerts.GenericMessage("Something went wrong, please try again");
                Alerts.Error("receivedInvitation is null!");
                if (inviter != null)
                {
                    smartFox.Send(new PrivateMessageRequest("error", inviter.Id));
                }
            }
            ResetFlags();
        }

		/// <summary>
		/// The cancel goes to the friend selected in Alerts, and only if that friend is online. On
		/// the receiving side it is honoured only when it comes from that user's current inviter.
		/// </summary>
		public void CancelChallengeRequest(){
			if (!string.IsNullOrEmpty (Alerts.Instance.selectedOnlineFriendMid)) {
				if (IsOnline (Alerts.Instance.selectedOnlineFriendMid))
					smartFox.Send (new PrivateMessageRequest ("Cancel Challenge", smartFox.UserManager.GetUserByName (Alerts.Instance.selectedOnlineFriendMid).Id));
			} else {
				Alerts.GenericMessage ("Something went wrong, please try again");
				Alerts.Error ("selectedOnlineFriendMid is null!");
				if (invitee != null) {
					smartFox.Send (new PrivateMessageRequest ("error", invitee.Id));
				}
			}
			ResetFlags ();
		}
		/// <summary>
		/// Re-sends a challenge as "modify". The receiver accepts a modify even when
		/// canAcceptChallenge is false and refuses it only during a started game. ResetFlags first
		/// clears the earlier invitation state before the new one is built.
		/// </summary>
		public void ModifyChallengeRequest (string mid)
		{
			if (Lag > maxAllowedLag) {
				Alerts.Instance.CloseAnyPopup ();
				Alerts.Instance.requestReceivedMsg.transform.parent.gameObject.SetActive (false);
				if (inviter != null || receivedInvitation != null) {
					// The friend is told about the lag only when this side is holding an
					// invitation or an inviter.
					smartFox.Send (new PrivateMessageRequest ("highLag", smartFox.UserManager.GetUserByName (mid).Id));
				}
				ResetFlags ();
				Alerts.GenericMessage ("Your current internet connection has a high lag value.\nIt's not recommended to play a Real Time match. You can still challenge Friends under the Friends Tab or play Smart Match instead.");
				return;
			}
			ResetFlags ();
			canAcceptChallenge = false;
			invitee = smartFox.UserManager.GetUserByName (mid);
			if (invitee == null) {
				Alerts.Instance.requestSentMsg.transform.parent.gameObject.SetActive(false);
				Alerts.GenericMessage ("Something went wrong, please try again");
				ResetFlags ();
				return;
			}
			sentInvitation = new SFSObject ();
			sentInvitation.PutInt ("prize", SDK_Manager.Instance.currentPrizeValue);
			sentInvitation.PutUtfString ("inviter", SDK_Manager.Instance.memberID.ToString ());
			sentInvitation.PutUtfString ("invitee", mid);
			sentInvitation.PutUtfString ("name", SDK_Manager.Instance.memberName);
			smartFox.Send (new PrivateMessageRequest ("modify", invitee.Id, sentInvitation));
		}



		/// <summary>
		/// Starts a local match with a seed from 0 to 9999, since the integer Range excludes its
		/// upper bound. canAcceptChallenge is cleared so that invites are refused during play.
		/// </summary>
		public void StartSinglePlayerMatch ()
		{
			if(SDK_Manager.Instance.settings.featureBlocking.blockSinglePlayer)
			{
				Alerts.GenericMessage("This game doesn't support Single Player mode");
				return;	
			}

			canAcceptChallenge = false;
			gameStarted = true;
			UnityEngine.Random.seed = UnityEngine.Random.Range (0, 10000);
			MenuManager.Instance.SwitchTo (MenuManager.Instance.game);
		}

		/// <summary>
		/// Does nothing while a game is running. Without a challenge ID it asks the tournament
		/// component for a tournament and seed, and on success takes prize * 60 match points before
		/// loading. An error shows the message and re-enables challenges.
		/// </summary>
		public void OnGetMatchedLater ()
		{
			if (!gameStarted) {
				_BalanceBeforeMatch = SDK_Manager.Instance.matchPoints;
				canAcceptChallenge = false;
				SDK_Manager.Instance.loading.SetActive (true);
				if (string.IsNullOrEmpty (ChallengeRequestID)) {
					SDK_Manager.Instance.GetComponent<ChallengeTournamentInitializeSmartMatch> ().Execute (SDK_Manager.Instance.currentPrizeValue, (success, tournamentID, seed, error) => {

						SDK_Manager.Instance.loading.SetActive (false);
						if (!string.IsNullOrEmpty (error)) {
							canAcceptChallenge = true;
							Alerts.GenericMessage (error);
						} else {
							_TournamentID = tournamentID;
							_Seed = int.Parse (seed);
							SDK_Manager.Instance.matchPoints -= SDK_Manager.Instance.currentPrizeValue * 60;
							LoadGameSceneNotSmartFox ();
						}
					});
				} else {
					LoadGameSceneNotSmartFox ();
				}
			}
		}

		/// <summary>
		/// Loads the game with no SmartFox room: it leaves any room, seeds Random from Seed so play
		/// follows the agreed sequence, and flags the match as get-matched-later before switching
		/// menus.
		/// </summary>
		private void LoadGameSceneNotSmartFox()
		{
			SDK_Manager.Instance.loading.SetActive (false);
			LeaveRoom ();
			SDK_Manager.Debug ("Loading Game Scene, get matched later mode");
			SDK_Manager.Instance.loading.SetActive (false);
			UnityEngine.Random.seed = Seed;
			// Reads the balance again at load time, after any deduction made in
			// OnGetMatchedLater's callback.
			_BalanceBeforeMatch = SDK_Manager.Instance.matchPoints;
			_PlayerScore = 0;
			gameStarted = true;
			canAcceptChallenge = true;
			receivedInvitation = null;
			sentInvitation = null;
			Alerts.Instance.CloseAnyPopup ();
			_GetMatchedLater = true;
			MenuManager.Instance.SwitchTo (MenuManager.Instance.game);
		}

		/// <summary>
		/// Prepares a real-time match once the room holds a second user. It records that user as
		/// the competitor, takes their member ID from the user name, and loads their avatar and
		/// flag. The room owner creates the tournament and sends "switchToGame". Because the server
		/// echoes that message to its sender, both players switch through OnPrivateMessage. Both
		/// sides take the seed from the room variable.
		/// </summary>
		private void LoadGameScene (Room room)
		{
			SDK_Manager.Debug ("Loading Game Scene, room name = " + room.Name);
			// The balance is stored as it will be after the prize * 60 fee, before any fee has
			// been taken.
			_BalanceBeforeMatch = SDK_Manager.Instance.matchPoints - SDK_Manager.Instance.currentPrizeValue * 60;
			if (!gameStarted && room.UserCount > 1) {

				SDK_Manager.Instance.loading.SetActive (true);
				Alerts.Instance.CloseAnyPopup ();

				foreach (User user in room.UserList) {
					if (!user.Equals (smartFox.MySelf)) {
						currentCompetitor = user;
						_CompetitorMemberID = int.Parse (user.Name);
						_CompetitorName = user.GetVariable ("name").GetStringValue ();
						_CompetitorAvatar = user.GetVariable ("avatar").GetStringValue ();
						_CompetitorFlag = user.GetVariable ("flag").GetStringValue ();

						SDK_Manager.Instance.GetPic (_CompetitorAvatar, (sprite) => {
							PlacedMenu.Instance.competitorPic.sprite = sprite;
							Resources.UnloadUnusedAssets ();
						});
						SDK_Manager.Instance.GetPic (_CompetitorFlag, (sprite) => {
							PlacedMenu.Instance.competitorFlag.sprite = sprite;
							Resources.UnloadUnusedAssets ();
						});
					}
				}

				// "owner" is the member ID that the inviter wrote into the room variables when it
				// handled "accept".
				if (room.GetVariable ("owner").GetIntValue ().Equals (SDK_Manager.Instance.memberID)) {
					_PlayerIsCreator = true;
					SDK_Manager.Instance.GetComponent<ChallengeTournamentInitializeCompetitors> ().Execute (SDK_Manager.Instance.currentPrizeValue, new int[]{ _CompetitorMemberID }, (success, tournamentID, error) => {
						// When tournament creation fails, both sides are marked as errored through
						// a "match error" message, and no "switchToGame" is sent.
						if (!string.IsNullOrEmpty (error)) {
							SDK_Manager.Instance.loading.SetActive (false);
							Alerts.GenericMessage (error);
							_MatchError = true;
							if (currentCompetitor != null) {
								smartFox.Send (new PrivateMessageRequest ("match error", currentCompetitor.Id));
							}
						} else {
							_TournamentID = tournamentID;
							ISFSObject data = new SFSObject ();
							data.PutUtfString ("tournamentID", tournamentID);
							smartFox.Send (new PrivateMessageRequest ("switchToGame", currentCompetitor.Id, data));
						}
					});
				} else {
					_PlayerIsCreator = false;
				}

				UnityEngine.Random.seed = room.GetVariable ("seed").GetIntValue ();
				_Seed = UnityEngine.Random.seed;
			}
		}

		/// <summary>
		/// Creates a new client only when not connected, registers every event handler, and
		/// connects. The connection result arrives later in OnConnection. LOGOUT gets two handlers,
		/// so both OnLogout and OnLOGOUT run on each logout.
		/// </summary>
		public void ConnectSmartFox ()
		{
			if (!IsConnected) {
				smartFox = new SmartFox (true);

				smartFox.AddEventListener (SFSEvent.CONNECTION, OnConnection);
				smartFox.AddEventListener (SFSEvent.CONNECTION_LOST, OnConnectionLost);
				smartFox.AddEventListener (SFSEvent.LOGIN, OnLogin);
				smartFox.AddEventListener (SFSEvent.LOGIN_ERROR, OnLoginError);
				smartFox.AddEventListener (SFSEvent.ROOM_ADD, OnRoomCreated);
				smartFox.AddEventListener (SFSEvent.ROOM_JOIN, OnRoomJoin);
				smartFox.AddEventListener (SFSEvent.ROOM_JOIN_ERROR, OnRoomJoinError);
				smartFox.AddEventListener (SFSEvent.ROOM_CREATION_ERROR, OnRoomCreateError);
				smartFox.AddEventListener (SFSEvent.LOGOUT, OnLogout);
				smartFox.AddEventListener (SFSEvent.USER_VARIABLES_UPDATE, OnUserVariableUpdate);
				smartFox.AddEventListener (SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
				smartFox.AddEventListener (SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
				smartFox.AddEventListener (SFSEvent.PRIVATE_MESSAGE, OnPrivateMessage);
				smartFox.AddEventListener (SFSEvent.LOGOUT, OnLOGOUT);

				smartFox.AddEventListener (SFSEvent.PING_PONG, OnPING_PONG);

				smartFox.AddLogListener (logLevel, OnDebugMessage);

				smartFox.Connect (serverName, serverPort);	
			}
		}

		/// <summary>
		/// Records whether the drop is a lobby refresh, so that OnConnectionLost knows whether to
		/// reconnect. Room tracking and the created-room count are cleared either way.
		/// </summary>
		public void DisconnectSmartFox (bool lobbyRefresh)
		{
			SDK_Manager.Debug ("Disconnecting from SmartFox");
			lobbyLogout = lobbyRefresh;
			if (smartFox != null) {
				if (smartFox.IsConnected) {
					smartFox.Disconnect ();
				}
				gameStarted = false;
			}
			currentRoom = string.Empty;
			createdRooms = 0;
		}

		/// <summary>
		/// Returns the member IDs of other users in the named room, leaving out the player,
		/// duplicates and anyone whose "champion" flag is true. It returns null when not connected
		/// or when the room is missing or empty. If no client exists it starts a connection, but
		/// the connection is not ready in the same call.
		/// </summary>
		public List<string> GetUsersInRoom (string RoomName)
		{

			if (smartFox == null) {
				ConnectSmartFox ();
			}
			
			List<string> usersInRoom = null;
			if (IsConnected) {
				Room room = smartFox.GetRoomByName (RoomName);
				if (room != null && room.UserList != null && room.UserList.Count > 0) {
					List<User> users = room.UserList;
					usersInRoom = new List<string> ();
					if (users.Contains (smartFox.MySelf)) {
						users.Remove (smartFox.MySelf);
					}					
					foreach (User user in users) {
						if (!usersInRoom.Contains (user.Name)) {
							if (!user.ContainsVariable ("champion")) {
								usersInRoom.Add (user.Name);
							} else {
								if (user.ContainsVariable ("champion") && !user.GetVariable ("champion").GetBoolValue ()) {
									usersInRoom.Add (user.Name);
								}
							}	
						}
					}
					SDK_Manager.Debug ("Found " + usersInRoom.Count + " users");
				}
			}
			return usersInRoom;
		}

		/// <summary>
		/// The champion-mode counterpart: it keeps only users whose "champion" variable is true and
		/// builds a Friend from their ID, name and avatar. It returns null under the same
		/// conditions as GetUsersInRoom.
		/// </summary>
		public List<Friend> GetUsersInRoomChampionMode (string RoomName)
		{
			if (smartFox == null) {
				ConnectSmartFox ();
			}
			
			List<Friend> usersInRoom = null;
			if (IsConnected) {
				Room room = smartFox.GetRoomByName (RoomName);
				if (room != null && room.UserList != null && room.UserList.Count > 0) {
					usersInRoom = new List<Friend> ();
					List<User> users = room.UserList;
					if (users.Contains (smartFox.MySelf)) {
						users.Remove (smartFox.MySelf);
					}					
					SDK_Manager.Debug ("Found " + users.Count + " users");
					foreach (User user in users) {
						if (user.ContainsVariable ("champion") && user.GetVariable ("champion").GetBoolValue ()) {
							Friend friend = new Friend ();
							friend.member_id = user.Name;
							friend.name = user.GetVariable ("name").GetStringValue ();
							friend.avatar_image = user.GetVariable ("avatar").GetStringValue ();
							usersInRoom.Add (friend);
						}
					}
				}
			}
			return usersInRoom;
		}

		/// <summary>
		/// currentRoom is cleared even when not connected. gameStarted is cleared only when a leave
		/// request is actually sent.
		/// </summary>
		public void LeaveRoom ()
		{
			currentRoom = string.Empty;
			if (IsConnected && smartFox.LastJoinedRoom != null) {
				gameStarted = false;
				smartFox.Send (new LeaveRoomRequest (smartFox.LastJoinedRoom));
			}
		}

		/// <summary>
		/// Resets the match, disables the play-again button so that it cannot be pressed twice, and
		/// rejoins the lobby after a short delay.
		/// </summary>
		public void JoinLobbyDelayed()
		{
			ResetFlags();
			PlacedMenu.Instance.playAgainButton.GetComponent<UnityEngine.UI.Button>().interactable = false;
			StartCoroutine(JoinLobbyLaterCoroutine());
		}

		/// <summary>
		/// After a 0.2-second wait, 3 or more created rooms trigger a full logout. OnLOGOUT then
		/// logs back in, and OnLogin calls JoinLobby. Fewer rooms lead to a direct JoinLobby.
		/// </summary>
		IEnumerator JoinLobbyLaterCoroutine()
		{
			yield return new WaitForSeconds(0.2f);
			if (createdRooms >= 3) {
				createdRooms = 0;
				delayedJoinLobby = true;
				smartFox.EnableLagMonitor (false);
				smartFox.Send (new LogoutRequest ());
				currentRoom = string.Empty;
			} else {
				JoinLobby ();
			}
		}

		/// <summary>
		/// Returns every match, invitation and competitor field to its idle value, including the
		/// static match state, and hides the loading overlay. Afterwards challenges can be accepted
		/// again and no game counts as started.
		/// </summary>
		void ResetFlags ()
		{
			_GetMatchedLater = false;
			_RealTimeMatch = false;
			_CompetitorAvatar = string.Empty;
			_CompetitorFlag = string.Empty;
			_CompetitorMemberID = 0;
			_CompetitorName = string.Empty;
			_CompetitorSurrendered = false;
			_PlayerSurrendered = false;
			_RoomID = string.Empty;
			_PlayerScore = 0;
			_CompetitorScore = 0;
			_ChallengeRequestID = string.Empty;
			_Seed = 0;
			_MatchError = false;
			_PlayerCheat = false;
			_CompetitorCheat = false;
			_TournamentID = string.Empty;
			_BalanceBeforeMatch = 0;
			_CurrentMatchResultStatus = MatchResultStatus.StillPlaying;
			_PlayerIsCreator = false;

			dontPayFee = false;
			canAcceptChallenge = true;
			gameStarted = false;
			playerFinishedGame = false;
			competitorFinishedGame = false;
			allPlayersFinished = false;
			playerReady = false;
			competitorReady = false;
			allPlayersReady = false;
			receivedInvitation = null;
			inviter = null;
			sentInvitation = null;
			invitee = null;
			currentCompetitor = null;
			playerFinalScoreReceived = false;
			competitorFinalScoreReceived = false;
			SDK_Manager.Instance.loading.SetActive (false);
		}

		/// <summary>
		/// Publishes "reset" user variables with score 0, not ready, not finished and the champion
		/// flag. canAcceptChallenge stays false until the "reset" echo in OnUserVariableUpdate
		/// turns it back on and joins "The Lobby".
		/// </summary>
		public void JoinLobby ()
		{
			SDK_Manager.Debug ("JoinLobby()");
			ResetFlags ();
			canAcceptChallenge = false;
			StopCheckingAllPlayersFinished ();
			if (IsConnected) {
				List<UserVariable> vars = new List<UserVariable> {
					new SFSUserVariable ("type", "reset"), new SFSUserVariable ("score", 0), new SFSUserVariable ("ready", false), new SFSUserVariable ("finished", false),  new SFSUserVariable ("champion", SDK_Manager.Instance.championshipMode)
				};
				smartFox.Send (new SetUserVariablesRequest (vars));
			}
		}

		/// <summary>
		/// Never switches rooms while the game menu is showing. When already in a room, the request
		/// names that room's ID as the one to leave, and it is skipped if the target is the room
		/// already joined.
		/// </summary>
		public void JoinRoom (string roomName)
		{
			if (IsConnected && MenuManager.Instance.activeMenu != MenuManager.Instance.game) {
				if (smartFox.LastJoinedRoom != null) {
					SDK_Manager.Debug ("Trying to join " + roomName + " and currentRoom = " + smartFox.LastJoinedRoom.Name);
					if (!smartFox.LastJoinedRoom.Name.Equals (roomName)) {
						smartFox.Send (new JoinRoomRequest (roomName, null, smartFox.LastJoinedRoom.Id));
					}
				} else {
					smartFox.Send (new JoinRoomRequest (roomName));
				}
			}
		}

		/// <summary>
		/// A user counts as online when the client's UserManager knows that member ID as a user
		/// name.
		/// </summary>
		public bool IsOnline (string mid)
		{
			if (IsConnected) {
				return smartFox.UserManager.ContainsUserName (mid);
			} else {
				return false;
			}
		}

		/// <summary>
		/// Reads the avatar variable of a known user. It returns an empty string when not
		/// connected.
		/// </summary>
		public string GetPlayerAvatar(string mid)
		{
			if(IsConnected)
			{
				return smartFox.UserManager.GetUserByName(mid).GetVariable("avatar").GetStringValue();
			}
			else
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Asks an online friend to reload offline requests. Their handler for "loadOfflineRequest"
		/// calls NotificationsMenu_CD.LoadRequests.
		/// </summary>
		public void TellPlayerToLoadOfflineRequests (string mid)
		{
			if (IsOnline (mid)) {
				smartFox.Send (new PrivateMessageRequest ("loadOfflineRequest", smartFox.UserManager.GetUserByName (mid).Id));
			}
		}

		/// <summary>
		/// Ignored once the player has finished. A real-time match publishes the score and finished
		/// flag and starts the finished check. Other matches keep the score locally and end as soon
		/// as finished is true.
		/// </summary>
		public void GameUpdate (int score, bool finished)
		{
			if (playerFinishedGame == false) {
				playerFinishedGame = finished;
				if (RealTimeMatch) {
					_PlayerScore = score;
					List<UserVariable> vars = new List<UserVariable> {
						new SFSUserVariable ("type", "update"), new SFSUserVariable ("score", score), new SFSUserVariable ("finished", finished)
					};
					smartFox.Send (new SetUserVariablesRequest (vars));
					if (playerFinishedGame) {
						StartCheckingAllPlayersFinished ();
					}
				} else {
					_PlayerScore = score;
					if (playerFinishedGame) {
						solneVoGame.MultiplayerEnded ();
					}
				}
			}
		}

		/// <summary>
		/// Forwards game-defined data as JSON in a "c_u" message. The competitor's handler
		/// deserializes it and passes it to GetCustomUpdate while their game menu is active.
		/// </summary>
		public void CustomUpdate (Dictionary<string, object> updates)
		{
			if (!playerFinishedGame) {
				ISFSObject parameters = new SFSObject ();
				parameters.PutUtfString ("data", MiniJSON.Json.Serialize (updates));
				smartFox.Send (new PrivateMessageRequest ("c_u", currentCompetitor.Id, parameters));
			}
		}

		/// <summary>
		/// Sends the player's own match verdict with optional update data. PlayerWon,
		/// CompetitorWon, Draw and Error each mark the player as finished, and Error also marks a
		/// match error. The status travels as its enum name and is read back with Enum.Parse, so
		/// both sides need the same MatchResultStatus names.
		/// </summary>
		public void CustomUpdateNonScoreGame (Dictionary<string, object> updates, MatchResultStatus matchStatus)
		{
			if (!playerFinishedGame) {
				ISFSObject parameters = new SFSObject ();
				if (updates != null) {
					parameters.PutUtfString ("updates", MiniJSON.Json.Serialize (updates));
				}
				_CurrentMatchResultStatus = matchStatus;
				switch (matchStatus) {
				case MatchResultStatus.StillPlaying:
					playerFinishedGame = false;
					break;
				case MatchResultStatus.PlayerWon:
					playerFinishedGame = true;
					break;
				case MatchResultStatus.CompetitorWon:
					playerFinishedGame = true;
					break;
				case MatchResultStatus.Draw:
					playerFinishedGame = true;
					break;
				case MatchResultStatus.Error:
					playerFinishedGame = true;
					_MatchError = true;
					break;
				default:
					playerFinishedGame = false;
					break;
				}
				parameters.PutUtfString ("matchStatus", matchStatus.ToString ());
				smartFox.Send (new PrivateMessageRequest ("c_u_nonScore", currentCompetitor.Id, parameters));
			}
		}

		/// <summary>
		/// Publishes the "start" variables. Their echo in OnUserVariableUpdate marks this player as
		/// ready, and the competitor's copy marks them ready on the other side.
		/// </summary>
		public void ReadyToPlay ()
		{
			List<UserVariable> vars = new List<UserVariable> {
				new SFSUserVariable ("type", "start"), new SFSUserVariable ("score", 0), new SFSUserVariable ("finished", false), new SFSUserVariable ("ready", true)
			};
			smartFox.Send (new SetUserVariablesRequest (vars));
		}

		/// <summary>
		/// A player who has already finished simply ends the match. If either score is still 0, the
		/// match is treated as an error for both sides instead of a surrender. Otherwise the echo
		/// of "surrender" starts the finished check, which ends the match.
		/// </summary>
		public void Surrender ()
		{
			if (playerFinishedGame) {
				solneVoGame.MultiplayerEnded ();
			} else if (_PlayerScore == 0 || _CompetitorScore == 0) {
				smartFox.Send (new PrivateMessageRequest ("match error", currentCompetitor.Id));
				_MatchError = true;
				solneVoGame.MultiplayerEnded ();
			} else {
				_PlayerSurrendered = true;
				smartFox.Send (new PrivateMessageRequest ("surrender", currentCompetitor.Id));
			}
		}

		#region SmartFoxServer Event Listeners

		/// <summary>
		/// On success it logs in with the member ID as user name and an empty password into the
		/// zone set in settings. On failure the alert's callback ends any match in progress.
		/// </summary>
		public void OnConnection (BaseEvent evt)
		{
			bool success = (bool)evt.Params ["success"];
			string error = (string)evt.Params ["errorMessage"];

			SDK_Manager.Debug ("On Connection callback got: " + success + " (error : <" + error + ">)");

			if (success) {
				serverConnectionStatusMessage = "Connection succesful!";
				smartFox.Send (new LoginRequest (SDK_Manager.Instance.memberID.ToString (), string.Empty, SDK_Manager.Instance.settings.zone));
			} else {
				serverConnectionStatusMessage = "Can't connect to server!";
				Alerts.GenericMessage ("Can't connect to server!", () => {
					if (MenuManager.Instance.activeMenu == MenuManager.Instance.game) {
						solneVoGame.MultiplayerEnded ();
					}
				});
			}
		}

		/// <summary>
		/// Removes all listeners from the dropped client, then reconnects if this was a lobby
		/// refresh. ConnectSmartFox builds a new client because IsConnected is now false.
		/// </summary>
		public void OnConnectionLost (BaseEvent evt)
		{
			SDK_Manager.Debug ("Connection was lost, Reason: " + (string)evt.Params ["reason"]);

			smartFox.RemoveAllEventListeners ();
			if (lobbyLogout) {
				ConnectSmartFox ();
			}

			serverConnectionStatusMessage = "Connection was lost, Reason: " + (string)evt.Params ["reason"];
			if (MenuManager.Instance.activeMenu == MenuManager.Instance.lobby) {
				LobbyMenu.Instance.RefreshFriendsList ();					
			} else if (MenuManager.Instance.activeMenu == MenuManager.Instance.game) {
				Alerts.GenericMessage ("Can't connect to server!", () => {
					if (MenuManager.Instance.activeMenu == MenuManager.Instance.game) {
						solneVoGame.MultiplayerEnded ();
					}
				});
			}
		}

		/// <summary>
		/// Publishes the player's profile as "init" variables, which other clients read for names,
		/// avatars and flags. It then starts the lag monitor at a 4-second interval averaged over
		/// 30 samples, and joins the lobby.
		/// </summary>
		public void OnLogin (BaseEvent evt)
		{
			SDK_Manager.Debug ("Logged in successfully");

			List<UserVariable> vars = new List<UserVariable> {
				new SFSUserVariable ("type", "init"), new SFSUserVariable ("name", SDK_Manager.Instance.memberName), new SFSUserVariable ("avatar", SDK_Manager.Instance.avatarUrl), new SFSUserVariable ("ready", false), new SFSUserVariable ("flag", SDK_Manager.Instance.flagUrl)
			};
			smartFox.Send (new SetUserVariablesRequest (vars));

			Lag = 0;
			smartFox.EnableLagMonitor (true, 4, 30);
			JoinLobby ();
		}

		/// <summary>
		/// A relogin happens only for the logout started by JoinLobbyLaterCoroutine. The flag is
		/// cleared after every logout.
		/// </summary>
		public void OnLOGOUT (BaseEvent evt)
		{
			if (delayedJoinLobby) {
				smartFox.Send (new LoginRequest (SDK_Manager.Instance.memberID.ToString (), string.Empty, SDK_Manager.Instance.settings.zone));
			}
			delayedJoinLobby = false;
		}

		/// <summary>
		/// lagValue is the monitor's average, which feeds Lag and the inspector copy.
		/// </summary>
		public void OnPING_PONG (BaseEvent evt)
		{
			Lag = (int)evt.Params ["lagValue"];
			lag = Lag;
		}

		/// <summary>
		/// A failed login shows the cannot-login notice and logs the member out of the extended
		/// menu.
		/// </summary>
		public void OnLoginError (BaseEvent evt)
		{
			SDK_Manager.Debug ("Login error: " + (string)evt.Params ["errorMessage"]);
			Alerts.Instance.cantLogin.SetActive (true);
			ExtendedMenu.Instance.Logout ();
		}

		public void OnRoomJoinError (BaseEvent evt)
		{
			SDK_Manager.Debug ("ROOM_JOIN_ERROR: " + (string)evt.Params ["errorMessage"]);
			Alerts.Instance.CloseAnyPopup ();
			Alerts.GenericMessage ("Something went wrong, please try again");
		}

		public void OnRoomCreateError (BaseEvent evt)
		{
			SDK_Manager.Debug ("ROOM_CREATION_ERROR: " + (string)evt.Params ["errorMessage"]);
			Alerts.Instance.CloseAnyPopup ();
			Alerts.GenericMessage ("Something went wrong, please try again");
		}

		void OnLogout (BaseEvent evt)
		{
			SDK_Manager.Debug ("OnLogout");
		}

		public void OnDebugMessage (BaseEvent evt)
		{
			string message = (string)evt.Params ["message"];
			SDK_Manager.Debug ("[SFS DEBUG] " + message);
		}

		/// <summary>
		/// Every variable update sent here carries a "type", which tells this handler what kind of
		/// update arrived. The echo of the player's own update and another user's update are
		/// handled in separate branches.
		/// </summary>
		void OnUserVariableUpdate (BaseEvent evt)
		{
			User user = (SFSUser)evt.Params ["user"];
			if (user == smartFox.MySelf) {                 // I am the one who updated my variable

				switch (user.GetVariable ("type").GetStringValue ()) {
				case "start":
					// The player's own "start" echo counts only inside a match room. A room
					// without exactly two users ends the match with no fee. Otherwise "start" is
					// republished on each echo until the competitor's start has been seen.
					if (!currentRoom.Equals ("The Lobby") && smartFox.RoomManager.ContainsRoom (currentRoom)) {
						playerReady = true;
						playerFinishedGame = false;
						int userCount = this.smartFox.RoomManager.GetRoomByName (currentRoom).UserCount;
						if (userCount != 2) {
							SDK_Manager.Debug ("Quit Game and don't pay fee");
							dontPayFee = true;
							solneVoGame.MultiplayerEnded ();
						} else {
							if (!competitorReady) {
								ReadyToPlay ();
							}
						}
					}
					break;
				case "update":
					// The echo of GameUpdate or the Update resend stores the player's score. A
					// finished flag arms the finished check.
					_PlayerScore = user.GetVariable ("score").GetIntValue ();
					playerFinishedGame = user.GetVariable ("finished").GetBoolValue ();
					if (playerFinishedGame) {
						StartCheckingAllPlayersFinished ();
					}
					break;
				case "reset":
					// The echo of JoinLobby's reset re-enables challenges and moves into "The
					// Lobby" if the player is not already there.
					canAcceptChallenge = true;
					if (!currentRoom.Equals ("The Lobby")) {
						JoinRoom ("The Lobby");
					}
					break;
				case "init":
					SDK_Manager.Debug ("Initializing variables");
					break;
				default:
					break;
				}
			}


			if (user != smartFox.MySelf) {                 // Someone else updated his variable

				switch (user.GetVariable ("type").GetStringValue ()) {
				case "start":
					// The competitor's "start" marks them ready, but only while in a match room.
					if (!currentRoom.Equals ("The Lobby") && smartFox.RoomManager.ContainsRoom (currentRoom)) {
						if (!competitorReady) {
							competitorReady = true;
						}
						competitorFinishedGame = false;
					}
					break;
				case "update":

					// The competitor's score goes to the game at once. When they report finished,
					// the finished check starts on this side as well.
					_CompetitorScore = user.GetVariable ("score").GetIntValue ();
					competitorFinishedGame = user.GetVariable ("finished").GetBoolValue ();
					solneVoGame.GetRealTimeUpdate (_CompetitorScore);
					if (competitorFinishedGame) {
						StartCheckingAllPlayersFinished ();
					}					

					break;

				case "init":
					break;
				case "reset":
					break;
				default:
					break;
				}
			}
		}

		/// <summary>
		/// Private messages are echoed to their sender, so this handler runs once for messages the
		/// player sent and once for messages from others, each with its own switch. An echo
		/// confirms this side's own step, and a message from another user drives the shared
		/// protocol.
		/// </summary>
		private void OnPrivateMessage (BaseEvent evt)
		{
			User sender = (User)evt.Params ["sender"];
			string message = (string)evt.Params ["message"];
			SDK_Manager.Debug (("User " + sender.GetVariable ("name").GetStringValue () + " sent me this PM:" + message));
			if (sender == smartFox.MySelf) {
				switch (message) {
				// The echo of "switchToGame" starts the room owner's game, the same way the
				// competitor's copy starts theirs: it arms the 10-second ready check and takes the
				// tournament ID from the data.
				case "switchToGame":
					gameStarted = true;
					canAcceptChallenge = true;
					receivedInvitation = null;
					sentInvitation = null;
					_PlayerScore = 0;
					checkingAllPlayersReadyTimer = 10;
					SDK_Manager.Instance.loading.SetActive (false);
					_RealTimeMatch = true;
					_TournamentID = ((ISFSObject)evt.Params["data"]).GetUtfString("tournamentID");
					MenuManager.Instance.SwitchTo (MenuManager.Instance.game);

					break;

				case "I cheat":
					_PlayerCheat = true;
					if (MenuManager.Instance.activeMenu == MenuManager.Instance.game) {
						solneVoGame.MultiplayerEnded ();
					}

					break;


				case "join":
					// If the invitation was cleared before this echo arrived, the join is
					// abandoned and the lobby is rejoined.
					if (sentInvitation == null) {
						Alerts.Instance.CloseAnyPopup ();
						Alerts.GenericMessage ("Something went wrong, please try again");
						JoinLobby ();
					}
					break;

				case "invite":
					if (sentInvitation == null) {
						ResetFlags ();
					}
					break;

				case "accept":
					if (receivedInvitation == null) {
						SDK_Manager.Instance.loading.SetActive (false);
						Alerts.Instance.CloseAnyPopup ();
						Alerts.GenericMessage ("Something went wrong, match won't start");
						ResetFlags ();
					}
					break;

				case "refuse":

					break;

				case "loadOfflineRequest":
					NotificationsMenu_CD.Instance.LoadRequests ();
					break;
				case "surrender":
					SDK_Manager.Debug ("I Surrnedered");
					_PlayerSurrendered = true;
					StartCheckingAllPlayersFinished ();
					break;
				case "match error":
					_MatchError = true;
					solneVoGame.MultiplayerEnded ();
					break;
				case "final score":
					_PlayerScore = ((ISFSObject)evt.Params ["data"]).GetInt ("score");
					playerFinalScoreReceived = true;
					break;
				case "c_u_nonScore":					
					if (playerFinishedGame && MenuManager.Instance.activeMenu == MenuManager.Instance.game) {
						switch (_CurrentMatchResultStatus) {
						case MatchResultStatus.StillPlaying:
							break;
						case MatchResultStatus.PlayerWon:
							break;
						case MatchResultStatus.CompetitorWon:
							smartFox.Send (new PrivateMessageRequest ("I confirm loss", currentCompetitor.Id));
							StartCheckingAllPlayersFinished ();
							break;
						case MatchResultStatus.Draw:
						case MatchResultStatus.Error:
							solneVoGame.MultiplayerEnded ();
							break;
						default:
							break;
						}
					}
					break;
				case "I confirm loss":
					if (MenuManager.Instance.activeMenu == MenuManager.Instance.game) {
						StopCheckingAllPlayersFinished ();
						// The echo of the player's own loss confirmation closes the match locally
						// as a loss.
						_CurrentMatchResultStatus = MatchResultStatus.CompetitorWon;
						solneVoGame.MultiplayerEnded ();
					}
					break;
				default:
					break;

				}
			}

			if (sender != smartFox.MySelf) {
				switch (message) {
				case "switchToGame":
					gameStarted = true;
					canAcceptChallenge = true;
					receivedInvitation = null;
					sentInvitation = null;
					_PlayerScore = 0;
					checkingAllPlayersReadyTimer = 10;
					SDK_Manager.Instance.loading.SetActive (false);
					_RealTimeMatch = true;
					_TournamentID = ((ISFSObject)evt.Params["data"]).GetUtfString("tournamentID");
					MenuManager.Instance.SwitchTo (MenuManager.Instance.game);

					break;

				case "I cheat":
					// The competitor reported a speed hack. The flag is kept and a running match
					// ends.
					_CompetitorCheat = true;
					if (MenuManager.Instance.activeMenu == MenuManager.Instance.game) {
						solneVoGame.MultiplayerEnded ();
					}

					break;

				case "not enough points":
					Alerts.Instance.CloseAnyPopup ();
					Alerts.GenericMessage (sender.GetVariable ("name").GetStringValue () + " doesn't have enough points to play this match");
					ResetFlags ();
					break;
				case "highLag":
					Alerts.Instance.CloseAnyPopup ();
					Alerts.GenericMessage (sender.GetVariable ("name").GetStringValue () + " has a high lag value.\nIt's not recommended to challenge " + sender.GetVariable ("name").GetStringValue () + " to a Real Time match now.");
					ResetFlags ();
					break;
				case "error":
					JoinLobby ();
					Alerts.Instance.CloseAnyPopup ();
					Alerts.GenericMessage ("Something went wrong, please try your request again");
					break;
				case "join":
					// A "join" carrying a room name is followed only while an invitation is
					// pending. Otherwise the sender gets "error" and this side resets.
					if (receivedInvitation != null) {
						JoinRoom (((ISFSObject)evt.Params ["data"]).GetUtfString ("roomName"));
						SDK_Manager.Instance.loading.SetActive (true);
					} else {
						Alerts.Instance.CloseAnyPopup ();
						Alerts.GenericMessage ("Something went wrong, please try again");
						ResetFlags ();
						smartFox.Send (new PrivateMessageRequest ("error", sender.Id));
					}
					break;


				case "Cancel Challenge":
					// A cancel is honoured only from the user who sent the pending invitation. Any
					// other sender gets "error" back, and this side resets in both cases.
					if (receivedInvitation != null && inviter != null && inviter.Id.Equals (sender.Id)) {
						Alerts.Instance.requestReceivedMsg.transform.parent.gameObject.SetActive (false);
						ResetFlags ();
					} else {
						ResetFlags ();
						smartFox.Send (new PrivateMessageRequest ("error", sender.Id));
					}
					break;                    
				case "Can't receive Challenge":
					ResetFlags ();
					Alerts.Instance.MyFriendCantReceiveOnlineChallenge ();
					break;
				case "modify":
					// A "modify" is refused only during a started game, not when
					// canAcceptChallenge is false, so it can replace an invitation that is already
					// pending.
					if (gameStarted) {
						smartFox.Send (new PrivateMessageRequest ("Can't receive Challenge", sender.Id));
						break;
					}
					ResetFlags ();
					ISFSObject invite = (ISFSObject)evt.Params ["data"];
					// In region 1 only free challenges are shown and paid ones are refused. MENA
					// shows any prize. Any other region value matches neither case, so the modify
					// is dropped with no reply.
					switch (SDK_Manager.Instance.region) {
					case 1:
						if (invite.GetInt ("prize") > 0) {
							smartFox.Send (new PrivateMessageRequest ("Can't receive Challenge", sender.Id));
						} else {
							canAcceptChallenge = false;
							receivedInvitation = invite;
							inviter = sender;
							SDK_Manager.Instance.currentPrizeValue = receivedInvitation.GetInt ("prize");
							Alerts.Instance.OnlineChallengereceived (SDK_Manager.Instance.currentPrizeValue, receivedInvitation.GetUtfString ("name"), sender.GetVariable ("avatar").GetStringValue ());
						}
						break;
					case SDK_Manager.Regions.MENA:
						canAcceptChallenge = false;
						receivedInvitation = invite;
						inviter = sender;
						SDK_Manager.Instance.currentPrizeValue = receivedInvitation.GetInt ("prize");
						Alerts.Instance.OnlineChallengereceived (SDK_Manager.Instance.currentPrizeValue, receivedInvitation.GetUtfString ("name"), sender.GetVariable ("avatar").GetStringValue ());
						break;
					}
					break;
				case "invite":
					// The same region rules as "modify" apply, but an invite is also refused while
					// a challenge is pending, because canAcceptChallenge is false then.
					if (!canAcceptChallenge || gameStarted)
                    {
						smartFox.Send (new PrivateMessageRequest ("Can't receive Challenge", sender.Id));
					} else {
						ISFSObject invite1 = (ISFSObject)evt.Params ["data"];
						switch (SDK_Manager.Instance.region) {
						case 1:
							if (invite1.GetInt ("prize") > 0) {
								smartFox.Send (new PrivateMessageRequest ("Can't receive Challenge", sender.Id));
							} else {
								canAcceptChallenge = false;
								receivedInvitation = invite1;
								inviter = sender;
								SDK_Manager.Instance.currentPrizeValue = receivedInvitation.GetInt ("prize");
								Alerts.Instance.OnlineChallengereceived (SDK_Manager.Instance.currentPrizeValue, receivedInvitation.GetUtfString ("name"), sender.GetVariable ("avatar").GetStringValue ());
							}
							break;
						case SDK_Manager.Regions.MENA:
							canAcceptChallenge = false;
							receivedInvitation = invite1;
							inviter = sender;
							SDK_Manager.Instance.currentPrizeValue = receivedInvitation.GetInt ("prize");
							Alerts.Instance.OnlineChallengereceived (SDK_Manager.Instance.currentPrizeValue, receivedInvitation.GetUtfString ("name"), sender.GetVariable ("avatar").GetStringValue ());
							break;
						}
					}

					break;

				case "accept":
					if (sentInvitation != null) {
						// Friend has accepted match, create the room for both players
						SDK_Manager.Instance.loading.SetActive (true);

						// Builds a free room name from the member ID by adding _1, _2 and so on,
						// rescanning the whole room list after each clash. For example, if C42 and
						// C42_1 both exist, the room becomes C42_2.
						string room = "C" + SDK_Manager.Instance.memberID;
						string _room = room;
						int number = 1;
						bool created = false;
						while (!created) {
							created = true;
							for (int i = 0; i < smartFox.RoomList.Count; i++) {
								if (smartFox.RoomList [i].Name.Equals (_room)) {
									created = false;
									_room = room + "_" + number;
									number++;
								}
							}
						}
						room = _room;
						SDK_Manager.Debug ("Creating room " + room);
						// The room allows two users and stores a seed from 1 to 9999 and the
						// creator's member ID. The request's true argument joins the creator to
						// the new room and leaves the current one.
						UnityEngine.Random.seed = UnityEngine.Random.Range (1, 10000);
						RoomSettings settings = new RoomSettings (room);
						settings.MaxUsers = 2;
						settings.Variables.Add (new SFSRoomVariable ("seed", UnityEngine.Random.seed));
						settings.Variables.Add (new SFSRoomVariable ("owner", SDK_Manager.Instance.memberID));
						smartFox.Send (new CreateRoomRequest (settings, true, smartFox.LastJoinedRoom));
					} else {
						ResetFlags ();
						Alerts.Instance.CloseAnyPopup ();
						Alerts.GenericMessage ("Something went wrong, please try your request again");
						smartFox.Send (new PrivateMessageRequest ("error", sender.Id));
					}

					break;

				case "refuse":
					ResetFlags ();
					Alerts.Instance.MyOnlineRequestWasDeclined ();
					break;

				case "loadOfflineRequest":
					NotificationsMenu_CD.Instance.LoadRequests ();
					break;
				case "surrender":
					// Surrender and match-error messages are honoured only from the current
					// competitor, so stray senders cannot end the match.
					if (sender != currentCompetitor)
						break;
					_CompetitorSurrendered = true;
					StartCheckingAllPlayersFinished ();
					break;
				case "match error":
					if (sender != currentCompetitor)
						break;
					_MatchError = true;
					solneVoGame.MultiplayerEnded ();
					break;
				case "final score":
					// The competitor's final score completes the pair that CheckingFinalScore
					// waits for.
					_CompetitorScore = ((ISFSObject)evt.Params ["data"]).GetInt ("score");
					competitorFinalScoreReceived = true;
					break;
				case "c_u":
					if (MenuManager.Instance.activeMenu == MenuManager.Instance.game) {
						solneVoGame.GetCustomUpdate ((Dictionary<string, System.Object>)MiniJSON.Json.Deserialize (((ISFSObject)evt.Params ["data"]).GetUtfString ("data")));
					}
					break;
				case "c_u_nonScore":
					// The verdict is read from the sender's side. Their PlayerWon is this side's
					// loss, so this side confirms the loss and starts the finished check. Their
					// CompetitorWon is this side's win. A Draw or Error from them ends the match
					// directly.
					if (!competitorFinishedGame && MenuManager.Instance.activeMenu == MenuManager.Instance.game) {
						competitorData = (ISFSObject)evt.Params ["data"];
						if (competitorData.ContainsKey ("updates")) {
							solneVoGame.GetCustomUpdate ((Dictionary<string, System.Object>)MiniJSON.Json.Deserialize (competitorData.GetUtfString ("updates")));
						}
						competitorStaus = (MatchResultStatus)Enum.Parse (typeof(MatchResultStatus), competitorData.GetUtfString ("matchStatus"));
						switch (competitorStaus) {
						case MatchResultStatus.StillPlaying:							
							break;
						case MatchResultStatus.PlayerWon:
							competitorFinishedGame = true;
							smartFox.Send (new PrivateMessageRequest ("I confirm loss", currentCompetitor.Id));
							_CurrentMatchResultStatus = MatchResultStatus.CompetitorWon;
							StartCheckingAllPlayersFinished ();
							break;
						case MatchResultStatus.CompetitorWon:
							competitorFinishedGame = true;
							_CurrentMatchResultStatus = MatchResultStatus.PlayerWon;
							break;
						case MatchResultStatus.Draw:
						case MatchResultStatus.Error:
							competitorFinishedGame = true;
							_CurrentMatchResultStatus = competitorStaus;
							solneVoGame.MultiplayerEnded ();
							break;
						default:
							break;
						}
					}
					break;
				case "I confirm loss":
					// The competitor confirmed their loss. The finished check stops and the match
					// ends as a win for this side.
					if (MenuManager.Instance.activeMenu == MenuManager.Instance.game) {
						StopCheckingAllPlayersFinished ();
						competitorFinishedGame = true;
						_CurrentMatchResultStatus = MatchResultStatus.PlayerWon;
						solneVoGame.MultiplayerEnded ();
					}
					break;
				default:
					break;
				}
			}
		}
		#endregion SmartFoxServer Event Listeners
	}
}
