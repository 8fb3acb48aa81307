/*
 * Static helpers used by the UI and gameplay code: null-checked delegate calls, coroutines that
 * wait for a resource load or a delay, reflection-based mapping of JSON arrays to objects,
 * unclamped interpolation, and pooled or freshly loaded particle effects. It also measures the
 * Android soft keyboard height through JNI and converts world positions to canvas coordinates.
 * LoadObj pairs an effect instance with its resource path for effect callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Timers;
using UnityEngine;
using UnityEngine.UI;

public class Tools
{
    /// <summary>
    /// 安全委托
    /// </summary>
    /// <param name="action"></param>
    public static void HandleFun(Action action)
    {
        if (action!=null)
        {
            // MainGuiMgr and PageBase route their open and close callbacks through here, so a
            // missing callback is skipped.
            action();
        }
    }

    //资源加载异步等待
    public static IEnumerator GetAssetByResource(ResourceRequest resourceRequest, Action<UnityEngine.Object> action)
    {
        // 协程遇yield return返回，直到任务完成再继续往下执行
        yield return resourceRequest;
        if (action != null)
        {
            // Runs once the request has finished and passes the loaded asset to the callback.
            action(resourceRequest.asset);
        }
    }

    public static IEnumerator DelayDeal(float time,Action action)
    {
        // WaitForSeconds counts scaled time, so with Time.timeScale at 0 the action waits until
        // time runs again.
        yield return new WaitForSeconds(time);
        action?.Invoke();
    }

    /// <summary>
    /// 将数据转化为模型
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="jsonData"></param>
    public static List<T> SerializeData<T>(SimpleJSON.JSONNode jsonData) where T : new()
    {
        List<T> list = new List<T>();
        for (int i = 0; i < jsonData.Count; i++)
        {
            T t = new T();
            // Only public properties of type string or int are filled, each from the JSON key with
            // the same name; other property types keep their defaults.
            PropertyInfo[] pros = t.GetType().GetProperties();
            var jsonField = jsonData[i];
            foreach (var pro in pros)
            {
                //值
                if (pro.PropertyType == typeof(string))
                {
                    pro.SetValue(t, (string)jsonField[pro.Name] , null);
                }
                else if (pro.PropertyType == typeof(int))
                {
                    // int.Parse throws on text that is not an integer, which stops the whole
                    // conversion.
                    pro.SetValue(t, int.Parse(jsonField[pro.Name]), null);
                }
            }
            list.Add(t);
        }
        return list;
    }

    /// <summary>
    /// 根据比值求数值
    /// </summary>
    /// <param name="min"></param>
    /// <param name="max"></param>
    /// <param name="val"></param>
    /// <returns></returns>
    public static float Lerp(float min, float max, float val)
    {
        // Not clamped: min 0, max 10 and val 1.5 give 15.
        return min + (max - min) * val;
    }

    public static void PlayEffectByName(string eName, Vector3 pos, Vector3 angle, GameObject par, float recycleTime = -1, Action<LoadObj> callBack = null, bool isLocal = false)
    {

        string path = string.Format(PathConfig.EfPath, eName);
        // Tries the pool for this path first; when the pool has nothing, the effect is loaded and
        // instantiated asynchronously.
        GameObject effect = MonoSingleton<RecycleMgr>.Instance.GetGo(path);
        Action act = () =>
        {
            // Parented first; in world mode the position and rotation are then set in world space,
            // so the parent does not offset them.
            effect.transform.SetParent(par.transform);
            if (isLocal)
            {
                effect.transform.localPosition = pos;
                effect.transform.localEulerAngles = angle;
            }
            else
            {
                effect.transform.position = pos;
                effect.transform.eulerAngles = angle;
            }
            PlayEffect(effect.transform);
            if (recycleTime>0)
            {
                // An existing AutoRecycle is reused as it is; a new one is given the path before
                // recycling is scheduled.
                AutoRecycle autoRecycle = effect.GetComponent<AutoRecycle>();
                if (autoRecycle==null)
                {
                    autoRecycle = effect.AddComponent<AutoRecycle>();
                    autoRecycle.SetPath(path);
                }
                autoRecycle.DoRecycle(recycleTime);
            }
            if (callBack!=null)
            {
                LoadObj loadObj = new LoadObj(path, effect);
                callBack(loadObj);
            }
        };
        if (effect != null)
        {
            effect.SetActive(true);
            act();
            return;
        }
        Singleton<LoadMgr>.Instance.LoadAsset(path, (UnityEngine.Object obj) =>
        {
            // The asynchronous branch drops the effect if MapMgr or the parent no longer exists
            // when the load returns.
            if (!MonoSingleton<MapMgr>.Instance)
            {
                return;
            }
            if (!par)
            {
                Debug.LogError("特效父物体不存在!");
                return;
            }
            effect = obj as GameObject;
            effect = UnityEngine.Object.Instantiate(effect);
            act();
        });
    }

    static void PlayEffect(Transform go)
    {
        var p = go.GetComponent<ParticleSystem>();
        if (p!=null)
        {
            p.Play();
        }
        // Depth-first, so each particle system in the effect's hierarchy is started.
        for (int i = 0; i < go.childCount; i++)
        {
            PlayEffect(go.GetChild(i));
        }
    }

    /// <summary>
    /// 获取安卓虚拟键盘高度
    /// </summary>
    /// <returns></returns>
    public static float GetKeyboardHeight()
    {
        using (AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            AndroidJavaObject unityPlayer = unityClass.GetStatic<AndroidJavaObject>("currentActivity").Get<AndroidJavaObject>("mUnityPlayer");
            AndroidJavaObject view = unityPlayer.Call<AndroidJavaObject>("getView");
            // Reads the player's field named b; if it or the view is missing, the height is
            // reported as 0.
            AndroidJavaObject dialog = unityPlayer.Get<AndroidJavaObject>("b");
            if (view == null || dialog == null)
            {
                return 0;
            }
            int decorHeight = 0;
            AndroidJavaObject decorView = dialog.Call<AndroidJavaObject>("getWindow").Call<AndroidJavaObject>("getDecorView");
            if (decorView != null)
            {
                decorHeight = decorView.Call<int>("getHeight");
            }
            using (AndroidJavaObject rect = new AndroidJavaObject("android.graphics.Rect"))
            {
                view.Call("getWindowVisibleDisplayFrame", rect);
                // Screen height minus the visible window frame, plus the decor view's height.
                return Display.main.systemHeight - rect.Call<int>("height") + decorHeight;
            }
        }
    }

    /// <summary>
    /// 世界坐标转界面坐标
    /// </summary>
    /// <param name="worldPosition"></param>
    /// <param name="canvasRectTransform"></param>
    /// <param name="gameCamera"></param>
    /// <returns></returns>
    public static Vector2 WorldToUGUIPosition(Vector3 worldPosition, RectTransform canvasRectTransform, Camera gameCamera)
    {
        Vector2 viewPos = gameCamera.WorldToViewportPoint(worldPosition);
        Debug.LogError(viewPos);
        Debug.Log(new Vector2(canvasRectTransform.rect.width * viewPos.x, canvasRectTransform.rect.height * viewPos.y));
        // Viewport coordinates 0..1 scaled by the canvas size, measured from the bottom-left
        // corner; viewport (0.5, 0.25) on a 1080×1920 canvas gives (540, 480).
        return new Vector2(canvasRectTransform.rect.width * viewPos.x, canvasRectTransform.rect.height * viewPos.y);
    }
    
}

/// <summary>
/// Returned to PlayEffectByName callers so they have both the instance and the path it was loaded
/// from.
/// </summary>
public class LoadObj
{
    public string path;
    public GameObject go;
    public LoadObj(string path, GameObject go)
    {
        this.path = path;
        this.go = go;
    }
}
