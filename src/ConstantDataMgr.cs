/*
 * Exposes numeric settings from the constant table as properties backed by GetInt, and gates two
 * ad calls on flags in the same table: a zero endAdv runs the caller's action straight away, and a
 * zero insertAdv shows nothing.
 */
using System;

/// <summary>
/// 常量表，每次读取时从表里取（表没加载时为 0）
/// </summary>
public class ConstantDataMgr : DataSingleton<ConstantDataMgr, ConstantData, string>
{
    public int realName
    {
        get { return GetInt("realName"); }
    }

    //恢复一点体力的秒数
    public int tlRecover
    {
        get { return GetInt("tlRecover"); }
    }

    public int palyEnergyMax
    {
        get { return GetInt("palyEnergyMax"); }
    }

    //无限体力要看的视频数
    public int infiniteEnergyVideo
    {
        get { return GetInt("infiniteEnergyVideo"); }
    }

    /// <summary>
    /// 结束广告，看完（或失败）后执行 action
    /// </summary>
    public void ShowEndAdv(Action action)
    {
        if (GetInt("endAdv") == 0)
        {
            action();
            return;
        }
        // action is passed as both callbacks, so it runs whether the ad finishes or fails.
        ADManager.ins.ShowFullScenesAd(action, action);
    }

    /// <summary>
    /// 插屏广告
    /// </summary>
    public void ShowInsertAdv()
    {
        if (GetInt("insertAdv") != 0)
        {
            ADManager.ins.ShowViewInsertAd();
        }
    }

    private int GetInt(string id)
    {
        ConstantData data = GetDataById(id);
        if (data == null)
        {
            return 0;
        }
        // int.Parse throws on a value that is not a whole number.
        return int.Parse(data.value);
    }
}
