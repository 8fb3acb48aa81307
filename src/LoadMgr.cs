/*
 * Loads assets from Resources with a cache, merging duplicate requests and running at most six
 * loads at once. Callbacks for a path wait in _inLoadAssetFun while it loads. When the load
 * completes, the asset is cached, every waiting callback gets it, and a freed slot pulls the next
 * path from readyArray. Cached assets answer synchronously. PreLoad builds on LoadAsset and
 * signals once every listed asset has answered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LoadMgr : Singleton<LoadMgr>
{
    /// <summary>
    /// Finished assets by Resources path; the first result stored for a path is kept.
    /// </summary>
    private Dictionary<string, UnityEngine.Object> _preloadedAssets = new Dictionary<string, UnityEngine.Object>();
    private int curLoadCount = 0;
    private readonly int maxLoad = 6;
    private List<string> _inLoadAsset = new List<string>();
    /// <summary>
    /// Paths waiting for a free slot, in request order and without duplicates.
    /// </summary>
    private List<string> readyArray = new List<string>();

    public void PreLoad(List<string> assets, Action<UnityEngine.Object> action)
    {
        var i = 0;
        var length = assets.Count;
        // Counts answers from both cached and loaded assets; action gets null, only as a signal,
        // when the count reaches the list length. Example: three paths with one cached give one
        // immediate count and two later ones, and the third fires action.
        Action<UnityEngine.Object> callBack = (UnityEngine.Object obj) =>
        {
            i++;
            if (i == length)
            {
                action?.Invoke(null);
            }
        };
        for (var j = 0; j < assets.Count; j++)
        {
            if (GetAsset(assets[j]))
            {
                callBack(null);
            }
            else
            {
                LoadAsset(assets[j], callBack);
            }
        }
    }

    private bool HasInLoad(string path)
    {
        return _inLoadAsset.Contains(path);
    }

    public void LoadAsset(string path, Action<UnityEngine.Object> callBack)
    {
        var asset = GetAsset(path);
        if (asset != null)
        {
            callBack?.Invoke(asset);
            return;
        }

        // A path that is already loading only gets another callback, so one Resources request
        // serves all callers.
        if (HasInLoad(path))
        {
            AddInLoadFun(path, callBack);
            return;
        }

        if (curLoadCount >= maxLoad)
        {
            // Over the limit, the callback is registered now and the path is queued; CheckLoad
            // starts it later.
            AddInReady(path);
            AddInLoadFun(path, callBack);
            return;
        }

        _inLoadAsset.Add(path);
        AddInLoadFun(path, callBack);
        curLoadCount++;

        var resourceRequest = Resources.LoadAsync(path);
        GameMgr.Instance.StartCoroutine(Tools.GetAssetByResource(resourceRequest, (UnityEngine.Object ob) =>
        {
            if (!_preloadedAssets.ContainsKey(path))
            {
                _preloadedAssets[path] = ob;
            }

            // Callbacks run before curLoadCount drops and CheckLoad runs, so a callback that
            // requests more assets still sees this slot as taken.
            RemoveInLoadAsset(path);
            curLoadCount--;
            CheckLoad();
        }));
    }

    private void RemoveInLoadAsset(string path)
    {
        if (_inLoadAssetFun.ContainsKey(path))
        {
            var objLoad = GetAsset(path);
            var inLoadCb = _inLoadAssetFun[path];
            for (var i = 0; i < inLoadCb.Count; i++)
            {
                inLoadCb[i]?.Invoke(objLoad);
            }

            _inLoadAssetFun.Remove(path);
        }

        if (_inLoadAsset.Contains(path))
        {
            _inLoadAsset.Remove(path);
        }
    }

    private void AddInReady(string path)
    {
        if (!readyArray.Contains(path))
        {
            readyArray.Add(path);
        }
    }

    private void CheckLoad()
    {
        if (curLoadCount >= maxLoad)
        {
            return;
        }

        if (readyArray.Count == 0)
        {
            return;
        }

        while (readyArray.Count > 0)
        {
            if (curLoadCount >= maxLoad)
            {
                break;
            }

            // The callback is null because the queued callers were registered when the path was
            // queued.
            LoadAsset(readyArray[0], null);
            readyArray.RemoveAt(0);
        }
    }

    private Dictionary<string, List<Action<UnityEngine.Object>>> _inLoadAssetFun =
        new Dictionary<string, List<Action<UnityEngine.Object>>>();

    public void AddInLoadFun(string path, Action<UnityEngine.Object> callBack)
    {
        if (callBack == null)
        {
            return;
        }

        if (!_inLoadAssetFun.ContainsKey(path))
        {
            _inLoadAssetFun[path] = new List<Action<UnityEngine.Object>>();
        }

        _inLoadAssetFun[path].Add(callBack);
    }

    public UnityEngine.Object GetAsset(string path)
    {
        if (_preloadedAssets.ContainsKey(path))
        {
            return _preloadedAssets[path];
        }

        return null;
    }
}
