/*
 * Settings popup for sound and music. Each pair of buttons calls SoundMgr's mute setters, and
 * RefreshSwitch shows one button of each pair from the mute flags saved in the player data.
 * RefreshSwitch runs on open and again whenever DelegateMgr.soundChange fires; that handler is
 * added and removed through the base page's listener hooks. The panel background scales up from
 * nothing each time the page opens.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PageSetting : PageBase
{

    public Button m_close;

    public GameObject m_sound;

    public GameObject m_music;

    public Button soundOpen;

    public Button soundClose;

    public Button musicOpen;

    public Button musicClose;


    public Transform m_bg;

    #region init
    public override void PageInit()
    {
        base.PageInit();
        m_close.onClick.AddListener(ClickClose);
        musicOpen.onClick.AddListener(() => {
            // Only the setter is called here; the visible button changes when soundChange triggers
            // RefreshSwitch.
            MonoSingleton<SoundMgr>.Instance.SetMusicMute(true);
        });

        musicClose.onClick.AddListener(() => {
            MonoSingleton<SoundMgr>.Instance.SetMusicMute(false);
        });

        soundOpen.onClick.AddListener(() => {
            MonoSingleton<SoundMgr>.Instance.SetSoundMute(true);
        });

        soundClose.onClick.AddListener(() => {
            MonoSingleton<SoundMgr>.Instance.SetSoundMute(false);
        });
    }

    public void ClickClose() {
        MainGuiMgr.Ins.CloseUI(UIType.PageSetting);
    }

    void RefreshSwitch() {
        //music
        bool musicmute = DataSingleton<PlayerDataMgr, PlayerData, int>.Instance.playerData.musicMute;
        // Exactly one button of each pair is active: when musicMute is false, musicOpen shows and
        // musicClose hides, and the reverse when it is true.
        musicOpen.gameObject.SetActive(!musicmute);
        musicClose.gameObject.SetActive(musicmute);

        //sound
        bool soundmute = DataSingleton<PlayerDataMgr, PlayerData, int>.Instance.playerData.soundMute;
        soundOpen.gameObject.SetActive(!soundmute);
        soundClose.gameObject.SetActive(soundmute);

    }



    #endregion

    public override void PageOpen(params object[] para) {
        base.PageOpen(para);


        RefreshSwitch();


        // Reset to zero before the tween so the pop-in replays from nothing on every open, even if
        // the page was closed mid-animation.
        m_bg.localScale = Vector3.zero;
        m_bg.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutQuint).Play();
    }



    protected override void AddListener()
    {
        base.AddListener();
        DelegateMgr.soundChange += RefreshSwitch;
    }


    protected override void RemoveListener()
    {
        base.RemoveListener();
        DelegateMgr.soundChange -= RefreshSwitch;
    }

    public void SecretData() {
        PlatHelper.ins.OnYinSiClick();
    }

    public void UseData() {
        PlatHelper.ins.OnUserClick();
    }


}
