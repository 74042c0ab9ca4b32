// Stand-in for the Unity engine (UnityEngine.SceneManagement): the code only imports the namespace (scene
// changes go through Application.LoadLevel), so it holds an empty SceneManager.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
	}
}
