namespace SolneVo
{
	/// <summary>
	/// Result of a non-score match; sent by name between the players.
	/// </summary>
	public enum MatchResultStatus
	{
		None,
		StillPlaying,
		PlayerWon,
		CompetitorWon,
		Draw,
		Error
	}
}
