/*
 * Lazily created per-type data store: InitJson replaces the row list from a parsed JSON node, and
 * GetDataById scans that list linearly for a matching Id.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

public class DataSingleton<T, U, K> where T : class, new() where U : DataConfigBase<K>, new()
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new T();
            }

            return instance;
        }
    }

    protected List<U> datas = new List<U>();

    public List<U> GetAllDatas()
    {
        return datas;
    }

    public virtual void InitJson(JSONNode jsonData)
    {
        datas = Tools.SerializeData<U>(jsonData);
    }

    public virtual U GetDataById(K k)
    {
        for (int i = 0; i < datas.Count; i++)
        {
            if (datas[i].Id.Equals(k))
            {
                return datas[i];
            }
        }

        // U is a class type, so a miss returns null, which GameMgr.ToGame checks for.
        return default(U);
    }
}
