using System;

namespace SolneVo
{
	/// <summary>
	/// Starts a real-time tournament between the member and the competitors, taking the fee from
	/// everyone; calls back with (success, tournament id, error).
	/// </summary>
	public class ChallengeTournamentInitializeCompetitors : SolneVoRequest
	{
		[Serializable]
		public class Result : Reply
		{
			public string tournament_id = "";
		}

		public void Execute(int prize, int[] competitors, Action<bool, string, string> done)
		{
			Post<Result>(r => done(r.error == "", r.tournament_id, r.error), "prize", prize, "competitors", string.Join(",", competitors));
		}
	}
}
