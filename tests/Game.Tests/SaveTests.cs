/*
 * Round-trips the first fixed save part through SaveDataMgr with GAME_DATA_DIR pointed at a fresh
 * temp folder. The constructor sets the variable before any test body runs, and Dispose puts back
 * the previous value and removes the folder. One test saves a filled object and reads it back; the
 * other reads from no file or a truncated one and expects a complete default.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

public class SaveTests : IDisposable
{
    /// <summary>
    /// Unique per instance, and xUnit builds a new instance for each test, so no two tests share
    /// save files.
    /// </summary>
    string dir = Path.Combine(Path.GetTempPath(), "savetests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Captured before the constructor overrides it so Dispose can restore it; it is null when the
    /// variable was unset, and setting null removes the variable again.
    /// </summary>
    string oldDir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");

    public SaveTests()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", oldDir);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void SavedDataIsReadBack()
    {
        GameManager.FixSaveDataPart1 data = new GameManager.FixSaveDataPart1();
        data.BgmMute = true;
        data.blockOpenDayOfYear = 42;
        data.dailyActiveReward = new List<int> { 1, 3 };
        data.dailyMissionDatas.Add(new DailyMissionData { dailyMissionType = DailyMissionType.PassChanllengeLevel, completeCounter = 7, state = 1 });

        SaveDataMgr.Instance.SavePlayerData(data);
        GameManager.FixSaveDataPart1 loaded = SaveDataMgr.Instance.LoadPlayerData<GameManager.FixSaveDataPart1>();

        // The file must land under the redirected folder, so saving has to follow GAME_DATA_DIR
        // rather than a fixed path.
        Assert.True(File.Exists(Path.Combine(dir, data.GetFileName)));
        Assert.True(loaded.BgmMute);
        Assert.Equal(42, loaded.blockOpenDayOfYear);
        Assert.Equal(new[] { 1, 3 }, loaded.dailyActiveReward);
        DailyMissionData mission = Assert.Single(loaded.dailyMissionDatas);
        Assert.Equal(DailyMissionType.PassChanllengeLevel, mission.dailyMissionType);
        Assert.Equal(7, mission.completeCounter);
        Assert.Equal(1, mission.state);
    }

    [Theory]
    [InlineData(null)]
    [InlineData("{\"BgmMute\": tr")]
    public void MissingOrBrokenFileGivesTheDefault(string fileText)
    {
        // The null row leaves no file at all; the other row writes JSON cut off mid-value under
        // the literal file name.
        if (fileText != null)
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "fixSaveDataPart1.json"), fileText);
        }

        GameManager.FixSaveDataPart1 loaded = SaveDataMgr.Instance.LoadPlayerData<GameManager.FixSaveDataPart1>();

        Assert.False(loaded.BgmMute);
        // A failed or missing read must still give the fully built default with 11 daily missions,
        // PassLevel at index 0 and GainFreeCoin at index 10, not an empty list.
        Assert.Equal(11, loaded.dailyMissionDatas.Count);
        Assert.Equal(DailyMissionType.PassLevel, loaded.dailyMissionDatas[0].dailyMissionType);
        Assert.Equal(DailyMissionType.GainFreeCoin, loaded.dailyMissionDatas[10].dailyMissionType);
    }
}
