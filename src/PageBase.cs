using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Base for every page. MainGuiMgr calls PageInit once, then PageOpen and PageClose each time, and
/// PageDes when trimming the cache.
/// </summary>
public class PageBase : MonoBehaviour
{
    public bool dealTop = true;
    public bool showTop;
    public bool showBottom;
    public bool isPartPage;//是否是部分界面

    [HideInInspector]
    public UIType pageName = UIType.PageBase;
    [HideInInspector]
    public bool isOpen;//是否在开启
    protected Action openFun;//打开完成回调

    public int depthOffect;//界面优先级
    public int openTimes;//打开次数

    //打开界面之前设置回调
    public virtual void SetPageOpenCallBack(Action action)
    {
        // Replaced on every open; PageOpenTweenOver runs it to tell the manager the open is
        // finished.
        openFun = action;
    }

    /// <summary>
    /// 打开动画完成
    /// </summary>
    public virtual void PageOpenTweenOver()
    {
        Tools.HandleFun(openFun);
    }

    /// <summary>
    /// 打开动画
    /// </summary>
    /// <param name="action"></param>
    public virtual void DelayOpen(Action action)
    {
        Tools.HandleFun(action);
    }

    /// <summary>
    /// 关闭动画
    /// </summary>
    /// <param name="action"></param>
    public virtual void DelayClose(Action action)
    {
        Tools.HandleFun(action);
    }



    //页面初始化
    public virtual void PageInit()
    {
    
    }

    private bool isAddListener;
    protected virtual void AddListener()
    {

    }
    protected virtual void RemoveListener()
    {

    }


    //打开界面数据显示逻辑
    public virtual void PageOpen(params object[] para)
    {
        gameObject.SetActive(true);
        isOpen = true;
        // The flag keeps AddListener from running again on repeated opens until a close or
        // destroy removes the listeners.
        if (!isAddListener)
        {
            isAddListener = true;
            AddListener();
        }
        openTimes++;
    }

    /// <summary>
    /// 界面打开前预加载
    /// </summary>
    /// <param name="action"></param>
    public virtual void PagePreload(Action action)
    {
        Tools.HandleFun(action);
    }

    /// <summary>
    /// 高优先级界面关闭时的事件
    /// </summary>
    public virtual void HighPageClose(UIType pageName)
    {

    }

    /// <summary>
    /// 高优先级界面打开时的事件
    /// </summary>
    public virtual void HighPageOpen(UIType pageName)
    {

    }



    public virtual void PageClose()
    {
        isOpen = false;
        gameObject.SetActive(false);
        if (isAddListener)
        {
            RemoveListener();
            isAddListener = false;
        }
    }

    public virtual void PageDes()
    {
        if (isAddListener)
        {
            RemoveListener();
            isAddListener = false;
        }
        Destroy(gameObject);
    }
}
