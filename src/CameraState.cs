/// <summary>
/// 相机状态，状态机从 None 开始
/// </summary>
public enum CameraState
{
    None,
    Ready,
    Game
}
