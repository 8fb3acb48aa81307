/// <summary>
/// 副本（关卡）表
/// </summary>
public class FBDataMgr : DataSingleton<FBDataMgr, FBData, int>
{
}
