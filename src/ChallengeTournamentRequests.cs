using System;

namespace SolneVo
{
	/// <summary>
	/// The member's open offline challenge requests, sent and received, newest first.
	/// </summary>
	public class ChallengeTournamentRequests : SolneVoRequest
	{
		[Serializable]
		public class Result : Reply
		{
			public ChallengeRequest[] requests = new ChallengeRequest[0];
		}

		public void Execute(Action<ChallengeRequest[], string> done)
		{
			Post<Result>(r => done(r.requests, r.error));
		}
	}
}
