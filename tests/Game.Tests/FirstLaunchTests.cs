/*
 * Plays a fresh install from the intro through guides 1 to 3 into normal battle, then starts again
 * on the same data. Intro taps the intro mask three times and waits for the main screen, and
 * BuyAndMergeToThree scripts one guide's buying and merging. The test checks that each guide
 * window appears in turn, then the saved guide state, card and level, and finally that the second
 * Play opens the main screen directly.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class FirstLaunchTests
{
    static readonly string[] Intro = { "tap MaskButton", "wait 2", "tap MaskButton", "wait 2", "tap MaskButton", "wait 10", "look" };

    // Guides 1 and 2: four cards bought with the guide's button, merged 1+1, 1+1, then 2+2, and the level-3 card dropped on the skill bar.
    static string[] BuyAndMergeToThree(string dropOn)
    {
        // Slot 0 merged onto 1 and slot 2 onto 3 give two level-2 cards in slots 1 and 3. Merging
        // 1 onto 3 then makes the level-3 card in slot 3.
        return new[] { "tap buyButton", "tap buyButton", "tap buyButton", "tap buyButton",
            "drag storageSkillGroup/0/SkillA11 storageSkillGroup/1/SkillA11", "wait 2",
            "drag storageSkillGroup/2/SkillA11 storageSkillGroup/3/SkillA11", "wait 2",
            "drag storageSkillGroup/1/SkillA11 storageSkillGroup/3/SkillA11", "wait 2",
            "drag storageSkillGroup/3/SkillA11 " + dropOn, "wait 40", "look" };
    }

    [Fact]
    public void IntroAndGuidesLeadToTheMainScreenWhoseBattleWinsLevelsAndASecondStartResumesThere()
    {
        using (var run = new HostRun())
        {
            // The second guide drops its level-3 card onto the equipped one, merging them into the
            // A,4 saved in equip slot 0. A last bought card fills equip slot 1 before sixty
            // seconds of battle.
            string first = run.Play(Intro.Concat(BuyAndMergeToThree("equipSkillGroup/0")).Concat(BuyAndMergeToThree("equipSkillGroup/0/SkillA11"))
                .Concat(new[] { "tap buyButton", "drag storageSkillGroup/0/SkillA11 equipSkillGroup/1", "wait 60", "look" }).ToArray());
            Assert.DoesNotContain("Exception", first);
            string[] looks = first.Split("> look");
            Assert.Contains("| UI_Guide1(Clone)", looks[1]);
            Assert.Contains("| UI_Guide2(Clone)", looks[2]);
            Assert.Contains("| UI_Guide3(Clone)", looks[3]);
            Assert.DoesNotContain("UI_Guide", looks[4]);
            Assert.Contains("equipSkillGroup/1/SkillA11 [drag]", looks[4]);
            // The level text must read level 4 or higher after the battle wait.
            Assert.True(int.Parse(Regex.Match(looks[4], "sceenLevelText \"第(\\d+)关\"").Groups[1].Value) >= 4);

            var save = SavedPlayer.Read(run, "playerData.json");
            Assert.Equal(1, (int)save["opLoaded"]);
            Assert.Equal((int)GuideManager.GuideState.Guide3, (int)save["curGuideState"]);
            Assert.Equal("A,4", (string)save["equipSkills"][0]);
            Assert.True((int)save["maxPassedSceneLevel"] >= 4);

            // A second Play on the same run starts from the saved data with opLoaded 1, so neither
            // the intro nor a guide shows.
            string second = run.Play("wait 1", "look");
            Assert.DoesNotContain("UI_OP", second);
            Assert.DoesNotContain("UI_Guide", second);
            Assert.Contains("| UI_Main(Clone)", second);
        }
    }
}
