/*
 * Runs two kinds of motion side by side: SetCameraPos moves the rig at once by a fraction of the
 * remaining distance, while SetLocalPos and SetLocalRotation store a start, target and duration
 * that Update plays back linearly on the child named Camera. Init must run first, since it finds
 * the child transforms by name.
 */
using UnityEngine;

/// <summary>
/// 游戏相机：相机架跟随主角，子物体 Camera 在两个机位之间移动
/// </summary>
public class CameraMgr : MonoBehaviour
{
    public Transform startCameraPos;//开始机位
    public Transform gameCameraPos;//游戏机位
    private Transform cameraTrans;

    private Vector3 fromPos;
    private Vector3 toPos;
    private float posTime;
    private float posTimer;
    private Vector3 fromAngle;
    private Vector3 toAngle;
    private float angleTime;
    private float angleTimer;

    public void Init()
    {
        startCameraPos = transform.Find("startCameraPos");
        gameCameraPos = transform.Find("gameCameraPos");
        cameraTrans = transform.Find("Camera");
    }

    /// <summary>
    /// 相机在 time 秒内移到 pos
    /// </summary>
    public void SetLocalPos(Vector3 pos, float time)
    {
        fromPos = cameraTrans.localPosition;
        toPos = pos;
        posTime = time;
        posTimer = 0;
    }

    /// <summary>
    /// 相机在 time 秒内转到 angle
    /// </summary>
    public void SetLocalRotation(Vector3 angle, float time)
    {
        fromAngle = cameraTrans.localEulerAngles;
        toAngle = angle;
        angleTime = time;
        angleTimer = 0;
    }

    /// <summary>
    /// 相机架跟随
    /// </summary>
    public void SetCameraPos(Vector3 pos, float t)
    {
        // Each call closes fraction t of the remaining gap, e.g. 0.1 covers a tenth.
        transform.position = Vector3.Lerp(transform.position, pos, t);
    }

    void Update()
    {
        if (posTimer < posTime)
        {
            posTimer += Time.deltaTime;
            // A time of 0 never starts a move, and Lerp clamps a last overshooting ratio such as
            // 1.02, so the camera stops on toPos.
            cameraTrans.localPosition = Vector3.Lerp(fromPos, toPos, posTimer / posTime);
        }
        if (angleTimer < angleTime)
        {
            angleTimer += Time.deltaTime;
            cameraTrans.localEulerAngles = Vector3.Lerp(fromAngle, toAngle, angleTimer / angleTime);
        }
    }
}
