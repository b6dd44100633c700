/*
 * Checks the game's day rollover against a local time server. Each test starts a TimeServer
 * process on a free loopback port and points the host's http_proxy at it. Player builds a
 * returning save through DailyMissionTests.Returning with an action that edits the fixed save
 * part. Played marks some of today's progress, so a reset shows as those values going back to zero
 * or false.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

// The day starts on the time server's answer: the stand-in runs on a free local port and the host's http_proxy points at it.
public sealed class SignInTests : IDisposable
{
    readonly int port;
    readonly Process server;

    public SignInTests()
    {
        // Port 0 lets the system pick a free port; the listener is stopped again so the server can
        // bind that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "TimeServer.dll") + " " + port)
            { RedirectStandardOutput = true, UseShellExecute = false });
        // Waits for the server's first line of output before any test plays.
        server.StandardOutput.ReadLine();
    }

    public void Dispose()
    {
        server.Kill();
        server.Dispose();
    }

    HostRun Player(Action<GameManager.FixSaveDataPart1> today, params string[] keys)
    {
        var run = DailyMissionTests.Returning(today, keys);
        // Replaces HostRun's default proxy at a closed port with the running server.
        run.Env["http_proxy"] = "http://127.0.0.1:" + port;
        return run;
    }

    // The day as the game reckons it from the server's Unix time: UTC plus 8 hours.
    static DateTime ServerNow { get { return DateTime.UtcNow.AddHours(8); } }

    // Today's play so far: the blocking mode passed, 30 activity, the first tier and the level mission claimed.
    static void Played(GameManager.FixSaveDataPart1 f)
    {
        f.passBlockingLevel = true;
        f.dailyActiveCount = 30;
        f.dailyActiveReward.Add(0);
        f.dailyMissionDatas[0].completeCounter = 10;
        f.dailyMissionDatas[0].state = 2;
    }

    [Fact]
    public void AFirstStartSetsTheDayResetsTheDailyThingsAndOpensTheSignInWhoseRewardIsClaimedOnce()
    {
        // dayOfYear -1 matches no day, so a new day starts. The story and acupoint counts are made
        // nonzero so their reset can be seen.
        using (var run = Player(Played, DailyMissionTests.Level46, DailyMissionTests.Max46, DailyMissionTests.Strong, "dayOfYear=-1", "storyShowCount=0", "storyAdCount=2", "a.gainAcuPowerCount=3"))
        {
            // getButton is tapped twice; the second tap is reported as not interactable.
            string output = run.Play("wait 8", "look", "tap getButton", "tap getButton", "tap closeButton", "wait 10");
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("day of year  = " + ServerNow.DayOfYear, output);
            string signIn = output.Split("> look")[1];
            Assert.Contains("| UI_SignIn(Clone)", signIn);
            // Seven reward entries, one of them x20.
            Assert.Equal(7, signIn.Split("moneyText").Length - 1);
            Assert.Contains("moneyText \"x20\"", signIn);
            Assert.Contains("? getButton is not interactable", output);

            var player = SavedPlayer.Read(run, "playerData.json");
            Assert.Equal(ServerNow.DayOfYear, (int)player["dayOfYear"]);
            Assert.Equal(0, (int)player["getSignRewardDay"]);
            Assert.False((bool)player["canGetSignReward"]);
            // The single claim paid the 20 coins; the second tap paid nothing.
            Assert.Equal("20", (string)player["saveCoin"]);
            // The day reset the story shows to 8 and the ad and acupoint counts to 0.
            Assert.Equal(8, (int)player["storyShowCount"]);
            Assert.Equal(0, (int)player["storyAdCount"]);
            var addition = SavedPlayer.Read(run, "additionData.json");
            Assert.Equal(0, (int)addition["gainAcuPowerCount"]);
            Assert.Equal(4, addition["treasureFreeEquip"].Count);
            var fix = SavedPlayer.Read(run, "fixSaveDataPart1.json");
            Assert.False((bool)fix["passBlockingLevel"]);
            Assert.Equal(0, (int)fix["dailyActiveCount"]);
            Assert.Equal(0, fix["dailyActiveReward"].Count);
            Assert.Equal(0, (int)fix["dailyMissionDatas"][0]["state"]);
        }
    }

    [Fact]
    public void WithTheTimeServerStoppedNothingResetsAndTheGameGoesOn()
    {
        using (var run = Player(Played, DailyMissionTests.Level46, DailyMissionTests.Max46, DailyMissionTests.Strong, "dayOfYear=1", "hourOfDay=6"))
        {
            // Killed before the host starts, so its time request finds nothing listening.
            server.Kill();
            string output = run.Play("wait 30", "look");
            Assert.DoesNotContain("day of year", output);
            Assert.DoesNotContain("UI_SignIn", output);
            // The game still reaches level 47, and the saved day and today's progress stay as they
            // were.
            Assert.Contains("当前关卡 = 47", output);
            Assert.Equal(1, (int)SavedPlayer.Read(run, "playerData.json")["dayOfYear"]);
            Assert.True((bool)SavedPlayer.Read(run, "fixSaveDataPart1.json")["passBlockingLevel"]);
        }
    }

    // A new day starts on the first answer after 5 a.m. of a later day, or of the same day when the last one came before
    // 5 a.m.; the day's first claim is then allowed again.
    [Theory]
    [InlineData(-2, 12)]
    [InlineData(-1, 23)]
    [InlineData(0, -1)]
    [InlineData(0, 0)]
    public void ANewDayStartsPastFiveInTheMorning(int days, int hour)
    {
        DateTime now = ServerNow;
        // && binds tighter than ||, so two days ago is always new, while yesterday at 23:00 or
        // today at 0:00 is new only once the server hour is 5 or later. The same day at the
        // current hour is never new. For example, at 03:00 server time only the two-days-ago row
        // starts a day.
        bool newDay = days < -1 || (days == -1 || hour == 0) && now.Hour >= 5;
        using (var run = Player(Played, DailyMissionTests.Level46, DailyMissionTests.Max46, DailyMissionTests.Strong, "getSignRewardDay=0",
            "dayOfYear=" + now.AddDays(days).DayOfYear, "hourOfDay=" + (hour < 0 ? now.Hour : hour)))
        {
            string output = run.Play("wait 7", "look");
            Assert.Equal(newDay, output.Contains("day of year"));
            Assert.Equal(newDay, output.Contains("| UI_SignIn(Clone)"));
            Assert.Equal(newDay, (bool)SavedPlayer.Read(run, "playerData.json")["canGetSignReward"]);
            // Played's passed blocking level survives only when no new day started.
            Assert.Equal(!newDay, (bool)SavedPlayer.Read(run, "fixSaveDataPart1.json")["passBlockingLevel"]);
        }
    }
}
