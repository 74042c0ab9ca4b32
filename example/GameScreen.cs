// The game's part of the example: a tiny game screen that plays through CD_Manager. Unity needs the
// MonoBehaviour in a file of its own name.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SolneVo.Example
{
	/// <summary>
	/// The game behind MenuManager.game: it scores what the host types and ends when the SDK says
	/// the match is over.
	/// </summary>
	public class GameScreen : Menu, ISolneVoGame
	{
		public Text status;
		int score;
		int competitorScore;
		bool playing;
		bool ended;

		protected override void OnEnable()
		{
			base.OnEnable();
			score = 0;
			competitorScore = 0;
			playing = false;
			ended = false;
			string mode = CD_Manager.RealTimeMatch ? "real-time" : CD_Manager.GetMatchedLater ? "matched later" : "single player";
			Say("started, " + mode + ", seed " + UnityEngine.Random.seed
				+ (string.IsNullOrEmpty(CD_Manager.CompetitorName) ? string.Empty : ", against " + CD_Manager.CompetitorName));
			Refresh();
			CD_Manager.ReadyToPlay();
		}

		static void Say(string message)
		{
			Console.WriteLine("[Game] " + message);
		}

		void Refresh()
		{
			status.text = (ended ? "Ended" : playing ? "Playing" : "Waiting for players") + ", score " + score
				+ (CD_Manager.RealTimeMatch ? ", competitor " + competitorScore : string.Empty);
		}

		public void AllPlayersReady()
		{
			Say("AllPlayersReady");
			playing = true;
			Refresh();
		}

		public void GetRealTimeUpdate(int competitorScore)
		{
			Say("RealTimeUpdate " + competitorScore);
			this.competitorScore = competitorScore;
			Refresh();
		}

		public void GetCustomUpdate(Dictionary<string, object> updates)
		{
			Say("CustomUpdate " + MiniJSON.Json.Serialize(updates));
		}

		/// <summary>
		/// The match is over: the game hands back to the SDK (once; later calls are echoes).
		/// </summary>
		public void MultiplayerEnded()
		{
			Say("MultiplayerEnded");
			if (!ended && gameObject.activeInHierarchy)
			{
				ended = true;
				Refresh();
				CD_Manager.SolneVoGameEnded();
			}
		}

		// What the player does, typed as "game ..." commands.

		public void Score(int points)
		{
			score = points;
			Refresh();
			CD_Manager.GameUpdate(points, false);
		}

		/// <summary>
		/// In single player and smart or offline matches the SDK answers at once with
		/// MultiplayerEnded, which ends the game; a real-time match waits for the competitor.
		/// </summary>
		public void Finish(int points)
		{
			score = points;
			Refresh();
			CD_Manager.GameUpdate(points, true);
		}

		public void Custom(string key, string value)
		{
			int number;
			Dictionary<string, object> updates = new Dictionary<string, object>();
			updates[key] = int.TryParse(value, out number) ? (object)number : value;
			CD_Manager.CustomUpdate(updates);
		}

		public void Status(MatchResultStatus matchStatus)
		{
			CD_Manager.CustomUpdateNonScoreGame(null, matchStatus);
		}

		public void Surrender()
		{
			CD_Manager.Surrender();
		}

		public void Back()
		{
			CD_Manager.OnBack(() => Say("resumed"));
		}
	}
}
