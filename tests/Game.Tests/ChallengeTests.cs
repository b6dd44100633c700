/*
 * Drives challenge mode through scripted runs of one saved player and checks both the screens and
 * the files written back. Returning builds the save keys and starts the run, and Play feeds it
 * tap, drag, wait and look steps. HostRun.Looks turns the output into one snapshot per look, and
 * Screen cuts a single window out of a snapshot. After play, each test reads additionData.json or
 * playerData.json to confirm the rewards, the challenge progress and the swap state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

public class ChallengeTests
{
    /// <summary>
    /// Guide names written as finished when guideSeen is false. OpenChallengeGuide is not among
    /// them, so the challenge guide can still fire and later gets appended to this list.
    /// </summary>
    const string Done = "\"OpenEquipmentGuide\",\"OpenBlueprintGuide\",\"OpenAcupointGuide\",\"OpenSchoolGuide\",\"BossButtonGuide\",\"TrashCanGuide\",\"IncaseDoubleAtkGuide\"";

    // A returning player at a level past the challenge unlock, all twelve skills at one star, with this challenge progress.
    static HostRun Returning(int level, string results, bool guideSeen = true)
    {
        // Template for one skill group; % is replaced with the group types 0, 1 and 2 below, so
        // the save holds three groups of four one-star skills.
        string group = "{\"groupType\":%,\"groupIndex\":0,\"skillStarLevel\":[1,1,1,1],\"skillStarMats\":[0,0,0,0]}";
        // The level fills both the current and the best passed level. The results text goes
        // between the brackets as is, so "" saves an empty list and "4,0" saves [4,0].
        var keys = new List<string> { "currentSceneLevel=" + level, "maxPassedSceneLevel=" + level, "buyLevel=10", "saveMoney=\"100000\"",
            "equipSkills=[\"A,10\",\"A,9\",\"Null\",\"Null\",\"Null\"]",
            "playerSkillGroups=[" + string.Join(",", new[] { "0", "1", "2" }.Select(t => group.Replace("%", t))) + "]", "a.challengeResult=[" + results + "]" };
        // Only added when guideSeen is false; otherwise the save keeps whatever guide state it
        // starts with.
        if (!guideSeen) keys.Add("a.conditionGuideState=[" + Done + "]");
        return SavedPlayer.Start(keys.ToArray());
    }

    static string Screen(string look, string name)
    {
        // Screen windows are listed as top-level lines "| Name(Clone)". A missing window returns
        // "", so tests check that windows are closed by comparing concatenated Screen results with
        // "".
        int at = look.IndexOf("| " + name + "(Clone)");
        // Cuts from the window line up to the next top-level "| UI_" line, so the text of the
        // windows after it is left out.
        return at < 0 ? "" : look.Substring(at).Split("\n| UI_")[0];
    }

    [Fact]
    public void AStageFoughtWithDraggedSkillsIsWonPaidAndCountedAndAStrongerOneIsLostWithoutEither()
    {
        using (var run = Returning(25, ""))
        {
            // Stage1 is tapped first only to show its tip, which the first look captures before
            // CloseButton. The fight then starts with two skills dragged into the first two equip
            // slots.
            string output = run.Play("wait 3", "tap ChallengeButton", "wait 1", "tap Stage1", "look", "tap CloseButton", "tap challengeButton", "wait 1",
                "drag SkillA11 UI_ChallengeMode(Clone)/equipSkillGroup/0", "drag SkillB11 UI_ChallengeMode(Clone)/equipSkillGroup/1", "look",
                "tap BtnBattle", "wait 60", "look", "tap UI_ChallengeWin(Clone)/getButton", "wait 2", "look");
            Assert.DoesNotContain("Exception", output);
            var looks = HostRun.Looks(output);
            Assert.Contains("Text \"小心敌人的连击\"\n|   CloseButton [button]", looks[0]);
            // Drops the stage tip snapshot so that index 0 is the mode screen, index 1 the win
            // window and index 2 the screen after collecting.
            looks = looks.Skip(1).ToArray();
            string mode = Screen(looks[0], "UI_ChallengeMode");
            Assert.Contains("equipSkillGroup/0/SkillA11 [drag]", mode);
            Assert.Contains("equipSkillGroup/1/SkillB11 [drag]", mode);
            // Counts the storage slot entries: text with ten occurrences of the marker splits into
            // eleven parts, hence the minus one.
            Assert.Equal(10, mode.Split("storageSkillGroup/").Length - 1);
            Assert.Contains("IronNum \"10\"\n|   PrintNum \"1\"", Screen(looks[1], "UI_ChallengeWin"));
            Assert.Contains("ChallengeName \"少林寺\"", Screen(looks[2], "UI_ChallengeManager"));
            Assert.DoesNotContain("CloseButton", looks[2]);
            Assert.Equal("", Screen(looks[2], "UI_ChallengeMode") + Screen(looks[2], "UI_ChallengeWin"));
            string save = run.Save("additionData.json");
            Assert.Contains("\"blueprints\":[\"Weapon,White,1\"]", save);
            // This run ends with equipMat at 15, while the lost fight below leaves it at 5; the
            // difference matches the 10 iron shown in the win window.
            Assert.Contains("\"equipMat\":15,", save);
            // Progress moves from an empty list to [1,0] after one stage is won; the loss below
            // keeps [4,0] unchanged.
            Assert.Contains("\"challengeResult\":[1,0]", save);
        }
        using (var run = Returning(25, "4,0"))
        {
            string output = run.Play("wait 3", "tap ChallengeButton", "wait 1", "tap challengeButton", "wait 1",
                "drag SkillA11 UI_ChallengeMode(Clone)/equipSkillGroup/0", "tap BtnBattle", "wait 90", "look", "tap UI_ChallengeLose(Clone)/BackButton", "wait 1", "look");
            var looks = HostRun.Looks(output);
            Assert.Contains("Title \"挑战失败\"", Screen(looks[0], "UI_ChallengeLose"));
            Assert.Equal("", Screen(looks[1], "UI_ChallengeLose") + Screen(looks[1], "UI_ChallengeMode"));
            Assert.Contains("| UI_ChallengeManager(Clone)", looks[1]);
            string save = run.Save("additionData.json");
            Assert.Contains("\"equipMat\":5,", save);
            Assert.Contains("\"challengeResult\":[4,0]", save);
        }
    }

    [Fact]
    public void AClearedMapFightsNoStageItsBoxPaysItsAwardThenASwapStartedAndCollectedAfterItsHoursPaysIronButTheAdDoubleIsRefused()
    {
        // Progress 5,0 means every stage of the first map is won, so tapping challengeButton opens
        // no mode screen and the Box can be tapped instead.
        using (var run = Returning(25, "5,0"))
        {
            string output = run.Play("wait 3", "tap ChallengeButton", "wait 1", "tap challengeButton", "wait 1", "tap Box", "look",
                "tap UI_Reward(Clone)/getButton", "wait 2", "tap Time4h", "tap SwapButton", "look");
            Assert.DoesNotContain("Exception", output);
            var looks = HostRun.Looks(output);
            Assert.Equal("", Screen(looks[0], "UI_ChallengeMode"));
            Assert.Contains("descText \"元宝、铁块和精良图纸\"\n|   Num \"x50\"\n|   Num \"x30\"\n|   Num \"x1\"", Screen(looks[0], "UI_Reward"));
            Assert.Contains("swapRestTimeText \"04:00:00\"", looks[1]);
            string save = run.Save("additionData.json");
            // Opening the box moves the first result from 5 to 6. The box also pays 30 iron (5 to
            // 35), 50 coins and one superior armor blueprint, matching the x50, x30 and x1 on the
            // reward window.
            Assert.Contains("\"challengeResult\":[6,0]", save);
            Assert.Contains("\"blueprints\":[\"Armor,Superior,1\"]", save);
            Assert.Contains("\"equipMat\":35,", save);
            // Choosing Time4h stores duration 1 and shows a rest time of four hours.
            Assert.Contains("\"inChallengeSwap\":true,\"challengeSwapDuration\":1,", save);
            Assert.Contains("\"saveCoin\":\"50\"", run.Save("playerData.json"));

            int at = save.IndexOf("\"challengeSwapTime\":\"");
            // Takes the span from the key through the stored time up to its closing quote, so the
            // Replace below swaps exactly that value.
            string began = save.Substring(at, save.IndexOf("\",", at) - at);
            // Moves the swap start five hours into the past as a DateTime.ToBinary value, so the
            // four-hour swap is already over when the next Play reads the file.
            File.WriteAllText(Path.Combine(run.DataDir, "additionData.json"), save.Replace(began, "\"challengeSwapTime\":\"" + DateTime.Now.AddHours(-5).ToBinary()));
            output = run.Play("wait 3", "tap ChallengeButton", "wait 1", "tap GetButton", "tap doubleButton", "wait 1",
                "look", "tap SwapPop/getButton", "wait 1", "look");
            Assert.DoesNotContain("Exception", output);
            looks = HostRun.Looks(output);
            // After doubleButton is tapped, the button is still there and no result window opens.
            // The ad double is refused, and only SwapPop/getButton pays.
            Assert.Contains("doubleButton [button]", looks[0]);
            Assert.Equal("", Screen(looks[0], "UI_SwapResult"));
            Assert.Contains("IronNum \"40\"", Screen(looks[1], "UI_SwapResult"));
            save = run.Save("additionData.json");
            // The collected swap pays 40 iron: 35 plus 40 gives 75. The swap flag is then cleared.
            Assert.Contains("\"equipMat\":75,", save);
            Assert.Contains("\"inChallengeSwap\":false,", save);
        }
    }

    [Fact]
    public void TheGuideShowsOnceTheChallengeIsOpenAndEndsWhenTheFirstSkillIsEquipped()
    {
        using (var run = Returning(25, "", false))
        {
            // Names with (Clone) pick the copies the guide places over the real buttons.
            string output = run.Play("wait 3", "look", "tap ChallengeButton(Clone)", "wait 3", "tap challengeButton(Clone)", "wait 3",
                "tap SkillA11(Clone)", "wait 1", "look", "drag SkillA11 UI_ChallengeMode(Clone)/equipSkillGroup/0", "wait 1", "look");
            Assert.DoesNotContain("Exception", output);
            var looks = HostRun.Looks(output);
            Assert.Contains("hintText \"挑战模式已开启\"", Screen(looks[0], "UI_OpenChallengeGuide"));
            Assert.Contains("skillName \"长拳\"", Screen(looks[1], "UI_ChallengeMode"));
            Assert.Contains("hintText \"战斗前你可以配置武功", Screen(looks[1], "UI_OpenChallengeGuide"));
            // Once the first skill is dragged onto the skill bar, the guide window is gone, and
            // its name is saved as the last guide state.
            Assert.DoesNotContain("UI_OpenChallengeGuide", looks[2]);
            Assert.Contains(",\"OpenChallengeGuide\"]", run.Save("additionData.json"));
        }
    }

    [Fact]
    public void EachMapCountsItsOwnStagesAndTheNextMapIsChosenOnceTheFormerIsClearedAndItsLevelReached()
    {
        // Each case gives a level, the saved results, the map the manager should name, and the
        // stage index expected to be marked, where -1 means none. At level 25 a cleared first map
        // stays current, while at 45 the next map is chosen and its stage comes from the second
        // result. An uncleared first map at 45 is still the one shown.
        foreach (var (level, results, map, stage) in new[] { (25, "6,0", "少林寺", -1), (45, "6,0", "武当山", 0), (45, "6,2", "武当山", 2), (45, "3,0", "少林寺", 3) })
            using (var run = Returning(level, results))
            {
                string manager = Screen(HostRun.Looks(run.Play("wait 3", "tap ChallengeButton", "wait 1", "look"))[0], "UI_ChallengeManager");
                Assert.Contains("ChallengeName \"" + map + "\"", manager);
                for (int i = 1; i <= 5; i++)
                    Assert.Equal(i - 1 == stage, manager.Contains("Stage" + i + " [button]\n|   Num \"" + i + "\"\n|   PointTips"));
            }
    }
}
