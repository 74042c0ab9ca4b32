namespace SolneVo
{
	/// <summary>
	/// One row of the top winners. rank is 1-based; me is 1 on the member's own row.
	/// </summary>
	[System.Serializable]
	public class PlayerRank
	{
		public string mid;
		public string name;
		public string avatar_image;
		public int rank;
		public int me;
		public string winnings;
	}
}
