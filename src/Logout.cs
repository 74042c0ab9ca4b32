using System;

namespace SolneVo
{
	/// <summary>
	/// Ends the session on the server. The session id is read when Execute is called.
	/// </summary>
	public class Logout : SolneVoRequest
	{
		public void Execute(Action<Logout> done)
		{
			Post<Reply>(r =>
			{
				if (done != null)
					done(this);
			});
		}
	}
}
