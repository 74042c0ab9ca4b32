namespace SolneVo
{
	/// <summary>
	/// The rival of a History entry. isFriend is "1" or "0"; friendRequestSent is 1 when the member
	/// has a pending request to the rival.
	/// </summary>
	[System.Serializable]
	public class HistoryCompetitor
	{
		public string mid;
		public string name;
		public string avatar_image;
		public string countryFlag;
		public string score;
		public string isFriend;
		public int friendRequestSent;
	}
}
