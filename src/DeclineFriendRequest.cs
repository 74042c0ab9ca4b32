using System;

namespace SolneVo
{
	/// <summary>
	/// Declines the friend request that member_id sent to the member.
	/// </summary>
	public class DeclineFriendRequest : SolneVoRequest
	{
		public void Execute(string member_id, Action<bool, string> done)
		{
			Post<Reply>(r => done(r.error == "", r.error), "member_id", member_id);
		}
	}
}
