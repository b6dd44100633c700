/*
 * Plays boss levels from seeded saves. It covers a win with its chest, and a loss that blocks
 * progress until the level bar's boss button retries it. It also covers the revival offer above
 * level 25 and the defeat popup after every third loss. At appends the level keys after the given
 * loadout and keys.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class BossTests
{
    /// <summary>
    /// Five-slot loadouts: five "A,5" cards, three "A,3" cards with two empty slots, or a single
    /// "A,1".
    /// </summary>
    const string Strong = "equipSkills=[\"A,5\",\"A,5\",\"A,5\",\"A,5\",\"A,5\"]", Middling = "equipSkills=[\"A,3\",\"A,3\",\"A,3\",\"Null\",\"Null\"]",
        Weak = "equipSkills=[\"A,1\",\"Null\",\"Null\",\"Null\",\"Null\"]";

    static HostRun At(int level, params string[] keys)
    {
        return SavedPlayer.Start(keys.Concat(new[] { "currentSceneLevel=" + level, "maxPassedSceneLevel=" + level }).ToArray());
    }

    [Fact]
    public void AWonBossLevelOpensItsChestWhichPaysOnceWhenTakenAndLeadsToTheNextLevel()
    {
        using (var run = At(4, Strong))
        {
            // getButton is tapped twice so the save can show that the chest paid only once.
            string output = run.Play("wait 60", "look", "tap UI_Reward(Clone)/getButton", "tap UI_Reward(Clone)/getButton", "wait 3", "look");
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("当前关卡 = 5", output);
            string chest = output.Split("> look")[1];
            Assert.Contains("| UI_Reward(Clone)", chest);
            Assert.Contains("击败首领的奖励", chest);
            Assert.DoesNotContain("UI_Reward", output.Split("> look")[2]);
            Assert.Contains("当前关卡 = 6", output);

            var player = SavedPlayer.Read(run, "playerData.json");
            var groups = player["playerSkillGroups"];
            // One payment gives 10 coins, 1 buyMat, 10 equipMat and star materials 3, 3 and 2 in
            // the first three groups.
            Assert.Equal("10", (string)player["saveCoin"]);
            Assert.Equal(1, (int)player["buyMat"]);
            Assert.Equal(10, (int)SavedPlayer.Read(run, "additionData.json")["equipMat"]);
            Assert.Equal(new[] { 3, 3, 2 }, new[] { (int)groups[0]["skillStarMats"][1], (int)groups[1]["skillStarMats"][0], (int)groups[2]["skillStarMats"][0] });
            Assert.Equal(6, (int)player["currentSceneLevel"]);
        }
    }

    [Fact]
    public void ALostBossBlocksTheNextLevelUntilTheLevelBarButtonChallengesItAgain()
    {
        // The listed guides are marked done so that the boss-button guide can appear after the
        // loss.
        using (var run = At(10, Middling, "a.conditionGuideState=[\"OpenAcupointGuide\",\"OpenBlueprintGuide\",\"OpenEquipmentGuide\"]"))
        {
            string output = run.Play("wait 2", "look", "wait 58", "look");
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("effectText \"TestCharEffect\"", output.Split("> look")[1]);
            var levels = Regex.Matches(output, "当前关卡 = (\\d+)").Select(m => m.Groups[1].Value).ToArray();
            // The banner runs 10, 9, 9: the loss drops play to 9, and the next wave stays there
            // instead of climbing back.
            Assert.Equal(new[] { "10", "9", "9" }, levels.Take(3));
            Assert.Contains("BossButton [button]", output.Split("> look")[2]);
            var player = SavedPlayer.Read(run, "playerData.json");
            Assert.Equal(10, (int)player["failedBossLevel"]);
            Assert.Equal(9, (int)player["currentSceneLevel"]);
            Assert.Contains("BossButtonGuide", SavedPlayer.Read(run, "additionData.json")["conditionGuideState"].ToJson());

            // This second Play continues the same run; the boss button returns to 10 and resets
            // failedBossLevel to -1.
            output = run.Play("wait 2", "tap BossButton", "wait 15");
            Assert.Contains("当前关卡 = 10", output.Split("> tap BossButton")[1]);
            Assert.Equal(-1, (int)SavedPlayer.Read(run, "playerData.json")["failedBossLevel"]);
        }
    }

    /// <summary>
    /// Each row first taps or waits, then closes the popup with its back button or by waiting 10 s
    /// more; both rows end with failedBossLevel 30 and a lower current level.
    /// </summary>
    [Theory]
    [InlineData("tap rebornButton", "tap backButton")]
    [InlineData("wait 1", "wait 10")]
    public void ABossLossAbove25OffersARevivalWhoseAdRevivesNobodyAndWhoseCancelOrTimeoutEndsTheFightAsLost(string first, string last)
    {
        using (var run = At(30, Weak))
        {
            string output = run.Play("wait 15", first, "wait 3", "look", last, "wait 6", "look");
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("| UI_Reborn(Clone)", output.Split("> look")[1]);
            Assert.DoesNotContain("UI_Reborn", output.Split("> look")[2]);
            var player = SavedPlayer.Read(run, "playerData.json");
            Assert.Equal(30, (int)player["failedBossLevel"]);
            Assert.True((int)player["currentSceneLevel"] < 30);
        }
    }

    [Theory]
    [InlineData("btnBuySkill", "UI_Treasure")]
    [InlineData("PackEntry", "UI_Pack")]
    [InlineData("ChallengeEntry", "UI_ChallengeManager")]
    public void EveryThirdLossOpensTheDefeatPopupWhoseEntriesOpenTheirScreens(string entry, string screen)
    {
        using (var run = At(20, Weak))
        {
            // 40 rounds of wait, look and tap; the tap that follows the first look showing the
            // popup opens the screen seen in the next piece.
            string output = run.Play(Enumerable.Range(0, 40).SelectMany(i => new[] { "wait 1", "look", "tap " + entry }).ToArray());
            Assert.DoesNotContain("Exception", output);
            var looks = output.Split("> look");
            int open = Array.FindIndex(looks, l => l.Contains("| UI_DeathPop(Clone)"));
            // Joining pieces 0 through open counts the loss reports up to the popup, which must be
            // exactly 3.
            Assert.Equal(3, Regex.Matches(string.Concat(looks.Take(open + 1)), "\"isWin\":false").Count);
            foreach (string button in new[] { "btnDoubleAttack", "btnBuyLevel", "btnBuySkill", "AcupointsEntry", "PackEntry", "ChallengeEntry", "DeathButton" })
                Assert.Contains(button + " [button]", looks[open]);
            Assert.Contains("| " + screen + "(Clone)", looks[open + 1]);
            Assert.DoesNotContain("UI_DeathPop", looks[open + 1]);
        }
    }
}
