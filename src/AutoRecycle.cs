/*
 * Returns its GameObject to the RecycleMgr pool under a stored path, either at once or after a
 * delay; without a path it stays where it is.
 */
using UnityEngine;

public class AutoRecycle : MonoBehaviour
{
    string path;

    public void Recycle()
    {
        if (string.IsNullOrEmpty(path))
        {
            return;
        }

        RecycleMgr.Instance.Recycle(path, gameObject);
    }

    public void SetPath(string path)
    {
        this.path = path;
    }

    public void DoRecycle(float time)
    {
        StartCoroutine(Tools.DelayDeal(time, Recycle));
    }
}
