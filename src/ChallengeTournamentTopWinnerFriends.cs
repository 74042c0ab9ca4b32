using System;

namespace SolneVo
{
	/// <summary>
	/// The top count winners among the member and their friends, plus the member's own row when ranked lower.
	/// </summary>
	public class ChallengeTournamentTopWinnerFriends : SolneVoRequest
	{
		[Serializable]
		public class Result : Reply
		{
			public PlayerRank[] ranks = new PlayerRank[0];
		}

		public void Execute(int count, Action<PlayerRank[], string> done)
		{
			Post<Result>(r => done(r.ranks, r.error), "count", count);
		}
	}
}
