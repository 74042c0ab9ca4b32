using System;

namespace SolneVo
{
	/// <summary>
	/// Posts the member's score for an offline challenge request (the receiver's first play accepts
	/// it and pays the fee); the server decides the winner once both scores are in.
	/// </summary>
	public class ChallengeTournamentPlay : SolneVoRequest
	{
		public void Execute(int score, int prize, int rewardPoints, string requestID, Action<bool, string> done)
		{
			Post<Reply>(r => done(r.error == "", r.error), "score", score, "prize", prize, "reward_points", rewardPoints, "request_id", requestID);
		}
	}
}
