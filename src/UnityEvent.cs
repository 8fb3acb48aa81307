/*
 * Parses a height string, clamps negatives to zero, broadcasts through DelegateMgr.screenChange.
 */
using UnityEngine;

public class UnityEvent : MonoBehaviour
{
    public void ScreenChange(string height)
    {
        var h = float.Parse(height);
        h = h < 0 ? 0 : h;
        DelegateMgr.screenChange?.Invoke(h);
    }
}
