using System;

namespace SolneVo
{
	/// <summary>
	/// Adds amount points of type (a GamePointType name) to the member on the server.
	/// </summary>
	public class AddGamePoints : SolneVoRequest
	{
		public void Execute(string type, int amount, Action<bool, string> done)
		{
			Post<Reply>(r => done(r.error == "", r.error), "type", type, "amount", amount);
		}
	}
}
