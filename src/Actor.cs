/*
 * Base class for animated characters. Init finds the Animator on the child named Model, caches its
 * clips and adds an AnimEvent beside it, so Init must run before any anim method. Animations play
 * through the integer State parameter, by state name, or after a delay matched to a clip's length.
 * EnablePeople and DisablePeople toggle isEnable and pair AddListener with RemoveListener, calling
 * the subclass hooks EnPeople and DisPeople after them.
 */
using System;
using UnityEngine;

public class Actor : MonoBehaviour
{
    protected bool isEnable;
    protected Animator anim;
    private AnimEvent animEvent;
    private AnimationClip[] animationClips;

    public virtual void Init()
    {
        anim = gameObject.transform.Find("Model").GetComponent<Animator>();
        animationClips = this.anim.runtimeAnimatorController.animationClips;
        animEvent = anim.gameObject.AddComponent<AnimEvent>();
        animEvent.Init();
    }
    
    public virtual void Reset()
    {
        
    }

    public void PlayerAnim(int animState)
    {
        anim.SetInteger("State", animState);
    }

    /// <summary>
    /// A fade of 0 jumps straight to the state. Any other value crossfades, and Animator.CrossFade
    /// reads that value as a fraction of the state's length.
    /// </summary>
    public void PlayerAnimByName(string name,float fade=0.2f)
    {
        if (fade==0)
        {
            anim.Play(name);
            return;
        }
        anim.CrossFade(name, fade);
    }
    
    public void PlayerFailAnim(bool animState)
    {
        anim.SetBool("overToIdle", animState);
    }
    
    /// <summary>
    /// Speed 0 freezes the animator; ResumeAnim sets it back to 1.
    /// </summary>
    protected void StopAnim()
    {
        anim.speed = 0f;
    }

    protected void ResumeAnim()
    {
        anim.speed = 1f;
    }

    /// <summary>
    /// Finds the clip by name among the controller's clips. The action runs offectTime seconds
    /// before the clip would end: a 1.5 s clip with offset 0.3 calls it after 1.2 s. An unknown
    /// name runs the action at once and logs an error.
    /// </summary>
    public void WaitAnimTime(string animName, Action action, float offectTime = 0)
    {
        AnimationClip animationClip = null;
        for (int i = 0; i < this.animationClips.Length; i++)
        {
            if (this.animationClips[i].name == animName)
            {
                animationClip = this.animationClips[i];
                break;
            }
        }

        if (animationClip == null)
        {
            action?.Invoke();
            Debug.LogError("没有动画");
            return;
        }

        StartCoroutine(Tools.DelayDeal(animationClip.length - offectTime, () => { action?.Invoke(); }));
    }

    public virtual void SetStartPos(GameObject posGo)
    {
        transform.position = posGo.transform.position;
        // Yaw is fixed to 180 degrees whatever the marker's rotation.
        transform.localEulerAngles = new Vector3(0, 180f, 0);
    }

    public virtual void EnablePeople()
    {
        // The guard makes repeated enables harmless, so listeners are added once per enable and
        // disable cycle.
        if (isEnable)
        {
            return;
        }
        isEnable = true;
        AddListener();
        EnPeople();
    }

    protected virtual void EnPeople()
    {
        
    }

    public virtual void AddListener()
    {
        
    }
    
    public virtual void RemoveListener()
    {
        
    }

    public virtual void DisablePeople()
    {
        if (!isEnable)
        {
            return;
        }
        isEnable = false;

        RemoveListener();
        DisPeople();
    }

    protected virtual void DisPeople()
    {
    }

    protected void OnDestroy()
    {
        // Disabling on destroy removes the listeners when the object goes away; the guard skips
        // this if the actor was never enabled.
        DisablePeople();
    }
}
