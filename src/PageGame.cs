/*
 * In-game page that links text input, a progress bar and a grid of word items to the map and game
 * managers. On open it registers itself with MapMgr, saves player data, plays the countdown and
 * hides the game controls. Submitted text goes to the main player's ClearBoxBy. ShowText fills the
 * grid with the boxes of one word, and each item's pin display follows isShowPin, which the ad
 * button can switch on. Keyboard height events move the input bar while the page's listeners are
 * registered.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PageGame : PageBase
{
    /// <summary>
    /// Height of the bar rect in pixels, read once in PageInit; progress values scale it.
    /// </summary>
    float barDis;
    /// <summary>
    /// Boxes shown in the grid; RefreshWord reads them by grid index.
    /// </summary>
    List<BoxActor> curBoxActors = new List<BoxActor>();
    bool showKeyboardInput;

    public InputField m_Input_filed;
    public Button m_ok;
    public GameObject m_timeDown;
    public Button m_wanted;

    public Button m_toHome;

    public Image m_bar_pro;
    public Image m_bar;
    public RectTransform m_my;
    public RectTransform m_his;
    public RectTransform m_her;
    public RectTransform m_Input;//键盘占用的高度
    public UIGrid m_grid;
    public Animator timeDownAnim;
    public override void PageInit()
    {
        base.PageInit();

        barDis = m_bar.GetComponent<RectTransform>().rect.height;
        m_ok.onClick.AddListener(ClickOk);
        m_Input_filed.onEndEdit.AddListener(ClickEnd);
        m_toHome.onClick.AddListener(ToHome);
        m_wanted.onClick.AddListener(ClickWanted);
        
        // The grid calls this for each item it refreshes, passing the item object and its index.
        m_grid.refreshItemFun = RefreshWord;
        showKeyboardInput = true;
        // With showKeyboardInput true, the field does not hide the mobile input, and ending an
        // edit submits the text.
        m_Input_filed.shouldHideMobileInput = !showKeyboardInput;
    }

    private void RefreshWord(GameObject go, int index)
    {
        var p = go.GetComponent<PinItem>();
        var boxActor = curBoxActors[index];
        p.SetConfig(boxActor.config);
        p.ShowPin(isShowPin);
    }



    public void OnSelect()
    {
        AndroidMgr.Ins.OpenJianPan(m_Input_filed);
    }

    //点击屏幕
    public void OnDisSelect()
    {
        Debug.Log("取消选中");
    }

    /// <summary>
    /// 虚拟键盘高度变化
    /// </summary>
    /// <param name="height"></param>
    void ScreenChange(float height)
    {
        // height arrives as a fraction of the screen. With a screen rect 1920 high and 0.4, py is
        // 768 and the bar goes to y 748. py never goes below 50, and the bar only moves up; a
        // smaller height leaves it where it is.
        var py = MainGuiMgr.Ins.screenRect.rect.height * height;
        py = py < 50 ? 50 : py;
        if (py > m_Input.anchoredPosition.y)
        {
            m_Input.anchoredPosition = new Vector3(0, py - 20, 0);
        }
    }

    void ClickWanted()
    {
        // Pauses scaled time while the ad plays; both the reward and the failure callbacks restore
        // it.
        Time.timeScale = 0;
        ADManager.ins.ShowVideoAD("wanted", () =>
        {
            ShowPin(true);
            Time.timeScale = 1;
        }, () =>
        {
            Time.timeScale = 1;
        });
        
    }

    void ToHome()
    {
        // Blocks repeated taps until PageOpen resets the flag.
        if (isToHome)
        {
            return;
        }
        isToHome = true;
        MonoSingleton<GameMgr>.Instance.GameClear(() => {
            MainGuiMgr.Ins.OpenUI(UIType.PageReady, () => {
                // After PageReady has opened, every other active page except PageReady and PageTop
                // is closed.
                MainGuiMgr.Ins.CloseAllPage(new List<UIType>() { UIType.PageReady, UIType.PageTop });
            });
        });
    }

    private void ClickEnd(string str)
    {
        if (showKeyboardInput)
        {
            ClickOk();
        }
        
    }

    public void ShowInput(bool show)
    {
        m_Input.gameObject.SetActive(show);
    }

    void ClickOk()
    {
        if (string.IsNullOrEmpty(m_Input_filed.text))
        {
            Debug.Log("请输入文字!");
            return;
        }
        // The text is cleared and focus returned to the field, so the player can type the next
        // word straight away.
        MonoSingleton<MapMgr>.Instance.mainPlayer.ClearBoxBy(m_Input_filed.text);
        m_Input_filed.text = "";
        m_Input_filed.ActivateInputField();
    }

    void Update()
    {

    }

    bool isToHome;
    float iosHeight;
    bool isShowPin;
    //push界面数据显示逻辑
    public override void PageOpen(params object[] para)
    {
        base.PageOpen(para);
        OnDisSelect();
        // Registers this page with MapMgr each time it opens.
        MonoSingleton<MapMgr>.Instance.pageGame = this;
        isToHome = false;
        DataSingleton<PlayerDataMgr, PlayerData, int>.Instance.Save();
        timeDownAnim.Play("m_timeDown");
        MonoSingleton<SoundMgr>.Instance.PlaySound("timing");
        // Input, pins and game controls start hidden, and the progress fill restarts at zero.
        ShowInput(false);
        ShowPin(false);
        ShowGameUI(false);
        ResetPro();
        m_Input_filed.text = "";
    }

    protected override void AddListener()
    {
        base.AddListener();
        // Added in PageOpen through PageBase's flag and removed on close, so keyboard events only
        // reach an open page.
        DelegateMgr.screenChange += ScreenChange;
    }

    protected override void RemoveListener()
    {
        base.RemoveListener();
        DelegateMgr.screenChange -= ScreenChange;
    }

    public void ShowGameUI(bool show)
    {
        m_toHome.gameObject.SetActive(show);
        m_bar.gameObject.SetActive(show);
        m_Input.gameObject.SetActive(show);
        m_wanted.gameObject.SetActive(show);
    }

    public void ShowPin(bool show)
    {
        // After game over the pin state and grid are left unchanged.
        if (MonoSingleton<GameMgr>.Instance.IsGameOver())
        {
            return;
        }
        isShowPin = show;
        m_grid.Refresh();
    }

    //设置图标位置
    public void SetIconDisByIndex(int index, float pro)
    {
        RectTransform itrans = null;
        if (index == 0)
        {
            itrans = m_my;
        }
        else if (index == 1)
        {
            itrans = m_her;
        }
        else if (index == 2)
        {
            itrans = m_his;
        }
        if (itrans != null)
        {
            Vector2 iposv2 = itrans.anchoredPosition;
            // Icons move down from the top of the bar. With barDis 600 and pro 0.25, y becomes
            // -150. Index values other than 0, 1 or 2 move no icon.
            iposv2.y = -barDis * pro;
            itrans.anchoredPosition = iposv2;
        }
        // The fill only grows, so the bar shows the furthest progress reported since ResetPro.
        if (m_bar_pro.fillAmount < pro)
        {
            m_bar_pro.fillAmount = pro;
        }
    }

    void ResetPro()
    {
        m_bar_pro.fillAmount = 0;
    }

    public void ShowText(List<BoxActor> boxActors)
    {
        if (boxActors.Count==0)
        {
            return;
        }
        if (!m_Input.gameObject.activeSelf)
        {
            ShowInput(true);
        }
        ShowPin(false);
        // Keeps only the boxes that share the first box's wordIndex. Word indices 3, 3, 5, 3 keep
        // three boxes. An empty list returns before the input, pins or grid are touched.
        int index = boxActors[0].config.wordIndex;
        curBoxActors.Clear();
        for (int i = 0; i < boxActors.Count; i++)
        {
            if (index == boxActors[i].config.wordIndex)
            {
                curBoxActors.Add(boxActors[i]);
            }
        }
        
        m_grid.SetCount(curBoxActors.Count);
    }

}
