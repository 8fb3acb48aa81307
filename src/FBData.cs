/*
 * Parses one level's text settings on demand. GetBoxDatas looks each word id up in WordBookDataMgr
 * and builds the bottom-up box list with ids numbered in order, putting a word position's function
 * box just before its characters; GetAiBuffWordsRateList turns the rate string into floats.
 */
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// 副本（关卡）配置
/// </summary>
public class FBData : DataConfigBase<int>
{
    public string words { get; set; }//按顺序的词库 id："3|8|1"
    public string funBoxs { get; set; }//功能箱 "词序号,类型,词库id|..."，放在该词前面
    public string AiWordsTime { get; set; }//"min|max&rate"
    public string AiBuffWordsTime { get; set; }//"min|max"
    public string AiBuffWordsRate { get; set; }//每种功能箱的使用几率 "0.6|0.5|0.4"

    public List<float> GetAiBuffWordsRateList()
    {
        List<float> list = new List<float>();
        string[] strs = AiBuffWordsRate.Split('|');
        for (int i = 0; i < strs.Length; i++)
        {
            // InvariantCulture keeps '.' as the decimal mark whatever the device's locale.
            list.Add(float.Parse(strs[i], CultureInfo.InvariantCulture));
        }
        return list;
    }

    /// <summary>
    /// 整堆箱子，从下往上：每个词先放它的功能箱，再放它的每个字
    /// </summary>
    public List<BoxData> GetBoxDatas()
    {
        Dictionary<int, string[]> funs = new Dictionary<int, string[]>();
        string[] funStrs = funBoxs.Split('|');
        for (int i = 0; i < funStrs.Length; i++)
        {
            string[] fun = funStrs[i].Split(',');
            // Keyed by word position, so a later entry for the same position replaces an earlier
            // one.
            funs[int.Parse(fun[0])] = fun;
        }

        List<BoxData> list = new List<BoxData>();
        string[] ids = words.Split('|');
        for (int k = 0; k < ids.Length; k++)
        {
            if (funs.ContainsKey(k))
            {
                int funType = int.Parse(funs[k][1]);
                WordBookData funWord = WordBookDataMgr.Instance.GetDataById(int.Parse(funs[k][2]));
                // A function box shows the function word's first character and spell, and its
                // skill index is funType - 1, e.g. 0 for type 1.
                list.Add(new BoxData(list.Count, funWord.value1, funWord.spell1, funType, k, funType - 1));
            }
            WordBookData w = WordBookDataMgr.Instance.GetDataById(int.Parse(ids[k]));
            string[] values = { w.value1, w.value2, w.value3, w.value4 };
            string[] spells = { w.spell1, w.spell2, w.spell3, w.spell4 };
            // E.g. words "3|8" and funBoxs "1,2,5" with two-character words give ids 0-1 for word
            // 0, then the function box as id 2 and word 1 as ids 3-4.
            for (int i = 0; i < values.Length && !string.IsNullOrEmpty(values[i]); i++)
            {
                list.Add(new BoxData(list.Count, values[i], spells[i], 0, k, -1));
            }
        }
        return list;
    }
}
