using System;

namespace SolneVo
{
	/// <summary>
	/// Searches the member's friends (IsFriend.y) or the other members (IsFriend.n) whose public
	/// name, username or e-mail contains the key. Calls back with (success, error, the page's
	/// members, next page or 0).
	/// </summary>
	public class SearchFriends : SolneVoRequest
	{
		public enum By
		{
			name,
			username,
			email
		}

		public enum IsFriend
		{
			y,
			n
		}

		[Serializable]
		public class Result : Reply
		{
			public Friend[] friends = new Friend[0];
			public int next_friends;
		}

		public void Execute(string key, By by, int pageSize, int page, IsFriend isFriend, Action<bool, string, Friend[], int> done)
		{
			Post<Result>(r => done(r.error == "", r.error, r.friends, r.next_friends),
				"key", key, "by", by, "page_size", pageSize, "page", page, "is_friend", isFriend);
		}
	}
}
