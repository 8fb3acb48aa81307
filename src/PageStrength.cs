/*
 * Popup offering infinite stamina in exchange for rewarded videos. reftext shows the watched count
 * against the required count and hides both buttons once stamina is infinite. A video watched
 * through to the reward adds one count through timeaxismanager and refreshes the text, while the
 * close and no buttons just close the page.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PageStrength : PageBase
{

    public Button m_close;
    public Button m_btnno;
    public Button m_btnyes;
    public Text lefttime;
    public Transform m_bg;
    #region init
    public override void PageInit()
    {
        base.PageInit();
        m_close.onClick.AddListener(ClickClose);
        m_btnno.onClick.AddListener(ClickClose);
        m_btnyes.onClick.AddListener(watchvideo);
    }

    private void reftext()
    {
        if (timeaxismanager.ins.isinfinite())
        {
                // When stamina is infinite, the required count appears on both sides, for example
                // 3 / 3 if infiniteEnergyVideo is 3. The buttons also vanish so no further video
                // can be started.
                lefttime.text = DataSingleton<ConstantDataMgr, ConstantData, string>.Instance.infiniteEnergyVideo + " / " + DataSingleton<ConstantDataMgr, ConstantData, string>.Instance.infiniteEnergyVideo;
                lefttime.color = new Color(254 / 255.0f, 72 / 255.0f, 0 / 255.0f, 255);
                m_btnno.gameObject.SetActive(false);
                m_btnyes.gameObject.SetActive(false);
        }
        else
        {
         
            // Progress reads as videos watched over videos required, for example 1 / 3.
            lefttime.text = DataSingleton<PlayerDataMgr, PlayerData, int>.Instance.playerData.strengthdata.infinitevideotime + " / " + DataSingleton<ConstantDataMgr, ConstantData, string>.Instance.infiniteEnergyVideo;
            lefttime.color = new Color(208 / 255.0f,114 / 255.0f, 4 / 255.0f, 255);
            m_btnno.gameObject.SetActive(true);
            m_btnyes.gameObject.SetActive(true);
        }
    }

    private void watchvideo()
    {
        if (timeaxismanager.ins.isinfinite())
        {
            Debug.Log("已经是无限体力了");
            return;
        }

        ADManager.ins.ShowVideoAD("infinitestrength",()=>
        {
            timeaxismanager.ins.addinfinitvideotime(true);

            reftext();
        },null);
    }

    private void ClickClose() {
        MainGuiMgr.Ins.CloseUI(UIType.PageStrength);
    }


    #endregion

    public override void PageOpen(params object[] para)
    {
        base.PageOpen(para);
      
        reftext();
        m_bg.localScale = Vector3.zero;
        m_bg.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutQuint).Play();
    }


    protected override void AddListener()
    {
        base.AddListener();
     
    }


    protected override void RemoveListener()
    {
        base.RemoveListener();
     
    }

}
