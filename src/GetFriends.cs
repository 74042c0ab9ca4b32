using System;

namespace SolneVo
{
	/// <summary>
	/// One page (1-based) of the member's friends. Calls back with (success, total friends as text
	/// or the error, the page's friends, next page or 0).
	/// </summary>
	public class GetFriends : SolneVoRequest
	{
		[Serializable]
		public class Result : Reply
		{
			public Friend[] friends = new Friend[0];
			public int total;
			public int next_friends;
		}

		public void Execute(int page, int pageSize, Action<bool, string, Friend[], int> done)
		{
			Post<Result>(r => done(r.error == "", r.error == "" ? r.total.ToString() : r.error, r.friends, r.next_friends),
				"page", page, "page_size", pageSize);
		}
	}
}
