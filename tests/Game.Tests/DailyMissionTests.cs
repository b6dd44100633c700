/*
 * Tests daily missions and activity tier rewards using a mission file prepared before any play.
 * Returning starts a run from save keys and then writes a default fixSaveDataPart1, edited by the
 * caller, into the run's data folder. Play then starts from that mission state, and the tests read
 * the same file back along with playerData.json and additionData.json.
 */
using System;
using System.IO;
using LitJson;
using Xunit;

public class DailyMissionTests
{
    // A returning player with today's missions; no time server answers (HostRun), so no new day starts.
    public static HostRun Returning(Action<GameManager.FixSaveDataPart1> today, params string[] keys)
    {
        var run = SavedPlayer.Start(keys);
        // The edit starts from the default instance, and the file is named from that instance's
        // GetFileName.
        var fix = new GameManager.FixSaveDataPart1().GetDefault<GameManager.FixSaveDataPart1>();
        today(fix);
        File.WriteAllText(Path.Combine(run.DataDir, fix.GetFileName), JsonMapper.ToJson(fix));
        return run;
    }

    public const string Level46 = "currentSceneLevel=46";
    public const string Max46 = "maxPassedSceneLevel=46";
    /// <summary>
    /// Five A,30 cards on the skill bar, so levels are won during the waits: the second test sees
    /// level 48 from a start at 46.
    /// </summary>
    public const string Strong = "equipSkills=[\"A,30\",\"A,30\",\"A,30\",\"A,30\",\"A,30\"]";

    [Fact]
    public void PassingTheTenthLevelCompletesItsMissionWhoseClaimAndATierArePaidOnceAndTheTogglesAreSaved()
    {
        // Mission 0 is one level short of its count of ten. Mission 2 is already complete at state
        // 1, so both can be claimed.
        using (var run = Returning(f => { f.dailyMissionDatas[0].completeCounter = 9; f.dailyMissionDatas[2].completeCounter = 1; f.dailyMissionDatas[2].state = 1; },
            Level46, Max46, Strong, "dayOfYear=347"))
        {
            string output = run.Play("wait 30", "tap DailyMissionButton", "look", "tap GetButton#1", "wait 2", "tap GetButton#1", "wait 2",
                "tap Reward40", "look", "tap Reward20", "tap Reward20", "wait 2", "tap Reward20", "tap SoundSwitch", "tap BgmSwitch", "look");
            Assert.DoesNotContain("Exception", output);
            string screen = output.Split("> look")[1];
            Assert.Contains("通过10关 (10/10)", screen);
            Assert.Contains("领取", screen);
            Assert.DoesNotContain("BlockButton", screen);
            Assert.Contains("活跃度不够", output.Split("> look")[2]);
            // Reward20 is tapped three times. The first tap pays 20 coins, and each later tap logs
            // the refusal, so the split gives three parts, or two refusals.
            Assert.Equal(2, output.Split("? Reward20 is not interactable").Length - 1);
            Assert.Contains("coinNumText \"20\"", output.Split("> look")[3]);

            var fix = SavedPlayer.Read(run, "fixSaveDataPart1.json");
            Assert.Equal(2, (int)fix["dailyMissionDatas"][0]["state"]);
            Assert.Equal(2, (int)fix["dailyMissionDatas"][2]["state"]);
            Assert.Equal(20, (int)fix["dailyActiveCount"]);
            // The paid tier is saved by its index in the reward list, and the claimed missions
            // move to state 2, adding up to 20 activity.
            Assert.Equal("[0]", fix["dailyActiveReward"].ToJson());
            Assert.True((bool)fix["SoundMute"]);
            Assert.True((bool)fix["BgmMute"]);
            Assert.Equal("20", (string)SavedPlayer.Read(run, "playerData.json")["saveCoin"]);
        }
    }

    [Fact]
    public void CountingStopsAtTheMissionCountAndATierPaysItsTableRewardOnlyFromTwentyActivityAPiece()
    {
        // Starts at 30 activity, below the 40 tier. Mission 0 is again one level away from its
        // count.
        using (var run = Returning(f => { f.dailyMissionDatas[0].completeCounter = 9; f.dailyActiveCount = 30; },
            Level46, Max46, Strong, "dayOfYear=347"))
        {
            string output = run.Play("wait 30", "tap DailyMissionButton", "tap Reward40", "look", "tap GetButton#1", "wait 2",
                "tap Reward40", "wait 2", "tap Reward40", "tap Reward60", "look");
            Assert.DoesNotContain("Exception", output);
            // Two levels are passed, from 46 to 48, but the counter stops at 10 instead of 11.
            Assert.Contains("当前关卡 = 48", output);
            var looks = output.Split("> look");
            Assert.Contains("通过10关 (10/10)", looks[1]);
            Assert.Contains("活跃度不够", looks[1]);
            Assert.Contains("? Reward40 is not interactable", looks[1]);
            // Claiming mission 0 adds 10 activity, so 30 becomes 40. The 40 tier then pays 25 iron
            // and records its index 1, while the 60 tier is still refused.
            Assert.Contains("ironNumText \"25\"", looks[2]);
            Assert.Contains("活跃度不够", looks[2]);

            var fix = SavedPlayer.Read(run, "fixSaveDataPart1.json");
            Assert.Equal(10, (int)fix["dailyMissionDatas"][0]["completeCounter"]);
            Assert.Equal(40, (int)fix["dailyActiveCount"]);
            Assert.Equal("[1]", fix["dailyActiveReward"].ToJson());
            Assert.Equal(25, (int)SavedPlayer.Read(run, "additionData.json")["equipMat"]);
        }
    }
}
