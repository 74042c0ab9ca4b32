using System;

namespace SolneVo
{
	/// <summary>
	/// Friend requests the member sent that are still pending.
	/// </summary>
	public class GetSentFriendRequests : SolneVoRequest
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
