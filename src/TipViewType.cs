/// <summary>
/// 提示类型
/// </summary>
public enum TipViewType
{
    tip_error = 1,
    tip_log = 2,
    tip_wanted = 3
}
