/*
 * Runs the loading screen. ToLoad starts the ad setup and two chained loading steps, each of which
 * raises a target value, and Update fills the bar toward that target until it is full, then swaps
 * to the ready page.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageLoading : PageBase
{

    private bool isLoad = false;

    private float curLoadCount =0;

    private float curVal = 0;

    private float loadCount = 2;

    public Image m_bar;

    public Text m_pro_txt;
    public GameObject dian1;
    public GameObject dian2;
    public GameObject dian3;


    private float addVal = 0.02f;

    public override void PageOpen(params object[] para)
    {
        base.PageOpen(para);
        ToLoad();
    }

    void ToLoad()
    {
        isLoad = true;
        m_bar.fillAmount = 0;
        curVal = 0;
        ADManager.ins.Init();

      

        MonoSingleton<GameEnter>.Instance.LoadingEnd(()=> {
            curLoadCount++;
            // With loadCount 2, the first step sets the target to 1 / 2 = 0.5; the game-entry step
            // then sets it straight to 1.
            curVal = curLoadCount / loadCount;
            MonoSingleton<GameMgr>.Instance.ToGame(DataSingleton<PlayerDataMgr, PlayerData, int>.Instance.GetCurLv(), () => {
                curLoadCount++;
                curVal = 1;
            });
        });



    }

    void Update() {
        if (isLoad) {
            if (m_bar.fillAmount < curVal) {
                // The bar grows 0.02 per frame, so empty to full takes about 50 frames and never
                // jumps, even when loading finishes at once.
                m_bar.fillAmount += addVal;
                m_bar.fillAmount = m_bar.fillAmount > 1 ? 1 : m_bar.fillAmount;
            }
            if (m_bar.fillAmount >= 1) {
                LoadEnd();
            }
        }
    }


    void LoadEnd()
    {
        // Cleared first so Update does not call LoadEnd again on later frames.
        isLoad = false;
        MainGuiMgr.Ins.CloseUI(UIType.PageLoading);
        MainGuiMgr.Ins.OpenUI(UIType.PageReady);
    }

    public void ShiLing()
    {

        MainGuiMgr.Ins.OpenUI(UIType.PageAge);
    }

    
}
