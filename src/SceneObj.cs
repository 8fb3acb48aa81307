/*
 * Base component whose empty Init, ToReset and Recycle hooks subclasses override.
 */
using UnityEngine;

public class SceneObj : MonoBehaviour
{
    public virtual void Init()
    {
    }

    public virtual void ToReset()
    {
    }

    public virtual void Recycle()
    {
    }
}
