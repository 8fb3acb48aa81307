/*
 * Top bar showing stamina. strengthchange draws the current count over the maximum, or 999/999
 * when stamina is infinite, and swaps to the recovery timer when the count is zero. It runs on
 * open and on every DelegateMgr.strengthchange event. refreshlefttime copies timeaxismanager's
 * next recovery time into the timer text on each refreshlefttime event, and the plus button opens
 * the stamina page.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageTop : PageBase
{

    public Text m_power_text;
    public Text m_powerlefttime_text;

    public Button m_power_add;

    public override void PageInit() {
        base.PageInit();
        m_power_add.onClick.AddListener(AddPower);
    }

    protected override void AddListener() {
        base.AddListener();
        DelegateMgr.strengthchange += strengthchange;
        DelegateMgr.refreshlefttime += refreshlefttime;
    }

    protected override void RemoveListener() {
        base.RemoveListener();
        DelegateMgr.strengthchange -= strengthchange;
        DelegateMgr.refreshlefttime -= refreshlefttime;
    }

    void AddPower() {
        MainGuiMgr.Ins.OpenUI(UIType.PageStrength);
    }

    private void strengthchange()
    {
        if (timeaxismanager.ins.isinfinite())
        {
            m_power_text.text = 999 + "/" + 999;
            m_power_text.gameObject.SetActive(true);
            // The timer's parent object is toggled rather than the text, so its whole container
            // hides with it.
            m_powerlefttime_text.transform.parent.gameObject.SetActive(false);
        } else
        {
            m_power_text.text = DataSingleton<PlayerDataMgr, PlayerData, int>.Instance.playerData.strengthdata.nowstrength.ToString() + "/" + DataSingleton<ConstantDataMgr, ConstantData, string>.Instance.palyEnergyMax;

            // At exactly zero the count is hidden and the timer shown; any other count shows the
            // count, for example 3/5 if palyEnergyMax is 5.
            if (DataSingleton<PlayerDataMgr, PlayerData, int>.Instance.playerData.strengthdata.nowstrength == 0)
            {
                m_powerlefttime_text.transform.parent.gameObject.SetActive(true);
                m_power_text.gameObject.SetActive(false);
            }
            else
            {
                m_power_text.gameObject.SetActive(true);
                m_powerlefttime_text.transform.parent.gameObject.SetActive(false);
            }
        }
    }

    private void refreshlefttime()
    {
        m_powerlefttime_text.text = timeaxismanager.ins.nextrecovetime;
    }

    void RefreshPower() {
    }


    
    public override void PageOpen(params object[] para) {
        base.PageOpen(para);
        strengthchange();
    }

}
