using System;

namespace SolneVo
{
	/// <summary>
	/// Gives the member's fee for the tournament back (tie, match error, cancelled match).
	/// </summary>
	public class ChallengeTournamentRefund : SolneVoRequest
	{
		public void Execute(string tournament_id, Action<bool, string> done)
		{
			Post<Reply>(r => done(r.error == "", r.error), "tournament_id", tournament_id);
		}
	}
}
