using System;

namespace SolneVo
{
	/// <summary>
	/// Sends a friend request to member_id (accepts theirs instead if they already asked).
	/// </summary>
	public class SendFriendRequest : SolneVoRequest
	{
		public void Execute(string member_id, Action<bool, string> done)
		{
			Post<Reply>(r => done(r.error == "", r.error), "member_id", member_id);
		}
	}
}
