/*
 * Drives the blocking mode, a parry fight opened from the daily missions, through a returning
 * player's save. Fight builds the command list, and each test checks the snapshots, the coin
 * balance and the pass flag. The third test reaches parrying from the main screen during a boss
 * fight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class BlockingModeTests
{
    // Opened from the daily missions on a day 7 days after the mode opened: the second spawn of the list (EvilMonk, 4 skills, 9 rounds).
    static HostRun Player()
    {
        return DailyMissionTests.Returning(f => f.blockOpenDayOfYear = 340,
            DailyMissionTests.Level46, DailyMissionTests.Max46, DailyMissionTests.Strong, "dayOfYear=347");
    }

    static string[] Fight(int parryTaps)
    {
        // The look after opening the mode becomes looks[1] and the one after the fight looks[2].
        var cmds = new List<string> { "wait 3", "tap DailyMissionButton", "tap blcokingButton", "look", "tap battleButton" };
        // Each tap is followed by 0.2 s, so 100 taps press block for about 20 s before the 15 s
        // wait; Fight(0) never parries.
        cmds.AddRange(Enumerable.Repeat(new[] { "tap blockButton", "wait 0.2" }, parryTaps).SelectMany(c => c));
        cmds.AddRange(new[] { "wait 15", "look" });
        return cmds.ToArray();
    }

    [Fact]
    public void ParryingEveryAttackSurvivesTheRoundsAndTheWinPaysAHundredCoinsAndClosesTheModeForTheDay()
    {
        using (var run = Player())
        {
            var cmds = Fight(100).ToList();
            // The tap after the final look lands in looks[3], because the last piece of the split
            // holds all later output.
            cmds.AddRange(new[] { "tap getButton", "wait 1", "look", "tap blcokingButton" });
            string output = run.Play(cmds.ToArray());
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("加载刷怪 = Spawn_B2", output);
            Assert.Contains("连续格挡", output);
            var looks = output.Split("> look");
            Assert.Contains("battleButton [button]", looks[1]);
            Assert.Contains("| UI_BlockingWin(Clone)", looks[2]);
            Assert.DoesNotContain("UI_BlockingLose", output);
            Assert.Contains("| UI_DailyMission(Clone)", looks[3]);
            Assert.DoesNotContain("UI_BlockingMode", looks[3]);
            Assert.Contains("? blcokingButton is not interactable", looks[3]);
            // Coins go from 0 to 100 only on the win, and the pass flag in fixSaveDataPart1.json
            // is set only then.
            Assert.Equal("100", (string)SavedPlayer.Read(run, "playerData.json")["saveCoin"]);
            Assert.True((bool)SavedPlayer.Read(run, "fixSaveDataPart1.json")["passBlockingLevel"]);
        }
    }

    [Fact]
    public void AnUnparriedHitLosesAndTheModeStaysOpenUnpaid()
    {
        using (var run = Player())
        {
            var cmds = Fight(0).ToList();
            // The lose screen's back button returns to the daily missions, where the mode button
            // stays live.
            cmds.AddRange(new[] { "tap UI_BlockingLose(Clone)/backButton", "look" });
            string output = run.Play(cmds.ToArray());
            Assert.DoesNotContain("Exception", output);
            var looks = output.Split("> look");
            Assert.Contains("| UI_BlockingLose(Clone)", looks[2]);
            Assert.DoesNotContain("UI_BlockingWin", output);
            Assert.Contains("blcokingButton [button]", looks[3]);
            Assert.Equal("0", (string)SavedPlayer.Read(run, "playerData.json")["saveCoin"]);
            Assert.False((bool)SavedPlayer.Read(run, "fixSaveDataPart1.json")["passBlockingLevel"]);
        }
    }

    [Fact]
    public void InABossFightWithDoubleAttackTheMainScreenParryBlocksAHitAndItsGuidesShowOnce()
    {
        // Five "A,14" cards at level 45 have an hour-long double attack started now. The guides
        // listed as done leave the blocking guides as the only ones that can appear.
        using (var run = SavedPlayer.Start("currentSceneLevel=45", "maxPassedSceneLevel=45", "equipSkills=[\"A,14\",\"A,14\",\"A,14\",\"A,14\",\"A,14\"]",
            "lastDoubleAttackTime=\"" + DateTime.Now.ToBinary() + "\"", "cacheDoubleAttackDuration=3600",
            "a.conditionGuideState=[\"OpenEquipmentGuide\",\"OpenBlueprintGuide\",\"OpenAcupointGuide\",\"OpenChallengeGuide\",\"OpenSchoolGuide\",\"BossButtonGuide\"]"))
        {
            // The first tap hits the guide's cloned block button; the 60 taps that follow, 0.2 s
            // apart, cover 12 s of parrying.
            var cmds = new List<string> { "wait 3", "look", "tap BlockButton(Clone)" };
            cmds.AddRange(Enumerable.Repeat(new[] { "tap BlockButton", "wait 0.2" }, 60).SelectMany(c => c));
            string output = run.Play(cmds.ToArray());
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("| UI_BlockingGuide(Clone)", output.Split("> look")[1]);
            Assert.Contains("连续格挡", output);
            // Both blocking guides end up recorded in the save.
            string guides = SavedPlayer.Read(run, "additionData.json")["conditionGuideState"].ToJson();
            Assert.Contains("\"BlockingGuide\"", guides);
            Assert.Contains("BlockingSucceedGuide", guides);
        }
    }
}
