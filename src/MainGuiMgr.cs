/*
 * Opens, closes, stacks and caches UI pages under this transform. OpenUI reuses a cached PageBase
 * or loads the prefab from Resources and instantiates it, then initialises, preloads and opens it.
 * Pages that are still opening or closing are tracked in inOpenPageArray, which keeps a mask shown
 * and queues the callbacks of repeated open requests. activePages holds the open pages in stacking
 * order and drives sibling indices. Once an open finishes, pages that are closed and idle may be
 * destroyed to keep the cache near maxPageCount. Init must run first so that Ins returns this
 * instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MainGuiMgr : MonoBehaviour
{
    /// <summary>
    /// Cache of every created page by type; a type keeps its first registered instance.
    /// </summary>
    private Dictionary<UIType, PageBase> allPages = new Dictionary<UIType, PageBase>();
    [SerializeField]
    private List<PageBase> activePages = new List<PageBase>();

    /// <summary>
    /// Pages that are opening or closing, each with the callbacks to run when that finishes; while
    /// any entry exists the mask stays visible.
    /// </summary>
    Dictionary<UIType, List<Action>> inOpenPageArray = new Dictionary<UIType, List<Action>>();
    /// <summary>
    /// Resources path pattern; the page type name fills the placeholder.
    /// </summary>
    readonly string uiPath = "UI/{0}";

    public Camera uiCamera;//界面相机
    public TipView tipView;//tip面板

    public RectTransform screenRect;//界面父级
    public RectTransform maskPanel;//遮罩父级

    private static MainGuiMgr _ins;

    /// <summary>
    /// 界面初始化
    /// </summary>
    public void Init()
    {
        // Ins reads this field, so calls made before Init only log an error and get null.
        _ins = this;
        Debug.Log("MainGuiMgr init");
    }



    /// <summary>
    /// 添加创建中的界面列表
    /// </summary>
    /// <param name="pageName"></param>
    public void AddInOpen(UIType pageName, Action callBack)
    {
        if (!inOpenPageArray.ContainsKey(pageName))
        {
            inOpenPageArray.Add(pageName, new List<Action>());
        }
        if (callBack != null)
        {
            // A null callback still creates the entry, which marks the page as busy; CloseUI
            // relies on this.
            inOpenPageArray[pageName].Add(callBack);
        }
        ShowMask();
    }

    /// <summary>
    /// 移除创建中的界面列表
    /// </summary>
    /// <param name="pageName"></param>
    public void RemoveInOpen(UIType pageName)
    {
        if (inOpenPageArray.ContainsKey(pageName))
        {
            var actionList = inOpenPageArray[pageName];
            // The entry is removed before the callbacks run, so a callback may close or reopen
            // the same page.
            inOpenPageArray.Remove(pageName);
            for (int i = 0; i < actionList.Count; i++)
            {
                var action = actionList[i];
                action();
            }
            // Refreshes the mask after removal, which hides it once no page is busy.
            ShowMask();
        }
    }

    /// <summary>
    /// 是否在创建中
    /// </summary>
    /// <param name="pageName"></param>
    /// <returns></returns>
    public bool HasInOpen(UIType pageName)
    {
        return inOpenPageArray.ContainsKey(pageName);
    }

    /// <summary>
    /// Cache limit checked after each open; zero or less turns eviction off.
    /// </summary>
    int maxPageCount=5;

    /// <summary>
    /// 打开界面
    /// </summary>
    /// <param name="uIType"></param>
    /// <param name="para"></param>
    public void OpenUI(UIType uIType, Action callBack = null,params object[] paras)
    {
        // A second open of a page that is still opening only adds its callback, so that callback
        // runs when the first open finishes.
        if (HasInOpen(uIType))
        {
            AddInOpen(uIType, callBack);
            Debug.Log("界面正在创建:" + uIType);
            return;
        }
        AddInOpen(uIType, callBack);
        PageBase pageBase = GetPageByName(uIType);

        // Passed to the page as its open callback; it clears the busy mark, runs the queued
        // callbacks and then trims the cache.
        var endFun = new Action(() =>
        {
            RemoveInOpen(uIType);
            OffectPageCount();
        });

        // Used only for newly created pages: it hides the object, tags it with its type and
        // registers it in the cache before PageInit.
        var pageInitFun = new Action(() =>
        {
            if (pageBase == null)
            {
                Debug.LogError("未添加界面脚本:" + uIType);
                return;
            }
            pageBase.gameObject.SetActive(false);
            pageBase.pageName = uIType;//设置界面类型
            ChangePage(true, pageBase);//添加到界面总集合
            pageBase.PageInit();//界面数据初始化
        });

        //打开界面
        var pageOpenFun = new Action(() =>
        {
            // The page that was on top before this open is told that a higher page is opening.
            var pgBase = GetEndActivePage();
            if (pgBase)
            {
                pgBase.HighPageOpen(uIType);
            }
            // Moving the page to the end of activePages and re-sorting puts it on top, including
            // when it was already active.
            ChangeActivePage(true, pageBase);//添加到显示集合
            OffectPageDepth();//调整优先级
            pageBase.SetPageOpenCallBack(endFun);//设置加载完成回调
            pageBase.PageOpen(paras);//界面数据显示逻辑
            ShowPopUp(pageBase,null);
            //播放打开动画
            pageBase.DelayOpen(pageBase.PageOpenTweenOver);
        });

        // Only uncached pages go through creation, init and preload; cached pages open directly.
        if (pageBase == null)
        {
            Action<GameObject> action = (GameObject pg) =>
              {
                  pageBase = pg.GetComponent<PageBase>();
                  pageInitFun();
                  pageBase.PagePreload(() =>
                  {
                      pageOpenFun();
                  });
              };
            CreateUI(uIType, action);
        }
        else
        {
            pageOpenFun();
        }

      

    }

    /// <summary>
    /// 显示弹窗
    /// </summary>
    /// <param name="pageBase"></param>
    void ShowPopUp(PageBase pageBase, Action callBack)
    {
        // Part pages leave the top bar alone.
        if (pageBase.isPartPage)
        {
            return;
        }
        // index counts the top-bar opens requested and curIndex counts the ones finished; the
        // callback fires when they match, or at once when nothing was requested.
        int index = 0;
        int curIndex = 0;
        Action loadEndFun = () => {
            curIndex++;
            if (curIndex == index)
            {
                callBack?.Invoke();
            }
        };
        if (pageBase.dealTop)
        {
            if (pageBase.showTop)
            {
                index++;
                OpenUI(UIType.PageTop,()=> {

                    loadEndFun();
                });
            }
            else
            {
                // A page that handles the top bar but hides it closes PageTop if it is open.
                var t = GetPageByName(UIType.PageTop);
                if (t && t.isOpen)
                {
                    CloseUI(UIType.PageTop);
                }
            }
        }
        if (index==0)
        {
            callBack?.Invoke();
        }
    }

    /// <summary>
    /// 关闭界面
    /// </summary>
    /// <param name="uIType"></param>
    public void CloseUI(UIType uIType)
    {
        // A page that is still opening or closing is ignored, so a close during an open is
        // dropped.
        if (HasInOpen(uIType))
        {
            return;
        }
        PageBase pageBase = GetPageByName(uIType);
        if (pageBase != null)
        {
            if (!pageBase.isOpen)
            {
                return;
            }
            // The page leaves the stack before its close animation, so GetEndActivePage inside the
            // action already sees the page beneath it.
            ChangeActivePage(false, pageBase);
            PageBase endPage = null;
            Action action = () =>
            {
                // Closing a part page does not notify or refresh the page below.
                if (!pageBase.isPartPage)
                {
                    endPage = GetEndActivePage();
                }

                if (endPage)
                {
                    endPage.HighPageClose(uIType);
                    ShowPopUp(endPage, null);
                }
                pageBase.PageClose();//关闭界面
                OffectPageDepth();
                RemoveInOpen(uIType);
            };

            // Marks the page as busy with no callback, so the mask shows and reopening waits until
            // RemoveInOpen in the action.
            AddInOpen(uIType, null);
            pageBase.DelayClose(action);
        }
        else
        {
            Debug.LogError("界面不存在!");
        }

    }


    /// <summary>
    /// 创建新的界面实例
    /// </summary>
    /// <param name="uIType"></param>
    private void CreateUI(UIType uIType, Action<GameObject> action)
    {
        // For example a type named PageAge gives the path UI/PageAge.
        string path = string.Format(uiPath, uIType.ToString());
        var createFun = new Action<GameObject>((go)=> {
            // Zeroed offsets put the rect's edges on its anchors, and the object is renamed to the
            // type so later lookups by name find it.
            RectTransform rectTransform = go.GetComponent<RectTransform>();
            rectTransform.localScale = Vector3.one;
            rectTransform.offsetMax = Vector2.zero;
            rectTransform.offsetMin = Vector2.zero;
            go.name = uIType.ToString();
            action?.Invoke(go);
        });
        // A child already named after the type is reused instead of being loaded.
        Transform t = transform.Find(uIType.ToString());
        if (t != null)
        {
            createFun?.Invoke(t.gameObject);
            return;
        }

        // Asynchronous load; the instance is parented here on a later frame, when the coroutine
        // resumes.
        ResourceRequest resourceRequest = Resources.LoadAsync<GameObject>(path);
        StartCoroutine(Tools.GetAssetByResource(resourceRequest, (obj) =>
        {
            GameObject pa = obj as GameObject;
            pa = Instantiate(pa);
            pa.transform.SetParent(transform);
            createFun(pa);
        }));
    }

    /// <summary>
    /// 通过界面类型获取界面组件
    /// </summary>
    /// <param name="uIType"></param>
    /// <returns></returns>
    public PageBase GetPageByName(UIType uIType)
    {
        if (allPages.ContainsKey(uIType))
        {
            return allPages[uIType];
        }
        else
        {
            return null;
        }

    }

    /// <summary>
    /// 界面添加
    /// </summary>
    /// <param name="isAdd"></param>
    /// <param name="pageBase"></param>
    public void ChangePage(bool isAdd, PageBase pageBase)
    {
        // Adding ignores a type that is already cached, and removing ignores one that is not.
        PageBase pa = GetPageByName(pageBase.pageName);
        if (isAdd)
        {
            if (pa == null)
                allPages.Add(pageBase.pageName, pageBase);
        }
        else
        {

            if (pa != null)
                allPages.Remove(pageBase.pageName);
        }
    }

    /// <summary>
    /// 获取最顶上的主要界面
    /// </summary>
    /// <returns></returns>
    public PageBase GetEndActivePage()
    {
        if (activePages.Count == 0)
        {
            return null;
        }
        // Scans from the top down and skips part pages, so it returns null if every open page is a
        // part page.
        for (int i = activePages.Count - 1; i >= 0; i--)
        {
            if (!activePages[i].isPartPage)
            {
                return activePages[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 激活界面集合
    /// </summary>
    /// <param name="isAdd"></param>
    /// <param name="pageName"></param>
    private void ChangeActivePage(bool isAdd, PageBase pageBase)
    {
        if (!pageBase)
        {
            Debug.LogError("界面类型不存在!");
            return;
        }
        if (isAdd)
        {
            // Removing before adding moves an already active page to the top rather than listing
            // it twice.
            if (activePages.Contains(pageBase))
            {
                activePages.Remove(pageBase);
            }
            activePages.Add(pageBase);
        }
        else
        {
            if (activePages.Contains(pageBase))
            {
                activePages.Remove(pageBase);
            }
        }
    }

    /// <summary>
    /// 界面排序
    /// </summary>
    public void OffectPageDepth()
    {
        int depth = 1;
        for (int i = 0; i < activePages.Count; i++)
        {
            // Indices start at 1 and add each page's depthOffect. For three pages with offset 0
            // this gives 1, 2 and 3, and curMaxDepth ends at 4.
            activePages[i].transform.SetSiblingIndex(activePages[i].depthOffect + depth++);
        }
        curMaxDepth = depth;
    }
    int curMaxDepth=0;

    /// <summary>
    /// 关闭所有界面
    /// </summary>
    public void CloseAllPage(List<UIType> uITypes = null)
    {
        List<PageBase> list = new List<PageBase>();
        // Works on a copy because CloseUI removes pages from activePages while the loop runs.
        list.AddRange(activePages);
        for (int i = 0; i < list.Count; i++)
        {
            // Types in the list are kept open; a null list closes every active page.
            if (uITypes == null || !uITypes.Contains(list[i].pageName))
            {
                CloseUI(list[i].pageName);
            }
        }
    }

    /// <summary>
    /// 界面是否打开
    /// </summary>
    /// <param name="uIType"></param>
    /// <returns></returns>
    public bool PageIsOpen(UIType uIType)
    {
        PageBase page = GetPageByName(uIType);
        if (page != null && page.isOpen)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 界面数量裁剪
    /// </summary>
    void OffectPageCount()
    {
        if (maxPageCount<=0)
        {
            return;
        }
        if (allPages.Count > maxPageCount)
        {
            List<PageBase> waitRem = new List<PageBase>();
            // Only cached pages that are not active, not busy, not part pages and not open can be
            // evicted.
            foreach (var item in allPages.Values)
            {
                if (activePages.Contains(item))
                {
                    continue;
                }
                if (inOpenPageArray.ContainsKey(item.pageName))
                {
                    continue;
                }
                if (item.isPartPage)
                {
                    continue;
                }
                if (item.isOpen)
                {
                    continue;
                }
                waitRem.Add(item);
            }
            if (waitRem.Count>0)
            {
                // Sorts by openTimes from highest to lowest, and removal always takes the first
                // entry.
                waitRem.Sort((x, y) => {
                    return x.openTimes > y.openTimes ? -1 : x.openTimes < y.openTimes ? 1 : 0;
                }) ;
                // For example 8 cached pages with a limit of 5 removes 3, or fewer if fewer can be
                // evicted.
                int remC = allPages.Count - maxPageCount;
                remC = remC > waitRem.Count ? waitRem.Count : remC;
                int curIndex = 0;
                while (curIndex<remC)
                {
                    curIndex++;
                    allPages.Remove(waitRem[0].pageName);
                    waitRem[0].PageDes();
                    waitRem.RemoveAt(0);
                }
            }
        }
    }

    public void ShowMask()
    {
        maskPanel.gameObject.SetActive(inOpenPageArray.Count > 0);
        // Puts the mask ten indices above the last one OffectPageDepth assigned, over the open
        // pages.
        maskPanel.SetSiblingIndex(curMaxDepth + 10);
    }

    public static MainGuiMgr Ins
    {
        get
        {
            if (_ins == null)
            {
                Debug.LogError("界面控制类不存在!");
            }
            return _ins;
        }
    }
}
