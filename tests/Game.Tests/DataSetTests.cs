/*
 * Checks the game's config data without playing: that the config manager loads with no errors or
 * warnings logged, and that the lookups other code relies on find their entries. It also checks
 * that fractions in tables and effect parameters read the same under a culture that writes a
 * decimal comma.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class DataSetTests
{
    [Fact]
    public void GameConfigMgrLoadsTheWholeDataSetAndFindsWhatTheJobsAskFor()
    {
        var log = new StringWriter();
        var stdout = Console.Out;
        // Console output is captured only while the singleton is first created, and is restored in
        // the finally block even if creation throws. This lets the load-time log lines be
        // searched.
        Console.SetOut(log);
        GameConfigMgr mgr;
        try { mgr = MonoSinglton<GameConfigMgr>.Instance; }
        finally { Console.SetOut(stdout); }
        Assert.DoesNotContain("[Error]", log.ToString());
        Assert.DoesNotContain("[Warning]", log.ToString());

        var level = mgr.FindSecenLevelData(1);
        Assert.NotNull(level.levelSpawnData);
        Assert.NotNull(mgr.FindEnemyDataByUid(level.levelSpawnData.spawnList[0].EnemyIdentity));
        // Every fifth level up to 60 must be a boss level with an award config. The loop ends at
        // the first level that does not exist.
        for (int id = 5; mgr.FindSecenLevelData(id) != null && id <= 60; id += 5)
        {
            Assert.True(mgr.FindSecenLevelData(id).isBossLevel);
            Assert.NotNull(mgr.FindAwardConfig(mgr.FindSecenLevelData(id).DropUid));
        }
        foreach (SkillGroupData.GroupType type in new[] { SkillGroupData.GroupType.A, SkillGroupData.GroupType.B, SkillGroupData.GroupType.C })
        {
            var group = mgr.FindSkillGroup(type);
            Assert.Equal(4, group.groupSkillDatas.Count);
            foreach (var skill in group.groupSkillDatas)
            {
                Assert.True(skill.starSkillList.Count >= 10);
                // The first star's stateName must name a type in SkillData's assembly, so the
                // state can be found by name.
                Assert.NotNull(typeof(SkillData).Assembly.GetType(skill.starSkillList[0].skillData.stateName));
            }
        }
        foreach (EquipmentData.EquipmentTpye type in Enum.GetValues(typeof(EquipmentData.EquipmentTpye)))
            foreach (var equipment in mgr.FindEquipmentByType(type))
                for (var q = QualityLevel.White; q <= QualityLevel.Gold; q++)
                    Assert.NotNull(equipment.FindQualityByLevel(q));

        Assert.NotNull(mgr.FindBuyData(mgr.MaxBuyLevel));
        // MaxBuyLevel must be the last level with buy data: one level above it finds none.
        Assert.Null(mgr.FindBuyData(mgr.MaxBuyLevel + 1));
        foreach (DailyMissionType type in Enum.GetValues(typeof(DailyMissionType)))
            Assert.True(mgr.dailyMissionTable.dailyMissionConfigs.ContainsKey(type));
        Assert.Equal(5, mgr.activeRewardTable.activeRewards.Count);
    }

    [Fact]
    public void TablesAndEffectParametersReadTheirFractionsAlikeOnADeviceThatWritesADecimalComma()
    {
        var culture = CultureInfo.CurrentCulture;
        // With de-DE as the culture, a number written with a comma as the separator would be read
        // differently, so 0.05 and 2.5 must still come back exactly. The old culture is restored
        // in finally so other tests are not affected.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            var table = new SingleSkillTable();
            Singlton<CSVTableManager>.Instance.LoadTableDirectly(Resources.Load<TextAsset>("Config/SkillStar/SkillC13").text, table);
            Assert.Equal(0.05f, table.GetSingelSkillDatas()[0].buffData.buffParams[0]);
            // The acupoint at the last index of level 1 gives an attack multiplier of 2.5.
            Assert.Equal(2.5f, new PlayerAcupoint(1, MonoSinglton<GameConfigMgr>.Instance.FindAcupointsData(1).acupoints.Count - 1).GetAtkMulti());
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }
}
