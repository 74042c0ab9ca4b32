using System;

namespace SolneVo
{
	/// <summary>
	/// Buys match points for dollars from the member's eWallet; password is the MD5 (hex) of the
	/// member's password.
	/// </summary>
	public class PurchaseMatchPoints : SolneVoRequest
	{
		public void Execute(int amount, string password, Action<bool, string> done)
		{
			Post<Reply>(r => done(r.error == "", r.error), "amount", amount, "password", password);
		}
	}
}
