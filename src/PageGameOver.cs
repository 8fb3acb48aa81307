/*
 * Shows the end-of-round result. PageOpen picks the win or lose Spine animation from its first
 * argument, writes the player's rank, then reveals the rank text and the matching button on
 * timers. Every button goes through ToNext, which closes all pages, clears the game and reopens
 * the ready page once clearing finishes. An interstitial ad is requested when either result
 * animation completes and again on ToNext. The banner shown on open is removed on close.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PageGameOver : PageBase {

    public Button m_continu;

    public Button m_fail;

    public Spine.Unity.SkeletonGraphic skeletonGraphicSucc;
    public Spine.Unity.SkeletonGraphic skeletonGraphicFail;
    public Text m_order;
    public Button m_restart;
    public override void PageInit() {
        base.PageInit();
        m_continu.onClick.AddListener(ToNext);
        m_restart.onClick.AddListener(ToNext);
        m_fail.onClick.AddListener(ToNext);
        // Complete fires when a track's animation finishes, so the interstitial comes up right
        // after the non-looping win or lose clip ends.
        skeletonGraphicFail.AnimationState.Complete += LoadAd;
        skeletonGraphicSucc.AnimationState.Complete += LoadAd;
    }

    /// <summary>
    /// 隐藏所有动画节点
    /// </summary>
    void HideSkeleton() {
        skeletonGraphicFail.gameObject.SetActive(false);
        skeletonGraphicSucc.gameObject.SetActive(false);
        m_order.gameObject.SetActive(false);
        m_continu.gameObject.SetActive(false);
        m_restart.gameObject.SetActive(false);
    }

    //点击继续
    void ToNext() { 
        MainGuiMgr.Ins.CloseAllPage();
        // PageReady is opened inside the callback so it appears only after GameClear has finished.
        MonoSingleton<GameMgr>.Instance.GameClear(()=> { 
            MainGuiMgr.Ins.OpenUI(UIType.PageReady);
        });
        DataSingleton<ConstantDataMgr, ConstantData, string>.Instance.ShowInsertAdv();
    }

    public override void PageOpen(params object[] para) {
        base.PageOpen(para);
        HideSkeleton();

        // para[0] must be present; it is turned into text and parsed, so both a bool and the
        // string "True" or "False" work, while any other value makes bool.Parse throw.
        bool isWin = bool.Parse(para[0].ToString());
        if (isWin) {
            skeletonGraphicSucc.AnimationState.SetAnimation(0, "win", false);
            skeletonGraphicSucc.gameObject.SetActive(true);
        }
        else {
            skeletonGraphicFail.AnimationState.SetAnimation(0, "lose", false);
            skeletonGraphicFail.gameObject.SetActive(true);
        }
        m_order.text = "我的名次:"+GetOrder();
        // Staggered reveal: the rank appears after 0.5 s and the continue or restart button after
        // 1 s, while the result animation is already playing.
        StartCoroutine(Tools.DelayDeal(0.5f, () => {
            m_order.gameObject.SetActive(true);
        }));
        StartCoroutine(Tools.DelayDeal(1f, () => {
            if (isWin) {
                m_continu.gameObject.SetActive(true);
            }
            else {
                m_restart.gameObject.SetActive(true);
            }
        }));
        ADManager.ins.ShowBanner(1);
        DataSingleton<PlayerDataMgr, PlayerData, int>.Instance.Save();
    }

    private void LoadAd(Spine.TrackEntry trackEntry) {
        DataSingleton<ConstantDataMgr, ConstantData, string>.Instance.ShowInsertAdv();
    }

    int GetOrder() {
        List<Player> playerList = MonoSingleton<MapMgr>.Instance.players;
        // Sorts the shared MapMgr list in place, ascending by boxActors count, so the player with
        // the fewest boxes comes first; List.Sort is not stable, so tied players may swap.
        playerList.Sort((x, y) => {
            if (x.boxCorl.boxActors.Count > y.boxCorl.boxActors.Count) {
                return 1;
            }
            else if (x.boxCorl.boxActors.Count == y.boxCorl.boxActors.Count) {
                return 0;
            }
            else {
                return -1;
            }
        });
        int index = 0;
        for (int i=0; i < playerList.Count; i++)
        {
            if (playerList[i].isMainPlayer)
            {
                index = i;
                break;
            }
        }
        // The rank is one-based, so a main player at index 2 gives 3. If no player has
        // isMainPlayer set, index stays 0 and the rank is 1.
        return index + 1;
    }

    public override void PageClose() {
        base.PageClose();
        ADManager.ins.DesBanner();
    }
  

}
