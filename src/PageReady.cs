/*
 * The start screen: opening it shows the map's jump, a banner and looping background music, and
 * closing it removes the banner and stops the music. ClickToStart begins a round only when the
 * game reports ready. With infinite stamina it starts at once; otherwise it spends one stamina
 * point, or opens the stamina page when none can be spent.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageReady : PageBase
{
    public Button m_start;
    public Button m_setting;


    #region init
    public override void PageInit()
    {
        base.PageInit();

        m_start.onClick.AddListener(ClickToStart);
        m_setting.onClick.AddListener(() => {
            MainGuiMgr.Ins.OpenUI(UIType.PageSetting);
        });
    }

    public void ClickToStart() {
        //需要先监测游戏是否真的开始
        if (!MonoSingleton<GameMgr>.Instance.IsGameReady()) {
            Debug.LogError("游戏还在初始化!");
            return;
        }

        // Infinite stamina skips the spending check and leaves the music playing.
        if (timeaxismanager.ins.isinfinite())
        {
            MonoSingleton<GameMgr>.Instance.GameStart();
            return;
        }

        if (timeaxismanager.ins.iscanusestrength(1))
        {
            MonoSingleton<SoundMgr>.Instance.StopMusic();
            // The point is taken before GameStart, so the round only begins after the cost is
            // paid.
            timeaxismanager.ins.usestrength(1, true);
            MonoSingleton<GameMgr>.Instance.GameStart();
        }
        else
        {
            MainGuiMgr.Ins.OpenUI(UIType.PageStrength);
        }
    }

    #endregion

    public override void PageOpen(params object[] para)
    {
        base.PageOpen(para);
        MonoSingleton<MapMgr>.Instance.ShowJump();
        ADManager.ins.ShowBanner(1);
        MonoSingleton<SoundMgr>.Instance.PlayMusic(MusicName.bgm,true);
    }

    public override void PageClose()
    {
        base.PageClose();
        ADManager.ins.DesBanner();
        MonoSingleton<SoundMgr>.Instance.StopMusic();
    }



    public void ShiLing()
    {

        MainGuiMgr.Ins.OpenUI(UIType.PageAge);
    }
}
