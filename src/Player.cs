/*
 * Runs one player in a word-typing race over a stack of boxes held by boxCorl. The state machine
 * fsm picks an animation on each state change. ClearBoxBy checks typed text against the boxes,
 * removes the ones that match, and drops the player to the new stack height through jumpCorl.
 * Special boxes fire skills that freeze opponents, stun this player, or push extra boxes onto
 * opponents. The main player also steers the camera through cameraFsm and follows it each frame.
 * SetBoxCorl must run before ToUpStand, the game-state handler or any clearing, and Init must run
 * before Update, which needs maxHeight.
 */
using UnityEngine;
using System.Collections;
using System;
using DG.Tweening;
using System.Collections.Generic;

/// <summary>
/// 玩家物体
/// </summary>
public class Player : Actor
{
    /// <summary>
    /// Decides camera control, tip display and confetti, and whether emptying the stack reports
    /// success or failure in ClearWordEnd.
    /// </summary>
    public bool isMainPlayer = false;       //是否是主角

    /// <summary>
    /// Stays -1 until SetPlayerIndex runs; SetPlayerIconDis uses it to pick this player's icon.
    /// </summary>
    public int playerIndex = -1;            //玩家序号
    public BoxCorl boxCorl;

    /// <summary>
    /// Taken from MapMgr in Init; Update adds it to the position so the main player's camera
    /// follows at a fixed offset.
    /// </summary>
    private Vector3 curCameraOffect;

    /// <summary>
    /// 状态机
    /// </summary>
    protected Fsm<PlayeState> fsm = new Fsm<PlayeState>();
    /// <summary>
    /// Only changed when isMainPlayer: Ready moves the camera to the start view and Game moves it
    /// to the play view.
    /// </summary>
    protected Fsm<CameraState> cameraFsm = new Fsm<CameraState>();

    /// <summary>
    /// Pool of waiting animations; DoReadyAnim picks one at random each cycle.
    /// </summary>
    private List<string> readyAnim = new List<string>() {
        "idle",
        "idle1",
        "win",
        "fail1",
        "fail",
        "fail2"
    };

    /// <summary>
    /// Pool of looping animations for a player that has lost.
    /// </summary>
    private List<string> failAnim = new List<string>() {
        "fail1",
        "fail",
        "fail2"
    };

    /// <summary>
    /// The stack's first box is loaded as soon as the controller is attached.
    /// </summary>
    public void SetBoxCorl(BoxCorl boxCorl)
    {
        this.boxCorl = boxCorl;
        boxCorl.LoadFirstBox();
    }

    /// <summary>
    /// 开始进入游戏
    /// </summary>
    public void ShowJump()
    {
        // After the entrance animation, the waiting loop starts 3 to 8 s later; its handle goes
        // into readyAnimCor so ToUpStand can stop it.
        PlayerAnimByName(AnimName.admission, 0f);
        PlayerFailAnim(true);
        readyAnimCor = StartCoroutine(Tools.DelayDeal(UnityEngine.Random.Range(readyAnimTimeMin, readyAnimTimeMax), () =>
        {
            DoReadyAnim();
        }));
    }

    public void SetPlayerIndex(int index) {
        this.playerIndex = index;
    }


    /// <summary>
    /// Found on the child "Model/hm"; the stun effect plays GetBlack and GetWhite on it.
    /// </summary>
    private Animator humAnimator;
    private float maxHeight;
    /// <summary>
    /// The first Idle entry plays animation 0 and every later one plays animation 1.
    /// </summary>
    private bool isFirstIdle = true;
    /// <summary>
    /// 初始化
    /// </summary>
    public override void Init()
    {
        base.Init();
        humAnimator = transform.Find("Model/hm").GetComponent<Animator>();
        int currentCount = MonoSingleton<GameMgr>.Instance.curFbData.GetBoxDatas().Count;
        maxHeight = currentCount * BoxData.boxLen * BoxData.boxScale;
        curCameraOffect = MonoSingleton<MapMgr>.Instance.cameraOffect;
        // Both callbacks are set before the first changeState, so entering Idle here already plays
        // its animation.
        fsm.setChangeStateEndFun(ChangeStateEnd);
        fsm.setExeStateFun(DoAction);
        fsm.changeState(PlayeState.Idle);
        if (isMainPlayer) {
            cameraFsm.setChangeStateEndFun(CameraChange);
            cameraFsm.changeState(CameraState.Ready);
        }
    }

