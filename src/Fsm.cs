/*
 * Reacts only to real changes: changeState compares with EqualityComparer<T>.Default and stores
 * the new state before either callback runs, so getState inside them already returns it; nothing
 * clears isStop, so StopFsm is final.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 状态机：从默认状态（None）开始，改变后先回调结束函数，再回调执行函数
/// </summary>
public class Fsm<T>
{
    private T curState;
    private bool isStop;
    private Action<T> changeStateEndFun;
    private Action<T> exeStateFun;

    public void setChangeStateEndFun(Action<T> action)
    {
        changeStateEndFun = action;
    }

    public void setExeStateFun(Action<T> action)
    {
        exeStateFun = action;
    }

    /// <summary>
    /// 停止后或者已是该状态时不处理
    /// </summary>
    public void changeState(T state)
    {
        // The first state is default(T), e.g. None for these enums, so changing to it first does
        // nothing.
        if (isStop || EqualityComparer<T>.Default.Equals(curState, state))
        {
            return;
        }
        curState = state;
        changeStateEndFun?.Invoke(state);
        exeStateFun?.Invoke(state);
    }

    public T getState()
    {
        return curState;
    }

    public void StopFsm()
    {
        isStop = true;
    }
}
