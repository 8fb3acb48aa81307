/*
 * Page whose close button asks the manager to close the PageAge page.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageAge : PageBase
{
    public Button m_close;
    public override void PageInit()
    {
        base.PageInit();
        m_close.onClick.AddListener(Close);
    }

    private void Close()
    {
        MainGuiMgr.Ins.CloseUI(UIType.PageAge);
    }

  
}
