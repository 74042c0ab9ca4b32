// Stand-in for the Unity Ads service (UnityEngine.Advertisements.Advertisement): showing an ad prints and counts it.
namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		public static int shownCount;

		public static void Show()
		{
			shownCount++;
			System.Console.WriteLine("[Ad] shown");
		}
	}
}
