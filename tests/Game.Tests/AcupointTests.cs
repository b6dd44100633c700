/*
 * Checks the acupoint feature in two ways. Whole-game runs start from a seeded save with
 * SavedPlayer.Start and are driven by Play commands. Their text output is cut at each "> look"
 * into screen snapshots and checked along with the save files read back. A direct check covers the
 * bonuses PlayerAcupoint computes for a line. Start keys with the a. prefix are the ones later
 * read back from additionData.json.
 */
using System;
using System.IO;
using Xunit;

public class AcupointTests
{
    [Fact]
    public void MeditationPaysWhenItsTimeIsUpWithinTheDailyLimitAndPowerOpensPointsThatRaiseAttack()
    {
        // The stored meditation count starts at 7 and is read back as 8 after this one meditation.
        using (var run = SavedPlayer.Start("maxPassedSceneLevel=12", "currentSceneLevel=12", "a.gainAcuPowerCount=7"))
        {
            // This session only starts meditating, so its look shows the countdown and skip button
            // but no collect button yet.
            string started = run.Play("tap AcupointsButton", "tap DoGainPowerButton", "wait 1", "look");
            Assert.Contains("RestTitleText \"剩余时间:\"", started);
            Assert.Contains("SkipButton [button]", started);
            Assert.DoesNotContain("|   GainButton", started);

            // Half an hour later the player comes back.
            var saved = SavedPlayer.Read(run, "additionData.json");
            // The start time is a tick count kept as a string; moving it back 1801 s, or
            // 18,010,000,000 ticks, puts the session one second past half an hour.
            saved["gainAcuPowerTime"] = (long.Parse((string)saved["gainAcuPowerTime"]) - TimeSpan.FromSeconds(1801).Ticks).ToString();
            // The edited save must be in the run's data directory before the next Play, so that
            // session sees the earlier start.
            File.WriteAllText(Path.Combine(run.DataDir, "additionData.json"), saved.ToJson());
            string back = run.Play("tap AcupointsButton", "tap DoubleButton", "wait 1", "look", "tap GainButton", "wait 1", "look", "tap DoGainPowerButton",
                "tap GainAcuButton", "tap gainPointButton", "wait 1", "look", "tap gainPointButton", "wait 1", "look");
            // Piece 0 is the output before the first look, so looks[1] to looks[4] are the four
            // snapshots; the last piece also holds the output of the commands after the final
            // look.
            string[] looks = back.Split("> look");
            Assert.Contains("AcupowerText \"100\"", looks[1]);
            Assert.Contains("|   GainButton [button]", looks[1]);
            // Collecting lifts power from 100 to 280 and switches the meditate button off, which
            // the next tap reports as not interactable.
            Assert.Contains("AcupowerText \"280\"", looks[2]);
            Assert.Contains("DoGainPowerButton [button, off]", looks[2]);
            Assert.Contains("? DoGainPowerButton is not interactable", looks[2]);
            // One open point of the first line adds 5%, and opening it spends 100 of the 280,
            // leaving 180.
            Assert.Contains("pointAtkText \"105%", looks[3]);
            Assert.Contains("AcupowerText \"180\"", looks[3]);
            // The next point needs 200 while only 180 is held, so it fails and the save keeps a
            // single open point at unlockIndex 0.
            Assert.Contains("needPowerText \"180/200\"", looks[4]);
            Assert.Contains("真气不足，无法打通经脉", looks[4]);
            Assert.DoesNotContain("Exception", started + back);
            var save = SavedPlayer.Read(run, "additionData.json");
            Assert.Equal(180.0, (double)save["acuPower"]);
            Assert.Equal("[{\"uid\":1,\"unlockIndex\":0}]", save["playerAcupoints"].ToJson());
            Assert.Equal(8, (int)save["gainAcuPowerCount"]);
            Assert.False((bool)save["inGainAcuPower"]);
        }
    }

