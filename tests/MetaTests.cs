/*
 * Checks the parts around a round through the running game: remote tables, settings, stamina, age
 * and consent gates, input placement, ads, sound, the page manager, loading, pooling, tools, the
 * grid and scene switching. Tests that need persistence keep the first run's dataPath and pass it
 * to a later GameRun, so the second run starts with the same static state but reads what the first
 * one saved. Most checks read either the log, which collects game console output, or the text of a
 * "show" command. Count measures how often a log line was written.
 */
using System;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>
/// One test for each thing around the round (tables, settings, stamina, the gates, ads, sound, pages,
/// loading and tools), played through the running game
/// </summary>
public class MetaTests
{
    private static int Count(string text, string part)
    {
        // Counts non-overlapping occurrences from the length lost when they are removed: "abab"
        // with "ab" gives (4 - 0) / 2 = 2; an empty part would divide by zero.
        return (text.Length - text.Replace(part, "").Length) / part.Length;
    }

    [Fact]
    public void TablesComeFromTheRemoteServerWithPlatformAndVersion()
    {
        // The configure callback from TableServer.Remote runs before the first frame, so the game
        // asks this local server on its port for its tables.
        using (TableServer server = new TableServer(true))
        using (GameRun run = new GameRun(null, TableServer.Remote(server.port)))
        {
            // Boot only starts once player data exists.
            Assert.True(TableServer.Wait(run, () => PlayerDataMgr.Instance.playerData != null));
            run.Boot();
            // Sorted before comparing, so the order in which the three tables were requested does
            // not matter; each path carries the platform and version.
            Assert.Equal(new[] { "/Android/1.0.0/constant.json", "/Android/1.0.0/fb.json", "/Android/1.0.0/wordbook.json" }, server.asked.OrderBy(p => p));
            Assert.False(run.IsOpen(UIType.PageWanted));
            // A fresh data directory starts with full stamina, shown as 5/5.
            Assert.Contains("UI/PageTop/m_power_text: Text \"5/5\"", run.Do("show UI/PageTop"));
        }
    }

    [Fact]
    public void SettingsMuteIsKeptAcrossRunsAndOpensTheAgreements()
    {
        string data;
        using (GameRun run = new GameRun())
        {
            data = run.dataPath;
            run.Boot();
            Assert.Equal("", run.Do("click UI/PageReady/m_setting"));
            Assert.True(run.Until(() => run.IsOpen(UIType.PageSetting), 2));
            // Clicking each Open button swaps it for its Close button, which the show output then
            // lists with the "关" label.
            Assert.Equal("", run.Do("click UI/PageSetting/m_bg/m_sound/soundOpen"));
            Assert.Equal("", run.Do("click UI/PageSetting/m_bg/m_music/musicOpen"));
            string shown = run.Do("show UI/PageSetting");
            Assert.Contains("soundClose: Button Text \"音效:关\"", shown);
            Assert.Contains("musicClose: Button Text \"音乐:关\"", shown);
            // No button whose name ends in "Open" may remain shown.
            Assert.DoesNotContain("Open: Button", shown);
            run.Do("click UI/PageSetting/m_bg/privacy");
            run.Do("click UI/PageSetting/m_bg/agreement");
            // Opening a link is written to the log as an OpenURL line, and only the start of each
            // link is compared.
            Assert.Contains("OpenURL https://app.example/common/privacy.html?company=", run.log.ToString());
            Assert.Contains("OpenURL https://res.example/app/common/agreement.html?app_name=", run.log.ToString());
            Assert.Equal("", run.Do("click UI/PageSetting/m_bg/m_close"));
            Assert.False(run.IsOpen(UIType.PageSetting));
        }
        using (GameRun run = new GameRun(data))
        {
            run.Boot();
            run.Step(1);
            // With music muted by the first run, booting and one more second log no music line.
            Assert.DoesNotContain("Audio music", run.log.ToString());
            run.Do("click UI/PageReady/m_setting");
            Assert.True(run.Until(() => run.IsOpen(UIType.PageSetting), 2));
            Assert.DoesNotContain("Open: Button", run.Do("show UI/PageSetting"));
            // Clicking soundClose turns sound back on, so soundOpen is shown again.
            Assert.Equal("", run.Do("click UI/PageSetting/m_bg/m_sound/soundClose"));
            Assert.Contains("soundOpen: Button", run.Do("show UI/PageSetting"));
        }
    }

