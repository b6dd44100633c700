/*
 * Drives the school screen end to end. Each test builds a returning player's saves through
 * SavedPlayer at a given level. It can also pass a hand-built schoolData, which goes in under the
 * a.schoolData key. Then it plays tap commands and reads additionData.json and playerData.json
 * back. School, Mission and Disciple build anonymous objects that System.Text.Json serializes as
 * they are, so their property names must match the save's field names exactly. Mission times are
 * DateTime.ToBinary strings of local now minus some minutes, which is how the tests make a mission
 * finished or still running.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

public class SchoolTests
{
    /// <summary>
    /// Every condition guide SavedPlayer marks done except OpenSchoolGuide, replacing its list so
    /// the school guide is still due; the first test checks it gets recorded.
    /// </summary>
    const string OtherGuidesDone = "a.conditionGuideState=[\"OpenEquipmentGuide\",\"OpenBlueprintGuide\",\"OpenAcupointGuide\",\"OpenChallengeGuide\",\"BossButtonGuide\","
        + "\"NewBossFailedGuide\",\"IncaseDoubleAtkGuide\",\"TrashCanGuide\",\"BlockingGuide\",\"BlockingSucceedGuide\"]";

    // Past the school's unlock level; schoolData null keeps the game's default school.
    static HostRun Player(int level, object schoolData)
    {
        // Current and highest passed level are set to the same value.
        var keys = new List<string> { "maxPassedSceneLevel=" + level, "currentSceneLevel=" + level, OtherGuidesDone };
        // Left out when null, so the host keeps the school it wrote on the first start.
        if (schoolData != null) keys.Add("a.schoolData=" + JsonSerializer.Serialize(schoolData));
        return SavedPlayer.Start(keys.ToArray());
    }

    static object School(int totalExp, object[] missions, params object[] disciples)
    {
        // cutdownBeginTime "0" and no refreshes used; discipleSavaData is spelled as the save
        // field is.
        return new { isFirstEnterSchool = false, totalExp, cutdownBeginTime = "0", dailyRefreshMissionCount = 0, eachMissionInfo = missions, discipleSavaData = disciples };
    }

    // Dispatched `minutesAgo` minutes ago with the given disciples; none: waiting to be dispatched.
    static object Mission(int missionIndex, double minutesAgo, params int[] discipleIndexList)
    {
        // Having disciples is what makes a mission dispatched; with none, the begin time is "0"
        // and missionState 0.
        bool isTask = discipleIndexList.Length > 0;
        // For example, Mission(0, 60, 0) is mission 0, begun an hour ago with disciple 0, state 1.
        return new { isTask, watchAdCount = 0, missionBeginTime = isTask ? DateTime.Now.AddMinutes(-minutesAgo).ToBinary().ToString() : "0", missionState = isTask ? 1 : 0, missionIndex, discipleIndexList };
    }

    /// <summary>
    /// In these tests state 0 is an unrecruited slot, 1 a free disciple and 2 one away on a
    /// mission, as the asserts after recruiting, dispatching and claiming show.
    /// </summary>
    static object Disciple(int level, int exp, int state) { return new { level, exp, state }; }

    /// <summary>
    /// Parses the file again on each call, so it reflects the latest Play.
    /// </summary>
    static JsonNode Saved(HostRun run) { return JsonNode.Parse(run.Save("additionData.json"))["schoolData"]; }

    /// <summary>
    /// saveCoin is stored as a JSON string, so it is compared as text.
    /// </summary>
    static string Coins(HostRun run) { return (string)JsonNode.Parse(run.Save("playerData.json"))["saveCoin"]; }

    [Fact]
    public void AtTheUnlockLevelMissionsAppearADiscipleIsDispatchedAndTheFinishedMissionIsClaimedIntoTheSaves()
    {
        using (var run = Player(25, null))
        {
            string first = run.Play("tap SchoolButton", "wait 1", "tap RefreshMission_btn", "wait 1", "tap Dispatch_btn#1", "wait 1",
                "tap UI_DiscipleItem_Free(Clone)", "wait 1", "tap dispatchButton", "wait 1", "tap ReduceTime_btn", "wait 2", "look");
            // Opening the school records OpenSchoolGuide, which OtherGuidesDone left undone.
            Assert.Contains("OpenSchoolGuide", run.Save("additionData.json"));
            Assert.Contains("后可刷新", first);
            Assert.Contains("State_txt \"任务中\"", first);
            var school = Saved(run);
            int missions = school["eachMissionInfo"].AsArray().Count;
            // At least two missions, so the claim later can be checked as leaving exactly one
            // fewer.
            Assert.True(missions >= 2);
            var mission = school["eachMissionInfo"][0];
            Assert.Equal("[0]", mission["discipleIndexList"].ToJsonString());
            Assert.True((bool)mission["isTask"]);
            Assert.Equal(0, (int)mission["watchAdCount"]);
            // The dispatched disciple 0 is now away.
            Assert.Equal(2, (int)school["discipleSavaData"][0]["state"]);

            // The player comes back once the mission's ten minutes are over.
            mission["missionBeginTime"] = DateTime.FromBinary(long.Parse((string)mission["missionBeginTime"])).AddMinutes(-11).ToBinary().ToString();
            // The begin time was moved back 11 minutes in the parsed school node only. The whole
            // file is parsed again and a deep clone is grafted in, because a JsonNode that already
            // has a parent cannot be attached to another.
            var save = JsonNode.Parse(run.Save("additionData.json"));
            save["schoolData"] = school.DeepClone();
            File.WriteAllText(Path.Combine(run.DataDir, "additionData.json"), save.ToJsonString());
            string second = run.Play("tap SchoolButton", "wait 1", "tap Get_btn", "wait 1", "tap confirm_btn", "wait 1");
            school = Saved(run);
            // Claiming removes the mission from the list, adds 20 to the school's experience and
            // 10 coins, and returns the disciple free with 10 experience.
            Assert.Equal(missions - 1, school["eachMissionInfo"].AsArray().Count);
            Assert.Equal(20, (int)school["totalExp"]);
            Assert.Equal("{\"level\":1,\"exp\":10,\"state\":1}", school["discipleSavaData"][0].ToJsonString());
            Assert.Equal("10", Coins(run));
            // Output of both runs together is checked, so an exception in either fails the test.
            Assert.DoesNotContain("Exception", first + second);
        }
    }

    [Fact]
    public void OnlyFreeDisciplesAreOfferedAndTooLittlePowerIsNotSent()
    {
        // Mission 2 needs 140 power; the free disciple has 120, the stronger one is away on a mission.
        using (var run = Player(26, School(0, new[] { Mission(2, 0) }, Disciple(1, 0, 1), Disciple(5, 0, 2), Disciple(1, 0, 0), Disciple(1, 0, 0))))
        {
            string output = run.Play("tap SchoolButton", "wait 1", "tap Dispatch_btn", "wait 1", "look", "tap UI_DiscipleItem_Free(Clone)", "wait 1", "tap dispatchButton", "wait 1");
            // Exactly one free disciple item is offered: neither the level 5 disciple away on a
            // mission nor the two unrecruited slots.
            Assert.Single(Regex.Matches(output, @"UI_DiscipleItem_Free\(Clone\) \[button\]"));
            var school = Saved(run);
            // The dispatch is refused, so the mission stays waiting and disciple 0 stays free.
            Assert.False((bool)school["eachMissionInfo"][0]["isTask"]);
            Assert.Equal(1, (int)school["discipleSavaData"][0]["state"]);
        }
    }

    [Fact]
    public void AFinishedMissionIsClaimedOnceAndARunningOneNotAtAll()
    {
        // Mission 0 began 60 minutes ago with disciple 0 and is finished; mission 1 began one
        // minute ago with disciple 1 and is still running.
        using (var run = Player(26, School(0, new[] { Mission(0, 60, 0), Mission(1, 1, 1) }, Disciple(1, 0, 2), Disciple(1, 0, 2), Disciple(1, 0, 0), Disciple(1, 0, 0))))
        {
            // Get and confirm are tapped twice; the second pair must pay nothing more.
            run.Play("tap SchoolButton", "wait 1", "tap Get_btn", "wait 1", "tap confirm_btn", "wait 1", "tap Get_btn", "wait 1", "tap confirm_btn", "wait 1");
            var school = Saved(run);
            // Coins 10 and experience 20 are one claim's worth, the same as in the first test.
            Assert.Equal("10", Coins(run));
            Assert.Equal(20, (int)school["totalExp"]);
            Assert.Single(school["eachMissionInfo"].AsArray());
            Assert.Equal(1, (int)school["eachMissionInfo"][0]["missionIndex"]);
            // Disciple 1 is still away, since its mission was not claimed.
            Assert.Equal(2, (int)school["discipleSavaData"][1]["state"]);
        }
    }

    [Fact]
    public void RecruitingSpendsTheFameAndUpgradingSpendsLevelTimesExperience()
    {
        // Fame 100 pays for the second disciple (100), then not for the third (300); the first, level 2 with 120 experience,
        // pays 2 x 50 for level 3, where his attack skill starts to count, and cannot pay the next 150.
        using (var run = Player(26, School(100, new object[0], Disciple(2, 120, 1), Disciple(1, 0, 0), Disciple(1, 0, 0), Disciple(1, 0, 0))))
        {
            // Two recruit taps and two upgrade taps, each of the second pair refused.
            string output = run.Play("tap SchoolButton", "wait 1", "tap Recruit_btn", "wait 1", "tap Recruit_btn", "wait 1", "tap Upgrade_btn", "wait 1", "tap Upgrade_btn", "wait 1");
            var school = Saved(run);
            // All 100 fame went on the second disciple, so the third, at 300, was refused.
            Assert.Equal(0, (int)school["totalExp"]);
            // 120 - 2 x 50 = 20 experience left at level 3, short of the 3 x 50 = 150 the next
            // level needs. The second disciple is recruited and free, and slots 3 and 4 remain
            // unrecruited.
            Assert.Equal("[{\"level\":3,\"exp\":20,\"state\":1},{\"level\":1,\"exp\":0,\"state\":1},{\"level\":1,\"exp\":0,\"state\":0},{\"level\":1,\"exp\":0,\"state\":0}]",
                school["discipleSavaData"].ToJsonString());
            Assert.Contains("School Add effect => AtkAddition = 0.05", output);
        }
    }
}
