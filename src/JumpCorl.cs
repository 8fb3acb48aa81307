/*
 * Moves a GameObject's local y toward a target height with constant acceleration, one step per
 * JumpUpdate call. SetJump stores the object and target, queues a completion callback and picks a
 * direction from the sign of the height difference. JumpUpdate then integrates speed from
 * Time.deltaTime, so it has to be called once per frame. On arrival it snaps to the target, goes
 * idle and runs every queued callback with true. If the object already sits at the target, the
 * callbacks run at once with false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class JumpCorl
{

    // 1 下降 2 上升
    private int toDown;

    /// <summary>
    /// Acceleration for both directions; SetGravity replaces it, and the default of -10 makes the
    /// speed grow more negative each frame.
    /// </summary>
    private float a = -10;
    private float lastVec;
    private float targetY;
    GameObject go;
    /// <summary>
    /// Callbacks pile up across SetJump calls until the next arrival or no-move case runs and
    /// clears them all.
    /// </summary>
    List<Action<bool>> jumpEndFun= new List<Action<bool>>();

    public void SetJump(GameObject go,float targetY, Action<bool> action)
    {
        this.go = go;
        this.targetY = targetY;
        jumpEndFun.Add(action);
        lastVec = 0;
        // Exact float equality, so a height that differs only slightly from the target still
        // starts a full jump.
        if (go.transform.localPosition.y == targetY)
        {
            //无需下降
            ActionFun(false);
            return;
        }
        if (targetY - go.transform.localPosition.y < 0)
        {
            toDown = 1;
        }
        else
        {
            toDown = 2;
        }

    }

    void ActionFun(bool succ)
    {
        // Runs callbacks in the order they were added, then clears the list so each one fires
        // once.
        for (var j = 0; j < jumpEndFun.Count; j++)
        {
            var action = jumpEndFun[j];
            action?.Invoke(succ);
        }
        jumpEndFun.Clear();
    }



    public void SetGravity(float gravity)
    {
        a = gravity;

    }

    public void JumpUpdate()
    {
        if (toDown == 1)
        {
            float V = Time.deltaTime * a + lastVec;
            // Distance from v² - v0² = 2·a·d. With a = -10, dt = 0.1 and lastVec = 0: V = -1 and
            // dis = (1 - 0)·0.5 / -10 = -0.05, so y drops by 0.05.
            var dis = (V * V - lastVec * lastVec) * 0.5f / a;
            Vector3 pos = go.transform.localPosition;
            pos.y += dis;
            if (pos.y <= targetY)
            {
                pos.y = targetY;
                toDown = 0;
                ActionFun(true);
            }

            go.transform.localPosition = pos;
            lastVec = V;
        }
        else if (toDown == 2)
        {
            float V = Time.deltaTime * a + lastVec;
            var dis = (V * V - lastVec * lastVec) * 0.5f / a;
            Vector3 pos = go.transform.localPosition;
            // dis comes out negative with a negative a, so subtracting it raises the object by the
            // same amount the downward branch lowers it.
            pos.y -= dis;
            if (pos.y >= targetY)
            {
                pos.y = targetY;
                toDown = 0;
                ActionFun(true);
            }

            go.transform.localPosition = pos;
            lastVec = V;
        }

    }

}
