/// <summary>
/// 词库表
/// </summary>
public class WordBookDataMgr : DataSingleton<WordBookDataMgr, WordBookData, int>
{
    /// <summary>
    /// 随机一个词
    /// </summary>
    public WordBookData GetRandomNorWord()
    {
        return datas[UnityEngine.Random.Range(0, datas.Count)];
    }
}
