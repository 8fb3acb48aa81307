/// <summary>
/// 游戏状态
/// </summary>
public enum GameState
{
    None,
    Ready,
    Start,
    Succ,
    Fail
}
