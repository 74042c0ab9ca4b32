using System;

namespace SolneVo
{
	/// <summary>
	/// Keeps the member's friends among the given member ids (the users in the lobby).
	/// </summary>
	public class FilterFriendsIds : SolneVoRequest
	{
		[Serializable]
		public class Result : Reply
		{
			public Friend[] friends = new Friend[0];
		}

		public string error;
		public Result result;

		public void Execute(string[] ids, Action<FilterFriendsIds> done)
		{
			Post<Result>(r =>
			{
				error = r.error;
				result = r;
				done(this);
			}, "ids", string.Join(",", ids));
		}
	}
}
