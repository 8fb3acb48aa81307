/*
 * Builds the game map when the scene starts: it finds the spawn points and camera under its
 * transform, then loads three player prefabs through LoadMgr. Each load instantiates the prefab,
 * attaches or reuses a BoxCorl on its spawn point, and adds a Player for the main slot or an Enemy
 * fed with the level's AI data. A shared counter calls GameMgr.GameLoadEnd once all three are in
 * place, and GameMgr then reads players and pageGame from here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapMgr : MonoSingleton<MapMgr>
{
    private GameObject createNode;
    private GameObject startPos;
    private GameObject e1;
    private GameObject e2;
    public PageGame pageGame;
    public CameraMgr gameCamera;
    public Vector3 cameraOffect;
    public Vector3 gameCameraOffect;
    public Player mainPlayer;
    private readonly string playerPath = "Player/{0}";
    public List<Player> players = new List<Player>();
    /// <summary>
    /// Must match the number of LoadMainPlayer calls in MapInit, or GameLoadEnd fires early or
    /// never.
    /// </summary>
    private int loadCount = 3;
    private int curLoadCount;

    void Start()
    {
        Init();
    }

    public void ShowJump()
    {
        for (var i = 0; i < players.Count; i++)
        {
            players[i].ShowJump();
        }
    }

    private void Init()
    {
        createNode = transform.Find("createNode").gameObject;
        startPos = transform.Find("p1").gameObject;
        e1 = transform.Find("e1").gameObject;
        e2 = transform.Find("e2").gameObject;
        gameCamera = transform.Find("GameCamera").gameObject.AddComponent<CameraMgr>();
        gameCamera.Init();
        // Camera offset from the main spawn point p1, taken before any player exists.
        cameraOffect = gameCamera.transform.position - startPos.transform.position;
        MapInit();
    }

    private void MapInit()
    {
        curLoadCount = 0;
        var fbData = GameMgr.instance.curFbData;

        // Whichever load finishes third ends loading.
        var action = new Action(() =>
        {
            curLoadCount++;
            if (curLoadCount >= loadCount)
            {
                GameMgr.instance.GameLoadEnd();
            }
        });
        // Index 0 with isMain true makes Player01 the main player; the other two become enemies.
        LoadMainPlayer("Player01", startPos, action,
            fbData, "Box01", 0, true);
        LoadMainPlayer("Player02", e1, action,
            fbData, "Box02", 1);
        LoadMainPlayer("Player03", e2, action,
            fbData, "Box03", 2);
    }

    private List<BoxCorl> boxCorls = new List<BoxCorl>();
    private List<Actor> actors = new List<Actor>();

    public void ClearScenes()
    {
        for (var i = 0; i < boxCorls.Count; i++)
        {
            boxCorls[i].Recycle();
        }

        for (var i = 0; i < actors.Count; i++)
        {
            Destroy(actors[i]);
        }

        actors.Clear();
    }

    private void LoadMainPlayer(string playerName, GameObject pos, Action action,
        FBData fBData, string boxName, int playerIndex, bool isMain = false)
    {
        string path = string.Format(playerPath, playerName);
        Singleton<LoadMgr>.Instance.LoadAsset(path, (UnityEngine.Object obj) =>
        {
            var go = obj as GameObject;
            go = Instantiate(go);
            go.transform.SetParent(createNode.transform);
            var boxCorl = pos.GetComponent<BoxCorl>();
            // A BoxCorl is created and tracked for ClearScenes only once per spawn point; later
            // loads reuse it and only reset it.
            if (boxCorl == null)
            {
                boxCorl = pos.AddComponent<BoxCorl>();
                boxCorl.Init();
                boxCorls.Add(boxCorl);
            }

            boxCorl.boxName = boxName;
            boxCorl.ToReset();
            boxCorl.SetBoxPar(pos);

            Player player;
            if (isMain)
            {
                player = go.AddComponent<Player>();
                mainPlayer = player;
            }
            else
            {
                player = go.AddComponent<Enemy>();
                (player as Enemy).SetAiData(fBData);
            }

            players.Add(player);
            player.isMainPlayer = isMain;
            player.SetPlayerIndex(playerIndex);
            player.Init();
            player.SetStartPos(pos);
            player.EnablePeople();
            // Player and box are linked both ways before action counts this load as done.
            boxCorl.SetPlayer(player);
            player.SetBoxCorl(boxCorl);
            action?.Invoke();
        });
    }
}
