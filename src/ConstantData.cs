/// <summary>
/// 常量表的一行
/// </summary>
public class ConstantData : DataConfigBase<string>
{
    public string value { get; set; }
}
