/*
 * Exercises the equipment screens of a saved player at level 24: wearing, upgrading, advancing,
 * locking, crafting from blueprints, salvaging, set bonuses and pack sorting, plus the guide that
 * first leads to crafting. Player seeds the worn and pack item lists and unlocks destroying, and
 * the caller appends further keys. Each test taps through the pack and compares screen text with
 * the saved item lists, iron and blueprints in additionData.json. An item is saved as type,
 * quality, level and a last part that is 1 once the item is locked.
 */
using System.Linq;
using LitJson;
using Xunit;

public class EquipmentTests
{
    static HostRun Player(string worn, string pack, params string[] keys)
    {
        return SavedPlayer.Start(new[] { "currentSceneLevel=24", "maxPassedSceneLevel=24", "a.challengeResult=[5]", "a.hasUnLockDestroy=true",
            "a.newUsedEquipments=" + worn, "a.newShortageEquipments=" + pack }.Concat(keys).ToArray());
    }

    /// <summary>
    /// Copies a JSON array into strings in order, so whole saved lists can be compared with
    /// Assert.Equal.
    /// </summary>
    static string[] List(JsonData list)
    {
        return Enumerable.Range(0, list.Count).Select(i => (string)list[i]).ToArray();
    }

    [Fact]
    public void PackJob_AnItemIsWornUpgradedAdvancedAndLockedAndTheFirstSkinIsPicked()
    {
        using (var run = Player("[\"Robe,Superior,2,0\"]", "[\"Sword,White,4,0\",\"Robe,Superior,1,0\",\"Jade,Rare,1,0\"]",
            "a.equipMat=150", "a.blueprints=[\"Weapon,Superior,2\",\"Item,White,1\"]"))
        {
            // After sorting, the first pack item is the White level-4 sword. Wearing it raises
            // attack from 100% to 108%. Two upgrade taps take it to level 5 and then advance it to
            // Superior level 1, and btnLock then sets its last part to 1.
            string output = run.Play("tap PackButton", "tap btnSort", "tap PackGroup/EquipItem(Clone)/BgQuality", "look", "tap btnSuit", "look",
                "tap Weapon/EquipItem(Clone)/BgQuality", "tap btnUpgrade", "tap btnUpgrade", "tap btnLock", "tap BtnBack",
                "tap btnSelect", "drag PageView HeroTrans/Hero3(Clone)", "wait 1", "look", "drag PageView HeroTrans/Hero1(Clone)", "wait 1",
                "tap BtnSel", "tap UI_HeroSkin(Clone)/BtnBack", "look");
            Assert.DoesNotContain("Exception", output);
            string[] looks = output.Split("> look");
            Assert.Contains("Title \"铁剑(三阶)\"", looks[1]);
            Assert.Contains("AttackText \"攻击: 100%\"", looks[1]);
            Assert.Contains("AttackText \"攻击: 108", looks[2]);
            Assert.Contains("heroName \"刀客\"", looks[3]);
            Assert.Contains("Text \"0/10\"", looks[3]);
            // The dragged-to third hero shows 0/10 and no select button, so only the first hero's
            // skin can be picked, and it saves index 0.
            Assert.DoesNotContain("BtnSel [button]", looks[3]);
            Assert.Contains("HeroNameText \"少侠\"", looks[4]);
            Assert.Contains("AttackText \"攻击: 110%\"", looks[4]);
            // Upgrading and advancing cost 85 iron in total, 150 down to 65, and the advance uses
            // both superior weapon blueprints.
            Assert.Contains("EquipMatText \"65\"", looks[4]);

            var addition = SavedPlayer.Read(run, "additionData.json");
            Assert.Equal(new[] { "Robe,Superior,2,0", "Sword,Superior,1,1" }, List(addition["newUsedEquipments"]));
            Assert.Equal(new[] { "Jade,Rare,1,0", "Robe,Superior,1,0" }, List(addition["newShortageEquipments"]));
            Assert.Equal(65, (int)addition["equipMat"]);
            Assert.Contains("Weapon,Superior,0", List(addition["blueprints"]));
            Assert.Equal(0, (int)addition["curHeroSkinIndex"]);
        }
    }

