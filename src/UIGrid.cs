/*
 * Fills a layout with copies of the source object and lets a caller supply refreshItemFun to draw
 * each one. SetCount sizes the children to a requested count by cloning or hiding them, then calls
 * Refresh. Refresh passes every active child together with its position among the active children.
 * Children are only hidden, never destroyed, so later calls reuse them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 本组件提供UI动态格子设置
/// </summary>
public class UIGrid : MonoBehaviour
{
    public GameObject source;

    public Action<GameObject, int> refreshItemFun;

    public void Clear()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// 移除删除个
    /// </summary>
    /// <param name="count"></param>
    public void Remove(int count)
    {
        for (int i = transform.childCount - 1; i >= 0 && count > 0; i--)
        {
            if (transform.GetChild(i).gameObject.activeSelf)
            {
                count--;
            }
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    //设置个数 count：个数
    public void SetCount(int count)
    {
        // Difference between wanted and existing children: with 3 children, count 5 gives 2 and
        // creates two clones, while count 2 gives -1 and keeps only the first two active.
        int originCount = count - transform.childCount;
        if (originCount >= 0)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(true);
            }
        }
        if (originCount > 0)
        {
            for (int i = 0; i < originCount; i++)
            {
                CreateItem();
            }
        }
        else
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(i < count);
            }
        }
        Refresh();
    }

    private GameObject CreateItem()
    {
        // New clones are parented under this grid and keep the active state of source.
        GameObject item = Instantiate<GameObject>(source);
        item.transform.SetParent(transform);
        return item;
    }


    public void RefreshByIndex(int index) {

        // Without a callback nothing is drawn, so refreshItemFun must be set before SetCount.
        if (refreshItemFun == null)
        {
            return;
        }

        // index counts active children only; with children active, hidden, active, index 1
        // refreshes the third child.
        int activeIndex = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject item = transform.GetChild(i).gameObject;
            if (item.activeSelf)
            {
                if (activeIndex == index) {
                    refreshItemFun(item, index);
                    return;
                }
                activeIndex++;
            }
        }
    }

    public void Refresh()
    {
        if (refreshItemFun == null)
        {
            return;
        }

        int activeIndex = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject item = transform.GetChild(i).gameObject;
            if (item.activeSelf)
            {
                // Hidden children are skipped without using up an index, so the callback always
                // sees 0, 1, 2 and so on.
                refreshItemFun(item, activeIndex);
                activeIndex++;
            }
        }
    }
}
