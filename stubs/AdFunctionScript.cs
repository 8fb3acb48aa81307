// Stand-in for the ByteDance.Union ad SDK script: shows no ads, logs what it
// would show, and calls back at once with success (reward videos are watched to the end).
using System;
using UnityEngine;

namespace ByteDance.Union
{
    public class AdFunctionScript
    {
        public void LoadNormalRewardAdV(Action loaded, Action failed)
        {
            Debug.Log("[Ad] 激励视频已加载");
            if (loaded != null)
            {
                loaded();
            }
        }

        public void LoadInterstitalAd()
        {
            Debug.Log("[Ad] 插屏已加载");
        }

        public void LoadNormalFullscreenV()
        {
            Debug.Log("[Ad] 全屏视频已加载");
        }

        // onClose(true)：看完，发放奖励
        public void ShowRewardAd(Action<bool> onClose, Action<string, string> onError)
        {
            Debug.Log("[Ad] 激励视频：播放完毕，发放奖励");
            if (onClose != null)
            {
                onClose(true);
            }
        }

        public void ShowFullscreenAd(Action succ, Action fail)
        {
            Debug.Log("[Ad] 全屏视频：已关闭");
            if (succ != null)
            {
                succ();
            }
        }

        public void ShowInterstitalAd(Action succ, Action fail)
        {
            Debug.Log("[Ad] 插屏：已关闭");
            if (succ != null)
            {
                succ();
            }
        }

        public void ShowBanner(int index)
        {
            Debug.Log("[Ad] 显示 banner " + index);
        }

        public void DestroyBannerAd()
        {
            Debug.Log("[Ad] 关闭 banner");
        }
    }
}
