using System;

namespace SolneVo
{
	/// <summary>
	/// The winner of a real-time tournament reports the scores; the server pays the prize and the
	/// reward points.
	/// </summary>
	public class ChallengeTournamentWinnerFinalize : SolneVoRequest
	{
		public void Execute(int score, int rewardPoints, int[] competitors, int[] competitorScores, int[] competitorRewardPoints, string tournamentID, Action<bool, string> done)
		{
			Post<Reply>(r => done(r.error == "", r.error), "score", score, "reward_points", rewardPoints, "competitors", string.Join(",", competitors),
				"competitor_scores", string.Join(",", competitorScores), "competitor_reward_points", string.Join(",", competitorRewardPoints), "tournament_id", tournamentID);
		}
	}
}