    [Fact]
    public void TheGuideOfAFirstVisitMeditatesSpeedsUpCollectsAndOpensAPoint()
    {
        // An empty conditionGuideState makes this a first visit, so the acupoint guide runs; its
        // steps tap the objects whose names end in (Clone).
        using (var run = SavedPlayer.Start("maxPassedSceneLevel=12", "currentSceneLevel=12", "a.conditionGuideState=[]"))
        {
            string output = run.Play("look", "tap AcupointsButton(Clone)", "tap DoGainPowerButton(Clone)", "wait 1", "tap SkipButton(Clone)", "wait 1", "look",
                "tap GainButton(Clone)", "wait 5", "tap GainAcuButton(Clone)", "tap gainPointButton(Clone)", "wait 5", "tap BackButton(Clone)", "wait 1", "look");
            string[] looks = output.Split("> look");
            Assert.Contains("hintText \"经脉系统已开启\"", looks[1]);
            Assert.Contains("GainButton(Clone) [button]", looks[2]);
            // After the skip the guide's entry button is gone and the collect button is live, and
            // by the final look the guide screen has closed.
            Assert.DoesNotContain("AcupointsButton(Clone)", looks[2]);
            Assert.DoesNotContain("UI_OpenAcupointGuide", looks[3]);
            Assert.DoesNotContain("Exception", output);
            var save = SavedPlayer.Read(run, "additionData.json");
            // The finished guide is recorded once, and it leaves the same 180 power and single
            // open point as the manual route.
            Assert.Equal("[\"OpenAcupointGuide\"]", save["conditionGuideState"].ToJson());
            Assert.Equal(180.0, (double)save["acuPower"]);
            Assert.Equal("[{\"uid\":1,\"unlockIndex\":0}]", save["playerAcupoints"].ToJson());
        }
    }

    [Fact]
    public void OpenPointsOfAllLinesAddUpAndOnlyAFinishedLineGivesItsEffectWhichTheDoubleAttackKeeps()
    {
        using (var run = SavedPlayer.Start("maxPassedSceneLevel=35", "currentSceneLevel=35", "a.playerAcupoints=[{\"uid\":1,\"unlockIndex\":4},{\"uid\":2,\"unlockIndex\":0}]",
            "lastDoubleAttackTime=\"" + DateTime.Now.ToBinary() + "\""))
        {
            string output = run.Play("wait 1", "tap AcupointsButton", "tap GainAcuButton", "tap TotalButton", "look");
            Assert.Contains("MultiRateText \"X2.5\"", output);
            Assert.Contains("AcuNameText \"督脉\"", output);
            Assert.Contains("pointNameText \"腰俞\"", output);
            Assert.Contains("pointAtkText \"135%   <color=#ffcc33>+10%", output);
            Assert.Contains("双倍攻击效果加强为2.5倍", output.Split("TotalText")[1]);
            Assert.DoesNotContain("双倍收益", output.Split("TotalText")[1]);
        }
    }

    [Theory]
    [InlineData(1, 3, 0.2f, 2f, 2f)]
    [InlineData(1, 4, 0.25f, 2.5f, 2f)]
    [InlineData(2, 4, 0.5f, 2f, 2.5f)]
    [InlineData(2, -1, 0f, 2f, 2f)]
    public void ALineAddsTheBonusOfItsOpenPointsAndItsEffectOnceAllAreOpen(int uid, int unlockIndex, float atk, float atkMulti, float bonusMulti)
    {
        var line = new PlayerAcupoint(uid, unlockIndex);
        Assert.Equal(atk, line.GetAtkAddtion(), 3);
        Assert.Equal(atk, line.GetHpAddtion(), 3);
        Assert.Equal(atkMulti, line.GetAtkMulti());
        Assert.Equal(bonusMulti, line.GetBonusMulti());
        // No line changes duration or meditation gain at any index shown here.
        Assert.Equal(1f, line.GetAtkDurationMulti());
        Assert.Equal(0, line.GetGainAcuEnhance());
    }
}
