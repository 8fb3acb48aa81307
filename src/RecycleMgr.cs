/*
 * Pools inactive GameObjects by path: Recycle disables an object, parents it under this manager
 * and appends it, and GetGo hands back the oldest pooled object for a path, or null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RecycleMgr : MonoSingleton<RecycleMgr>
{
    public List<GameObject> dontDestroyGos = new List<GameObject>();

    public Dictionary<string, List<GameObject>> rGoList = new Dictionary<string, List<GameObject>>();

    public void AddDontDestroyGo(GameObject go)
    {
        if (dontDestroyGos.Contains(go))
        {
            return;
        }

        dontDestroyGos.Add(go);
        // Objects already listed are skipped on repeat calls, so DontDestroyOnLoad runs once per
        // object.
        DontDestroyOnLoad(go);
    }

    public void Recycle(string path, GameObject go)
    {
        go.SetActive(false);
        go.transform.SetParent(gameObject.transform);
        if (!rGoList.ContainsKey(path))
        {
            rGoList.Add(path, new List<GameObject>());
        }

        rGoList[path].Add(go);
    }


    public GameObject GetGo(string path)
    {
        GameObject go = null;
        if (rGoList.ContainsKey(path) && rGoList[path].Count > 0)
        {
            go = rGoList[path][0];
            rGoList[path].RemoveAt(0);
        }

        return go;
    }
}
