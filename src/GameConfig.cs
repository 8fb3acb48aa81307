/// <summary>
/// 游戏配置，在 Scenes/Main 里设置
/// </summary>
[System.Serializable]
public class GameConfig
{
    public bool useLocalConfig;//读本地表
    public bool isIos;
    public string configTable;//远程表地址：{0} 平台，{1} 版本，以 / 结尾
    public string version;
}
