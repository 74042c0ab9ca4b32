using System;

namespace SolneVo
{
	/// <summary>
	/// One page (1-based) of the member's finished matches, newest first. Calls back with
	/// (history, next page or 0, error).
	/// </summary>
	public class ChallengeTournamentHistory : SolneVoRequest
	{
		[Serializable]
		public class Result : Reply
		{
			public History[] history = new History[0];
			public int next;
		}

		public void Execute(int page, int pageSize, Action<History[], int, string> done)
		{
			Post<Result>(r => done(r.history, r.next, r.error), "page", page, "page_size", pageSize);
		}
	}
}
