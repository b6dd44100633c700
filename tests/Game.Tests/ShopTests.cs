/*
 * Plays the shop, offline earnings and ad-boost popups as a returning player, then checks the
 * printed look output and the saved JSON. Returning puts a test's own keys before the level and
 * card keys, and SavedPlayer applies keys in order. So a later key of the same name overwrites an
 * earlier one. Items in a look are counted by how often a field name such as nameText occurs in
 * it.
 */
using System;
using System.Linq;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// The same five equipped cards for every test here.
    /// </summary>
    const string Cards = "equipSkills=[\"A,3\",\"A,3\",\"A,2\",\"A,2\",\"A,1\"]";

    static HostRun Returning(int level, params string[] keys)
    {
        // Test keys are applied first, so a test cannot override the level or cards with a key of
        // the same name.
        return SavedPlayer.Start(keys.Concat(new[] { "currentSceneLevel=" + level, "maxPassedSceneLevel=" + level, Cards }).ToArray());
    }

    static string SecondsAgo(int seconds)
    {
        // Local now minus the seconds, as a ToBinary value in quotes, so SavedPlayer stores it as
        // a JSON string. For example, SecondsAgo(60) is a minute ago.
        return "\"" + DateTime.Now.AddSeconds(-seconds).ToBinary() + "\"";
    }

    [Fact]
    public void ACoinBoxSpendsItsPriceAndGrantsItsAwardRefusesWhenShortAndTheFreeRowGivesItsEquipment()
    {
        // Starting from 120 coins, each Box3 purchase takes 50: 120 to 70, then to 20, and a third
        // buy at 20 is refused.
        using (var run = Returning(20, "saveCoin=\"120\""))
        {
            string output = run.Play("wait 1", "tap ShopButton", "look", "tap Box3/btnBuy", "wait 1", "look", "tap UI_Reward(Clone)/getButton",
                "tap Box3/btnBuy", "tap UI_Reward(Clone)/getButton", "tap Box3/btnBuy", "wait 0.5", "look", "tap Free0/getButton");
            Assert.DoesNotContain("Exception", output);
            var looks = HostRun.Looks(output);
            // Split yields one more piece than there are matches, so minus one counts the free
            // row's four items.
            Assert.Equal(4, looks[0].Split("nameText").Length - 1);
            Assert.Contains("| UI_Reward(Clone)", looks[1]);
            Assert.Contains("CoinNum \"70\"", looks[1]);
            Assert.Contains("CoinHint \"元宝不足\"", looks[2]);
            Assert.Contains("CoinNum \"20\"", looks[2]);

            var player = SavedPlayer.Read(run, "playerData.json");
            var addition = SavedPlayer.Read(run, "additionData.json");
            Assert.Equal("20", (string)player["saveCoin"]);
            // 5 plus 20 for each of the two successful purchases.
            Assert.Equal(5 + 20 + 20, (int)addition["equipMat"]);
            Assert.Equal("[\"Armor,White,2\"]", addition["blueprints"].ToJson());
            Assert.Equal(3, addition["newShortageEquipments"].Count);
            // Claiming the free row's first item empties its slot to the "Null" string.
            Assert.Equal("Null", (string)addition["treasureFreeEquip"][0]);
        }
    }

    [Theory]
    [InlineData(14, 0)]
    [InlineData(15, 4)]
    public void TheFreeEquipmentRowShowsFromItsUnlockLevel(int level, int items)
    {
        using (var run = Returning(level))
        {
            string shop = HostRun.Looks(run.Play("wait 1", "tap ShopButton", "look"))[0];
            Assert.Contains("| UI_Treasure(Clone)", shop);
            // Level 14 shows the row's frame with no items, level 15 shows all four.
            Assert.Equal(items, shop.Split("nameText").Length - 1);
        }
    }

    [Theory]
    [InlineData(100, "btnBuy [button, off]", "Text \"08:")]
    [InlineData(700, "btnBuy [button]", "Text \"免费\"")]
    public void AnAdBoxWaitsOutItsCooldownAndIsSoldOutAfterItsDailyCount(int lastAdSecondsAgo, string button, string label)
    {
        // Box 0 has used 5 ads today and box 1 has used 2. Box 1's last ad was the given number of
        // seconds ago.
        using (var run = Returning(20, "BoxAdCount=[5,2,0,0]", "ADIntervalTime=[\"0\"," + SecondsAgo(lastAdSecondsAgo) + ",\"0\",\"0\"]"))
        {
            string shop = HostRun.Looks(run.Play("wait 1", "tap ShopButton", "look"))[0];
            // Each box's part of the look runs from its title text to the next title.
            string box0 = shop.Split("title \"免费元宝\"")[1].Split("title")[0], box1 = shop.Split("title \"免费宝箱\"")[1].Split("title")[0];
            Assert.Contains("btnBuy [button, off]", box0);
            Assert.Contains("已售罄", box0);
            // 100 seconds after the last ad the button is off with a countdown starting at 08:,
            // and after 700 seconds it is offered free again.
            Assert.Contains(button, box1);
            Assert.Contains(label, box1);
            // 2 used leaves 3 left today, and 5 used sells box 0 out, so the daily count is 5.
            Assert.Contains("今日剩余次数 3", box1);
        }
    }

    [Theory]
    [InlineData(3600, 24, 720)]
    [InlineData(72000, 24, 5760)]
    [InlineData(200, 24, 0)]
    [InlineData(3600, 22, 0)]
    public void ASecondStartPaysTheTimeAwayWithinItsBoundsFromLevel23(int secondsAway, int level, int money)
    {
        // At 720 per hour, 72000 seconds would pay 14400, so 5760 means pay stops at eight hours
        // away. 200 seconds pays nothing, and at level 22 an hour away pays nothing either.
        using (var run = Returning(level, "lastOfflineTime=" + SecondsAgo(secondsAway)))
        {
            string output = run.Play("wait 1", "look", "tap UI_OffLine(Clone)/getButton", "wait 3");
            string look = HostRun.Looks(output)[0];
            if (money == 0)
            {
                Assert.DoesNotContain("UI_OffLine", look);
                return;
            }
            Assert.Contains("| UI_OffLine(Clone)", look);
            // Up to 2 over is allowed for the seconds that pass between writing the save and the
            // host reading it.
            Assert.InRange(double.Parse(System.Text.RegularExpressions.Regex.Match(look, "moneyText \"([\\d.]+)").Groups[1].Value), money, money + 2);
            // The money saved is 100 plus the payout, within the same margin.
            Assert.InRange(double.Parse((string)SavedPlayer.Read(run, "playerData.json")["saveMoney"]), 100 + money, 100 + money + 2);
        }
    }

    [Theory]
    [InlineData("DoubleAttackButton", "双倍战力", "lastDoubleAttackTime")]
    [InlineData("DoubleBonusButton", "双倍收益", "lastDoubleBonusTime")]
    [InlineData("MissionButton", "剧情", "lastStoryShowTime")]
    public void AnAdBoostOpensItsPopupAndStopsAtTheGenuineCopyCheck(string button, string title, string key)
    {
        string last = SecondsAgo(60);
        // Set a minute ago for every row, so the story row's before value is a known time.
        using (var run = Returning(21, "lastStoryShowTime=" + last))
        {
            string before = (string)SavedPlayer.Read(run, "playerData.json")[key];
            string output = run.Play("wait 1", "tap " + button, "tap btnAd", "wait 3", "look");
            string look = HostRun.Looks(output)[0];
            Assert.Contains("title \"" + title + "\"", look);
            Assert.Contains("btnAd [button, off]", look);
            Assert.DoesNotContain("UI_Story", look);
            var player = SavedPlayer.Read(run, "playerData.json");
            // The boost's time key is unchanged, and no ad counter moved, so tapping btnAd granted
            // nothing.
            Assert.Equal(before, (string)player[key]);
            Assert.Equal(0, (int)player["doubleAttackAdCount"] + (int)player["doubleBonusAdCount"] + (int)player["storyAdCount"]);
        }
    }

    [Fact]
    public void TheDoubleAttackGuideAtLevel19GivesTheFirstBoostWithoutAnAd()
    {
        // Overrides the 5 SavedPlayer sets, leaving the level 19 guide step due.
        using (var run = Returning(19, "curGuideState=4"))
        {
            string output = run.Play("wait 1", "tap UI_Guide12(Clone)/DoubleAttackButton(Clone)", "wait 1", "look");
            // The guide's tap alone starts a one-hour boost and moves the guide state on to 5.
            Assert.Contains("DoubleAttackText \"01:00:00\"", HostRun.Looks(output)[0]);
            Assert.Equal(5, (int)SavedPlayer.Read(run, "playerData.json")["curGuideState"]);
        }
    }
}
