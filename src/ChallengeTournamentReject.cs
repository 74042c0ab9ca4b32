using System;

namespace SolneVo
{
	/// <summary>
	/// Refuses (receiver) or cancels (sender) a pending offline challenge request; the sender's fee is refunded.
	/// </summary>
	public class ChallengeTournamentReject : SolneVoRequest
	{
		public void Execute(string request_id, Action<bool, string> done)
		{
			Post<Reply>(r => done(r.error == "", r.error), "request_id", request_id);
		}
	}
}
