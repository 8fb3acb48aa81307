/*
 * Adds an animation event at runtime to the Animator's clip named by AnimName.jump, at 35% of that
 * clip's length, so that JumpOver runs at that point and writes a log line. AnimName keeps the
 * clip names as shared strings; Player also uses them.
 */
using UnityEngine;

public class AnimEvent : MonoBehaviour {
    private Animator anim;

	public void Init () {
        anim = gameObject.GetComponent<Animator>();
        AddAnimationEvent(anim, AnimName.jump, "JumpOver", 0.35f);
	}

    public void JumpOver() {
        Debug.Log("跳跃结束!");
    }

    private void AddAnimationEvent(Animator _animator, string _clipName, string _eventFunctionName, float pro) {
        var theAnimationClips = _animator.runtimeAnimatorController.animationClips;
        for (var i = 0; i < theAnimationClips.Length; ++i) {
            var animationClip = theAnimationClips[i];
            if (animationClip.name == _clipName) {
                var animationEvent = new AnimationEvent();
                animationEvent.functionName = _eventFunctionName;
                // The event time is a fraction of the clip's length: a 1.2 s clip with pro 0.35
                // gets its event at 0.42 s.
                animationEvent.time = animationClip.length * pro;
                animationClip.AddEvent(animationEvent);
                // Only the first clip with a matching name gets the event.
                break;
            }
        }
        // Rebind is called even when no clip matched the name.
        _animator.Rebind();
    }
}
public class AnimName {
    public static string jump = "jump";
    public static string atk = "atk";
    public static string win = "win";
    public static string admission = "admission";
}
