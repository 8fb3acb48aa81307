using UnityEngine;

/// <summary>
/// The instance is only set in Awake, so Instance is null before the first one wakes; a second copy
/// logs an error and is ignored.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    protected static T instance;

    public static T Instance
    {
        get { return instance; }
    }

    protected virtual void Awake()
    {
        if (instance == null)
        {
            instance = (T)this;
        }
        else
        {
            Debug.LogError("Get a second instance of this class" + GetType());
        }
    }

    /// <summary>
    /// Destroying the registered instance clears it; a destroyed second copy leaves it in place.
    /// </summary>
    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