    [Fact]
    public void CraftJob_ABlueprintCellMakesAnItemOfItsTypeAndQualityForBlueprintsAndIron()
    {
        using (var run = Player("[]", "[\"Sword,Rare,1,0\"]", "a.equipMat=30", "a.blueprints=[\"Weapon,White,1\",\"Item,White,2\"]"))
        {
            // The first blueprint cell is the white item one, needing 20 iron with 30 held. After
            // one make, 10 iron is left, so the second make at the end is short. The saved lists
            // afterwards still match a single make.
            string output = run.Play("tap PackButton", "tap UI_Blueprint(Clone)", "look", "tap makeButton", "wait 2", "look",
                "tap UI_Blueprint(Clone)", "tap makeButton", "wait 1");
            Assert.DoesNotContain("Exception", output);
            string[] looks = output.Split("> look");
            Assert.Contains("BlueTitle \"普通饰品图纸\"", looks[1]);
            Assert.Contains("needMatText \"<color=green>30</color>/20\"", looks[1]);
            Assert.DoesNotContain("UI_MakeEquipment(Clone)", looks[2]);
            Assert.Contains("EquipMatText \"10\"", looks[2]);

            var addition = SavedPlayer.Read(run, "additionData.json");
            // The made item is added to the pack as a white level-1 piece of that type, and one of
            // the two white item blueprints is used.
            Assert.Equal(new[] { "Sword,Rare,1,0", "Jade,White,1,0" }, List(addition["newShortageEquipments"]));
            Assert.Equal(10, (int)addition["equipMat"]);
            Assert.Equal(new[] { "Weapon,White,1", "Item,White,1" }, List(addition["blueprints"]));
        }
    }

    [Fact]
    public void GuideJob_TheFirstBlueprintWonLeadsThroughCraftingAndWearingAnItem()
    {
        using (var run = Player("[]", "[]", "a.equipMat=0", "a.challengeResult=[0]", "a.conditionGuideState=[\"OpenAcupointGuide\",\"OpenChallengeGuide\"]",
            "equipSkills=[\"A,5\",\"A,5\",\"A,5\",\"A,5\",\"A,5\"]"))
        {
            // A won challenge stage grants the first blueprint. Backing out to the main screen
            // then opens the blueprint guide, which leads through the pack, the blueprint cell,
            // making the item and wearing it.
            string output = run.Play("wait 3", "tap ChallengeButton", "wait 1", "tap challengeButton", "wait 1", "drag SkillA11 UI_ChallengeMode(Clone)/equipSkillGroup/0",
                "tap BtnBattle", "wait 60", "tap UI_ChallengeWin(Clone)/getButton", "wait 2", "tap UI_ChallengeManager(Clone)/BackButton", "wait 2", "look",
                "tap PackButton(Clone)", "wait 1", "tap UI_Blueprint(Clone)(Clone)", "wait 1", "tap MakeEquipTemp(Clone)(Clone)/selButton", "wait 4",
                "tap makeButton(Clone)", "wait 1", "tap btnSuit(Clone)", "wait 1", "look");
            Assert.DoesNotContain("Exception", output);
            string[] looks = output.Split("> look");
            Assert.Contains("hintText \"装备系统已开启\"", looks[1]);
            Assert.DoesNotContain("UI_OpenBlueprintGuide", looks[2]);

            var addition = SavedPlayer.Read(run, "additionData.json");
            Assert.Equal(new[] { "Sword,White,1,0" }, List(addition["newUsedEquipments"]));
            // The won weapon blueprint is spent on the sword, which is worn at once, and the
            // guide's name is saved as done.
            Assert.Equal(new[] { "Weapon,White,0" }, List(addition["blueprints"]));
            Assert.Equal(10, (int)addition["equipMat"]);
            Assert.Contains("OpenBlueprintGuide", List(addition["conditionGuideState"]));
        }
    }

    [Fact]
    public void UpgradeCostsTheNextLevelsIronAndAdvanceTheNextQualitysIronAndBlueprintsElseNothingIsSpent()
    {
        using (var run = Player("[\"Sword,White,4,0\",\"Robe,White,5,0\",\"Boots,White,5,0\"]", "[]", "a.equipMat=100",
            "a.blueprints=[\"Weapon,Superior,1\",\"Armor,Superior,2\",\"Shoe,Superior,2\"]"))
        {
            // Sword White 4 upgrades to level 5, and its second tap tries an advance that one
            // superior weapon blueprint cannot pay for. The level-5 robe advances to Superior 1
            // using both armor blueprints. The level-5 boots tap with too little iron left, so
            // nothing is spent.
            string output = run.Play("tap PackButton", "tap Weapon/EquipItem(Clone)/BgQuality", "tap btnUpgrade", "tap btnUpgrade", "tap BtnBack",
                "tap Armor/EquipItem(Clone)/BgQuality", "tap btnUpgrade", "tap BtnBack", "tap Shoot/EquipItem(Clone)/BgQuality", "tap btnUpgrade");
            Assert.DoesNotContain("Exception", output);

            var addition = SavedPlayer.Read(run, "additionData.json");
            Assert.Equal(new[] { "Sword,White,5,0", "Robe,Superior,1,0", "Boots,White,5,0" }, List(addition["newUsedEquipments"]));
            // Only the sword's level and the robe's advance were paid: 100 minus 85 leaves 15. The
            // weapon and shoe blueprints are unchanged.
            Assert.Equal(15, (int)addition["equipMat"]);
            Assert.Equal(new[] { "Weapon,Superior,1", "Armor,Superior,0", "Shoe,Superior,2" }, List(addition["blueprints"]));
        }
    }

