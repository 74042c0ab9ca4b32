namespace SolneVo
{
	/// <summary>
	/// An offline challenge request: mid/username/avatarImage are the sender, the competitor fields
	/// the receiver. status 1 pending, 2 accepted, 3 rejected; winnerUsername is empty until both
	/// scores are in.
	/// </summary>
	[System.Serializable]
	public class ChallengeRequest
	{
		public int id;
		public string mid;
		public string username;
		public string avatarImage;
		public string competitorMid;
		public string competitorUsername;
		public string competitorAvatarImage;
		public string prize;
		public string seed;
		public int status;
		public string winnerUsername;
	}
}
