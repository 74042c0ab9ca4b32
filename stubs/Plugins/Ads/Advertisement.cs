// Stand-in for the Unity Ads service (UnityEngine.Advertisements.Advertisement): showing an ad prints it.
namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		public static void Show()
		{
			System.Console.WriteLine("[Ad] shown");
		}
	}
}
