/*
 * Parses the daily-mission CSV into a dictionary keyed by mission type, holding the completion
 * count and activity reward for each type.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Daily missions, CSV header "Type,CompleteCount,ActiveReward": Type is a DailyMissionType name.
/// </summary>
public class DailyMissionTable : CSVTable
{
    public class DailyMissionConfig
    {
        public int completeCount;
        public int activeReward;
    }

    public Dictionary<DailyMissionType, DailyMissionConfig> dailyMissionConfigs = new Dictionary<DailyMissionType, DailyMissionConfig>();

    public override void LoadTable(string[] tableLines)
    {
        base.LoadTable(tableLines);
        for (int i = 1; i < tableLines.Length; i++)
        {
            if (tableLines[i] == "")
            {
                continue;
            }
            string[] dataStrs = tableLines[i].Split(',');
            // Enum.Parse throws on a type name that DailyMissionType does not define. Matching is
            // case-sensitive.
            DailyMissionType type = (DailyMissionType)Enum.Parse(typeof(DailyMissionType), dataStrs[0]);
            // Dictionary.Add throws when a mission type appears on two rows.
            dailyMissionConfigs.Add(type, new DailyMissionConfig { completeCount = int.Parse(dataStrs[1]), activeReward = int.Parse(dataStrs[2]) });
        }
    }
}
