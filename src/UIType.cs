/// <summary>
/// 界面类型，MainGuiMgr 按名字加载 UI/{0}
/// </summary>
public enum UIType
{
    PageBase,
    PageAge,
    PageGame,
    PageGameOver,
    PageLoading,
    PageReady,
    PageSetting,
    PageStrength,
    PageTop,
    PageWanted
}
