/*
 * Wraps the ad calls made through AdFunctionScript behind one object. Constructing it preloads a
 * rewarded video, an interstitial and a fullscreen ad, and the Show methods then wrap the caller's
 * callbacks. When asked, the wrappers pause the game through Time.timeScale and set it back in
 * both the success and the failure callback. While a rewarded video is pending, the isShowVideo
 * flag makes interstitial requests fail at once. The static isShowBanner flag keeps ShowBanner
 * from stacking banners until DesBanner clears it.
 */
using System;
using ByteDance.Union;
using UnityEngine;
using UnityEngine.UI;

public class ADManager
{
    private static ADManager _ins;

    /// <summary>
    /// Created lazily on first access, and creation runs the constructor, so the ad preloads start
    /// the first time ins is read. Code can still call new ADManager() and get a separate instance
    /// with its own video flag.
    /// </summary>
    public static ADManager ins
    {
        get
        {
            if (_ins == null)
            {
                _ins = new ADManager();
            }

            return _ins;
        }
    }

    /// <summary>
    /// True from a rewarded video request until either of its callbacks runs; ShowInterstitalAd and
    /// ShowViewInsertAd refuse to show while it is set.
    /// </summary>
    bool isShowVideo = false;
    bool isShowInsert = false;

    /// <summary>
    /// Static, so the banner guard is shared by every ADManager instance, not just ins.
    /// </summary>
    public static bool isShowBanner = false;

    /// <summary>
    /// Set to Time.time by ShowViewInsertAd when it lets an interstitial go ahead; it starts far in
    /// the past.
    /// </summary>
    private double lastShowInsertAdTime = -10000;

    public ADManager()
    {
        Debug.Log("加载视频....1.....");
        // The load results are only logged; a failed load is not retried here.
        Singleton<AdFunctionScript>.Instance.LoadNormalRewardAdV(() =>
        {
            Debug.Log("加载成功...");
        }, () =>
        {
            Debug.Log("加载失败...");
        });
        Debug.Log("加载视频....2.....");
        Singleton<AdFunctionScript>.Instance.LoadInterstitalAd();
        Singleton<AdFunctionScript>.Instance.LoadNormalFullscreenV();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
    }

    /// <summary>
    /// 视频激励---必须要成功获取
    /// </summary>
    public void ShowVideoAD(string sendName, Action success = null, Action fail = null)
    {
        isShowVideo = true;
        // The SDK reports completion through isReward. Only a fully watched video runs success,
        // and a skipped one runs fail; either way the busy flag is cleared afterward.
        Action<bool> AdSucceedCallback = (isReward) =>
        {
            Debug.Log("进入成功回调-------MSDK------->>>" + isReward.ToString());
            if (isReward) //播放完成才发送，否则不发送
            {
                if (success != null)
                {
                    success();
                }

                // callonce waits 0.2 s of real time on ysdkscript.ins and then runs the empty
                // first action, so ysdkscript.ins must exist when a reward is granted.
                timecounter counter = new timecounter(0.2f, 1, () => { }, () => { });
                counter.callonce();
            }
            else
            {
                if (fail != null)
                {
                    fail();
                }

                Debug.Log("视频没播放完不能获奖------MSDK");
            }

            isShowVideo = false;
        };
        // Error code and message are ignored; any SDK failure maps to fail and clears the busy
        // flag.
        Action<string, string> AdFailedCallback = (ERR_CODE, ERR_MSG) =>
        {
            Debug.Log("进入失败回调-------MSDK------->>>");
            if (fail != null)
            {
                fail();
            }

            isShowVideo = false;
        };
        Singleton<AdFunctionScript>.Instance.ShowRewardAd(AdSucceedCallback, AdFailedCallback);
    }


