/*
 * Checks the skill book two ways. It plays the host with saves that hold hand-built skill groups,
 * and it calls SkillGroup objects directly. Group writes one playerSkillGroups entry whose star
 * levels and materials are four-entry lists, one per skill of the group. The host tests read the
 * UI in order through looks and then match the saved JSON. The direct tests pin star costs against
 * the data rows and the rule for switching a group's active skill.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class SkillBookTests
{
    static string Group(int type, string stars, string mats)
    {
        // groupIndex 0 makes the first skill the group's active one.
        return "{\"groupType\":" + type + ",\"groupIndex\":0,\"skillStarLevel\":[" + stars + "],\"skillStarMats\":[" + mats + "]}";
    }

    // A returning player's save at a level, past the guides.
    static HostRun Returning(int level, string cards, string groups)
    {
        // The highest passed level is one below the current one.
        return SavedPlayer.Start("currentSceneLevel=" + level, "maxPassedSceneLevel=" + (level - 1), "saveMoney=\"500\"",
            "equipSkills=[" + cards + "]", "playerSkillGroups=[" + groups + "]");
    }

    [Fact]
    public void AStarUpgradeRaisesTheAttackUntilMaterialsRunShortAndActivatingAnotherSkillChangesTheMainCards()
    {
        // In group 0, skill 0 has 2 stars and 12 materials, and skill 2 is locked with 3. Group 1
        // has one skill at 1 star, and group 2 is all locked.
        using (var run = Returning(13, "\"A,3\",\"B,2\"", Group(0, "2,1,0,0", "12,0,3,0") + "," + Group(1, "1,0,0,0", "0,0,0,0") + "," + Group(2, "0,0,0,0", "0,0,0,0")))
        {
            string output = run.Play("wait 2", "tap SkillButton", "look", "tap AlayoutGroup/OpSkill1/skillButton", "tap levelUpButton", "look",
                "tap UI_NewSkillUp(Clone)/backButton", "look", "tap UI_SkillDetail(Clone)/backButton", "tap AlayoutGroup/OpSkill2/skillButton",
                "tap activeSkillButton", "tap UI_Skills(Clone)/backButton", "wait 1", "look");
            Assert.DoesNotContain("Exception", output);
            var looks = HostRun.Looks(output);
            // 12 of the 10 needed, so one star upgrade is affordable; locked skills show an off
            // button.
            Assert.Contains("nameImage \"长拳\"\n|   skillTypeName \"长拳\"\n|   startLvtext \"2\"\n|   matText \"12/10\"", looks[0]);
            Assert.Contains("skillButton [button, off]\n|   nameImage \"伏虎拳\"", looks[0]);
            // Twelve skills in all: three groups of four.
            Assert.Equal(12, looks[0].Split("nameImage").Length - 1);

            // The upgrade reaches star 3 with attack 29 and shows the new-star popup.
            Assert.Contains("starText \"3\"", looks[1]);
            Assert.Contains("attackText \"攻击：29\"", looks[1]);
            Assert.Contains("| UI_NewSkillUp(Clone)", looks[1]);

            // 12 - 10 leaves 2 materials, short of the next star, so the button is off and no
            // popup shows.
            Assert.Contains("levelUpButton [button, off]", looks[2]);
            Assert.Contains("matText_2 \"材料不足\"", looks[2]);
            Assert.DoesNotContain("UI_NewSkillUp", looks[2]);

            // Activating group 0's second skill changes the main screen's card name.
            Assert.Contains("NameText \"罗汉拳\"", looks[3]);
            Assert.DoesNotContain("NameText \"长拳\"", looks[3]);
            Assert.DoesNotContain("UI_Skills", looks[3]);
            // The skillMaxLevel list is matched loosely; star 3, 2 materials left and groupIndex 1
            // are exact.
            Assert.Matches("\"skillStarLevel\":\\[3,1,0,0\\],\"skillStarMats\":\\[2,0,3,0\\],\"skillMaxLevel\":\\[[0-9,]*\\],\"groupIndex\":1,\"groupType\":0", run.Save("playerData.json"));
        }
    }

    [Fact]
    public void ChestMaterialsUnlockALockedSkillAtOneStarOnceTheyReachItsCostAndTheMainScreenPresentsIt()
    {
        // Four cards at level 10. Group 0's second skill is locked, holding 3 materials.
        using (var run = Returning(15, "\"A,10\",\"B,10\",\"A,10\",\"B,10\"", Group(0, "3,0,0,0", "0,3,0,0") + "," + Group(1, "1,0,0,0", "0,0,0,0") + "," + Group(2, "0,0,0,0", "0,0,0,0")))
        {
            // The wait lets a chest become available; getButton claims it, and the new skill popup
            // is then looked at.
            string output = run.Play("wait 30", "tap getButton", "wait 1", "look", "tap uiGetButton", "tap SkillButton", "look");
            var looks = HostRun.Looks(output);
            Assert.Contains("| UI_NewSkill(Clone)", looks[0]);
            Assert.Contains("uiSkillName \"罗汉拳\"", looks[0]);
            Assert.Contains("newSkillHint \"新\"\n|   skillButton [button]\n|   nameImage \"罗汉拳\"\n|   skillTypeName \"罗汉\"\n|   startLvtext \"1\"\n|   matText \"1/5\"", looks[1]);
            Assert.Contains("skillButton [button, off]\n|   nameImage \"柴刀刀法\"\n|   skillTypeName \"柴刀\"\n|   startLvtext \"0\"\n|   matText \"2/5\"", looks[1]);
            string save = run.Save("playerData.json");
            // The chest unlocked skill 1 at 1 star, leaving 1 of the 5 its next star needs. It is
            // marked new as "A#1".
            Assert.Contains("\"skillStarLevel\":[3,1,0,0],\"skillStarMats\":[0,1,0,0]", save);
            Assert.Contains("\"newSkillHint\":[\"A#1\"]", save);
        }
    }

    [Fact]
    public void EachStarCostsTheNextRowsMaterialsAndTheLastStarHasNoNext()
    {
        var group = new SkillGroup { groupType = (int)SkillGroupData.GroupType.C };
        group.skillStarLevel.AddRange(new[] { 0, 0, 0, 0 });
        group.skillStarMats.AddRange(new[] { 0, 0, 0, 0 });
        // Highest star for skill 2 of group C, with all stars and materials at zero.
        int max = group.MaxStarLevel(2);
        Assert.True(max >= 10);
        for (int star = 0; star < max; star++)
        {
            group.skillStarLevel[2] = star;
            // The next star's cost is read from the data row for star + 1. GetNextNeedMat must
            // agree with it, and one short is refused while the exact amount is allowed.
            int need = group.GetSingleSkillData(2, star + 1).needMat;
            Assert.Equal(need, group.GetNextNeedMat(2));
            group.skillStarMats[2] = need - 1;
            Assert.False(group.canLevelUp(2));
            group.skillStarMats[2] = need;
            Assert.True(group.canLevelUp(2));
        }
        group.skillStarLevel[2] = max;
        group.skillStarMats[2] = int.MaxValue - 1;
        // At the highest star there is no next row; the cost is int.MaxValue, so even int.MaxValue
        // - 1 materials cannot level.
        Assert.Equal(int.MaxValue, group.GetNextNeedMat(2));
        Assert.False(group.canLevelUp(2));
    }

    [Fact]
    public void OnlyAnUnlockedSkillBecomesTheGroupsActiveOneAndOnlyThenAreTheCardsTold()
    {
        var group = new SkillGroup { groupType = (int)SkillGroupData.GroupType.B };
        // Skills 0 and 2 have stars; skills 1 and 3 are locked.
        group.skillStarLevel.AddRange(new[] { 1, 0, 2, 0 });
        var told = new List<string>();
        group.AddGroupIndexCB((type, index) => told.Add(type + "#" + index));
        // A locked skill and index 4, past the four skills, are both refused, leaving index 0 and
        // no callback.
        Assert.False(group.ChangeGroupIndex(1));
        Assert.False(group.ChangeGroupIndex(4));
        Assert.Equal(0, group.groupIndex);
        Assert.Empty(told);
        Assert.True(group.ChangeGroupIndex(2));
        Assert.Equal(2, group.groupIndex);
        // The callback gets the group type and new index only after a switch succeeds.
        Assert.Equal(new[] { "B#2" }, told);
    }
}
