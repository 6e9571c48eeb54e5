/*
 * Hands loading a scene by name to SceneManager.LoadScene.
 */
using UnityEngine.SceneManagement;

public static class SceneLoader
{
	public static void SLoadScene(string sceneName)
	{
		SceneManager.LoadScene(sceneName);
	}
}