    [Fact]
    public void SalvageRefundsTheRecycleIronOfUnlockedLowItemsAndDestroyingAHighItemItsAdvanceAndLevelIron()
    {
        using (var run = Player("[]", "[\"Sword,Superior,1,0\",\"Robe,White,3,0\",\"Boots,White,1,1\",\"Jade,Rare,2,0\"]", "a.equipMat=0"))
        {
            string output = run.Play("tap PackButton", "tap btnDestroy", "tap ConfirmBtn", "wait 3", "tap PackGroup/EquipItem(Clone)/BgQuality",
                "tap btnRestore", "wait 1", "tap btnDestroy", "tap DestroyPop/Confirm", "wait 3");
            Assert.DoesNotContain("Exception", output);
            // The single destroy logs a refund of 270 iron. Together with 10 and 5 from the batch
            // salvage, equipMat ends at 285.
            Assert.Contains("回收铁块数量 = 270", output);

            var addition = SavedPlayer.Read(run, "additionData.json");
            // Only the locked boots are left in the pack after both salvage steps.
            Assert.Equal(new[] { "Boots,White,1,1" }, List(addition["newShortageEquipments"]));
            Assert.Equal(10 + 5 + 270, (int)addition["equipMat"]);
            Assert.Equal(0, (int)addition["watchAdCount"]);
        }
    }

    [Fact]
    public void TheSetBonusCountsTheWornPiecesOfTheSet()
    {
        using (var run = Player("[\"Sword,Gold,1,0\",\"Robe,Gold,1,0\",\"Boots,Gold,1,0\"]", "[\"Jade,Gold,1,0\"]"))
        {
            string output = run.Play("tap PackButton", "look", "tap PackGroup/EquipItem(Clone)/BgQuality", "tap btnSuit", "look",
                "tap Weapon/EquipItem(Clone)/BgQuality", "tap btnSuit", "look", "tap Armor/EquipItem(Clone)/BgQuality", "tap btnSuit", "look",
                "tap Shoot/EquipItem(Clone)/BgQuality", "tap btnSuit", "look");
            string[] looks = output.Split("> look");
            // Joins a snapshot's HP and attack lines into one string, so both values and their
            // order are compared at once.
            string Stats(int i) { return string.Join(" ", looks[i].Split('\n').Where(l => l.StartsWith("|   HpText") || l.StartsWith("|   AttackText")).Select(l => l.Trim())); }
            // Three worn gold pieces give 125% HP and 135% attack, and wearing the gold jade
            // raises HP to 145%. The stats then drop in steps as btnSuit is tapped on the weapon,
            // armor and shoe slots, down to 100% and 100%.
            Assert.Equal("|   HpText \"血量: 125%\" |   AttackText \"攻击: 135%\"", Stats(1));
            Assert.Equal("|   HpText \"血量: 145%\" |   AttackText \"攻击: 135%\"", Stats(2));
            Assert.Equal("|   HpText \"血量: 125%\" |   AttackText \"攻击: 110%\"", Stats(3));
            Assert.Equal("|   HpText \"血量: 100%\" |   AttackText \"攻击: 110%\"", Stats(4));
            Assert.Equal("|   HpText \"血量: 100%\" |   AttackText \"攻击: 100%\"", Stats(5));
        }
    }

    [Fact]
    public void ThePackSortsByTypeThenQualityOrByQualityThenType()
    {
        const string pack = "[\"Jade,White,1,0\",\"Sword,White,1,0\",\"Boots,Superior,3,0\",\"Robe,Gold,1,0\",\"Sword,Rare,1,0\"]";
        using (var run = Player("[]", pack))
        {
            run.Play("tap PackButton", "wait 1");
            // Just opening the pack saves the list sorted by type, with higher quality first
            // within a type.
            Assert.Equal(new[] { "Sword,Rare,1,0", "Sword,White,1,0", "Robe,Gold,1,0", "Boots,Superior,3,0", "Jade,White,1,0" },
                List(SavedPlayer.Read(run, "additionData.json")["newShortageEquipments"]));
            run.Play("tap PackButton", "tap btnSort", "wait 1");
            var addition = SavedPlayer.Read(run, "additionData.json");
            Assert.Equal(new[] { "Robe,Gold,1,0", "Sword,Rare,1,0", "Boots,Superior,3,0", "Sword,White,1,0", "Jade,White,1,0" },
                List(addition["newShortageEquipments"]));
            Assert.Equal(1, (int)addition["SortType"]);
        }
    }
}
