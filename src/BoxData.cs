/// <summary>
/// 一个字箱的数据
/// </summary>
public class BoxData
{
    public static float boxLen = 1f;//箱子长度
    public static float boxScale = 1f;//箱子缩放

    public int id;
    public string word;//一个字
    public string spell;//拼音
    public int funType;//0 普通 1 冰弹 2 眩晕 3 黑箱
    public int wordIndex;//同一个词的箱子相同
    public int buffIndex;//技能序号，普通箱为 -1

    public BoxData(int id, string word, string spell, int funType, int wordIndex, int buffIndex)
    {
        this.id = id;
        this.word = word;
        this.spell = spell;
        this.funType = funType;
        this.wordIndex = wordIndex;
        this.buffIndex = buffIndex;
    }
}
