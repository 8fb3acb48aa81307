/*
 * Floating tip messages pooled by type. ShowTips reuses a hidden Text of that type or clones the
 * matching template, sets the message, and tweens it 200 units upward over one second. When the
 * tween ends, RecycleByType hides the Text and returns it to that type's list. Tips shown together
 * therefore each get their own object, and later tips reuse them.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class TipView : MonoBehaviour
{
    public GameObject error;
    public GameObject log;
    public GameObject wanted;
    private Dictionary<int, List<Text>> textDic = new Dictionary<int, List<Text>>();
    private RectTransform rect;
    private void Awake()
    {
        // The three objects are templates for cloning and are never shown themselves.
        error.SetActive(false);
        log.SetActive(false);
        wanted.SetActive(false);
        rect = GetComponent<RectTransform>();
    }

    public void ShowTips(string str,int type,float startY)
    {
        Text text = GetTipsByType(type);
        if(text)
        {

        }
        else
        {
            text = CreateTextByType(type);
            if (text == null)
            {
                // A type with no template logs an error and shows nothing.
                Debug.LogError("没有配置tips类型:" + type);
                return;
            }
        }
     

        text.gameObject.SetActive(true);
        text.text = str;

        Vector2 startPos = new Vector2(0, startY);
        text.rectTransform.anchoredPosition = startPos;

        // A tip started at y = 100 ends at y = 300, relative to its anchor.
        float endY = startY + 200;
        Tween tw =text.rectTransform.DOAnchorPosY(endY, 1f).OnComplete(() => 
        {
            RecycleByType(type, text);
        });
        tw.Play();
        // Moves this view to the end of its parent's children so the tips draw above sibling UI.
        rect.SetAsLastSibling();
    }


    private Text CreateTextByType(int type)
    {
        Text t = null;
        if (type == (int)TipViewType.tip_error)
        {
            GameObject item = GameObject.Instantiate(error);
            item.transform.SetParent(transform);
            t = item.GetComponent<Text>();
        }
        else if (type == (int)TipViewType.tip_log)
        {
            GameObject item = GameObject.Instantiate(log);
            item.transform.SetParent(transform);
            t = item.GetComponent<Text>();
        }
        else if (type == (int)TipViewType.tip_wanted)
        {
            GameObject item = GameObject.Instantiate(wanted);
            item.transform.SetParent(transform);
            t = item.GetComponent<Text>();
        }
        return t;
    }

    private Text GetTipsByType(int type)
    {
        Text text = null;
        if (textDic.ContainsKey(type)&&textDic[type].Count>0)
        {
            // Takes the oldest recycled Text of this type; an empty or missing list returns null
            // so the caller creates one.
            text = textDic[type][0];
            textDic[type].RemoveAt(0);
        }
        return text;
    }

    private void RecycleByType(int type,Text text)
    {
        text.gameObject.SetActive(false);
        if (!textDic.ContainsKey(type)) {
            textDic.Add(type,new List<Text>());
        }
        textDic[type].Add(text);
    }

}
