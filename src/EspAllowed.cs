using System;

namespace SolneVo
{
	/// <summary>
	/// Whether the platform allows share-the-love for this game; calls back with (allowed, error).
	/// </summary>
	public class EspAllowed : SolneVoRequest
	{
		[Serializable]
		public class Result : Reply
		{
			public bool allowed;
		}

		public void Execute(Action<bool, string> done)
		{
			Post<Result>(r => done(r.allowed, r.error));
		}
	}
}
