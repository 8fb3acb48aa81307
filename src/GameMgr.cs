/// <summary>
/// Drives a level's lifecycle through GameState. ToGame looks up the level data and loads
/// GameScene, and the scene's MapMgr calls GameLoadEnd once its players exist, which sets Ready and
/// runs the caller's action. GameStart raises the players, and three seconds after the main
/// player's game page opens it switches to Start. GameSucc and GameFail end a round only once, then
/// show an end ad and the game-over page. Every state change is broadcast through
/// DelegateMgr.gameStateChange.
/// </summary>
public class GameMgr : MonoSingleton<GameMgr>
{
    public FBData curFbData;
    private GameState gameState;
    private bool isToStart;
    public GameConfig gameConfig;
    private System.Action readyAction;
    public int succId;

    /// <summary>
    /// isToStart blocks re-entry until the scene load finishes; an unknown lvId clears it again.
    /// </summary>
    public void ToGame(int lvId, System.Action action)
    {
        if (isToStart)
        {
            return;
        }

        // State resets to None before loading, so IsGameOver is false for the new round.
        SetGameState(GameState.None);
        isToStart = true;
        curFbData = FBDataMgr.Instance.GetDataById(lvId);
        if (curFbData == null)
        {
            UnityEngine.Debug.LogError("副本问题:" + lvId);
            isToStart = false;
            return;
        }

        GameReady(curFbData, action);
    }

    public bool IsGameReady()
    {
        return gameState == GameState.Ready;
    }

    public bool IsGameStart()
    {
        return gameState == GameState.Start;
    }

    public bool IsGameOver()
    {
        return gameState == GameState.Succ || GameState.Fail == gameState;
    }

    void GameReady(FBData fBData, System.Action action)
    {
        readyAction = action;
        // readyAction waits here until GameLoadEnd; the scene callback only reopens ToGame.
        SceneMgr.Instance.LoadScene("GameScene", () => { isToStart = false; });
    }

    public void GameStart()
    {
        MainGuiMgr.Ins.CloseAllPage();

        var players = MapMgr.instance.players;
        for (var i = 0; i < players.Count; i++)
        {
            if (players[i].isMainPlayer)
            {
                // Only the main player's raise leads to the game page and the Start state; the
                // others just stand up.
                players[i].ToUpStand(() =>
                {
                    MainGuiMgr.Ins.OpenUI(UIType.PageGame, () =>
                    {
                        StartCoroutine(Tools.DelayDeal(3,
                            () =>
                            {
                                MapMgr.instance.pageGame.ShowGameUI(true);
                                SetGameState(GameState.Start);
                            }));
                    });
                });
            }
            else
            {
                players[i].ToUpStand();
            }
        }
    }

    public void GameLoadEnd()
    {
        SetGameState(GameState.Ready);
        readyAction?.Invoke();
    }

    public void SetGameState(GameState gameState)
    {
        this.gameState = gameState;
        if (DelegateMgr.gameStateChange != null)
        {
            DelegateMgr.gameStateChange(gameState);
        }
    }

    public void GameSucc(int id)
    {
        // This guard makes the first of GameSucc or GameFail win; a later call in the same round
        // does nothing.
        if (IsGameOver())
        {
            return;
        }

        succId = id;
        SoundMgr.instance.PlaySound(MusicName.success);
        SetGameState(GameState.Succ);
        // Progress is advanced immediately, two seconds before the ad and game-over page appear.
        PlayerDataMgr.Instance.ToNextLevel();

        MainGuiMgr.Ins.CloseAllPage();
        StartCoroutine(Tools.DelayDeal(2, () =>
        {
            // The bool passed to PageGameOver is true here and false in GameFail.
            ConstantDataMgr.Instance.ShowEndAdv(() => { MainGuiMgr.Ins.OpenUI(UIType.PageGameOver, null, true); });
        }));


        UnityEngine.Debug.Log("游戏成功");
    }

    public void GameFail(int id)
    {
        if (IsGameOver())
        {
            return;
        }

        SoundMgr.instance.PlaySound(MusicName.fail);
        succId = id;
        SetGameState(GameState.Fail);
        MainGuiMgr.Ins.CloseAllPage();
        StartCoroutine(Tools.DelayDeal(2, () =>
        {
            ConstantDataMgr.Instance.ShowEndAdv(() => { MainGuiMgr.Ins.OpenUI(UIType.PageGameOver, null, false); });
        }));
        UnityEngine.Debug.Log("游戏失败");
    }

    public void GameClear(System.Action action)
    {
        // Restarts the player's current level through the same ToGame path.
        ToGame(PlayerDataMgr.Instance.GetCurLv(), action);
    }

    public GameState GetCurState()
    {
        return gameState;
    }
}