    /// <summary>
    /// Both setters get 2 as their second argument for the Ready view and 1 for the Game view.
    /// </summary>
    private void CameraChange(CameraState cameraState)
    {
        if (cameraState == CameraState.Ready)
        {
            Vector3 angle = MonoSingleton<MapMgr>.Instance.gameCamera.startCameraPos.localEulerAngles;
            MonoSingleton<MapMgr>.Instance.gameCamera.SetLocalRotation(angle, 2);
            MonoSingleton<MapMgr>.Instance.gameCamera.SetLocalPos(MonoSingleton<MapMgr>.Instance.gameCamera.startCameraPos.localPosition, 2);
        }
        else if (CameraState.Game == cameraState)
        {
            Vector3 angle = MonoSingleton<MapMgr>.Instance.gameCamera.gameCameraPos.localEulerAngles;
            MonoSingleton<MapMgr>.Instance.gameCamera.SetLocalRotation(angle, 1);
            MonoSingleton<MapMgr>.Instance.gameCamera.SetLocalPos(MonoSingleton<MapMgr>.Instance.gameCamera.gameCameraPos.localPosition, 1);
        }
    }

    /// <summary>
    /// 状态改变
    /// </summary>
    /// <param name="playeState"></param>
    protected virtual void ChangeStateEnd(PlayeState playeState)
    {
        // Maps each state to an animation index or clip name as the state is entered.
        switch (playeState)
        {
            case PlayeState.None:
                {
                    PlayerAnim(0);
                }
                break;
            case PlayeState.Idle:
                {
                    if (isFirstIdle)
                    {
                        PlayerAnim(0);
                    }
                    else
                    {
                        PlayerAnim(1);
                    }
                    isFirstIdle = false;
                }
                break;
            case PlayeState.Fly:
                {
                    PlayerAnim(2);
                }
                break;
            case PlayeState.Dwon:
                {
                    PlayerAnim(4);
                }
                break;
            case PlayeState.Over:
                {
                    PlayerAnim(0);
                    // GameMgr keeps the instance ID of the winner; that player shows the end box
                    // and the win clip, and every other player loops fail animations.
                    if (MonoSingleton<GameMgr>.Instance.succId == GetInstanceID())
                    {
                        boxCorl.LoadEndBox();
                        PlayerFailAnim(false);
                        PlayerAnimByName(AnimName.win, 0.2f);
                        if (isMainPlayer)
                        {
                            cameraFsm.changeState(CameraState.Ready);
                        }
                    }
                    else
                    {
                        PlayerFailAnim(true);
                        DoFailAnim();
                    }
                }
                break;
            case PlayeState.InFly:
                {
                    //跳起时状态
                    PlayerAnim(4);
                }
                break;
            case PlayeState.Giddiness     :
                {
                    //眩晕状态
                    PlayerAnim(5);
                }
                break;
            case PlayeState.Attack:
                {
                    PlayerAnim(3);
                }
                break;
            case PlayeState.Miss:
                {
                    PlayerAnimByName("fail2", 0.2f);
                }
                break;
        }
    }

    private Coroutine readyAnimCor;
    /// <summary>
    /// Bounds in seconds for the random gap between waiting animations.
    /// </summary>
    private float readyAnimTimeMin = 3;
    private float readyAnimTimeMax = 8;
    private JumpCorl jumpCorl = new JumpCorl();
    /// <summary>
    /// Reschedules itself with no end; readyAnimCor always holds the newest timer, so stopping it
    /// in ToUpStand ends the loop. Random.Range with ints excludes its upper bound, so every entry
    /// of readyAnim can be picked.
    /// </summary>
    private void DoReadyAnim()
    {
        int currentIndex = UnityEngine.Random.Range(0, readyAnim.Count);
        PlayerAnimByName(readyAnim[currentIndex], 0.2f);
        readyAnimCor = StartCoroutine(Tools.DelayDeal(UnityEngine.Random.Range(readyAnimTimeMin, readyAnimTimeMax), () =>
        {
            DoReadyAnim();
        }));
    }

    /// <summary>
    /// Repeats every 5 to 8 s with a random clip from failAnim, once this player has lost.
    /// </summary>
    private void DoFailAnim()
    {
        int currentIndex = UnityEngine.Random.Range(0, failAnim.Count);
        PlayerAnim(0);
        PlayerAnimByName(failAnim[currentIndex], 0.2f);
        StartCoroutine(Tools.DelayDeal(UnityEngine.Random.Range(5f, 8f), () =>
        {
            DoFailAnim();
        }));
    }

