using System;

namespace SolneVo
{
	/// <summary>
	/// The platform's server time (Unix seconds), used by the store's energy timer.
	/// </summary>
	public class GameInformation : SolneVoRequest
	{
		[Serializable]
		public class Result : Reply
		{
			public int ServerTime;
		}

		public string error;
		public Result result;

		public void Execute(Action<GameInformation> done)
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
