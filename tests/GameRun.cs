/*
 * Runs the game in-process the way the player would, so tests can drive it frame by frame. Each
 * GameRun resets the engine, writes back every writable static field of the game assembly to the
 * value captured once at type load, points persistent data at a fresh or given directory through
 * an environment variable, sends console output into log, and loads a scene. Tests then advance
 * simulated time with Step or Until, issue player-console commands through Do, and read pages and
 * the main player's word. Dispose restores the console, resets the engine and sets the time scale
 * back to 1; the assembly attribute turns off parallel tests because all runs share that static
 * state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// 一次游戏运行，像播放器一样：新的存档目录、静态状态回到启动时，加载 Scenes/Main，
/// 按模拟时间逐帧运行，用播放器的命令点击和输入
/// </summary>
public sealed class GameRun : IDisposable
{
    /// <summary>
    /// Filled once, when the type is first used and before the first constructor runs, so it holds
    /// start-up values that each later run writes back.
    /// </summary>
    private static readonly List<KeyValuePair<FieldInfo, object>> initial = Snapshot();
    public readonly string dataPath;
    public readonly StringWriter log = new StringWriter();
    /// <summary>
    /// Captured before the constructor swaps Console.Out for log, so Dispose can put the real
    /// writer back.
    /// </summary>
    private readonly TextWriter console = Console.Out;

    // dataPath 为 null 时用新的存档目录；configure 在第一帧之前改 GameConfig；scene 是播放器的参数
    public GameRun(string dataPath = null, Action<GameConfig> configure = null, string scene = "Main")
    {
        Engine.Reset();
        foreach (KeyValuePair<FieldInfo, object> f in initial)
        {
            f.Key.SetValue(null, f.Value);
        }
        this.dataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "typing-race-test-" + Guid.NewGuid().ToString("N"));
        // Set before LoadScene, so game code started by the scene load already sees this run's
        // data directory.
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", this.dataPath);
        Console.SetOut(log);
        Engine.LoadScene(scene);
        configure?.Invoke(GameMgr.Instance.gameConfig);
    }

    // 游戏程序集里所有可写的静态字段（含泛型单例基类）在第一次运行前的值
    private static List<KeyValuePair<FieldInfo, object>> Snapshot()
    {
        HashSet<Type> types = new HashSet<Type>();
        foreach (Type t in typeof(GameMgr).Assembly.GetTypes())
        {
            // Walks each type's base chain so closed generic bases, such as a singleton base over
            // a game type, get their statics captured; open generic bases are skipped because
            // their fields cannot be read without type arguments.
            for (Type b = t; b != null; b = b.BaseType)
            {
                if (!b.ContainsGenericParameters)
                {
                    types.Add(b);
                }
            }
        }
        // Bases from other assemblies are dropped, DeclaredOnly keeps each field once under its
        // declaring type, and const and readonly fields are left out, keeping only fields game
        // code can reassign.
        return types.Where(t => t.Assembly == typeof(GameMgr).Assembly)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral && !f.IsInitOnly)
            .Select(f => new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)))
            .ToList();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Engine.Reset();
        Time.timeScale = 1;
    }

    public void Step(float seconds, float dt = 0.05f)
    {
        // Runs frames while t < seconds, so the count rounds up: Step(0.19f) runs frames at 0,
        // 0.05, 0.10 and 0.15, which is four frames or 0.2 s.
        for (float t = 0; t < seconds; t += dt)
        {
            Engine.Step(dt);
        }
    }

    // 逐帧运行直到条件成立，最多 seconds 秒模拟时间
    public bool Until(Func<bool> condition, float seconds = 60, float dt = 0.05f)
    {
        // The condition is checked before every frame and once more after the last, so Until(c,
        // 0.5f) checks up to 11 times across 10 frames and returns at the first true.
        for (float t = 0; t < seconds; t += dt)
        {
            if (condition())
            {
                return true;
            }
            Engine.Step(dt);
        }
        return condition();
    }

    // 播放器的一条命令，返回它打印的内容
    public string Do(string command)
    {
        StringWriter output = new StringWriter();
        // Output goes to a separate writer, not to log; an empty result means the command printed
        // nothing, which the tests treat as success.
        PlayerConsole.Execute(command, output);
        return output.ToString();
    }

    public bool IsOpen(UIType page)
    {
        // Ins is null until the UI manager exists in the first frames, so this returns false there
        // instead of throwing.
        return MainGuiMgr.Ins != null && MainGuiMgr.Ins.PageIsOpen(page);
    }

    public T Page<T>(UIType page) where T : PageBase
    {
        // The cast throws if the page registered under that UIType is not a T.
        return (T)MainGuiMgr.Ins.GetPageByName(page);
    }

    // 启动到 PageReady（地图与三个角色已就绪）
    public void Boot()
    {
        // Uses Until's 60 s default; besides PageReady and a ready game, it waits until HasInOpen
        // no longer reports PageTop.
        Assert.True(Until(() => IsOpen(UIType.PageReady) && GameMgr.Instance.IsGameReady() && !MainGuiMgr.Ins.HasInOpen(UIType.PageTop)), "boot did not reach PageReady");
    }

    // 从 PageReady 开始一局，直到倒计时结束
    public void StartRound()
    {
        Boot();
        Assert.Equal("", Do("click UI/PageReady/m_start"));
        // Waiting for the main player to stop flying as well keeps a test's first typing from
        // falling on a player who cannot type yet.
        Assert.True(Until(() => GameMgr.Instance.IsGameStart() && !MainPlayer.IsFly()), "round did not start");
    }

    public Player MainPlayer
    {
        get { return MapMgr.Instance.mainPlayer; }
    }

    public string CurrentWord(Player player = null)
    {
        // Joins the config.word of each current box, so boxes holding "你" and "好" give "你好".
        return string.Concat((player ?? MainPlayer).boxCorl.GetCurBoxActors().Select(b => b.config.word));
    }

    public string Type(string text)
    {
        return Do("type UI/PageGame/m_Input/m_Input_filed " + text);
    }
}
