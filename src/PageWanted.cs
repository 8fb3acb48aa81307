/*
 * A page whose only button, wired in PageInit, quits the application.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageWanted : PageBase
{

    public Button m_ok;


    #region init
    public override void PageInit()
    {
        base.PageInit();
        m_ok.onClick.AddListener(Ok);
    }

    public void Ok() {
        Application.Quit();
    }

    #endregion

}
