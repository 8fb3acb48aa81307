/*
 * Boots the game from Start by marking the roots RecycleMgr should keep, initializing the GUI and
 * config and opening the loading page; LoadingEnd then loads the tables, then the save, then calls
 * back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 游戏入口：启动各管理器，打开加载界面
/// </summary>
public class GameEnter : MonoSingleton<GameEnter>
{
    public MainGuiMgr mainGuiMgr;
    public List<GameObject> dontDestroyGos = new List<GameObject>();//其他要保留的根物体

    // 放在 Start：其他单例的 Awake 都已执行
    void Start()
    {
        MonoSingleton<RecycleMgr>.Instance.AddDontDestroyGo(gameObject);
        for (int i = 0; i < dontDestroyGos.Count; i++)
        {
            MonoSingleton<RecycleMgr>.Instance.AddDontDestroyGo(dontDestroyGos[i]);
        }
        mainGuiMgr.Init();
        ConfigMgr.Instance.Init();
        MainGuiMgr.Ins.OpenUI(UIType.PageLoading);
    }

    /// <summary>
    /// 加载表和玩家数据，完成后回调
    /// </summary>
    public void LoadingEnd(Action action)
    {
        ConfigMgr.Instance.LoadConfig(() =>
        {
            // The save loads after the tables because Load reads palyEnergyMax from the constant
            // table.
            PlayerDataMgr.Instance.Load();
            action?.Invoke();
        });
    }
}
