/*
 * Loads scenes asynchronously and calls a callback when the load completes, optionally holding
 * activation until ActiveScene releases it.
 */
using System;
using System.Collections;
using UnityEngine.SceneManagement;

public class SceneMgr : Singleton<SceneMgr>
{
    private UnityEngine.AsyncOperation curAsyncOperation;

    public void PreLoadScene(string sceneName, Action action)
    {
        // While activation is held, Unity keeps the operation unfinished, so action waits until
        // ActiveScene sets allowSceneActivation.
        curAsyncOperation = LoadScene(sceneName, action, false);
    }

    public void ActiveScene()
    {
        if (curAsyncOperation != null)
        {
            curAsyncOperation.allowSceneActivation = true;
        }

        // Cleared so that a second ActiveScene has nothing to release.
        curAsyncOperation = null;
    }

    public Scene GetCurScene()
    {
        return SceneManager.GetActiveScene();
    }

    public UnityEngine.AsyncOperation LoadScene(string sceneName, Action action, bool autoShow = true)
    {
        var loadSceneAsync = SceneManager.LoadSceneAsync(sceneName);
        loadSceneAsync.allowSceneActivation = autoShow;

        // This plain class cannot run coroutines, so GameMgr hosts the wait.
        GameMgr.Instance.StartCoroutine(LoadSceneIE(loadSceneAsync, action));
        return loadSceneAsync;
    }

    /// <summary>
    /// Waits until loading is done, so action runs once the scene is active.
    /// </summary>
    IEnumerator LoadSceneIE(UnityEngine.AsyncOperation asyncOperation, Action action)
    {
        yield return asyncOperation;
        action?.Invoke();
    }
}
