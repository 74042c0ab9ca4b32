namespace SolneVo
{
	/// <summary>
	/// The other member of a pending friend request (the sender when incoming, the receiver when
	/// outgoing).
	/// </summary>
	[System.Serializable]
	public class FriendRequest
	{
		public string member_id;
		public string name;
		public string avatar_image;
	}
}
