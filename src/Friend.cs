namespace SolneVo
{
	/// <summary>
	/// A member as the friends list, search and lobby show it. is_friend is "1" or "0".
	/// </summary>
	[System.Serializable]
	public class Friend
	{
		public string member_id;
		public string name;
		public string avatar_image;
		public string is_friend;
	}
}
