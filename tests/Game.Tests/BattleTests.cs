/*
 * Runs battles from seeded saves. It checks the order and size of the damage numbers read from
 * repeated snapshots, and how a death moves the level counters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class BattleTests
{
    // The damage numbers in the order they appear: a look every 0.05 s, each number counted when it comes up during its 0.5 s rise.
    static List<string> Hits(string output)
    {
        var hits = new List<string>();
        var shown = new List<string>();
        foreach (string look in output.Split("> look"))
        {
            var now = Regex.Matches(look, "FloatNumberText\\(Clone\\) \"(-\\d+)\"").Select(m => m.Groups[1].Value).ToList();
            var fresh = new List<string>(now);
            // Removing one match per shown number keeps repeats: with [-30] on screen and [-30,
            // -30] now, one -30 counts as new.
            foreach (string number in shown) fresh.Remove(number);
            hits.AddRange(fresh);
            shown = now;
        }
        return hits;
    }

    [Fact]
    public void ThePlayerStrikesEachNewEnemyFirstThenTurnsAlternateAndAnEmptySlotsTurnGoesToTheEnemy()
    {
        // Two bandits a level (attack 8, health 40, both × 1.5^Multi: 0.4 on level 2, 0.8 on level 3) against a level-1 card
        // of attack 20 × 1.5. Passing level 2 opens a second, empty skill slot.
        using (var run = SavedPlayer.Start("currentSceneLevel=2", "maxPassedSceneLevel=2", "equipSkills=[\"A,1\"]", "saveMoney=\"100\""))
        {
            // 600 pairs of a 0.05 s wait and a look cover 30 s of play.
            string output = run.Play(Enumerable.Repeat(new[] { "wait 0.05", "look" }, 600).SelectMany(c => c).ToArray());
            string[] levels = output.Split("当前关卡 = 3");
            // -30 is 20 × 1.5 and -9 is 8 × 1.5^0.4 ≈ 9.4; a bandit with health 40 × 1.18 ≈ 47
            // falls to two player hits, so each bandit gets player, enemy, player.
            Assert.Equal(new[] { "-30", "-9", "-30", "-30", "-9", "-30" }, Hits(levels[0]));
            var third = Hits(levels[1].Split("当前关卡 = 4")[0]);
            // On level 3 a bandit's hit is 8 × 1.5^0.8 ≈ 11.1. Two -11 in a row show the empty
            // slot's turn passing to the enemy.
            Assert.Equal(4, third.Count(hit => hit == "-30"));
            Assert.Equal(third.Count - 4, third.Count(hit => hit == "-11"));
            Assert.Contains("-11 -11", string.Join(" ", third));

            var save = SavedPlayer.Read(run, "playerData.json");
            Assert.True((int)save["maxPassedSceneLevel"] >= 3);
            Assert.True(double.Parse((string)save["saveMoney"]) >= 100 + 2 * 7 + 2 * 9);
        }
    }

    [Fact]
    public void ThePlayersDeathEndsTheWaveAndSendsHimBackALevelKeepingTheBestLevel()
    {
        using (var run = SavedPlayer.Start("currentSceneLevel=9", "maxPassedSceneLevel=9", "equipSkills=[\"A,1\",\"Null\",\"Null\"]"))
        {
            string output = run.Play("wait 20");
            // The fail report names level 9, then the banner drops to 8 and never shows 10.
            Assert.Contains("result=fail,if_resurgence=False,stage_level=9", output);
            Assert.Contains("当前关卡 = 8", output);
            Assert.DoesNotContain("当前关卡 = 10", output);
            var save = SavedPlayer.Read(run, "playerData.json");
            // The best level stays 9 while the current one ends at 8 or lower.
            Assert.Equal(9, (int)save["maxPassedSceneLevel"]);
            Assert.True((int)save["currentSceneLevel"] <= 8);
        }
    }
}