    /// <summary>
    /// 全屏视频
    /// </summary>
    public void ShowFullScenesAd(Action succ = null, Action fail = null, bool isStopGame = true)
    {
        // Pausing happens before the request, and both wrapped callbacks set timeScale back to 1,
        // so the pause lasts until the SDK answers.
        if (isStopGame)
        {
            Time.timeScale = 0;
        }

        Debug.Log("-->全屏开启");
        Action succAction = () =>
        {
            if (isStopGame)
            {
                Time.timeScale = 1;
            }

            {
                succ?.Invoke();
            }
            Debug.Log("--->全屏回调succ" + isStopGame);
        };
        Action failAction = () =>
        {
            if (isStopGame)
            {
                Time.timeScale = 1;
            }

            Debug.Log("--->全屏回调fail" + isStopGame);
            {
                fail?.Invoke();
            }
        };
        Singleton<AdFunctionScript>.Instance.ShowFullscreenAd(succAction, failAction);
    }

    public void ShowInterstitalAd(Action succ, Action fail, bool isStopGame = false)
    {
        // The request is refused before any pause, so a caller that asked to stop the game is not
        // left paused; fail runs synchronously.
        if (isShowVideo)
        {
            fail?.Invoke();
            Debug.Log("-->正在显示视频不显示插屏");
            return;
        }

        isShowInsert = true;
        if (isStopGame)
        {
            Time.timeScale = 0;
        }

        Debug.Log("-->插屏开启");
        Action succAction = () =>
        {
            if (isStopGame)
            {
                Time.timeScale = 1;
            }

            isShowInsert = false;
            {
                succ?.Invoke();
            }
            Debug.Log("--->插屏回调succ" + isStopGame);
        };
        Action failAction = () =>
        {
            if (isStopGame)
            {
                Time.timeScale = 1;
            }

            isShowInsert = false;
            Debug.Log("--->插屏回调fail" + isStopGame);
            {
                fail?.Invoke();
            }
        };
        Singleton<AdFunctionScript>.Instance.ShowInterstitalAd(succAction, failAction);
    }

    /// <summary>
    /// 按类型显示广告
    /// </summary>
    public void ShowLvAd(int type, bool isStopGame = true)
    {
        // Type 0 and any value other than 1 to 3 show nothing. Type 3 pauses here itself, because
        // ShowVideoAD has no pause option, and resumes in both of its callbacks.
        switch (type)
        {
            case 0:
                break;
            case 1:
                ShowInterstitalAd(null, null, isStopGame);
                break;
            case 2:
                ShowFullScenesAd(null, null, isStopGame);
                break;
            case 3:
                if (isStopGame)
                {
                    Time.timeScale = 0;
                }

                ShowVideoAD("enterportal", () =>
                {
                    if (isStopGame)
                    {
                        Time.timeScale = 1;
                    }
                }, () =>
                {
                    if (isStopGame)
                    {
                        Time.timeScale = 1;
                    }
                });
                break;
        }
    }


    /// <summary>
	/// 插屏显示
    /// </summary>
    public void ShowViewInsertAd()
    {
        Debug.Log("-->用插屏!");
        // Checked here as well, so the request time is stored only for interstitials that go
        // ahead.
        if (isShowVideo)
        {
            Debug.Log("-->插屏不显示:正在显示视频");
            return;
        }
        lastShowInsertAdTime = Time.time;

        ShowInterstitalAd(null, null);
    }

    /// <summary>
	/// banner显示
    /// </summary>
    /// <param name="index"></param>
    public void ShowBanner(int index = 1)
    {
        // While a banner is marked shown, the call does nothing and index is ignored; only
        // DesBanner clears the flag.
        if (isShowBanner)
        {
            Debug.Log("-->正在显示banner");
            return;
        }
        else
        {
            Debug.Log("-->主动banner");
            isShowBanner = true;
            Singleton<AdFunctionScript>.Instance.ShowBanner(index);
        }
    }

    public void DesBanner()
    {
        Debug.Log("-->主动摧毁banner ");
        // The flag drops before the destroy call, so ShowBanner works again even if no banner was
        // showing.
        isShowBanner = false;
                Singleton<AdFunctionScript>.Instance.DestroyBannerAd();
        
    }
}
