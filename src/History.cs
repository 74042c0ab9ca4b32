namespace SolneVo
{
	/// <summary>
	/// One finished match of the member. won is 1 or 0; completeDate is Unix seconds as text.
	/// </summary>
	[System.Serializable]
	public class History
	{
		public string prize;
		public string score;
		public int won;
		public string completeDate;
		public HistoryCompetitor competitor;
	}
}
