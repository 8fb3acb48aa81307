/*
 * Builds and runs one player's column of word boxes. Boxes come from RecycleMgr's pool under
 * Box/{boxName}, or from the asset LoadMgr loads, and every one is kept in allBoxs so Recycle can
 * pool them all, removed ones included. SetBoxPar and SetPlayer must come first, since CreateBox
 * parents to boxPar and stamps player on each box. InitBox builds the column below its place,
 * BoxUp raises it, and RemoveBox and AddBoxByConfig reshape it, with ShowNext revealing the bottom
 * word.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 一个玩家的箱子堆：创建、升起、消除、添加、回收
/// </summary>
public class BoxCorl : SceneObj
{
    public string boxName;
    public List<BoxActor> boxActors = new List<BoxActor>();//从下往上
    private readonly string boxPath = "Box/{0}";
    /// <summary>
    /// Removed boxes stay listed here until Recycle; only the ground box leaves early, when InitBox
    /// pools it itself so it is not pooled twice.
    /// </summary>
    private List<BoxActor> allBoxs = new List<BoxActor>();//创建过的箱子，回收用
    private GameObject boxPar;
    private Player player;
    private BoxActor groundBox;//脚下没字的箱子

    //一个箱子的高度
    private float BoxLen
    {
        // Both factors are public statics read on every call; with the defaults 1 and 1 a box is 1
        // unit tall.
        get { return BoxData.boxLen * BoxData.boxScale; }
    }

    public override void ToReset()
    {
        base.ToReset();
        boxActors.Clear();
        allBoxs.Clear();
        groundBox = null;
    }

    /// <summary>
    /// 所有箱子（包括消除的）回收
    /// </summary>
    public override void Recycle()
    {
        base.Recycle();
        for (int i = 0; i < allBoxs.Count; i++)
        {
            MonoSingleton<RecycleMgr>.Instance.Recycle(GetPath(), allBoxs[i].gameObject);
        }
        ToReset();
    }

    public void SetBoxPar(GameObject par)
    {
        boxPar = par;
    }

    public void SetPlayer(Player player)
    {
        this.player = player;
    }

    private string GetPath()
    {
        return string.Format(boxPath, boxName);
    }

    /// <summary>
    /// 从池里取或者新建一个箱子，放在 y 处
    /// </summary>
    private BoxActor CreateBox(UnityEngine.Object prefab, float y)
    {
        GameObject go = MonoSingleton<RecycleMgr>.Instance.GetGo(GetPath());
        if (go == null)
        {
            go = Instantiate(prefab as GameObject);
        }
        go.transform.SetParent(boxPar.transform);
        go.transform.localPosition = new Vector3(0, y, 0);
        BoxActor box = go.GetComponent<BoxActor>();
        // Only a new object gets a BoxActor and an Init call; a pooled one still has its component
        // from before.
        if (box == null)
        {
            box = go.AddComponent<BoxActor>();
            box.Init();
        }
        box.ownerPlayer = player;
        box.isUseSkill = false;
        go.SetActive(true);
        allBoxs.Add(box);
        return box;
    }

    /// <summary>
    /// 开始前脚下的箱子
    /// </summary>
    public void LoadFirstBox()
    {
        Singleton<LoadMgr>.Instance.LoadAsset(GetPath(), (UnityEngine.Object obj) =>
        {
            // One box height below the first column slot, y -1 with default sizes; groundBox stays
            // null until this callback runs.
            groundBox = CreateBox(obj, -BoxLen);
            groundBox.SetBoxEnable(false, true);
        });
    }

    /// <summary>
    /// 胜利后脚下的箱子
    /// </summary>
    public void LoadEndBox()
    {
        LoadFirstBox();
    }

    /// <summary>
    /// 创建整堆箱子，先放在地下，BoxUp 时升到各自位置
    /// </summary>
    public void InitBox(List<BoxData> datas, Action end)
    {
        if (groundBox != null)
        {
            MonoSingleton<RecycleMgr>.Instance.Recycle(GetPath(), groundBox.gameObject);
            allBoxs.Remove(groundBox);
            groundBox = null;
        }
        Singleton<LoadMgr>.Instance.LoadAsset(GetPath(), (UnityEngine.Object obj) =>
        {
            for (int i = 0; i < datas.Count; i++)
            {
                float targetY = i * BoxLen;
                // Each box starts one full column height under its target: with 3 boxes and BoxLen
                // 1, targets 0, 1, 2 start at -3, -2, -1, so all rise 3 units.
                BoxActor box = CreateBox(obj, targetY - datas.Count * BoxLen);
                box.SetConfig(datas[i]);
                box.SetDownY(targetY);
                boxActors.Add(box);
            }
            end();
        });
    }

    /// <summary>
    /// 箱子升起，move 跟随最上面的箱子，全部到位后 end
    /// </summary>
    public void BoxUp(Action end, Action<Vector3> move)
    {
        // An empty column throws here; only the top box reports its movement to move.
        BoxActor top = boxActors[boxActors.Count - 1];
        top.jumpCallBack = move;
        // Each ToFly completion lowers count; the one that reaches 0 detaches move and runs end,
        // e.g. after the fifth of 5.
        int count = boxActors.Count;
        for (int i = 0; i < boxActors.Count; i++)
        {
            boxActors[i].ToFly(() =>
            {
                count--;
                if (count == 0)
                {
                    top.jumpCallBack = null;
                    end();
                }
            });
        }
    }

    public int GetBoxActorCount()
    {
        return boxActors.Count;
    }

    public bool HasBox()
    {
        return boxActors.Count > 0;
    }

    /// <summary>
    /// 当前词的箱子（最下面的词，含它前面的功能箱）
    /// </summary>
    public List<BoxActor> GetCurBoxActors()
    {
        List<BoxActor> list = new List<BoxActor>();
        // Stops at the first box whose wordIndex differs from the bottom one's: indexes 0, 0, 0, 1
        // give three boxes, and an empty column gives an empty list.
        for (int i = 0; i < boxActors.Count && boxActors[i].config.wordIndex == boxActors[0].config.wordIndex; i++)
        {
            list.Add(boxActors[i]);
        }
        return list;
    }

    public List<BoxActor> GetNextWords()
    {
        return GetCurBoxActors();
    }

    public int GetFirstBoxType()
    {
        if (boxActors.Count == 0)
        {
            return 0;
        }
        return boxActors[0].config.funType;
    }

    /// <summary>
    /// 显示当前词，主角的同时显示到游戏界面
    /// </summary>
    public void ShowNext()
    {
        List<BoxActor> list = GetCurBoxActors();
        for (int i = 0; i < list.Count; i++)
        {
            list[i].SetBoxEnable(true, true);
        }
        if (player.isMainPlayer && MonoSingleton<MapMgr>.Instance.pageGame != null)
        {
            MonoSingleton<MapMgr>.Instance.pageGame.ShowText(list);
        }
    }

    /// <summary>
    /// 消除箱子，上面的落下，再显示下一个词
    /// </summary>
    public void RemoveBox(List<BoxActor> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            // Box i of list gets i * 0.1 and its 1-based position, e.g. 0.2 and 3 for the third.
            list[i].ToRemove(i * 0.1f, i + 1);
            boxActors.Remove(list[i]);
        }
        // The rest are renumbered from 0 and sent to index * BoxLen: removing the bottom 3 of 5
        // moves the old fourth box from y 3 to 0.
        for (int j = 0; j < boxActors.Count; j++)
        {
            boxActors[j].SetDownY(j * BoxLen);
            boxActors[j].ToDown();
        }
        ShowNext();
    }

    /// <summary>
    /// 在最上面加一个箱子
    /// </summary>
    public void AddBoxByConfig(BoxData data, Action end)
    {
        Singleton<LoadMgr>.Instance.LoadAsset(GetPath(), (UnityEngine.Object obj) =>
        {
            float y = boxActors.Count * BoxLen;
            BoxActor box = CreateBox(obj, y);
            box.SetConfig(data);
            box.SetDownY(y);
            boxActors.Add(box);
            // Revealed only when it belongs to the bottom word, which always holds on an empty
            // column, where it becomes boxActors[0].
            if (data.wordIndex == boxActors[0].config.wordIndex)
            {
                ShowNext();
            }
            end?.Invoke();
        });
    }
}
