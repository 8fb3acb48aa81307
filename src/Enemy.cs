/*
 * AI opponent that clears its own word stack on a timer. When the game starts it waits a random
 * delay, builds a guess string from the next word's boxes and passes it to ClearBoxBy, then
 * schedules the next wait. Timing ranges and the whole-word chance come from FBData through
 * SetAiData, which must run before the game starts. Ice and giddiness stop the pending timer
 * through delayCoroutine, and their end hooks start a new one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Enemy : Player
{
    private float clearMinTime;
    private float clearMaxTime;
    //清楚整个单词的几率
    private float allClearRate;
    //消除道具字间隔时间
    private float funClearMinTime;
    private float funClearMaxTime;
    private List<float> buffWordsRateList;
    private Coroutine delayCoroutine;

    /// <summary>
    /// AiWordsTime reads as min|max&amp;rate: 1.5|3&amp;0.2 gives 1.5 to 3 seconds per word and a
    /// 20% whole-word chance. AiBuffWordsTime reads as min|max for words led by a function box.
    /// </summary>
    public void SetAiData(FBData fBData)
    {
        string[] strList = fBData.AiWordsTime.Split('|');
        clearMinTime = float.Parse(strList[0]);
        string[] allList = strList[1].Split('&');
        clearMaxTime = float.Parse(allList[0]);
        allClearRate = float.Parse(allList[1]);

        strList = fBData.AiBuffWordsTime.Split('|');
        funClearMinTime = float.Parse(strList[0]);
        funClearMaxTime = float.Parse(strList[1]);

        this.buffWordsRateList = fBData.GetAiBuffWordsRateList();
    }
	//清楚下一个字
    public void BeginClear()
    {
        ToNextWord();
    }

    public void ToNextWord()
    {
        var firstBoxType = boxCorl.GetFirstBoxType();
        float runTime = 0;
        // A type of 0 counts as a plain box and uses the plain range; any other type uses the
        // function-box range.
        if (firstBoxType == 0)
        {
            runTime = UnityEngine.Random.Range(clearMinTime, clearMaxTime);            
        }
        else
        {
            runTime = UnityEngine.Random.Range(funClearMinTime, funClearMaxTime);
        }
        // Kept so BeingIce and BeingGiddiness can cancel this wait.
        delayCoroutine = StartCoroutine(DelayDeal(runTime, () =>
        {
            ToDealBox();
        }));
    }

    IEnumerator DelayDeal(float time, Action action)
    {
        yield return new WaitForSeconds(time);
        action?.Invoke();
    }

    protected override bool CanUseSkillByIndex(int index)
    {
        // index must fall within the list from SetAiData; a rate of 0.3 lets the skill fire on
        // about 30% of calls.
        var buffWordsRate = buffWordsRateList[index];
        return UnityEngine.Random.Range(0f, 1f) < buffWordsRate;
    }

    private void ToDealBox()
    {
        // None of these early returns schedules a new wait. The loop restarts only through
        // ClearWordEnd, an ice or giddiness end hook, or a new game start.
        if (!string.IsNullOrEmpty(CanAction()))
        {
            return;
        }

        //死亡了
        if (fsm.getState() == PlayeState.Over)
        {
            return;
        }
		//单词数组
        List<BoxActor> boxContext = boxCorl.GetNextWords();
        if (boxContext.Count == 0)
        {
            return;
        }
		//消除的字母个数
        int clearCount = 1;

        // A roll below allClearRate clears the whole word.
        if (UnityEngine.Random.Range(0f, 1f) < allClearRate)
        {
            clearCount = boxContext.Count;
        }
        else
        {
            // The int overload excludes its max, so this picks 1 to Count-1; a one-box word gives
            // 1.
            clearCount = UnityEngine.Random.Range(1, boxContext.Count);
        }

        clearCount = clearCount < 0 ? 1 : clearCount;

        string nowWord = "";
        // Boxes past clearCount get filler: boxes c, a, t with clearCount 2 give caa.
        for (int i = 0; i < boxContext.Count; i++)
        {
            if (i < clearCount)
            {
                nowWord += boxContext[i].config.word;
            }
            else
            {
                nowWord += "a";
            }
        }

        // A false result reschedules at once; on success, the ClearWordEnd override schedules the
        // next word when it is called.
        if (!ClearBoxBy(nowWord))
        {
            ToNextWord();
        }
    }

    protected override void GameStateChange(GameState gameState)
    {
        base.GameStateChange(gameState);
        if (gameState == GameState.Start)
        {
            BeginClear();
        }
    }

    protected override void ClearWordEnd()
    {
        base.ClearWordEnd();
        // Schedules only while the game is running, so the loop stops once the game ends.
        if (MonoSingleton<GameMgr>.Instance.IsGameStart())
        {
            ToNextWord();
        }
    }
	//冰冻-冻结
    protected override void BeingIce()
    {
        base.BeingIce();
        if (delayCoroutine != null)
        {
            StopCoroutine(delayCoroutine);
        }
    }
	//眩晕
    protected override void BeingGiddiness()
    {
        base.BeingGiddiness();
        if (delayCoroutine != null)
        {
            StopCoroutine(delayCoroutine);
        }
    }

    protected override void BeingIceEnd()
    {
        base.BeingIceEnd();
        ToNextWord();
    }

    protected override void BeingGiddinessEnd()
    {
        base.BeingGiddinessEnd();
        ToNextWord();
    }
}
