using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests
{
    [Fact]
    public void StartBootsThroughLoadingToReady()
    {
        using (GameRun run = new GameRun())
        {
            run.Step(0.2f);
            Assert.True(run.IsOpen(UIType.PageLoading));
            run.Boot();
            Assert.False(run.IsOpen(UIType.PageLoading));
            Assert.Contains("UI/PageTop/m_power_text: Text \"5/5\"", run.Do("show UI/PageTop"));
            Assert.Equal(3, MapMgr.Instance.players.Count);
            Assert.Contains("Audio music: bgm (loop)", run.log.ToString());
        }
    }

    [Fact]
    public void TypingTheWordClearsItsBoxes()
    {
        using (GameRun run = new GameRun())
        {
            run.StartRound();
            int before = run.MainPlayer.boxCorl.GetBoxActorCount();
            string word = run.CurrentWord();
            Assert.Contains(word.Substring(0, 1), run.Do("show UI/PageGame/m_grid"));
            run.Type(word);
            Assert.True(run.Until(() => run.MainPlayer.boxCorl.GetBoxActorCount() == before - word.Length && !run.MainPlayer.IsFly(), 5));
        }
    }
}
