using System;

namespace SolneVo
{
	/// <summary>
	/// The member's match points, free (energy) points, reward points and cash.
	/// </summary>
	public class GamePoints : SolneVoRequest
	{
		[Serializable]
		public class Result : Reply
		{
			public int matchPoints;
			public int freePoints;
			public int rewardPoints;
			public int cash;
		}

		public string error;
		public Result result;

		public void Execute(Action<GamePoints> done)
		{
			Post<Result>(r =>
			{
				error = r.error;
				result = r;
				done(this);
			});
		}
	}
}
