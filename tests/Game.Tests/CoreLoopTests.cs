/*
 * Plays the main screen as a returning player: buying and merging skill cards, equipping and
 * selling them, raising the comprehension level, and waiting out three timed chests. Each test
 * starts a run from save keys and splits the Play output on "> look", so index 0 is everything
 * before the first look. It then asserts on screen text and log lines and reads playerData.json
 * through SavedPlayer.Read. The ad checks look for the logged placement name and an unchanged
 * save.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The main screen's core loop as a returning player plays it. Ad-gated rewards stop at the genuine-copy check and pay nothing.
public class CoreLoopTests
{
    /// <summary>
    /// Reads the number from the combat power text. double.Parse throws when the text is missing,
    /// because the group value is then empty.
    /// </summary>
    static double Power(string look)
    {
        return double.Parse(Regex.Match(look, "statusText \"战斗力：(\\d+)\"").Groups[1].Value);
    }

    [Fact]
    public void BuyMergeEquipAndSellThenAutoMergeIsAskedOfAnAdAndPaysNothing()
    {
        using (var run = SavedPlayer.Start("currentSceneLevel=16", "maxPassedSceneLevel=16", StorageGridTests.GroupsAB, "saveMoney=\"100000\"",
            "equipSkills=[\"A,5\",\"Null\",\"Null\",\"Null\"]", "playerSkills=[\"A,2\",\"A,2\",\"Null\",\"A,1\",\"A,1\",\"Null\",\"Null\",\"Null\",\"Null\",\"Null\"]"))
        {
            // The storage starts with two A,2 cards in slots 0 and 1. Merging them gives an A,3
            // card in slot 1, which is then dropped into equip slot 1, and the bought card lands
            // in slot 2. Both TrashCan drags are tried because the bought card may be of group A
            // or B.
            string output = run.Play("wait 1", "look", "tap BuySkillButton",
                "drag storageSkillGroup/0/SkillA11 storageSkillGroup/1/SkillA11", "wait 2",
                "drag storageSkillGroup/1/SkillA11 equipSkillGroup/1", "wait 1", "look",
                "drag storageSkillGroup/2/SkillA11 TrashCan", "drag storageSkillGroup/2/SkillB11 TrashCan",
                "tap AutoMergeButton", "wait 5", "look");
            Assert.DoesNotContain("Exception", output);
            string[] looks = output.Split("> look");
            // looks[1] is before the merge, looks[2] after equipping and looks[3] after the
            // auto-merge tap.
            Assert.Matches("storageSkillGroup/2/Skill[AB]11 \\[drag\\]", looks[2]);
            Assert.True(Power(looks[2]) > Power(looks[1]));
            Assert.Contains("回收金钱 = 5", output);
            Assert.Contains("position=AutoMerge", output);
            Assert.Contains("AutoMergeText \"00:00\"", looks[3]);

            var save = SavedPlayer.Read(run, "playerData.json");
            // Equip slot 1 holds the merged A,3. Storage slots 0 to 2 are empty again, and the two
            // A,1 cards in slots 3 and 4 are untouched.
            Assert.Equal("A,3", (string)save["equipSkills"][1]);
            Assert.Equal(new[] { "Null", "Null", "Null", "A,1", "A,1" }, save["playerSkills"].Cast<LitJson.JsonData>().Take(5).Select(c => (string)c));
            // The auto-merge timer is still unsaved ("0"), so the ad request did not start it.
            Assert.Equal("0", (string)save["lastAutoMergeTime"]);
        }
    }

    [Fact]
    public void TheComprehensionLevelRisesWhenItsMaterialSufficesRaisingLowerCardsAndThenSaysItIsShort()
    {
        using (var run = SavedPlayer.Start("currentSceneLevel=16", "maxPassedSceneLevel=16", "buyMat=1",
            "equipSkills=[\"A,1\",\"Null\",\"Null\",\"Null\"]", "playerSkills=[\"A,1\",\"A,3\",\"Null\",\"Null\",\"Null\",\"Null\",\"Null\",\"Null\",\"Null\",\"Null\"]"))
        {
            // With buyMat 1 the material shows 1/1. After the level-up it is spent: level 2 needs
            // 0/2, and the shortage text appears.
            string[] looks = run.Play("tap SkillButton", "tap buttonBuyLevel", "look", "tap buttonBuyLevelUp", "wait 2", "look").Split("> look");
            Assert.Contains("MatText2 \"1/1\"", looks[1]);
            Assert.Contains("LvText \"2\"\n|   MatText \"0/2\"\n|   MatText2 \"材料不足\"", looks[2]);
            Assert.Contains("buyLevelText \"内力：2级\"", looks[2]);

            var save = SavedPlayer.Read(run, "playerData.json");
            Assert.Equal(2, (int)save["buyLevel"]);
            Assert.Equal(0, (int)save["buyMat"]);
            // The level-up raises the A,1 cards in the equip slot and storage slot 0 to A,2, while
            // the A,3 card stays as it was.
            Assert.Equal("A,2", (string)save["equipSkills"][0]);
            Assert.Equal(new[] { "A,2", "A,3" }, save["playerSkills"].Cast<LitJson.JsonData>().Take(2).Select(c => (string)c));
        }
    }

    [Fact]
    public void TheRandomMoneyChestAppearsOnItsTimerAndItsAdPaysNothing()
    {
        // No card on the skill bar: no fight, no kill money.
        using (var run = SavedPlayer.Start("currentSceneLevel=16", "maxPassedSceneLevel=16", StorageGridTests.GroupsAB, "saveMoney=\"1000\"",
            "equipSkills=[\"Null\",\"Null\",\"Null\",\"Null\"]"))
        {
            // Waits 55 seconds, then runs 26 rounds of five seconds each, tapping the chest and
            // its get button every round: 185 seconds in all, during which the chest must show at
            // least once.
            string output = run.Play(new[] { "wait 55" }.Concat(Enumerable.Repeat(new[] { "wait 5", "tap RandomMoneyButton", "tap getButton" }, 26).SelectMany(c => c)).ToArray());
            Assert.Contains("[ThinkingAnalytics] Track medicine_appear", output);
            Assert.Contains("position=random_money", output);
            Assert.Equal("1000", (string)SavedPlayer.Read(run, "playerData.json")["saveMoney"]);
        }
    }

    [Fact]
    public void TheRandomLevelUpChestAppearsOverTheSkillBarAndItsAdPaysNothing()
    {
        using (var run = SavedPlayer.Start("currentSceneLevel=2", "maxPassedSceneLevel=21", StorageGridTests.GroupsAB,
            "equipSkills=[\"A,6\",\"Null\",\"Null\",\"Null\",\"Null\"]"))
        {
            // Forty rounds of ten seconds give the chest 400 seconds to appear over the skill bar.
            // Afterwards the equipped A,6 card is still A,6.
            string output = run.Play(Enumerable.Repeat(new[] { "wait 10", "tap LvBoxButon", "tap getButton" }, 40).SelectMany(c => c).ToArray());
            Assert.Contains("[ThinkingAnalytics] Track randomlvup_appear", output);
            Assert.Contains("position=random_lvup", output);
            Assert.Equal("A,6", (string)SavedPlayer.Read(run, "playerData.json")["equipSkills"][0]);
        }
    }

    [Fact]
    public void TheInsightChestAppearsAfterFortyMergesOnceItsCooldownIsOverAndItsAdPaysNothing()
    {
        // Past level 25 a bought card is of group A or B: each round buys two, merges them when they match and sells what is left.
        using (var run = SavedPlayer.Start("currentSceneLevel=26", "maxPassedSceneLevel=26", StorageGridTests.GroupsAB, "saveMoney=\"1000000\"",
            "equipSkills=[\"Null\",\"Null\",\"Null\",\"Null\",\"Null\"]", "playerSkills=[\"Null\",\"Null\",\"Null\",\"Null\",\"Null\",\"Null\",\"Null\",\"Null\",\"A,1\",\"A,1\"]"))
        {
            // One round: two buys, a merge attempt for each group from slot 0 onto slot 1, then a
            // trash drag for every group in slots 0 and 1. Only the drags that name cards actually
            // present can act.
            var round = new[] { "tap BuySkillButton", "tap BuySkillButton" }
                .Concat("AB".Select(g => $"drag storageSkillGroup/0/Skill{g}11 storageSkillGroup/1/Skill{g}11"))
                .Concat(from s in "01" from g in "AB" select $"drag storageSkillGroup/{s}/Skill{g}11 TrashCan");
            // After 140 rounds supply the merges, the two A,1 cards in slots 8 and 9 are equipped
            // and merged into A,2. That merge opens the chest window showing 2 and 3, and its ad
            // get button is then tapped.
            string output = run.Play(Enumerable.Repeat(round, 140).SelectMany(c => c).Concat(new[] {
                "drag storageSkillGroup/8/SkillA11 equipSkillGroup/0", "drag storageSkillGroup/9/SkillA11 equipSkillGroup/0/SkillA11",
                "wait 1", "look", "tap getButton", "wait 1", "tap backButton", "wait 1", "look" }).ToArray());
            Assert.Contains("[ThinkingAnalytics] Track insight_appear", output);
            string[] looks = output.Split("> look");
            Assert.Matches("\\| UI_NewSkillLvUp\\(Clone\\)\\n(.*\\n)*\\|   Text \"2\"\\n(.*\\n)*\\|   Text \"3\"", looks[1]);
            Assert.Contains("position=random_lvup", output);
            Assert.DoesNotContain("UI_NewSkillLvUp", looks[2]);
            // The window is gone after backButton, and the card stays A,2, so the level 3 offered
            // by the chest is never applied.
            Assert.Equal("A,2", (string)SavedPlayer.Read(run, "playerData.json")["equipSkills"][0]);
        }
    }
}
