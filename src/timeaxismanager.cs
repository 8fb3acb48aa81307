/*
 * Regenerates the player's energy over time and tracks an unlimited-energy period earned by
 * watching videos. counttili runs from a timecounter started in Start. It converts the time since
 * lastrecovetime into whole recovery intervals, adds them up to the configured maximum, keeps the
 * leftover fraction, saves and publishes the countdown text. usestrength and changestrength edit
 * the stored count and raise strengthchange. isinfinite checks whether the unlimited period,
 * infinitetime hours long, is still running. All times are FILETIME ticks of 100 ns from
 * DateTime.ToFileTime.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public class timeaxismanager : MonoBehaviour
{
    public static timeaxismanager ins;

    public float infinitetime = 24;
    public string nextrecovetime = "";

    void Awake()
    {
        ins = this;
    }

    // Use this for initialization
    void Start()
    {
        timecounter counter = new timecounter(1, 0, () => { counttili(); }, null, true);
        counter.startgo();
    }

    //倒计时
    public void counttili()
    {
        // tlRecover is the divisor below, so a zero value stops the update.
        if (PlayerDataMgr.Instance.playerData == null || ConstantDataMgr.Instance.tlRecover == 0)
        {
            return;
        }


        var StrengthData = PlayerDataMgr.Instance.playerData.strengthdata;
        Action<double> setnexttime = (second) =>
        {
            // Turns elapsed seconds into time left; for example 175 of 300 leaves 125, shown as
            // "2:5" because seconds are not zero-padded.
            second = ConstantDataMgr.Instance.tlRecover - second;
            int minute = (int)(second / 60d);
            int ss = (int)second - minute * 60;
            nextrecovetime = minute + ":" + ss;
            if (DelegateMgr.refreshlefttime != null)
            {
                DelegateMgr.refreshlefttime();
            }
        };
        if (StrengthData.nowstrength < ConstantDataMgr.Instance.palyEnergyMax)
        {
            DateTime nowtime = DateTime.Now;
            if (StrengthData.lastrecovetime == 0)
            {
                // The first run starts the clock at now.
                StrengthData.lastrecovetime = nowtime.ToFileTime();
            }

            // FILETIME ticks are 100 ns, so dividing by 10,000,000 gives seconds.
            double difftime = (nowtime.ToFileTime() - StrengthData.lastrecovetime) / 10000000d;
            if (difftime >= ConstantDataMgr.Instance.tlRecover)
            {
                int i = 0;
                double j = difftime / ConstantDataMgr.Instance.tlRecover;
                i = (int)j;
                j = j - i;
                int canrecovenum = ConstantDataMgr.Instance.palyEnergyMax - StrengthData.nowstrength;
                // Gains are capped at the room left below the maximum; for example max 5, current
                // 4 and two intervals earned give 1.
                if (i > canrecovenum && canrecovenum >= 0)
                {
                    i = canrecovenum;
                }

                changestrength(i, false);
                long need = (long)(j * ConstantDataMgr.Instance.tlRecover * 10000000);
                // lastrecovetime moves back by the leftover fraction so partial progress carries
                // over. Example: tlRecover 300 and 750 s elapsed give j 2.5, two points and 150 s
                // kept, and the countdown shows 2:30.
                StrengthData.lastrecovetime = nowtime.ToFileTime() - need;
                PlayerDataMgr.Instance.Save();
                setnexttime(j * ConstantDataMgr.Instance.tlRecover);
            }
            else
            {
                setnexttime(difftime);
            }
        }
    }

    #region 体力处理部分

    public bool iscanusestrength(int strengthnum)
    {
        if (PlayerDataMgr.Instance.playerData.strengthdata.nowstrength >= strengthnum)
        {
            return true;
        }

        return false;
    }

    public void usestrength(int num, bool savedata = true)
    {
        var StrengthData = PlayerDataMgr.Instance.playerData.strengthdata;
        // At full energy no interval is running, so spending restarts the clock at now and the
        // next point takes a full tlRecover.
        if (StrengthData.nowstrength >= ConstantDataMgr.Instance.palyEnergyMax)
        {
            DateTime nowtime = DateTime.Now;
            StrengthData.lastrecovetime = nowtime.ToFileTime();
        }

        StrengthData.nowstrength = StrengthData.nowstrength - num;
        if (savedata)
        {
            PlayerDataMgr.Instance.Save();
        }

        if (DelegateMgr.strengthchange != null)
        {
            DelegateMgr.strengthchange();
        }
    }

    public void changestrength(int num, bool savedata = true)
    {
        var StrengthData = PlayerDataMgr.Instance.playerData.strengthdata;
        StrengthData.nowstrength = StrengthData.nowstrength + num;
        if (savedata)
        {
            PlayerDataMgr.Instance.Save();
        }

        if (DelegateMgr.strengthchange != null)
        {
            DelegateMgr.strengthchange();
        }
    }

    #endregion

    #region 无限体力部分

    public bool isinfinite()
    {
        DateTime nowtime = DateTime.Now;
        var StrengthData = PlayerDataMgr.Instance.playerData.strengthdata;
        if (StrengthData.infinitestrengthstarttime != 0)
        {
            long diff = nowtime.ToFileTime() - StrengthData.infinitestrengthstarttime;
            // infinitetime hours in ticks; 24 gives 864,000,000,000.
            long infinitelongtime = (long)(infinitetime * 60 * 60 * 10000000);
            if (diff < infinitelongtime)
            {
                return true;
            }
        }

        return false;
    }

    public void addinfinitvideotime(bool savedata = true)
    {
        var StrengthData = PlayerDataMgr.Instance.playerData.strengthdata;
        StrengthData.infinitevideotime++;
        // Reaching infiniteEnergyVideo views resets the counter and starts a fresh unlimited
        // period at now.
        if (StrengthData.infinitevideotime >= ConstantDataMgr.Instance.infiniteEnergyVideo)
        {
            StrengthData.infinitevideotime = 0;
            DateTime nowtime = DateTime.Now;
            StrengthData.infinitestrengthstarttime = nowtime.ToFileTime();
            if (DelegateMgr.strengthchange != null)
            {
                DelegateMgr.strengthchange();
            }
        }

        if (savedata)
        {
            PlayerDataMgr.Instance.Save();
        }
    }

    #endregion
}

[System.Serializable]
public class strengthdata
{
    /// <summary>
    /// FILETIME of the last recovery point; 0 means the clock has not started yet.
    /// </summary>
    public long lastrecovetime = 0;
    public long infinitestrengthstarttime = 0; //无限体力开始时间
    public int infinitevideotime = 0; //无限体力看视频次数（每看一次+1，满足次数后清零，然后设置无限体力开始时间）
    public int nowstrength = -1; //当前可用体力
}
