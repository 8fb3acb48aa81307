/*
 * Plays the round as the player would, through console commands and simulated frames: booting,
 * starting and paying stamina, the countdown, typing words, skills, enemy AI, winning, hints and
 * going home. Clear types the current word and waits until it is gone and the player has landed,
 * retrying a few times because a freeze can cut a clear short. Enemies returns every racer but the
 * main player. Several tests first call Boot or StartRound from GameRun and then read box counts,
 * page text and the log.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// One test for each thing the player does in a round, played through the player's commands
public class PlayTests
{
    // Types the current word until it is cleared (typing again after a freeze) and the player has landed
    private static void Clear(GameRun run)
    {
        string word = run.CurrentWord();
        // At most five tries, each waiting up to 4 s; if the word is still there after all of
        // them, the assert fails.
        for (int i = 0; i < 5 && run.CurrentWord() == word; i++)
        {
            run.Type(word);
            run.Until(() => run.CurrentWord() != word && !run.MainPlayer.IsFly(), 4);
        }
        Assert.NotEqual(word, run.CurrentWord());
    }

    private static Player[] Enemies()
    {
        return MapMgr.Instance.players.Where(p => !p.isMainPlayer).ToArray();
    }

    [Fact]
    public void StartBootsThroughLoadingToReady()
    {
        using (GameRun run = new GameRun())
        {
            run.Step(0.2f);
            Assert.True(run.IsOpen(UIType.PageLoading));
            // After 0.2 s the loading bar is still partly filled, so its fill starts with "0.".
            Assert.Contains("UI/PageLoading/m_bar: Image fill=0.", run.Do("show UI/PageLoading"));
            run.Boot();
            Assert.False(run.IsOpen(UIType.PageLoading));
            Assert.Contains("UI/PageTop/m_power_text: Text \"5/5\"", run.Do("show UI/PageTop"));
            Assert.Equal(3, MapMgr.Instance.players.Count);
            // Each of the three player nodes holds exactly one child.
            Assert.All(new[] { "p1", "e1", "e2" }, n => Assert.Equal(1, MapMgr.Instance.transform.Find(n).childCount));
            Assert.Contains("[Ad] 显示 banner 1", run.log.ToString());
            Assert.Contains("Audio music: bgm (loop)", run.log.ToString());
        }
    }

    /// <summary>
    /// Full stamina drops from 5 to 4; zero with infinite stamina stays 0 but still starts; zero
    /// without it opens PageStrength and builds no stacks.
    /// </summary>
    [Theory]
    [InlineData(5, false, 4)]
    [InlineData(0, true, 0)]
    [InlineData(0, false, 0)]
    public void StartSpendsAPointRaisesTheStacksAndCountsDown(int strength, bool infinite, int left)
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            strengthdata s = PlayerDataMgr.Instance.playerData.strengthdata;
            s.nowstrength = strength;
            // A start time of now marks infinite stamina as active; 0 leaves it off.
            s.infinitestrengthstarttime = infinite ? DateTime.Now.ToFileTime() : 0;
            Assert.Equal("", run.Do("click UI/PageReady/m_start"));
            Assert.Equal(left, s.nowstrength);
            if (strength == 0 && !infinite)
            {
                Assert.True(run.Until(() => run.IsOpen(UIType.PageStrength), 2));
                Assert.Equal(0, run.MainPlayer.boxCorl.GetBoxActorCount());
                return;
            }
            Assert.True(run.Until(() => run.IsOpen(UIType.PageGame), 10));
            // Every racer gets 13 boxes, and the main player stands at local height 13.
            Assert.All(MapMgr.Instance.players, p => Assert.Equal(13, p.boxCorl.GetBoxActorCount()));
            Assert.Equal(13f, run.MainPlayer.transform.localPosition.y);
            Assert.DoesNotContain("m_Input_filed", run.Do("show UI/PageGame"));
            // The countdown ends between 2.8 and 3.3 s after PageGame opens, and only then is the
            // input field shown.
            run.Step(2.8f);
            Assert.False(GameMgr.Instance.IsGameStart());
            Assert.True(run.Until(() => GameMgr.Instance.IsGameStart(), 0.5f));
            Assert.Contains("m_Input_filed", run.Do("show UI/PageGame"));
            CameraMgr camera = MapMgr.Instance.gameCamera;
            Assert.Equal(camera.gameCameraPos.localPosition.ToString(), camera.transform.Find("Camera").localPosition.ToString());
            // Clicking start during a round only logs the still-initializing message and spends no
            // point.
            run.Page<PageReady>(UIType.PageReady).ClickToStart();
            Assert.Contains("游戏还在初始化!", run.log.ToString());
            Assert.Equal(left, s.nowstrength);
        }
    }

    [Fact]
    public void TypingTheWordClearsItsBoxesAndMovesTheProgress()
    {
        using (GameRun run = new GameRun())
        {
            run.StartRound();
            // Empty input prints nothing to the console but logs a prompt and removes nothing.
            Assert.Equal("", run.Type(""));
            Assert.Contains("请输入文字!", run.log.ToString());
            Assert.Contains("m_grid/item(Clone)/word: Text \"你\"", run.Do("show UI/PageGame/m_Input/m_grid"));
            run.Type("你好");
            // The two-character word removes two boxes, from 13 to 11.
            Assert.True(run.Until(() => run.MainPlayer.boxCorl.GetBoxActorCount() == 11 && !run.MainPlayer.IsFly(), 5));
            Assert.Contains("item(Clone)/word: Text \"大\"", run.Do("show UI/PageGame/m_Input/m_grid"));
            Assert.DoesNotContain("Text \"你\"", run.Do("show UI/PageGame/m_Input/m_grid"));
            Assert.DoesNotContain("fill=0.00", run.Do("show UI/PageGame/m_bar/m_bar_pro"));
            Assert.Contains("UI/PageGame/m_bar/m_my: at (0.00, -", run.Do("show UI/PageGame/m_bar"));
            PageGame page = run.Page<PageGame>(UIType.PageGame);
            // The enemy markers drop below zero within 20 s as the enemies clear words.
            Assert.True(run.Until(() => page.m_his.anchoredPosition.y < 0 && page.m_her.anchoredPosition.y < 0, 20));
        }
    }

    [Fact]
    public void IceBombFreezesTheOthersAndBlackBoxDropsAnObstacleWithAFace()
    {
        using (GameRun run = new GameRun())
        {
            run.StartRound();
            // The first word is cleared before the mark, so only iceBomb sounds from the second
            // clear are counted.
            Clear(run);
            int mark = run.log.ToString().Length;
            Clear(run);
            // each frozen racer plays the ice sound; its state is not asserted, as the end of a clear or
            // a miss that is under way when the freeze lands sets it back
            Assert.True(run.Until(() => run.log.ToString().Substring(mark).Split("Audio sound: iceBomb").Length == 3, 2));
            while (run.MainPlayer.boxCorl.GetFirstBoxType() != 3)
            {
                Clear(run);
            }
            // Only the first character is typed.
            run.Type(run.CurrentWord().Substring(0, 1));
            // Each enemy must end its stack with an obstacle box of wordIndex -2 and show an
            // active Face child.
            Assert.True(run.Until(() => Enemies().All(e => e.boxCorl.boxActors.Last().config.wordIndex == -2
                && e.transform.Find("Face") != null && e.transform.Find("Face").gameObject.activeSelf), 5));
        }
    }

    [Fact]
    public void EnemiesClearWordsOnTheLevelTimings()
    {
        using (GameRun run = new GameRun())
        {
            run.StartRound();
            // The enemies clear nothing in the first 3 s, each clears within the next 10 s, and
            // the main player keeps all 13 boxes.
            run.Step(3);
            Assert.All(Enemies(), e => Assert.Equal(13, e.boxCorl.GetBoxActorCount()));
            Assert.True(run.Until(() => Enemies().All(e => e.boxCorl.GetBoxActorCount() < 13), 10));
            Assert.Equal(13, run.MainPlayer.boxCorl.GetBoxActorCount());
        }
    }

    [Theory]
    [InlineData(1f, 11)] // a roll below the level's rate clears the whole word
    [InlineData(0f, 12)] // else only part of it, here one box
    public void AnEnemyClearsTheWholeWordAtTheLevelsRate(float rate, int left)
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            Enemy enemy = (Enemy)Enemies()[0];
            // Set after Boot and before StartRound, and on one enemy only, so just its count is
            // checked.
            enemy.SetAiData(new FBData { AiWordsTime = "0.1|0.2&" + rate, AiBuffWordsTime = "999|999", AiBuffWordsRate = "0|0|0" });
            run.StartRound();
            Assert.True(run.Until(() => enemy.boxCorl.GetBoxActorCount() < 13, 5));
            Assert.Equal(left, enemy.boxCorl.GetBoxActorCount());
        }
    }

    [Fact]
    public void WinningAdvancesTheLevelShowsTheRankAndContinueReplays()
    {
        using (GameRun run = new GameRun())
        {
            run.StartRound();
            // Also stops if the round ends before the stack is empty.
            while (run.MainPlayer.boxCorl.HasBox() && !GameMgr.Instance.IsGameOver())
            {
                Clear(run);
            }
            Assert.True(run.Until(() => GameMgr.Instance.IsGameOver(), 5));
            Assert.Equal(GameState.Succ, GameMgr.Instance.GetCurState());
            // A win raises the saved level from 1 to 2.
            Assert.Equal(2, PlayerDataMgr.Instance.playerData.level);
            Assert.True(run.Until(() => run.IsOpen(UIType.PageGameOver), 5));
            Assert.Contains("[Ad] 全屏视频：已关闭", run.log.ToString());
            Assert.True(run.Page<PageGameOver>(UIType.PageGameOver).skeletonGraphicSucc.gameObject.activeSelf);
            // Waits 1.1 s so the rank text is filled; a win shows no restart button.
            run.Step(1.1f);
            string shown = run.Do("show UI/PageGameOver");
            Assert.Contains("m_order: Text \"我的名次:1\"", shown);
            Assert.DoesNotContain("m_restart", shown);
            // Log length before continuing, so only the interstitial shown by this click is
            // matched.
            int mark = run.log.ToString().Length;
            Assert.Equal("", run.Do("click UI/PageGameOver/m_continu"));
            Assert.True(run.Until(() => run.IsOpen(UIType.PageReady) && GameMgr.Instance.IsGameReady(), 10));
            Assert.False(run.IsOpen(UIType.PageGameOver));
            Assert.Equal(2, GameMgr.Instance.curFbData.Id);
            Assert.Contains("[Ad] 插屏：已关闭", run.log.ToString().Substring(mark));
        }
    }

    [Fact]
    public void HintPlaysARewardVideoThenShowsThePinyin()
    {
        using (GameRun run = new GameRun())
        {
            run.StartRound();
            Assert.DoesNotContain("pin:", run.Do("show UI/PageGame/m_Input/m_grid"));
            // The reward video completes during the click itself, before any frame is stepped, and
            // time runs at normal speed afterwards.
            Assert.Equal("", run.Do("click UI/PageGame/m_wanted"));
            Assert.Contains("[Ad] 激励视频：播放完毕，发放奖励", run.log.ToString());
            Assert.Equal(1f, Time.timeScale);
            string grid = run.Do("show UI/PageGame/m_Input/m_grid");
            // Both characters of the word now show their pinyin.
            Assert.Contains("pin: Text \"ni\"", grid);
            Assert.Contains("pin: Text \"hao\"", grid);
        }
    }

    [Fact]
    public void HomeLeavesTheRoundAndReplaysTheLevel()
    {
        using (GameRun run = new GameRun())
        {
            run.StartRound();
            Clear(run);
            // Leaving after one word keeps level 1, empties every stack and keeps the spent point,
            // shown as 4/5.
            Assert.Equal("", run.Do("click UI/PageGame/m_toHome"));
            Assert.True(run.Until(() => run.IsOpen(UIType.PageReady) && GameMgr.Instance.IsGameReady(), 10));
            run.Step(0.5f);
            Assert.False(run.IsOpen(UIType.PageGame));
            Assert.Equal(1, GameMgr.Instance.curFbData.Id);
            Assert.All(MapMgr.Instance.players, p => Assert.Equal(0, p.boxCorl.GetBoxActorCount()));
            Assert.Contains("UI/PageTop/m_power_text: Text \"4/5\"", run.Do("show UI/PageTop"));
            Assert.Equal("", run.Do("click UI/PageReady/m_start"));
            Assert.True(run.Until(() => run.IsOpen(UIType.PageGame), 10));
            // During the countdown no word is shown; once the round starts, the level's first word
            // comes back.
            Assert.DoesNotContain("word:", run.Do("show UI/PageGame"));
            Assert.True(run.Until(() => GameMgr.Instance.IsGameStart(), 10));
            Assert.Equal("你好", run.CurrentWord());
            Assert.Contains("word: Text \"你\"", run.Do("show UI/PageGame"));
        }
    }
}
