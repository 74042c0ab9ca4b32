namespace SolneVo
{
	/// <summary>
	/// Point kinds added on the server through SDK_Manager.SaveGamePoints (sent by name).
	/// </summary>
	public enum GamePointType
	{
		FreePlayPoints
	}
}
