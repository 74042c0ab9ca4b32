using System;

namespace SolneVo
{
	/// <summary>
	/// Sends an offline challenge request to competitorMid; the server picks the seed and takes the
	/// fee (1 energy point for prize 0, else prize × 60 match points).
	/// </summary>
	public class ChallengeTournamentCreateRequest : SolneVoRequest
	{
		public void Execute(string competitorMid, int prize, Action<bool, string> done)
		{
			Post<Reply>(r => done(r.error == "", r.error), "competitor_id", competitorMid, "prize", prize);
		}
	}
}
