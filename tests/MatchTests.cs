/*
 * Checks the rules of Player.ClearBoxBy on a live round and the Fsm state machine on its own. Race
 * boots a level-1 run, swaps each enemy's AI data for idle timings and can start the round; Reach
 * then clears whole words until a box of a given function type leads the main player's stack.
 * State reads the private fsm field by reflection, so tests can assert the player's state after
 * each clear. Results are read from box counts, skill lines in the log, the player's state and the
 * tip view.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;

// The rules the race rests on: Player.ClearBoxBy's matching on the live stack, and Fsm
public class MatchTests
{
    // A started round of level 1 whose enemies wait 999 s and never use skills, so only the test types
    private static GameRun Race(bool start = true)
    {
        GameRun run = new GameRun();
        run.Boot();
        FBData idle = new FBData { AiWordsTime = "999|999&0", AiBuffWordsTime = "999|999", AiBuffWordsRate = "0|0|0" };
        // Applied before StartRound, so the idle timings hold from the first frame of the round.
        foreach (Player p in MapMgr.Instance.players.Where(p => !p.isMainPlayer))
        {
            ((Enemy)p).SetAiData(idle);
        }
        if (start)
        {
            run.StartRound();
        }
        return run;
    }

    private static PlayeState State(Player player)
    {
        // A reflection lookup by name; if the field is renamed, GetField returns null and the next
        // line throws.
        FieldInfo fsm = typeof(Player).GetField("fsm", BindingFlags.Instance | BindingFlags.NonPublic);
        return ((Fsm<PlayeState>)fsm.GetValue(player)).getState();
    }

    // Clears whole words until the first box of the stack has the function type
    private static void Reach(GameRun run, int funType)
    {
        while (run.MainPlayer.boxCorl.GetFirstBoxType() != funType)
        {
            string word = run.CurrentWord();
            Assert.True(run.MainPlayer.ClearBoxBy(word));
            // Waiting for Idle as well as a new word matters because ClearBoxBy removes nothing
            // while the player is attacking or flying.
            Assert.True(run.Until(() => run.CurrentWord() != word && State(run.MainPlayer) == PlayeState.Idle, 5));
        }
    }

    /// <summary>
    /// In every row the stack must shrink by three boxes and the player must land; only the skill
    /// line in the log and the final state differ.
    /// </summary>
    [Theory]
    [InlineData(1, "大苹果", "使用技能:1")] // a matched special box fires its skill
    [InlineData(2, "月太阳", "")] // but a matched stun does not
    [InlineData(2, "x太阳", "使用技能:2")] // a missed stun is removed and fires on the typist
    [InlineData(1, "x苹果", "")] // another missed special box is removed without its skill
    [InlineData(1, "苹果", "")] // "a" goes in front when the text starts with the second box
    public void SpecialBoxInFrontIsRemovedAndFiresByItsRule(int funType, string text, string skill)
    {
        using (GameRun run = Race())
        {
            Reach(run, funType);
            Player me = run.MainPlayer;
            int count = me.boxCorl.GetBoxActorCount();
            // Log length before the clear, so only skill lines written by this clear are searched.
            int mark = run.log.ToString().Length;
            Assert.True(me.ClearBoxBy(text));
            Assert.True(run.Until(() => me.boxCorl.GetBoxActorCount() == count - 3 && !me.IsFly(), 5));
            string log = run.log.ToString().Substring(mark);
            int at = log.IndexOf("使用技能:");
            // "使用技能:" is five characters, so Substring(at, 6) keeps it plus the one-digit skill
            // number, for example "使用技能:2".
            Assert.Equal(skill, at < 0 ? "" : log.Substring(at, 6));
            // Only the missed stun, which fires on the typist, leaves the player in Giddiness;
            // every other row ends in Idle.
            Assert.Equal(skill == "使用技能:2" ? PlayeState.Giddiness : PlayeState.Idle, State(me));
        }
    }

    [Fact]
    public void ASecondStunShowsItsEffectOnThePlayerAgain()
    {
        using (GameRun run = Race())
        {
            for (int i = 0; i < 2; i++)
            {
                // Stuns the main player directly, twice in a row; the effect must appear under the
                // player after half a second and be gone once the player is Idle again.
                run.MainPlayer.UseBoxSkill(2, null);
                run.Step(0.5f);
                Assert.Contains("Player01(Clone)/ef_player_stun(Clone): ParticleSystem", run.Do("show MapMgr"));
                Assert.True(run.Until(() => State(run.MainPlayer) == PlayeState.Idle, 3));
                Assert.DoesNotContain("ef_player_stun", run.Do("show MapMgr"));
            }
        }
    }

    [Theory]
    [InlineData(0, "好你", false, "你好")] // a wrong first character on a plain box removes nothing
    [InlineData(1, "大x果", true, "苹果")] // a partial word removes only up to the first wrong plain box
    public void WrongPlainBoxStopsTheClearFlashesAndMisses(int funType, string text, bool used, string left)
    {
        using (GameRun run = Race())
        {
            Reach(run, funType);
            Assert.Equal(used, run.MainPlayer.ClearBoxBy(text));
            // The word is checked both during Miss and after the return to Idle, so a miss never
            // removes boxes late.
            Assert.True(run.Until(() => State(run.MainPlayer) == PlayeState.Miss, 5));
            Assert.Equal(left, run.CurrentWord());
            Assert.True(run.Until(() => State(run.MainPlayer) == PlayeState.Idle, 2));
            Assert.Equal(left, run.CurrentWord());
            Assert.Contains("Audio sound: error", run.log.ToString());
        }
    }

    [Theory]
    [InlineData("countdown", "", false)]
    [InlineData("attacking", "", false)]
    [InlineData("flying", "", false)]
    [InlineData("frozen", "冰冻中...", false)]
    [InlineData("stunned", "眩晕中...", false)]
    [InlineData("over", "", true)]
    public void ClearBoxByRemovesNothingWhenThePlayerCannotType(string situation, string tip, bool used)
    {
        // The countdown row does not start the round in Race, so it can click start itself and
        // type during the countdown.
        using (GameRun run = Race(situation != "countdown"))
        {
            Player me = run.MainPlayer;
            Player enemy = MapMgr.Instance.players.First(p => !p.isMainPlayer);
            switch (situation)
            {
                case "countdown":
                    run.Do("click UI/PageReady/m_start");
                    Assert.True(run.Until(() => run.IsOpen(UIType.PageGame), 10));
                    break;
                case "attacking":
                    // The first clear starts the attack, and the second ClearBoxBy is issued in
                    // the same frame, before that attack lands.
                    Assert.True(me.ClearBoxBy(run.CurrentWord()));
                    break;
                case "flying":
                    me.ClearBoxBy(run.CurrentWord());
                    Assert.True(run.Until(() => me.IsFly(), 2));
                    break;
                case "frozen":
                    // The enemy's skill 1 lands on the main player and puts it in BeingIce.
                    enemy.UseBoxSkill(1, null);
                    Assert.True(run.Until(() => State(me) == PlayeState.BeingIce, 2));
                    break;
                case "stunned":
                    me.UseBoxSkill(2, null);
                    break;
                case "over":
                    // After the round ends, ClearBoxBy still returns true but the box count must
                    // not change.
                    GameMgr.Instance.GameFail(enemy.GetInstanceID());
                    break;
            }
            // the word cleared before the attack lands is removed once
            int count = me.boxCorl.GetBoxActorCount() - (situation == "attacking" ? 2 : 0);
            Assert.Equal(used, me.ClearBoxBy(run.CurrentWord()));
            string shown = run.Do("show UI/TipView");
            Assert.Equal(tip != "", shown.Contains("中..."));
            Assert.Contains(tip, shown);
            // Steps 1.5 s so that any removal still pending would show in the count.
            run.Step(1.5f);
            Assert.Equal(count, me.boxCorl.GetBoxActorCount());
        }
    }

    [Fact]
    public void FsmCallsEndThenExecuteOnceForEachNewStateUntilStopped()
    {
        Fsm<PlayeState> fsm = new Fsm<PlayeState>();
        List<string> calls = new List<string>();
        // The end callback records the state it receives and what getState returns at that moment,
        // so the expected list shows the new state is already set when it runs.
        fsm.setChangeStateEndFun(s => calls.Add("end " + s + " " + fsm.getState()));
        fsm.setExeStateFun(s => calls.Add("exe " + s));
        fsm.changeState(PlayeState.None);
        fsm.changeState(PlayeState.Idle);
        fsm.changeState(PlayeState.Idle);
        fsm.changeState(PlayeState.Fly);
        fsm.StopFsm();
        fsm.changeState(PlayeState.Over);
        // Changing to None at the start and to Idle a second time make no calls, and after StopFsm
        // the change to Over is ignored and the state stays Fly.
        Assert.Equal(new[] { "end Idle Idle", "exe Idle", "end Fly Fly", "exe Fly" }, calls);
        Assert.Equal(PlayeState.Fly, fsm.getState());
    }
}
