using System;

namespace SolneVo
{
	/// <summary>
	/// Cancels the member's own pending friend request to member_id.
	/// </summary>
	public class DeleteSentFriendRequest : SolneVoRequest
	{
		public void Execute(string member_id, Action<bool, string> done)
		{
			Post<Reply>(r => done(r.error == "", r.error), "member_id", member_id);
		}
	}
}
