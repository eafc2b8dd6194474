/*
 * Loads the named scene through Unity's SceneManager, replacing the open scenes.
 */
using UnityEngine.SceneManagement;

public static class SceneLoader
{
	public static void LoadLevel(string sceneName)
	{
		SceneManager.LoadScene(sceneName);
	}
}
