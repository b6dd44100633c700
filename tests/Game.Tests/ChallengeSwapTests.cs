/*
 * Tests the challenge swap, a timed run that pays iron and may drop a blueprint, against the
 * shared GameManager addition data. The constructor points GAME_DATA_DIR at a fresh temp folder.
 * Collect fakes a run that began hours ago and ends it. Dispose clears the run state and restores
 * the folder setting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

public class ChallengeSwapTests : IDisposable
{
    string dir = Path.Combine(Path.GetTempPath(), "swaptests-" + Guid.NewGuid().ToString("N"));
    string oldDir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
    GameManager.AdditionSaveData data;
    ChallengeSwapManager swap = Singlton<ChallengeSwapManager>.Instance;

    public ChallengeSwapTests()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        data = MonoSinglton<GameManager>.Instance.GetAdditionData();
    }

    public void Dispose()
    {
        data.challengeResult.Clear();
        data.inChallengeSwap = false;
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", oldDir);
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
    }

    // A run of the given duration that began the given hours ago.
    ChallengeSwapManager.SwapResult Collect(int duration, double hoursAgo)
    {
        data.inChallengeSwap = true;
        data.challengeSwapDuration = duration;
        // The start time is stored as a DateTime binary value in string form.
        data.challengeSwapTime = DateTime.Now.AddHours(-hoursAgo).ToBinary().ToString();
        return swap.EndSwap();
    }

    [Fact]
    public void IronIsTheHourlyIronOfTheLeadingClearedMapsTimesTheHours()
    {
        // challengeResult holds one value per map, and only 6 counts as cleared. Maps 6,0 give 10
        // iron an hour and 6,6 give 30. Maps 6,5 give only 10 because the second map is not
        // cleared.
        foreach (var (results, perHour) in new[] { (new[] { 6, 0 }, 10), (new[] { 6, 6 }, 30), (new[] { 6, 5 }, 10) })
        {
            data.challengeResult = results.ToList();
            Assert.True(swap.isUnlockSwap);
            // Duration indices 0, 1 and 2 are worth 1, 4 and 8 hours; at 10 an hour that is 10, 40
            // and 80.
            Assert.Equal(new[] { perHour, 4 * perHour, 8 * perHour }, new[] { 0, 1, 2 }.Select(swap.GetDropIconCount));
            Assert.Equal(8 * perHour, Collect(2, 9).IronCount);
            Assert.False(data.inChallengeSwap);
        }
        // At 7.9 hours the 8-hour run is not over, so EndSwap returns null and the run stays
        // active.
        Assert.Null(Collect(2, 7.9));
        Assert.True(data.inChallengeSwap);

        // With the first map not cleared the swap stays locked, shows no drops, and BeginSwap does
        // not start a run.
        data.challengeResult = new List<int> { 5, 6 };
        Assert.False(swap.isUnlockSwap);
        Assert.Equal(0, swap.GetDropIconCount(2));
        data.inChallengeSwap = false;
        swap.BeginSwap(0);
        Assert.False(data.inChallengeSwap);
    }

    [Fact]
    public void ARunDropsOneBlueprintOfAnyTypeAtItsTiersRateWithTheQualityOddsOfTheTierOfTheClearedMaps()
    {
        var rates = MonoSinglton<GameConfigMgr>.Instance.gameConfig.ChallengeAsset.blueprintDrops;
        var tiers = new[]
        {
            (new[] { 6, 0 }, new Dictionary<QualityLevel, double> { { QualityLevel.White, 0.6 }, { QualityLevel.Superior, 0.3 }, { QualityLevel.Rare, 0.1 } }),
            (new[] { 6, 6 }, new Dictionary<QualityLevel, double> { { QualityLevel.Superior, 0.5 }, { QualityLevel.Rare, 0.3 }, { QualityLevel.Epic, 0.2 } }),
        };
        foreach (var (results, odds) in tiers)
        {
            data.challengeResult = results.ToList();
            // Every tier's rate goes to 0.2 on the shared config and back to 0.5 in finally, so a
            // failed assertion cannot leak the lowered rate into other tests.
            rates.ForEach(tier => tier.dropRate = 0.2f);
            List<ChallengeSwapManager.SwapResult> drops;
            // 10,000 one-hour runs are begun 2 hours ago, and only those with a blueprint are
            // kept.
            try { drops = Enumerable.Range(0, 10000).Select(i => Collect(0, 2)).Where(r => r.printCount > 0).ToList(); }
            finally { rates.ForEach(tier => tier.dropRate = 0.5f); }
            Assert.All(drops, r => Assert.Equal(1, r.printCount));
            // About 2000 of 10,000 are expected at rate 0.2, and 1800 to 2200 are accepted.
            Assert.InRange(drops.Count, 1800, 2200);
            Assert.Equal(4, drops.Select(r => r.equipmentTpye).Distinct().Count());
            // Assert.Subset requires every dropped quality to belong to the tier's odds.
            Assert.Subset(odds.Keys.ToHashSet(), drops.Select(r => r.qualityLevel).ToHashSet());
            foreach (var q in odds)
                Assert.InRange(drops.Count(r => r.qualityLevel == q.Key) / (double)drops.Count, q.Value - 0.05, q.Value + 0.05);
        }
    }
}
