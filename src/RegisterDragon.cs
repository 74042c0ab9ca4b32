using System;

namespace SolneVo
{
	/// <summary>
	/// Registers a new member invited by referrer (who becomes their friend). On success the new
	/// session and member id are stored on SDK_Manager.
	/// </summary>
	public class RegisterDragon : SolneVoRequest
	{
		[Serializable]
		public class Result : Reply
		{
			public string sid = "";
			public int member_id;
		}

		public void Execute(string referrer, string email, string password, Action<bool, string> done)
		{
			Post<Result>(r =>
			{
				if (r.error == "")
				{
					SDK_Manager.Instance.sessionID = r.sid;
					SDK_Manager.Instance.memberID = r.member_id;
				}
				done(r.error == "", r.error);
			}, "referrer", referrer ?? "", "email", email, "password", password);
		}
	}
}
