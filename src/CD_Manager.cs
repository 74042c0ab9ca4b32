/*
 * Static facade that game code calls during a match. Its read-only properties forward match and
 * competitor state from MultiplayerManager, and its methods relay score updates, readiness,
 * surrender and game end to the multiplayer and menu layers. Most relays act only while the game
 * menu is the active menu, so calls made from other screens are dropped. SinglePlayer is true when
 * the match is neither real-time nor get-matched-later. At game end, that mode decides which menu
 * is shown, and the time scale is reset to 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SolneVo
{
	public class CD_Manager : MonoBehaviour
	{
		public static bool GetMatchedLater { get { return MultiplayerManager.GetMatchedLater; } }
		public static bool RealTimeMatch { get { return MultiplayerManager.RealTimeMatch; } }
		public static bool SinglePlayer { get { return !RealTimeMatch && !GetMatchedLater; } }
		public static string RoomID { get { return MultiplayerManager.RoomID; } }
		public static string CompetitorName { get { return MultiplayerManager.CompetitorName; } }
		public static int CompetitorMemberID { get { return MultiplayerManager.CompetitorMemberID; } }
		public static string CompetitorAvatar { get { return MultiplayerManager.CompetitorAvatar; } }
		public static string CompetitorFlag { get { return MultiplayerManager.CompetitorFlag; } }
		public static bool PlayerSurrendered { get { return MultiplayerManager.PlayerSurrendered; } }
		public static int PlayerScore { get { return MultiplayerManager.PlayerScore; } }
		public static bool CompetitorSurrendered { get { return MultiplayerManager.CompetitorSurrendered; } }
		public static int CompetitorScore { get { return MultiplayerManager.CompetitorScore; } }
		public static bool PlayerIsCreator { get { return MultiplayerManager.PlayerIsCreator; } }

		public static void GameUpdate(int score, bool finished)
		{
			// Score updates are forwarded in any match mode, but only while the game menu is
			// showing.
			if (MenuManager.Instance.activeMenu == MenuManager.Instance.game)
				MultiplayerManager.Instance.GameUpdate(score, finished);
		}

		public static void CustomUpdate(Dictionary<string, object> updates)
		{
			// Unlike GameUpdate, custom data is forwarded only in real-time matches.
			if (RealTimeMatch && MenuManager.Instance.activeMenu == MenuManager.Instance.game)
				MultiplayerManager.Instance.CustomUpdate(updates);
		}

		public static void CustomUpdateNonScoreGame(Dictionary<string, object> updates, MatchResultStatus matchStatus)
		{
			if (RealTimeMatch && MenuManager.Instance.activeMenu == MenuManager.Instance.game)
				MultiplayerManager.Instance.CustomUpdateNonScoreGame(updates, matchStatus);
		}

		public static void ReadyToPlay()
		{
			// In a real-time match the multiplayer layer handles readiness. Otherwise the game is
			// told at once that all players are ready, after recording starts if recording is
			// enabled and the match is not single player.
			if (RealTimeMatch)
				MultiplayerManager.Instance.ReadyToPlay();
			else
			{
				if (SDK_Manager.Instance.settings.recordMatches && !SinglePlayer)
				{
					RecordingManager.Record();
				}
				MultiplayerManager.Instance.solneVoGame.AllPlayersReady();
			}
		}

		public static void OnBack(System.Action onContinuePlay)
		{
			Alerts.PauseMessage(onContinuePlay);
		}

		public static void Surrender()
		{
			if (RealTimeMatch && MenuManager.Instance.activeMenu == MenuManager.Instance.game)
				MultiplayerManager.Instance.Surrender();
		}

		public static void SolneVoGameEnded()
		{
			// When the fee is waived, the tournament fee is refunded, the player is sent to the
			// main menu with a notice and the lobby is rejoined. The mode checks below still run
			// afterwards.
			if (MultiplayerManager.Instance.dontPayFee)
			{
				SDK_Manager.Instance.GetComponent<ChallengeTournamentRefund>().Execute(MultiplayerManager.TournamentID, PlacedMenu.Instance.TournamentWinnerResult);
				MenuManager.Instance.SwitchTo(MenuManager.Instance.main);
				Alerts.GenericMessage(CompetitorName + " canceled the match, fee refunded");
				MultiplayerManager.Instance.JoinLobbyDelayed();
			}
			if (RealTimeMatch || GetMatchedLater)
			{
				if (MenuManager.Instance.activeMenu == MenuManager.Instance.game)
					MenuManager.Instance.SwitchTo(MenuManager.Instance.placed);
			}
			else
			{
				if (MenuManager.Instance.activeMenu == MenuManager.Instance.game)
					MenuManager.Instance.SwitchTo(MenuManager.Instance.singlePlayerEnd);
				// Only the single-player path rejoins the lobby here; the multiplayer modes go to
				// the placed screen instead.
				MultiplayerManager.Instance.JoinLobbyDelayed();
			}
			// Resets Unity's time scale to normal speed, whatever value the game left it at.
			Time.timeScale = 1;
		}
	}
}
