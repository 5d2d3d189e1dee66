/*
 * Loads a scene by name; only DontDestroyOnLoad objects, such as the UI canvas, survive.
 */
using UnityEngine.SceneManagement;

public class LoadingManager
{
    /// <summary>
    /// 加载场景
    /// </summary>
    public void LoadNextScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }
}
