using System;

namespace SolneVo
{
	/// <summary>
	/// Posts the member's smart match score. winner is the winner's member id once both scores are
	/// in, otherwise "" (never null, also on errors).
	/// </summary>
	public class ChallengeTournamentFinalizeSmartMatch : SolneVoRequest
	{
		[Serializable]
		public class Result : Reply
		{
			public string winner = "";
		}

		public void Execute(int score, int rewardPoints, string tournamentID, Action<bool, string, string> done)
		{
			Post<Result>(r => done(r.error == "", r.winner, r.error), "score", score, "reward_points", rewardPoints, "tournament_id", tournamentID);
		}
	}
}
