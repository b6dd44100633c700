/*
 * Tests the ten-slot storage grid on the main screen through a saved player and scripted taps and
 * drags. Each test starts a run from a save built by Grid, plays input, and then reads
 * playerData.json back through Cards and Money to check the grid and the money. The tests cover
 * buying, refusing a buy, merging and swapping by dragging, and selling into the trash can.
 */
using System.Linq;
using Xunit;

// The storage grid of the main screen, played on level 4 with no card on the skill bar: the player does not fight, so the
// money changes only by what is bought and sold.
public class StorageGridTests
{
    // Group A open by the start, group B by the level-5 boss chest.
    public const string GroupsAB = "playerSkillGroups=[{\"skillStarLevel\":[1,0,0,0],\"skillStarMats\":[0,0,0,0],\"skillMaxLevel\":[0,0,0,0],\"groupIndex\":0,\"groupType\":0},"
        + "{\"skillStarLevel\":[1,0,0,0],\"skillStarMats\":[0,0,0,0],\"skillMaxLevel\":[0,0,0,0],\"groupIndex\":0,\"groupType\":1},"
        + "{\"skillStarLevel\":[0,0,0,0],\"skillStarMats\":[0,0,0,0],\"skillMaxLevel\":[0,0,0,0],\"groupIndex\":0,\"groupType\":2}]";

    /// <summary>
    /// Pads the given cards with "Null" up to ten quoted entries, so three cards add seven empties.
    /// More than ten cards make the Repeat count negative, and the call throws.
    /// </summary>
    static HostRun Grid(string money, int buyLevel, params string[] cards)
    {
        string grid = "[" + string.Join(",", cards.Concat(Enumerable.Repeat("Null", 10 - cards.Length)).Select(c => "\"" + c + "\"")) + "]";
        return SavedPlayer.Start("currentSceneLevel=4", "maxPassedSceneLevel=5", "equipSkills=[\"Null\",\"Null\"]", GroupsAB,
            "saveMoney=\"" + money + "\"", "buyLevel=" + buyLevel, "playerSkills=" + grid);
    }

    static string[] Cards(HostRun run)
    {
        // Each slot is read back as its raw "group,level" string, or as "Null" when the slot is
        // empty.
        return SavedPlayer.Read(run, "playerData.json")["playerSkills"].Cast<LitJson.JsonData>().Select(c => (string)c).ToArray();
    }

    static string Money(HostRun run)
    {
        // The money is saved as a string, so the checks compare it as text.
        return (string)SavedPlayer.Read(run, "playerData.json")["saveMoney"];
    }

    [Fact]
    public void ABoughtCardTakesTheFirstEmptySlotAtTheBuyLevelForThatLevelsPrice()
    {
        // Slot 1 is the first empty slot, so the new card lands there and not at the end of the
        // grid.
        using (var run = Grid("1000", 3, "A,1", "Null", "A,2"))
        {
            run.Play("tap BuySkillButton", "wait 1");
            Assert.Equal(new[] { "A,1", "A,3", "A,2", "Null" }, Cards(run).Take(4));
            // At buy level 3 the price is 40, which takes 1000 down to 960.
            Assert.Equal("960", Money(run));
        }
    }

    [Fact]
    public void BuyingIsRefusedWithAHintWhenTheGridIsFullOrTheMoneyShort()
    {
        // Ten cards fill every slot, so the buy is refused even though 1000 is enough money.
        using (var run = Grid("1000", 1, Enumerable.Repeat("A,1", 10).ToArray()))
        {
            Assert.Contains("BuyEnoughHint \"仓库已满\"", run.Play("tap BuySkillButton", "look"));
            Assert.Equal(Enumerable.Repeat("A,1", 10), Cards(run));
            Assert.Equal("1000", Money(run));
        }
        // Grid with no cards gives ten empty slots, so only the money is short.
        using (var run = Grid("5", 1))
        {
            Assert.Contains("BuyHint \"功力不足\"", run.Play("tap BuySkillButton", "look"));
            Assert.Equal(Enumerable.Repeat("Null", 10), Cards(run));
            Assert.Equal("5", Money(run));
        }
    }

    [Fact]
    public void OnlyCardsOfOneGroupAndLevelMergeIntoOneOfTheNextLevelOthersSwapAndTheGridLoadsBack()
    {
        using (var run = Grid("1000", 1, "A,1", "A,1", "A,2", "B,2"))
        {
            // Slot 0 holds A,1 and merges into slot 1 to make A,2. That A,2 swaps with B,2 in slot
            // 3 because the groups differ. Slot 2 holds A,2 and merges with the A,2 now in slot 3
            // to make A,3. A,3 then swaps back with B,2 in slot 1.
            run.Play("drag storageSkillGroup/0/SkillA11 storageSkillGroup/1/SkillA11", "wait 2",
                "drag storageSkillGroup/1/SkillA11 storageSkillGroup/3/SkillB11", "wait 1",
                "drag storageSkillGroup/2/SkillA11 storageSkillGroup/3/SkillA11", "wait 2",
                "drag storageSkillGroup/3/SkillA11 storageSkillGroup/1/SkillB11", "wait 1");
            Assert.Equal(new[] { "Null", "A,3", "Null", "B,2", "Null" }, Cards(run).Take(5));

            // After one more second the labels are checked, so the level text matches the saved
            // cards.
            string again = run.Play("wait 1", "look");
            Assert.Matches("storageSkillGroup/1/SkillA11 \\[drag\\]\\n.*\\n.*\\n\\|   LvText \"3\"", again);
            Assert.Matches("storageSkillGroup/3/SkillB11 \\[drag\\]\\n.*\\n.*\\n\\|   LvText \"2\"", again);
            Assert.Equal(new[] { "Null", "A,3", "Null", "B,2", "Null" }, Cards(run).Take(5));
        }
    }

    [Fact]
    public void SellingRefundsHalfTheBuyPriceDoubledForEachLevelAboveTheBuyLevelAndAsksFirstFromThreeLevelsUp()
    {
        // Buy level 2: a card costs 20.
        using (var run = Grid("1000", 2, "A,2", "A,3", "A,5", "A,5"))
        {
            // A,2 refunds 10, half of 20, and A,3 refunds 20, doubled once. The first A,5 is three
            // levels up, so it opens the confirmation, and Cancel keeps it. The second A,5 is
            // confirmed and refunds 10×2×2×2 = 80.
            string output = run.Play("drag storageSkillGroup/0/SkillA11 TrashCan", "drag storageSkillGroup/1/SkillA11 TrashCan",
                "drag storageSkillGroup/2/SkillA11 TrashCan", "look", "tap CancelBtn",
                "drag storageSkillGroup/3/SkillA11 TrashCan", "tap ConfrimBtn", "wait 1");
            // Index 1 is the output after the first "> look", which is taken while the
            // confirmation is open.
            Assert.Contains("| UI_TrashConfrim(Clone)", output.Split("> look")[1]);
            Assert.Equal(new[] { "Null", "Null", "A,5", "Null" }, Cards(run).Take(4));
            Assert.Equal((1000 + 10 + 20 + 80).ToString(), Money(run));
        }
    }
}
