using System;

namespace SolneVo
{
	/// <summary>
	/// Enters a smart match of the prize (fee taken, paired with another member's open one when
	/// there is one); calls back with (success, tournament id, seed, error).
	/// </summary>
	public class ChallengeTournamentInitializeSmartMatch : SolneVoRequest
	{
		[Serializable]
		public class Result : Reply
		{
			public string tournament_id = "";
			public string seed = "0";
		}

		public void Execute(int prize, Action<bool, string, string, string> done)
		{
			Post<Result>(r => done(r.error == "", r.tournament_id, r.seed, r.error), "prize", prize);
		}
	}
}
