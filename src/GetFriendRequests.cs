using System;

namespace SolneVo
{
	/// <summary>
	/// Friend requests other members sent to the member.
	/// </summary>
	public class GetFriendRequests : SolneVoRequest
	{
		[Serializable]
		public class Result : Reply
		{
			public FriendRequest[] requests = new FriendRequest[0];
		}

		public void Execute(Action<bool, FriendRequest[], string> done)
		{
			Post<Result>(r => done(r.error == "", r.requests, r.error));
		}
	}
}
