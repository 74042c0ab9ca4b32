using System;

namespace SolneVo
{
	/// <summary>
	/// Logs in with SDK_Manager's userName (username or e-mail) and pass. On success the new
	/// session and member id are stored on SDK_Manager; error is the server's text otherwise.
	/// </summary>
	public class Login : SolneVoRequest
	{
		[Serializable]
		public class Result : Reply
		{
			public string sid = "";
			public int member_id;
		}

		public string pass;
		public string error;

		public void Execute(Action<Login> done)
		{
			Post<Result>(r =>
			{
				error = r.error;
				if (error == "")
				{
					SDK_Manager.Instance.sessionID = r.sid;
					SDK_Manager.Instance.memberID = r.member_id;
				}
				done(this);
			}, "username", SDK_Manager.Instance.userName, "password", pass);
		}
	}
}