    [Fact]
    public void StaminaRefillsForTimeClosedAndVideosGiveInfiniteStamina()
    {
        string data;
        using (GameRun run = new GameRun())
        {
            data = run.dataPath;
            run.Boot();
            run.Do("click UI/PageReady/m_start");
            strengthdata s = PlayerDataMgr.Instance.playerData.strengthdata;
            // Starting a round spent one point, from 5 to 4.
            Assert.Equal(4, s.nowstrength);
            // Moving the last recovery time back and saving makes the next run see the time as
            // having passed while the game was closed.
            s.lastrecovetime -= 3005000000L;
            PlayerDataMgr.Instance.Save();
        }
        using (GameRun run = new GameRun(data))
        {
            run.Boot();
            // The missing point is back as soon as the second run reaches the top bar.
            Assert.True(run.Until(() => run.Do("show UI/PageTop").Contains("m_power_text: Text \"5/5\""), 2));
            Assert.Equal("", run.Do("click UI/PageTop/m_power_add"));
            Assert.True(run.Until(() => run.IsOpen(UIType.PageStrength), 2));
            // The video counter starts at 0 of 3; three watched videos bring it to 3 / 3, remove
            // the yes button and show stamina as 999/999.
            Assert.Contains("lefttime: Text \"0 / 3\"", run.Do("show UI/PageStrength"));
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal("", run.Do("click UI/PageStrength/m_bg/m_btnyes"));
            }
            string shown = run.Do("show UI/PageStrength");
            Assert.Contains("lefttime: Text \"3 / 3\"", shown);
            Assert.DoesNotContain("m_btnyes", shown);
            Assert.Contains("m_power_text: Text \"999/999\"", run.Do("show UI/PageTop"));
        }
    }

    [Fact]
    public void AgeButtonsOpenPageAgeAndItsCloseClosesIt()
    {
        using (GameRun run = new GameRun())
        {
            // A short step so the loading page exists before its age button is clicked.
            run.Step(0.2f);
            Assert.Equal("", run.Do("click UI/PageLoading/age"));
            Assert.True(run.Until(() => run.IsOpen(UIType.PageAge), 1));
            Assert.Contains("适龄提示：本游戏适合4岁以上用户", run.Do("show UI/PageAge"));
            Assert.Equal("", run.Do("click UI/PageAge/m_close"));
            Assert.False(run.IsOpen(UIType.PageAge));
            run.Boot();
            // The ready page has its own age button, which opens the same page.
            Assert.Equal("", run.Do("click UI/PageReady/age"));
            Assert.True(run.Until(() => run.IsOpen(UIType.PageAge), 1));
        }
    }

    [Fact]
    public void ConsentThenIdFormThenTheGateStaysClosed()
    {
        string data;
        using (GameRun run = new GameRun())
        {
            data = run.dataPath;
            run.Boot();
            // A first launch shows the consent panel with the company name.
            Assert.Contains("realNameATT/yinsi/company: Text \"示例\"", run.Do("show UI/PageReady/realNameATT"));
            Assert.Equal("", run.Do("click UI/PageReady/realNameATT/yinsi/exit"));
            // Exit only sets quitRequested, and the SDK is not started before consent.
            Assert.True(Engine.quitRequested);
            Assert.DoesNotContain("YSDKApiinit", run.log.ToString());
            // Accepting starts the SDK and hides the whole panel, so the show command prints
            // nothing.
            Assert.Equal("", run.Do("click UI/PageReady/realNameATT/yinsi/accept"));
            Assert.Contains("activity.YSDKApiinit()", run.log.ToString());
            Assert.Equal("", run.Do("show UI/PageReady/realNameATT"));
        }
        // The second run remembers consent: the SDK starts at boot, and the panel now shows only
        // the real-name form.
        using (GameRun run = new GameRun(data))
        {
            run.Boot();
            Assert.Contains("activity.YSDKApiinit()", run.log.ToString());
            string shown = run.Do("show UI/PageReady/realNameATT");
            Assert.DoesNotContain("yinsi", shown);
            Assert.Contains("realname/editCode: InputField", shown);
            Assert.Equal("", run.Do("type UI/PageReady/realNameATT/realname/editName 张三"));
            Assert.Equal("", run.Do("type UI/PageReady/realNameATT/realname/editCode 11010519491231002X"));
            // A name and an ID code typed into the form, then commit, log the success toast.
            Assert.Equal("", run.Do("click UI/PageReady/realNameATT/realname/commit"));
            Assert.Contains("showToast(实名认证成功.)", run.log.ToString());
        }
        // The third run, with verification saved, shows no panel at all.
        using (GameRun run = new GameRun(data))
        {
            run.Boot();
            Assert.Equal("", run.Do("show UI/PageReady/realNameATT"));
        }
    }

    [Fact]
    public void SelectingOpensTheKeyboardAndScreenChangeOnlyRaisesTheInput()
    {
        using (GameRun run = new GameRun())
        {
            run.StartRound();
            PageGame page = run.Page<PageGame>(UIType.PageGame);
            // Clicking the select button focuses the input field.
            Assert.Equal("", run.Do("click UI/PageGame/m_Input/m_Input_filed/select"));
            Assert.Contains("m_Input_filed: InputField \"\" focused", run.Do("show UI/PageGame/m_Input"));
            // The raise only goes up: 0.01 puts the input at y 30, 0.4 moves it to 748, and a
            // later 0.1 leaves it at 748.
            Assert.Equal("", run.Do("send UnityEvent ScreenChange 0.01"));
            Assert.Equal(30, page.m_Input.anchoredPosition.y, 3);
            run.Do("send UnityEvent ScreenChange 0.4");
            Assert.Contains("UI/PageGame/m_Input: at (0.00, 748.00)", run.Do("show UI/PageGame"));
            run.Do("send UnityEvent ScreenChange 0.1");
            Assert.Equal(748, page.m_Input.anchoredPosition.y, 3);
        }
    }

    [Fact]
    public void AdTestHooksShowEachAd()
    {
        // Loads the AdTest scene in place of Main; its buttons call the ad hooks directly.
        using (GameRun run = new GameRun(null, null, "AdTest"))
        {
            run.Step(0.1f);
            // Returns only what was logged during the click and the half second after it.
            Func<string, string> click = b =>
            {
                int start = run.log.ToString().Length;
                Assert.Equal("", run.Do("click AdTest/" + b));
                run.Step(0.5f);
                return run.log.ToString().Substring(start);
            };
            Assert.Contains("视频回调成功！！！", click("watchvideo"));
            Assert.Contains("[Ad] 全屏视频：已关闭", click("watchfullvideo"));
            // After the full-screen video closes, time runs at normal speed again.
            Assert.Equal(1, Time.timeScale);
            Assert.Contains("[Ad] 关闭 banner", click("desbanner"));
            Assert.Contains("[Ad] 显示 banner 1", click("watchbanner"));
            // A second request while the banner is already shown logs no new display.
            Assert.DoesNotContain("[Ad] 显示 banner", click("watchbanner"));
            Assert.Contains("插屏成功", click("watchinstall"));
        }
    }

    [Fact]
    public void SoundMusicLoopsSoundsPlayOnceFromTheCacheAndMuteSilences()
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            SoundMgr sound = MonoSingleton<SoundMgr>.Instance;
            // Boot starts the background music looping, and pausing and resuming switch isPlaying
            // off and on.
            Assert.Contains("Audio music: bgm (loop)", run.log.ToString());
            sound.PauseMusic();
            Assert.False(sound.musicAudio.isPlaying);
            sound.ResumeMusic();
            Assert.True(sound.musicAudio.isPlaying);
            run.Do("click UI/PageReady/m_start");
            // Starting a round stops the music.
            Assert.Contains("Audio music: bgm (stop)", run.log.ToString());
            Assert.False(sound.musicAudio.isPlaying);
            sound.PlaySound("success");
            run.Step(0.1f);
            Assert.Equal(1, Count(run.log.ToString(), "Audio sound: success"));
            Assert.False(sound.soundAudio.loop);
            // The second play is logged at once, with no frame stepped between.
            sound.PlaySound("success");
            Assert.Equal(2, Count(run.log.ToString(), "Audio sound: success"));
            sound.SetSoundMute(true);
            sound.SetMusicMute(true);
            sound.PlaySound("success");
            sound.PlayMusic("bgm");
            run.Step(0.1f);
            // While muted, neither the sound nor the music is logged again, so the counts stay at
            // 2 and 1.
            Assert.Equal(2, Count(run.log.ToString(), "Audio sound: success"));
            Assert.Equal(1, Count(run.log.ToString(), "Audio music: bgm (loop)"));
            Assert.True(sound.soundAudio.mute && sound.musicAudio.mute);
        }
    }

    [Fact]
    public void PageManagerOpensWithMaskAndCallbackOrdersDepthAndMovesPageTop()
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            bool opened = false;
            // The page opens on a later frame: until then the mask is shown and the callback has
            // not run.
            MainGuiMgr.Ins.OpenUI(UIType.PageGameOver, () => opened = true, false);
            Assert.True(MainGuiMgr.Ins.maskPanel.gameObject.activeSelf);
            Assert.False(opened);
            Assert.True(run.Until(() => opened, 1));
            Assert.False(MainGuiMgr.Ins.maskPanel.gameObject.activeSelf);
            // PageGameOver opens without PageTop, but opening PageReady brings it, and closing
            // PageReady closes it too.
            Assert.False(run.IsOpen(UIType.PageTop));
            MainGuiMgr.Ins.OpenUI(UIType.PageReady);
            Assert.True(run.IsOpen(UIType.PageTop));
            string ui = run.Do("show UI");
            // The page opened later is listed after the earlier one in the UI tree.
            Assert.True(ui.IndexOf("UI/PageReady/") > ui.IndexOf("UI/PageGameOver/"));
            MainGuiMgr.Ins.CloseUI(UIType.PageReady);
            Assert.False(run.IsOpen(UIType.PageReady) || run.IsOpen(UIType.PageTop));
            Assert.True(run.IsOpen(UIType.PageGameOver));
        }
    }

    [Fact]
    public void LoadingPoolingToolsGridScenesAndJumpEvent()
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            Animator model = run.MainPlayer.transform.Find("Model").GetComponent<Animator>();
            int jumps = Count(run.log.ToString(), "跳跃结束!");
            model.Play("jump");
            // With 0.05 s frames, 0.19 s runs four frames (0.2 s) and the event has not fired;
            // 0.04 s adds one frame (0.25 s) and it fires once.
            run.Step(0.19f);
            Assert.Equal(jumps, Count(run.log.ToString(), "跳跃结束!"));
            run.Step(0.04f);
            Assert.Equal(jumps + 1, Count(run.log.ToString(), "跳跃结束!"));

            UnityEngine.Object first = null, again = null;
            Singleton<LoadMgr>.Instance.LoadAsset("Effect/ef_confetti", o => first = o);
            // The first load needs a frame to finish; the second must return the same object at
            // once, without a step.
            run.Step(0.1f);
            Singleton<LoadMgr>.Instance.LoadAsset("Effect/ef_confetti", o => again = o);
            Assert.True(first is GameObject && first == again);
            GameObject par = new GameObject("par");
            LoadObj fx = null;
            // The effect is placed under par at height 2; with 1 as its fourth argument it is
            // inactive after 1.1 s and back in the recycle pool.
            Tools.PlayEffectByName("ef_confetti", new Vector3(1, 2, 3), Vector3.zero, par, 1, b => fx = b);
            Assert.True(fx.go.transform.parent == par.transform && fx.go.transform.position.y == 2);
            run.Step(1.1f);
            Assert.False(fx.go.activeSelf);
            Assert.True(MonoSingleton<RecycleMgr>.Instance.GetGo("Effect/ef_confetti") == fx.go);
            // The pool hands the object out once; the next request returns null.
            Assert.Null(MonoSingleton<RecycleMgr>.Instance.GetGo("Effect/ef_confetti"));

            // Not clamped: 0 + (10 - 0) * 1.5 = 15.
            Assert.Equal(15, Tools.Lerp(0, 10, 1.5f));
            // Each JSON object becomes one WordBookData, with fields filled by name.
            WordBookData word = Tools.SerializeData<WordBookData>(JSON.Parse("[{\"Id\": 7, \"value1\": \"你\"}]")).Single();
            Assert.True(word.Id == 7 && word.value1 == "你");
            Camera cam = MainGuiMgr.Ins.uiCamera;
            // The UI camera's own position maps to (540, 960) in the screen rect.
            Assert.Equal(new Vector2(540, 960), Tools.WorldToUGUIPosition(cam.transform.position, MainGuiMgr.Ins.screenRect, cam));

            MainGuiMgr.Ins.OpenUI(UIType.PageGame);
            run.Step(0.1f);
            UIGrid grid = run.Page<PageGame>(UIType.PageGame).m_grid;
            string drawn = "";
            // Records each index the grid redraws: SetCount(2) draws "01", SetCount(1) "0",
            // RefreshByIndex(0) "0" and SetCount(3) "012", which gives "0100012".
            grid.refreshItemFun = (go, i) => drawn += i;
            Func<string> shown = () => string.Concat(Enumerable.Range(0, grid.transform.childCount).Select(i => grid.transform.GetChild(i).gameObject.activeSelf ? 1 : 0));
            grid.SetCount(2);
            grid.SetCount(1);
            Assert.Equal("10", shown());
            grid.RefreshByIndex(0);
            grid.SetCount(3);
            Assert.Equal("0100012", drawn);
            Assert.Equal("111", shown());
            // After Remove(2), only the first of the three children stays active.
            grid.Remove(2);
            Assert.Equal("100", shown());

            MapMgr map = MapMgr.Instance;
            bool loaded = false;
            // Preloading does not switch scenes: after half a second the old MapMgr is still
            // current, and the callback only runs once ActiveScene is called, when it sees a new
            // MapMgr.
            SceneMgr.Instance.PreLoadScene("GameScene", () => loaded = MapMgr.Instance != map);
            run.Step(0.5f);
            Assert.True(MapMgr.Instance == map && !loaded);
            SceneMgr.Instance.ActiveScene();
            run.Step(0.1f);
            Assert.True(MapMgr.Instance != null && loaded);
            Assert.Equal("GameScene", SceneMgr.Instance.GetCurScene().name);
        }
    }
}
