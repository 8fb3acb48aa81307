/*
 * Fills two Text fields from one BoxData, its character and its spell, and can hide the spell line
 * alone.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 游戏界面里的一个字和它的拼音
/// </summary>
public class PinItem : MonoBehaviour
{
    public Text word;
    public Text pin;

    public void SetConfig(BoxData boxData)
    {
        word.text = boxData.word;
        pin.text = boxData.spell;
    }

    public void ShowPin(bool show)
    {
        pin.gameObject.SetActive(show);
    }
}
