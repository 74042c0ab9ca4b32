using System.Collections.Generic;

namespace SolneVo
{
	/// <summary>
	/// Implemented by the game's screen (the Menu behind MenuManager.game); MultiplayerManager calls
	/// it during a match.
	/// </summary>
	public interface ISolneVoGame
	{
		void AllPlayersReady();
		void GetRealTimeUpdate(int competitorScore);
		void GetCustomUpdate(Dictionary<string, object> updates);
		void MultiplayerEnded();
	}
}
