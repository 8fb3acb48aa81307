/*
 * Loads JSON config tables and hands each parsed table to the data manager that registered it.
 * Init must run first: it picks the path template from the game config and registers the fb,
 * wordbook and constant tables. LoadConfig copies that list into a work queue, and ToLoadConfig
 * starts up to maxCol coroutines. Each coroutine takes the front entry, fetches it from Resources
 * or over HTTP, parses it with SimpleJSON and invokes the table's callback. Finished coroutines
 * start more loads while entries remain, and the caller's action runs once the queue is empty and
 * no load is still running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;

public class ConfigMgr : Singleton<ConfigMgr>
{
    private List<ConfigTableData> configTableDatas = new List<ConfigTableData>();
    /// <summary>
    /// Cap on loads in flight at once; curCol counts the running ones.
    /// </summary>
    private int maxCol = 10;
    private List<ConfigTableData> curConfigTableDatas = new List<ConfigTableData>();
    private bool isInit;
    private int curCol;

    public void Init()
    {
        if (isInit)
        {
            return;
        }

        isInit = true;
        SetConfigPath();
        ConfigMap();
    }

    private void SetConfigPath()
    {
        if (GameMgr.Instance.gameConfig.useLocalConfig)
        {
            configPlatPath = jsonPath;
            return;
        }

        if (GameMgr.Instance.gameConfig.isIos)
        {
            // The template is formatted with platform and version first, and "{0}.json" is
            // appended afterwards so it survives that Format and later takes the table name.
            configPlatPath =
                string.Format(GameMgr.Instance.gameConfig.configTable, "IOS", GameMgr.Instance.gameConfig.version) +
                "{0}.json";
        }
        else
        {
            configPlatPath =
                string.Format(GameMgr.Instance.gameConfig.configTable, "Android", GameMgr.Instance.gameConfig.version) +
                "{0}.json";
        }
    }

    private void ConfigMap()
    {
        configTableDatas.Add(new ConfigTableData("fb", FBDataMgr.Instance.InitJson));
        configTableDatas.Add(new ConfigTableData("wordbook", WordBookDataMgr.Instance.InitJson));
        configTableDatas.Add(new ConfigTableData("constant", ConstantDataMgr.Instance.InitJson));
    }

    IEnumerator LoadConfigIE(Action over)
    {
        // An empty queue still calls over, so the completion counting in ToLoadConfig moves on.
        if (curConfigTableDatas.Count == 0)
        {
            over?.Invoke();
            yield break;
        }

        var configTableData = curConfigTableDatas[0];
        // The entry is removed before the first yield, so it leaves the queue during
        // StartCoroutine and the next loop pass in ToLoadConfig cannot pick it again.
        curConfigTableDatas.RemoveAt(0);

        if (GameMgr.Instance.gameConfig.useLocalConfig)
        {
            // Local tables use the Resources path "Json/{0}", for example "Json/fb", with no
            // extension.
            var path = string.Format(configPlatPath, configTableData.tName);
            var resourceRequest = Resources.LoadAsync(path);
            yield return resourceRequest;
            SerConfig(configTableData, (resourceRequest.asset as TextAsset).text);
        }
        else
        {
            var path = string.Format(configPlatPath, configTableData.tName);
            var unityWebRequest = UnityWebRequest.Get(path);
            yield return unityWebRequest.SendWebRequest();
            // On a failed request the table is not parsed, but over is still called so the batch
            // can finish.
            if (unityWebRequest.isHttpError || unityWebRequest.isNetworkError)
            {
                MainGuiMgr.Ins.OpenUI(UIType.PageWanted);
                Debug.LogError("网络请求失败:" + unityWebRequest.error + "/url:" + unityWebRequest.url);
            }
            else
            {
                SerConfig(configTableData, unityWebRequest.downloadHandler.text);
            }

            unityWebRequest.Dispose();
        }

        over?.Invoke();
    }

    private static readonly string jsonPath = "Json/{0}";
    private static bool isLoad = false;
    private static string configPlatPath = "";

    public void LoadConfig(Action action)
    {
        if (isLoad)
        {
            action?.Invoke();
            return;
        }

        // isLoad is static, so every later call just runs action at once.
        isLoad = true;
        curConfigTableDatas.AddRange(configTableDatas);
        curCol = 0;
        ToLoadConfig(action);
    }

    private void ToLoadConfig(Action action)
    {
        for (var i = curConfigTableDatas.Count - 1; i >= 0; i--)
        {
            if (curCol >= maxCol)
            {
                break;
            }

            curCol++;
            GameMgr.Instance.StartCoroutine(LoadConfigIE(() =>
            {
                curCol--;
                // Example with 12 tables: ten loads start, and each finish drops curCol to 9 and
                // refills one slot until the queue is empty; action runs only when the last
                // running load finishes with curCol back at 0.
                if (curConfigTableDatas.Count == 0 && curCol == 0)
                {
                    action?.Invoke();
                    return;
                }

                if (curConfigTableDatas.Count != 0)
                {
                    ToLoadConfig(action);
                }
            }));
        }
    }

    private void SerConfig(ConfigTableData configTableData, string str)
    {
        configTableData.data = JSON.Parse(str);
        configTableData.DoLoad();
    }
}

public class ConfigTableData
{
    public string tName;
    public Action<JSONNode> action;
    public JSONNode data;

    public ConfigTableData(string tName, Action<JSONNode> action)
    {
        this.tName = tName;
        this.action = action;
    }

    public void DoLoad()
    {
        action?.Invoke(data);
    }
}
