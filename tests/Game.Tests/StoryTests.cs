/*
 * Tests the story screen opened by MissionButton on a saved player at level 12. It checks the
 * coins paid by a choice, the step the choice leads to, the story tree, the map, and the comic. It
 * also checks the cool-down and the daily view count saved in playerData.json, which LastViewed
 * rewrites between plays to set up each case. One test instead beats the level-50 boss and follows
 * the comic and the map that come after it.
 */
using System;
using System.IO;
using Xunit;

public class StoryTests
{
    static void LastViewed(HostRun run, int count, int secondsAgo)
    {
        // Edits the saved file directly, so the next Play call sees this view count and time.
        var saved = SavedPlayer.Read(run, "playerData.json");
        saved["storyShowCount"] = count;
        // The time is stored as the string of DateTime.ToBinary, with secondsAgo moved into the
        // past.
        saved["lastStoryShowTime"] = DateTime.Now.AddSeconds(-secondsAgo).ToBinary().ToString();
        File.WriteAllText(Path.Combine(run.DataDir, "playerData.json"), saved.ToJson());
    }

    [Fact]
    public void AChapterIsReadAChoicePaysAndLeadsOnTheTreeShowsItAndTheEndStartsTheCoolDown()
    {
        using (var run = SavedPlayer.Start("maxPassedSceneLevel=12", "currentSceneLevel=12"))
        {
            // The steps open the story, pick A, view the tree, and open the map. On the map they
            // tap the locked Map2 and then Map1 to show the comic. Then they close the map, end
            // the chapter, and reopen the story while it is still cooling down.
            string output = run.Play("tap MissionButton", "look", "tap btnPlayA", "wait 3", "look", "tap btnStruct", "look", "tap backButton",
                "tap btnMap", "tap Map2", "tap Map1", "wait 1", "look", "wait 6", "tap backButton", "tap btnEnd", "wait 1", "tap MissionButton", "look");
            // looks[0] is the output before the first look, so looks[1] to looks[5] follow the
            // five looks in order.
            string[] looks = output.Split("> look");
            Assert.Contains("Title \"初入江湖\"", looks[1]);
            Assert.Contains("Text \"+ 10\"", looks[1]);
            Assert.Contains("storyText \"你击退了山贼，被救的是一位老镖师。\"", looks[2]);
            Assert.Contains("CoinNum \"10\"", looks[2]);
            // Two nodes are reached and the last two still show as "????".
            Assert.Contains("Text \"初入江湖\"\n|   Text \"老镖师\"\n|   Text \"????\"\n|   Text \"????\"", looks[3]);
            Assert.Contains("还未解锁剧情", looks[4]);
            Assert.Contains("| UI_Caricature(Clone)", looks[4]);
            Assert.Contains("| UI_AdPop(Clone)", looks[5]);
            Assert.DoesNotContain("| UI_Story(Clone)", looks[5]);
            Assert.DoesNotContain("Exception", output);
            var save = SavedPlayer.Read(run, "playerData.json");
            Assert.Equal("10", (string)save["saveCoin"]);
            // Choice A leads to step 2. In the next test, choice B leads to step 3.
            Assert.Equal(2, (int)save["stepId"]);
            Assert.Equal("[\"1_1\"]", save["collectStoryReward"].ToJson());
            Assert.Equal(7, (int)save["storyShowCount"]);
            Assert.NotEqual("0", (string)save["lastStoryShowTime"]);
        }
    }

    [Fact]
    public void BeatingTheBossOfLevel50ShowsTheComicAndThenTheMap()
    {
        using (var run = SavedPlayer.Start("maxPassedSceneLevel=50", "currentSceneLevel=50", "maxSkillLevel=40", "equipSkills=[\"A,40\",\"A,40\",\"A,40\",\"A,40\",\"A,40\"]"))
        {
            // Forty seconds lets the five A,40 cards beat the boss. getButton then takes the
            // chest, after which the comic shows, then the map, and then the map closes.
            string output = run.Play("wait 40", "tap getButton", "wait 1", "look", "wait 6", "look", "wait 8", "look");
            string[] looks = output.Split("> look");
            Assert.Contains("| UI_Caricature(Clone)", looks[1]);
            Assert.Contains("| UI_Map(Clone)", looks[2]);
            Assert.DoesNotContain("| UI_Caricature(Clone)", looks[2]);
            Assert.DoesNotContain("| UI_Map(Clone)", looks[3]);
            Assert.DoesNotContain("Exception", output);
            // Beating the boss moves the highest passed level from 50 to 51.
            Assert.Equal(51, (int)SavedPlayer.Read(run, "playerData.json")["maxPassedSceneLevel"]);
        }
    }

    [Fact]
    public void AChapterWhoseCoinsWereTakenPaysNothingWhenReadAgain()
    {
        // Reward "1_1" is already collected, so reading the chapter again must not pay.
        using (var run = SavedPlayer.Start("maxPassedSceneLevel=12", "currentSceneLevel=12", "stepId=1", "collectStoryReward=[\"1_1\"]"))
        {
            string output = run.Play("tap MissionButton", "look", "tap btnPlayB", "wait 3");
            Assert.DoesNotContain("Text \"+ 10\"", output);
            var save = SavedPlayer.Read(run, "playerData.json");
            Assert.Equal("0", (string)save["saveCoin"]);
            Assert.Equal(3, (int)save["stepId"]);
        }
    }

    [Fact]
    public void TheStoryWaitsOutItsCoolDownAndStopsWhenTheDaysViewsAreSpent()
    {
        using (var run = SavedPlayer.Start("maxPassedSceneLevel=12", "currentSceneLevel=12"))
        {
            // With 3 views left, a view 1700 seconds ago is still cooling down, so the ad popup
            // opens instead of the story.
            LastViewed(run, 3, 1700);
            Assert.Contains("| UI_AdPop(Clone)", run.Play("tap MissionButton", "look"));
            // A view 1801 seconds ago has waited out the cool-down. One view left means this
            // chapter spends the last view of the day.
            LastViewed(run, 1, 1801);
            string output = run.Play("tap MissionButton", "look", "tap btnPlayA", "wait 3", "tap btnEnd", "wait 1", "tap MissionButton", "look");
            string[] looks = output.Split("> look");
            Assert.Contains("| UI_Story(Clone)", looks[1]);
            // With the count at 0, neither the story nor the ad popup opens.
            Assert.DoesNotContain("| UI_Story(Clone)", looks[2]);
            Assert.DoesNotContain("| UI_AdPop(Clone)", looks[2]);
            Assert.Equal(0, (int)SavedPlayer.Read(run, "playerData.json")["storyShowCount"]);
        }
    }
}
