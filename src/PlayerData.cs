/// <summary>
/// 玩家存档，JsonUtility 存它的字段
/// </summary>
[System.Serializable]
public class PlayerData : DataConfigBase<int>
{
    public bool musicMute;
    public bool soundMute;
    public strengthdata strengthdata = new strengthdata();
    public int level = 1;//当前关卡
}
