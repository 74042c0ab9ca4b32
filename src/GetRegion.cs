using System;

namespace SolneVo
{
	/// <summary>
	/// The member's region and real region (1, or 2 = SDK_Manager.Regions.MENA); a visitor without
	/// a session gets region 1, an unknown session an error.
	/// </summary>
	public class GetRegion : SolneVoRequest
	{
		[Serializable]
		public class Result : Reply
		{
			public int region = 1;
			public int realRegion = 1;
		}

		public string error;
		public Result result;

		public void Execute(Action<GetRegion> done)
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