    /// <summary>
    /// 回到空中等待
    /// </summary>
    private void BackIdle(Action callBack,bool isForce = false)
    {
        // While frozen or stunned, and without isForce, the jump is skipped and only the callback
        // runs, so the callback chain still goes on.
        if (!string.IsNullOrEmpty(CanAction()) && !isForce)
        {
            callBack?.Invoke();
            return;
        }
        // InFly lasts until WaitAnimTime calls back for the jump clip; then the player goes back
        // to Idle.
        fsm.changeState(PlayeState.InFly);
        WaitAnimTime(AnimName.jump, () =>
        {
            fsm.changeState(PlayeState.Idle);
            callBack?.Invoke();
        }, 0f);
    }

    public bool IsFly()
    {
        // Both Fly and InFly count as airborne; ClearBoxBy ignores input in either state.
        return fsm.getState() == PlayeState.Fly || fsm.getState() == PlayeState.InFly;
    }

    /// <summary>
    /// 执行状态
    /// </summary>
    /// <param name="playeState"></param>
    protected virtual void DoAction(PlayeState playeState)
    {
    }

    /// <summary>
    /// 监听
    /// </summary>
    public override void AddListener()
    {
        base.AddListener();
        // GameStateChange receives the global start, success and fail events; RemoveListener
        // detaches it.
        DelegateMgr.gameStateChange += GameStateChange;
    }

    /// <summary>
    /// 到达指定的
    /// </summary>
    /// <param name="action"></param>
    public void ToUpStand(Action action = null)
    {
        // Stops the waiting loop, then has boxCorl build and raise the stack. The per-step
        // callback keeps the player on top of the rising box, and the completion callback snaps
        // the player to the final height before it returns to idle.
        if (readyAnimCor != null)
        {
            StopCoroutine(readyAnimCor);
        }
        fsm.changeState(PlayeState.Fly);
        boxCorl.InitBox(MonoSingleton<GameMgr>.Instance.curFbData.GetBoxDatas(), () =>
        {
            boxCorl.BoxUp(() =>
            {
                Vector3 beginPos = transform.localPosition;
                beginPos.y = boxCorl.GetBoxActorCount() * BoxData.boxLen * BoxData.boxScale;
                transform.localPosition = beginPos;
                BackIdle(() =>
                {
                    action?.Invoke();
                }, false);
            }, (pos) => {
                Vector3 beginPos = transform.position;
                // Keeps the player 0.5 × boxLen × 0.65 above the position that BoxUp reports.
                beginPos.y = pos.y + 0.5f * BoxData.boxLen * 0.65f;
                transform.position = beginPos;
            });
        });
        if (isMainPlayer)
        {
            cameraFsm.changeState(CameraState.Game);
        }
    }

    /// <summary>
    /// 游戏状态改变
    /// </summary>
    /// <param name="gameState"></param>
    protected virtual void GameStateChange(GameState gameState)
    {
        // Start shows the next box. Success and failure both enter Over, whose handler in
        // ChangeStateEnd picks win or fail animations, and then StopFsm is called.
        switch (gameState)
        {
            case GameState.Start:
                {
                    boxCorl.ShowNext();
                }
                break;
            case GameState.Succ:
                {
                    fsm.changeState(PlayeState.Over);
                    fsm.StopFsm();
                    if (isMainPlayer)
                    {
                        Vector3 pos = transform.position;
                        Tools.PlayEffectByName("ef_confetti", pos, Vector3.zero, MonoSingleton<MapMgr>.Instance.gameObject, -1);
                    }    
                }
                break;
            case GameState.Fail:
                {
                    fsm.changeState(PlayeState.Over);
                    fsm.StopFsm();
                }
                break;
        }
    }

    /// <summary>
    /// 取消监听
    /// </summary>
    public override void RemoveListener()
    {
        base.RemoveListener();
        DelegateMgr.gameStateChange -= GameStateChange;
    }

    private void Update()
    {
        // After game over the camera, the icon distance and the jump all stop updating.
        if (MonoSingleton<GameMgr>.Instance.IsGameOver()) {
            return;
        }
        if (isMainPlayer)
        {
            Vector3 pos = curCameraOffect + transform.position;
            MonoSingleton<MapMgr>.Instance.gameCamera.SetCameraPos(pos,1);
        }
        SetPlayerIconDis();
        jumpCorl.JumpUpdate();
    }

