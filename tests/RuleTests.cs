/*
 * Tests that drive a booted game through GameRun to check stamina refill and spending, the
 * infinite-stamina window, the ID-number check and real-name gate, page opening, closing and
 * trimming, LoadMgr's loading of queued assets, and what happens when a remote table fetch fails.
 * Each game test boots a fresh GameRun inside a using block, changes player data or the UI through
 * run.Do and run.Step, then checks data, page state and the log. Time cases plant file-time stamps
 * in the past with SecondsAgo and read back elapsed time with SecondsSince. TableServer gives a
 * local HTTP endpoint and a config hook, so table fetches can fail with nothing listening or with
 * 404 answers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules around the round: stamina arithmetic, the ID check, the page manager's
/// busy guard and trimming, LoadMgr's limit and the remote tables
/// </summary>
public class RuleTests
{
    /// <summary>
    /// File-time ticks are 100 ns long, so ten million make one second.
    /// </summary>
    private const long TicksPerSecond = 10000000L;

    private static double SecondsSince(long fileTime)
    {
        // Returns elapsed wall-clock seconds as a double; a stamp planted 149.5 s ago reads back
        // as about 149.5.
        return (DateTime.Now.ToFileTime() - fileTime) / (double)TicksPerSecond;
    }

    private static long SecondsAgo(double seconds)
    {
        // The fraction of a second is kept down to the tick, so 69.5 s gives a stamp exactly
        // 695,000,000 ticks back.
        return DateTime.Now.ToFileTime() - (long)(seconds * TicksPerSecond);
    }

    // 110105 + 出生日期 + 002 + 校验码
    private static string IdBornIn(int year)
    {
        // The year is four digits, so the body is seventeen characters with a birth date of 1
        // January of that year.
        string body = "110105" + year + "0101002";
        // One weight for each of the seventeen body digits.
        int[] w = { 7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2 };
        // The weighted digit sum mod 11 indexes the check-character string: remainder 0 gives '1'
        // and remainder 2 gives a lowercase 'x'.
        return body + "10x98765432"[body.Select((c, i) => (c - '0') * w[i]).Sum() % 11];
    }

    /// <summary>
    /// The cases imply a 300 s interval and a maximum of 5. For 749.5 s: two intervals add 2, 149.5
    /// s carry over, and the timer shows 300 - 149.5 = 150.5 s, truncated to "2:30". Once capped,
    /// the remainder is still carried (0.5 s, timer "4:59"). When already full, the clock is left
    /// alone and the timer is empty.
    /// </summary>
    [Theory]
    [InlineData(0, 69.5, 0, "3:50", 69.5)]     // under one interval: timer only
    [InlineData(1, 749.5, 3, "2:30", 149.5)]   // two whole intervals, the rest carried
    [InlineData(4, 3000.5, 5, "4:59", 0.5)]    // ten intervals, capped at max
    [InlineData(5, 3000.5, 5, "", 3000.5)]     // full: nothing
    public void RefillAddsWholeIntervalsCarriesTheRestAndStopsAtMax(int start, double ago, int expected, string timer, double carried)
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            strengthdata s = PlayerDataMgr.Instance.playerData.strengthdata;
            s.nowstrength = start;
            s.lastrecovetime = SecondsAgo(ago);
            timeaxismanager.ins.counttili();
            Assert.Equal(expected, s.nowstrength);
            // A one-second tolerance absorbs the real time that passes while the game runs.
            Assert.Equal(carried, SecondsSince(s.lastrecovetime), 1.0);
            Assert.Equal(timer, run.Page<PageTop>(UIType.PageTop).m_powerlefttime_text.text);
        }
    }

    /// <summary>
    /// From 4, spending leaves 3, and 400 s give one 300 s interval back with 100 s carried, so 4.
    /// From 5, the clock is restarted at the moment of spending.
    /// </summary>
    [Theory]
    [InlineData(5, 4, 0)]      // from full the clock restarts now: the 400 s earn nothing
    [InlineData(4, 4, 100)]    // below full it keeps running: one point, 100 s carried
    public void SpendingFromFullRestartsTheRefillClock(int start, int expected, double clockAge)
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            strengthdata s = PlayerDataMgr.Instance.playerData.strengthdata;
            s.nowstrength = start;
            s.lastrecovetime = SecondsAgo(400);
            timeaxismanager.ins.usestrength(1);
            timeaxismanager.ins.counttili();
            Assert.Equal(expected, s.nowstrength);
            Assert.Equal(clockAge, SecondsSince(s.lastrecovetime), 1.0);
        }
    }

    /// <summary>
    /// The two cases sit just either side of the 24-hour boundary.
    /// </summary>
    [Theory]
    [InlineData(23.9, true)]
    [InlineData(24.1, false)]
    public void InfiniteStaminaLastsTwentyFourHours(double hoursAgo, bool infinite)
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            PlayerDataMgr.Instance.playerData.strengthdata.infinitestrengthstarttime = SecondsAgo(hoursAgo * 3600);
            Assert.Equal(infinite, timeaxismanager.ins.isinfinite());
        }
    }

    [Fact]
    public void TheVideoThatReachesTheCountRestartsAnExpiredWindow()
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            strengthdata s = PlayerDataMgr.Instance.playerData.strengthdata;
            // The window expired an hour ago, and the count starts two short of the configured
            // number. The first call reaches only one short, and the second reaches it, which
            // restarts the window and zeroes the count.
            s.infinitestrengthstarttime = SecondsAgo(25 * 3600);
            s.infinitevideotime = ConstantDataMgr.Instance.infiniteEnergyVideo - 2;
            timeaxismanager.ins.addinfinitvideotime();
            Assert.False(timeaxismanager.ins.isinfinite());
            timeaxismanager.ins.addinfinitvideotime();
            Assert.True(timeaxismanager.ins.isinfinite());
            Assert.Equal(0, s.infinitevideotime);
            Assert.Contains("m_power_text: Text \"999/999\"", run.Do("show UI/PageTop"));
        }
    }

    /// <summary>
    /// Cases: uppercase and lowercase check letter, 19 characters, province code 99, an impossible
    /// date, and a wrong check digit.
    /// </summary>
    [Theory]
    [InlineData("11010519491231002X", true)]
    [InlineData("11010519491231002x", true)]
    [InlineData("11010519491231002X1", false)]  // length
    [InlineData("990105194912310023", false)]   // province
    [InlineData("110105194902300020", false)]   // 30 February
    [InlineData("110105194912310021", false)]   // checksum
    public void IdNumberFormat(string id, bool valid)
    {
        Assert.Equal(valid, realNameATT.CheckChinaIDCardNumberFormat(id));
    }

    /// <summary>
    /// Names of one or six characters, or in Latin letters, are refused. A null id is replaced by a
    /// valid number born 1 January, age years before the current year. Age 3 is under the minimum
    /// and age 4 passes.
    /// </summary>
    [Theory]
    [InlineData("张", null, 30, "请输入正确的姓名")]
    [InlineData("张三丰李四王", null, 30, "请输入正确的姓名")]
    [InlineData("ab", null, 30, "请输入正确的姓名")]
    [InlineData("张三", "1101051949123100", 0, "请输入正确的身份证号码")]
    [InlineData("张三", "110105194912310021", 0, "实名认证失败，请检查你的输入")]
    [InlineData("张三", null, 3, "您未满4岁标准，请核实身份信息")]
    [InlineData("张三", null, 4, "实名认证成功")]
    public void CommitChecksNameIdAndAge(string name, string id, int age, string tip)
    {
        using (GameRun run = new GameRun())
        {
            // The preference is written before Boot so the starting game already reads it.
            PlayerPrefs.SetString("yinsi", "true");
            run.Boot();
            run.Do("type UI/PageReady/realNameATT/realname/editName " + name);
            run.Do("type UI/PageReady/realNameATT/realname/editCode " + (id ?? IdBornIn(DateTime.Now.Year - age)));
            // An empty reply means the click command found and pressed the button.
            Assert.Equal("", run.Do("click UI/PageReady/realNameATT/realname/commit"));
            realNameATT gate = run.Page<PageReady>(UIType.PageReady).transform.Find("realNameATT").GetComponent<realNameATT>();
            Assert.Equal(tip, gate.tiptext.text);
            Assert.Contains("showToast(" + tip, run.log.ToString());
            bool passed = tip == "实名认证成功";
            // Only a passed check stores "true" under real-name-code and hides the gate.
            Assert.Equal(passed ? "true" : "", PlayerPrefs.GetString("real-name-code", ""));
            Assert.Equal(!passed, gate.gameObject.activeSelf);
        }
    }

    [Fact]
    public void ASecondOpenWhileOpeningOnlyQueuesAndCloseWhileBusyIsIgnored()
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            int first = 0, second = 0;
            // Both opens happen before any frame runs, so the second is made while the first is
            // still in progress.
            MainGuiMgr.Ins.OpenUI(UIType.PageSetting, () => first++);
            MainGuiMgr.Ins.OpenUI(UIType.PageSetting, () => second++);
            MainGuiMgr.Ins.CloseUI(UIType.PageSetting);
            run.Step(0.5f);
            Assert.Equal(1, first);
            Assert.Equal(1, second);
            Assert.True(run.IsOpen(UIType.PageSetting));
            // Exactly one PageSetting child exists, and each callback ran once, so the queued open
            // reused the same page.
            Assert.Single(Enumerable.Range(0, MainGuiMgr.Ins.transform.childCount), i => MainGuiMgr.Ins.transform.GetChild(i).name == "PageSetting");
        }
    }

    /// <summary>
    /// The comments imply that Boot leaves three pages, so two more make five and three make six.
    /// </summary>
    [Theory]
    [InlineData(2, true)]    // five pages: all kept
    [InlineData(3, false)]   // six: the idle full page goes
    public void IdlePagesAreTrimmedPastFive(int opened, bool loadingKept)
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            foreach (UIType page in new[] { UIType.PageAge, UIType.PageSetting, UIType.PageStrength }.Take(opened))
            {
                MainGuiMgr.Ins.OpenUI(page);
                // Each step lets one open finish before the next begins.
                run.Step(0.2f);
            }
            Assert.Equal(loadingKept, MainGuiMgr.Ins.GetPageByName(UIType.PageLoading) != null);
            Assert.Equal(loadingKept, !run.Do("show UI/PageLoading").StartsWith("show: nothing"));
        }
    }

    [Fact]
    public void AtMostSixLoadsRunAtOnceAndEveryQueuedCallbackIsCalled()
    {
        using (GameRun run = new GameRun())
        {
            run.Boot();
            // The first step lets the loading done during Boot settle, so only the requests below
            // are counted.
            run.Step(1);
            List<string> paths = new[] { "ef_box_blackbox", "ef_box_disappear", "ef_confetti", "ef_player_explosion", "ef_player_frozen", "ef_player_snowballtaril", "ef_player_stun" }
                .Select(e => "Effect/" + e).Concat(new[] { "Face/face1", "Face/face1", "Effect/ef_confetti" }).ToList();
            List<string> loaded = new List<string>();
            foreach (string path in paths)
            {
                Singleton<LoadMgr>.Instance.LoadAsset(path, o => loaded.Add(o.name));
            }
            run.Step(0.05f);
            Assert.Equal(7, loaded.Count);
            run.Step(0.05f);
            Assert.Equal(10, loaded.Count);
        }
    }

    [Theory]
    [InlineData(false)]  // nothing listens on the port
    [InlineData(true)]   // the server answers 404
    public void AFailedTableFetchOpensPageWantedWhoseButtonQuits(bool listening)
    {
        // With listening false no server is made and the URL points at a free port with nothing
        // bound; the using statement accepts the null.
        using (TableServer server = listening ? new TableServer(false) : null)
        using (GameRun run = new GameRun(null, TableServer.Remote(listening ? server.port : TableServer.FreePort())))
        {
            Assert.True(TableServer.Wait(run, () => run.IsOpen(UIType.PageWanted)));
            Assert.Contains("网络请求失败", run.log.ToString());
            // Clicking m_ok on the failure page sets the engine's quit request.
            Assert.Equal("", run.Do("click UI/PageWanted/m_ok"));
            Assert.True(Engine.quitRequested);
        }
    }
}

/// <summary>
/// An HTTP server on a free 127.0.0.1 port that serves the game's tables (or 404s) and records
/// the paths asked for
/// </summary>
internal sealed class TableServer : IDisposable
{
    private readonly HttpListener listener = new HttpListener();
    /// <summary>
    /// Filled from the listener's background task, hence the concurrent queue.
    /// </summary>
    public readonly ConcurrentQueue<string> asked = new ConcurrentQueue<string>();
    public readonly int port = FreePort();

    /// <summary>
    /// With found false, every request gets a 404.
    /// </summary>
    public TableServer(bool found)
    {
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Task.Run(() =>
        {
            while (true)
            {
                HttpListenerContext c;
                try
                {
                    // GetContext blocks; once Dispose closes the listener it throws, and the loop
                    // ends.
                    c = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                asked.Enqueue(c.Request.Url.AbsolutePath);
                // Only the last path segment is used, looked up in Resources/Json under the test
                // output directory.
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", "Json", Path.GetFileName(c.Request.Url.AbsolutePath));
                if (found && File.Exists(file))
                {
                    byte[] body = File.ReadAllBytes(file);
                    c.Response.OutputStream.Write(body, 0, body.Length);
                }
                else
                {
                    c.Response.StatusCode = 404;
                }
                // Closing sends the response, status 200 unless it was set to 404.
                c.Response.Close();
            }
        });
    }

    public static int FreePort()
    {
        // Port 0 lets the system pick a free port, which is read back and then released.
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    public static Action<GameConfig> Remote(int port)
    {
        return c =>
        {
            // Turns off local tables and points the two-slot URL template at the local port.
            c.useLocalConfig = false;
            c.configTable = "http://127.0.0.1:" + port + "/{0}/{1}/";
        };
    }

    // 网络在真实时间里完成：每帧等一会儿
    public static bool Wait(GameRun run, Func<bool> condition)
    {
        return run.Until(() =>
        {
            // Network work happens in real time, so each poll sleeps 10 ms before checking again.
            Thread.Sleep(10);
            return condition();
        }, 30);
    }

    public void Dispose()
    {
        // Closing the listener also ends the background accept loop.
        listener.Close();
    }
}
