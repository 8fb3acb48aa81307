/// <summary>
/// 词库：一个 2 到 4 字的词，每个字和它的拼音（没有的为空）
/// </summary>
public class WordBookData : DataConfigBase<int>
{
    /// <summary>
    /// Slots fill from value1 onward; GetBoxDatas in FBData stops at the first empty value, so
    /// anything after a gap is left out.
    /// </summary>
    public string value1 { get; set; }
    public string spell1 { get; set; }
    public string value2 { get; set; }
    public string spell2 { get; set; }
    public string value3 { get; set; }
    public string spell3 { get; set; }
    public string value4 { get; set; }
    public string spell4 { get; set; }
}
