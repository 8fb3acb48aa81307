/// <summary>
/// 玩家状态，状态机从 None 开始
/// </summary>
public enum PlayeState
{
    None,
    Idle,
    Fly,
    Dwon,
    Over,
    InFly,
    Giddiness,
    Attack,
    Miss,
    BeingIce
}