    /// <summary>
    /// 检查文字的纠正
    /// </summary>
    /// <param name="text"></param>
    /// <param name="curBox"></param>
    private string GetCheckText(string text, List<BoxActor> curBox)
    {
        // When the first box is special and the first typed character matches the second box, a
        // filler "a" is put in front so that the typed text lines up with the boxes after the
        // special one. Boxes [special, c, a, t] with typed "cat" become "acat"; index 0 then meets
        // the special box, which is removed even when it does not match.
        if (curBox.Count <= 1)
        {
            return text;
        }
        if (text.Length == 0)
        {
            return text;
        }
        if (curBox[0].config.funType != 0)
        {
            if (curBox[1].config.word.Equals(text[0].ToString()))
            {
                return "a" + text;
            }
        }
        return text;
    }

    /// <summary>
    /// 消除
    /// </summary>
    /// <param name="text"></param>
    public bool ClearBoxBy(string text)
    {
        // Returns true after the game ends so the input counts as used; it returns false while
        // attacking or flying, before the start, or while frozen or stunned.
        if (fsm.getState() == PlayeState.Over)
        {
            return true;
        }
        if (IsFly() || fsm.getState() == PlayeState.Attack)
        {
            return false;
        }
        if (!MonoSingleton<GameMgr>.Instance.IsGameStart())
        {
            return false;
        }
        string msg = CanAction();
        if (!string.IsNullOrEmpty(msg))
        {
            if (isMainPlayer)
            {
                MainGuiMgr.Ins.tipView.ShowTips(msg, 3, 200);
            }
            return false;
        }
        // Each box holds one character, compared with text[i] as a one-character string.
        List<BoxActor> curBox = boxCorl.GetCurBoxActors();
        List<BoxActor> removeBox = new List<BoxActor>();
        List<BoxData> skill = new List<BoxData>();
        bool isError = false;
        BoxActor errorBox = null;
        text = GetCheckText(text, curBox);
        // Scans in order up to the shorter of text and stack, and stops at the first mismatch on a
        // plain box.
        for (int i = 0; i < text.Length && i < curBox.Count; i++)
        {
            if (curBox[i].config.word.Equals(text[i].ToString())) {
                removeBox.Add(curBox[i]);
                // A matched special box fires its skill unless its funType is 2; type 2 fires only
                // when it is not matched. Special boxes are removed whether matched or not.
                if (curBox[i].config.funType != 0 && CanUseSkillByIndex(curBox[i].config.buffIndex) && curBox[i].config.funType != 2) {
                    skill.Add(curBox[i].config);
                    curBox[i].isUseSkill = true;
                }
            } else {
                if (curBox[i].config.funType != 0)
                {
                    if (CanUseSkillByIndex(curBox[i].config.buffIndex) && curBox[i].config.funType == 2) {
                        skill.Add(curBox[i].config);
                        curBox[i].isUseSkill = true;
                        curBox[i].ShowErrorColor();
                    }
                    removeBox.Add(curBox[i]);
                } else {
                    // Boxes [c, a, t] with typed "cx" remove c and flag a as errorBox.
                    isError = true;
                    errorBox = curBox[i];
                    break;
                }
            }
        }

        // When anything is removed, the Attack animation plays, and after 0.66 s the boxes go, the
        // player drops to the new height, the skills fire, the player returns to idle, any error
        // is shown, and ClearWordEnd checks for an empty stack. The method returns true at once,
        // before this delayed work runs.
        if (removeBox.Count > 0)
        {
            fsm.changeState(PlayeState.Attack);
            StartCoroutine(Tools.DelayDeal(0.66f, () =>
            {
                boxCorl.RemoveBox(removeBox);
                fsm.changeState(PlayeState.Fly);
                ToDown((succ) =>
                {
                    for (int i = 0; i < skill.Count; i++) {
                        UseBoxSkill(skill[i].funType, skill[i]);
                    }
                    BackIdle(() =>
                    {
                        if (errorBox)
                        {
                            errorBox.ShowErrorColor();
                        }
                        if (isError)
                        {
                            fsm.changeState(PlayeState.Miss);
                            WaitAnimTime("fail2", () =>
                            {
                                fsm.changeState(PlayeState.Idle);
                                ClearWordEnd();
                            }, 0f);
                        }
                        else
                        {
                            ClearWordEnd();
                        }
                    });
                });
            }));
        }
        else
        {
            // Nothing was removed: a miss plays when a plain box failed to match, then the state
            // goes back to Idle.
            if (isError)
            {
                fsm.changeState(PlayeState.Idle);
                fsm.changeState(PlayeState.Miss);
                WaitAnimTime("fail2", () =>
                {
                    fsm.changeState(PlayeState.Idle);
                },0.2f);
            }
            if (errorBox)
            {
                errorBox.ShowErrorColor();
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// The base version allows every buffIndex; subclasses can override it to block skills.
    /// </summary>
    protected virtual bool CanUseSkillByIndex(int index) {
        return true;
    }

    /// <summary>
    /// A non-null message means frozen or stunned; callers treat any non-empty result as blocked.
    /// </summary>
    protected string CanAction()
    {
        if (fsm.getState() == PlayeState.BeingIce) {
            return "冰冻中...";
        }

        if (fsm.getState() == PlayeState.Giddiness) {
            return "眩晕中...";
        }

        return null;
    }

    /// <summary>
    /// When the stack is empty, the main player reports success and any other player reports
    /// failure, each with its own instance ID.
    /// </summary>
    protected virtual void ClearWordEnd()
    {
        if (!boxCorl.HasBox())
        {
            if (isMainPlayer)
            {
                MonoSingleton<GameMgr>.Instance.GameSucc(GetInstanceID());
            }
            else
            {
                MonoSingleton<GameMgr>.Instance.GameFail(GetInstanceID());
            }
        }
    }

    #region 各种移动方式

    /// <summary>
    /// The three moves differ only in gravity (-10, -100 × boxScale, -50) and aim for the same
    /// height, boxCount × boxLen × boxScale.
    /// </summary>
    public void ToDown(Action<bool> action = null) {
        jumpCorl.SetGravity(-10);
        jumpCorl.SetJump(gameObject, boxCorl.GetBoxActorCount() * BoxData.boxLen * BoxData.boxScale, action);
    }

    public void ToFly(Action<bool> action = null) {
        jumpCorl.SetGravity(-100 * BoxData.boxScale);
        jumpCorl.SetJump(gameObject, boxCorl.GetBoxActorCount() * BoxData.boxLen * BoxData.boxScale, action);
    }

    public void ToUp(Action<bool> action = null) {
        jumpCorl.SetGravity(-50);
        jumpCorl.SetJump(gameObject, boxCorl.GetBoxActorCount() * BoxData.boxLen * BoxData.boxScale, action);
    }

    /// <summary>
    /// 使用技能
    /// </summary>
    /// <param name="funType"></param>
    /// <param name="boxData"></param>
    public void UseBoxSkill(int funType, BoxData boxData) {
        // Type 1 throws a snowball at each other player and freezes them when it lands; type 2
        // stuns this player; type 3 throws a black box that adds a random word box to each other
        // player.
        Debug.LogError("使用技能:" + funType);
        switch (funType)
        {
            case 1:
                {
                    //丢个冰弹出去
                    List<Player> players = MonoSingleton<MapMgr>.Instance.players;
                    for (int i = 0; i < players.Count; i++)
                    {
                        if (players[i] != this)
                        {
                            // Keys 100 + i track one flying snowball per target, apart from the
                            // fixed keys 1 and 2; AddSkillGo recycles any older object that has
                            // the same key.
                            int currentNum = 100 + i;
                            Player target = players[i];
                            Vector3 startPos = transform.position;
                            GameObject mapgm = MonoSingleton<MapMgr>.Instance.gameObject;
                            Tools.PlayEffectByName("ef_player_snowballtaril", startPos, Vector3.zero, mapgm, -1,(obj) =>
                            {
                                AddSkillGo(currentNum, obj);
                                // DOTween jump to the target's position at the time of the throw,
                                // with jump power 3, one bounce and 0.5 s duration.
                                Tween tween = obj.go.transform.DOJump(target.transform.position, 3, 1, 0.5f);
                                tween.onComplete += () =>
                                {
                                    tween.onComplete = null;
                                    RecycleSkillGo(currentNum);
                                    target.BeingIce();
                                };
                            });
                        }
                    }
                }
                break;
            case 2:
                {
                    //视野弄个眩晕
                    BeingGiddiness();
                }
                break;
            case 3:
                {
                    //丢个障碍（就丢个简单的单词）
                    List<Player> players = MonoSingleton<MapMgr>.Instance.players;
                    for (int i = 0; i < players.Count; i++)
                    {
                        if (players[i] != this)
                        {
                            // Obstacle throws use keys 200 + i, so they never clash with snowballs
                            // aimed at the same target.
                            int currentNum = 200 + i;
                            Player target = players[i];
                            Vector3 startPos = transform.position;
                            GameObject mapgm = MonoSingleton<MapMgr>.Instance.gameObject;
                            Tools.PlayEffectByName("ef_box_blackbox", startPos, Vector3.zero, mapgm, -1, (obj)=>{
                                AddSkillGo(currentNum, obj);
                                Tween tween = obj.go.transform.DOJump(target.transform.position, 3, 1, 0.5f);
                                tween.onComplete += () =>
                                {
                                    tween.onComplete = null;
                                    RecycleSkillGo(currentNum);
                                    WordBookData randomWord = DataSingleton<WordBookDataMgr, WordBookData, int>.Instance.GetRandomNorWord();
                                    BoxData boxData = new BoxData(0, randomWord.value1, randomWord.spell1, 0, -2, -1);
                                    target.BeingAddBox(boxData);
                                };
                            });
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// 获取一个随机玩家
    /// </summary>
    /// <returns></returns>
    private Player GetRandomPlayer() {
        // Every player except this one can be picked, each with the same chance.
        List<Player> players = MonoSingleton<MapMgr>.Instance.players;
        List<Player> playerList = new List<Player>();

        for (int i = 0; i < players.Count; i++)
        {
            if (players[i] != this) {
                playerList.Add(players[i]);
            }
        }

        int currentIndex = UnityEngine.Random.Range(0, playerList.Count);
        return playerList[currentIndex];
    }

    [ContextMenu("测试")]
    public void Test()
    {
    }

    private Coroutine iceIe;

    /// <summary>
    /// 被冰冻效果
    /// </summary>
    protected virtual void BeingIce() {
        // A new freeze cancels the running timer, so the freeze lasts from the latest hit.
        if (iceIe != null) {
            StopCoroutine(iceIe);
            iceIe = null;
        }
        fsm.changeState(PlayeState.BeingIce);
        // The constant is read in milliseconds: "3000" gives 3 s.
        float iceTime = float.Parse(DataSingleton<ConstantDataMgr, ConstantData, string>.Instance.GetDataById("freezingTime").value) / 1000.0f;
        StopAnim();
        // Key 1 holds the frozen effect on this player; any earlier one is recycled first.
        RecycleSkillGo(1);
        Tools.PlayEffectByName("ef_player_frozen", Vector3.zero, Vector3.zero, gameObject, -1, (obj)=>
        {
            AddSkillGo(1, obj);
        }, true);
        MonoSingleton<SoundMgr>.Instance.PlaySound(MusicName.iceBomb);
        iceIe = StartCoroutine(Tools.DelayDeal(iceTime, () =>
        {
            RecycleSkillGo(1);
            BeingIceEnd();
        }));
    }

    /// <summary>
    /// Maps an integer key to a loaded effect object, so that each key has at most one live object
    /// and it can go back to RecycleMgr under its load path.
    /// </summary>
    private Dictionary<int, LoadObj> loadObjs = new Dictionary<int, LoadObj>();

    private void RecycleSkillGo(int type) {
        if (loadObjs.ContainsKey(type)) {
            LoadObj loadObj = loadObjs[type];
            MonoSingleton<RecycleMgr>.Instance.Recycle(loadObj.path, loadObj.go);
            loadObjs.Remove(type);
        }
    }

    private void AddSkillGo(int type, LoadObj loadObj) {
        if (loadObjs.ContainsKey(type)) {
            RecycleSkillGo(type);
        }
        loadObjs.Add(type, loadObj);
    }

    /// <summary>
    /// 冰冻结束
    /// </summary>
    protected virtual void BeingIceEnd()
    {
        // The animation stopped in BeingIce starts again before the player goes back to Idle.
        ResumeAnim();
        fsm.changeState(PlayeState.Idle);
    }

    /// <summary>
    /// 被添加卡牌
    /// </summary>
    /// <param name="boxData"></param>
    protected virtual void BeingAddBox(BoxData boxData) {
        // Adds the box, enters Fly unless frozen or stunned, rises with ToUp to the new stack
        // height, then returns to idle and shows a random face.
        Action callBack = () =>
        {
            boxCorl.AddBoxByConfig(boxData, null);
            if (string.IsNullOrEmpty(CanAction()))
            {
                fsm.changeState(PlayeState.Fly);
            }
            ToUp((succ) =>
            {
                BackIdle(null);
                RandomFace();
            });
        };
        if (fsm.getState() != PlayeState.Idle)
        {
            callBack.Invoke();
        }
        else
        {
            callBack.Invoke();
        }
    }

    private Coroutine giddinessIe;

    /// <summary>
    /// 眩晕效果
    /// </summary>
    protected virtual void BeingGiddiness() {
        if (giddinessIe != null) {
            StopCoroutine(giddinessIe);
            giddinessIe = null;
        }
        // Stun length is also stored in milliseconds and divided by 1000.
        float giddinessTime = float.Parse(DataSingleton<ConstantDataMgr, ConstantData, string>.Instance.GetDataById("dizziness").value) / 1000.0f;
        fsm.changeState(PlayeState.Giddiness);
        RecycleSkillGo(2);
        Tools.PlayEffectByName("ef_player_stun", Vector3.zero, Vector3.zero, gameObject, -1, (obj) =>
        {
            AddSkillGo(2, obj);
        }, true);
        // GetBlack plays on the model while stunned and GetWhite plays when the stun ends.
        humAnimator.Play("GetBlack");
        giddinessIe = StartCoroutine(Tools.DelayDeal(giddinessTime, () =>
        {
            RecycleSkillGo(2);
            humAnimator.Play("GetWhite");
            // Idle is set before BeingGiddinessEnd, so subclass overrides run after the state has
            // reset.
            fsm.changeState(PlayeState.Idle);
            BeingGiddinessEnd();
        }));
    }

    protected virtual void BeingGiddinessEnd() {

    }    
    #endregion

    /// <summary>
    /// Reports the remaining distance to the top as a fraction of maxHeight: with maxHeight 10 and
    /// y 4 the value is 0.6. Heights above maxHeight are clamped to 0.
    /// </summary>
    public void SetPlayerIconDis() {
        if (MonoSingleton<MapMgr>.Instance.pageGame)
        {
            var height = gameObject.transform.localPosition.y;
            var dh = maxHeight - height;
            dh = dh < 0 ? 0 : dh;
            MonoSingleton<MapMgr>.Instance.pageGame.SetIconDisByIndex(playerIndex, dh / maxHeight);
        }
    }

    #region 脸
    private SpriteRenderer sprite;
    private Coroutine faceIe;

    /// <summary>
    /// Creates the child "Face" sprite on first use at local (1, 2, 1), turned 180° on y. Any
    /// current face and its timer are cleared before a new texture loads.
    /// </summary>
    protected void ShowFace(int type, float time) {
        if (sprite == null) {
            GameObject go = new GameObject("Face");
            go.transform.SetParent(transform);
            go.transform.localPosition = new Vector3(1, 2, 1);
            go.transform.localEulerAngles = new Vector3(0, 180, 0);
            sprite = go.AddComponent<SpriteRenderer>();
        }
        HideFace();
        string path = String.Format(PathConfig.FacePath, type);
        Singleton<LoadMgr>.Instance.LoadAsset(path,(obj) => {
            sprite.gameObject.SetActive(true);
            Texture2D tex = obj as Texture2D;
            // Uses the 71×71 area from the texture's bottom-left corner, with its pivot at the
            // bottom-left.
            sprite.sprite = Sprite.Create(tex, new Rect(0, 0, 71, 71), Vector2.zero);
            // The handle is kept so that HideFace can stop this timer when another face replaces
            // it.
            faceIe = StartCoroutine(FaceTime(time, () => {
                HideFace();
            }));
        });
    }

    IEnumerator FaceTime(float time, Action action) {
        yield return new WaitForSeconds(time);
        action?.Invoke();
    }

    protected void HideFace() {
        if (sprite != null) {
            sprite.gameObject.SetActive(false);
        }
        // The running timer is stopped, so it cannot hide a later face early.
        if (faceIe != null) {
            StopCoroutine(faceIe);
        }
    }

    protected void RandomFace() {
        // The int overload excludes the upper bound, so face types 1 to 3 can be picked.
        int faceType = UnityEngine.Random.Range(1,4);
        ShowFace(faceType, 2.0f);
    }

    #endregion
}
