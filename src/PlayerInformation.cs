using System;

namespace SolneVo
{
	/// <summary>
	/// The logged-in member's public name, username, avatar and flag URLs.
	/// </summary>
	public class PlayerInformation : SolneVoRequest
	{
		[Serializable]
		public class Result : Reply
		{
			public int member_id;
			public string name = "";
			public string username = "";
			public string avatar_image = "";
			public string country_flag = "";
		}

		public string error;
		public Result result;

		public void Execute(Action<PlayerInformation> done)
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
