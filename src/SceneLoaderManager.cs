/*
 * Loads a scene in one of two ways. It can go through the "SceneLoader" scene, which picks up the
 * target from GameDataManager.nextSceneName, or load directly and then unload unused assets and
 * force a garbage collection. Empty names or a missing GameDataManager do nothing.
 */
using UnityEngine;

using UnityEngine.UI;
using Tanks.TankLerpToolkit;
using UnityEngine.SceneManagement;

public class SceneLoaderManager
{
    public static bool isUseAsyn = true;

	public static void LoadScene (string sceneName)
	{
        if (string.IsNullOrEmpty(sceneName) || GameDataManager.GetInstance() == null)
            return;

        GameDataManager.GetInstance().nextSceneName = sceneName;
        if (isUseAsyn)
            SceneManager.LoadScene("SceneLoader");
        else
        {
            SceneManager.LoadScene(sceneName);
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
    }
}
