/*
 * Parses the activity-chest CSV into activeRewards, one entry per non-empty line after the header,
 * in file order.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Activity chests in tier order, CSV header "RewardType,Count": RewardType is Coin or Iron.
/// </summary>
public class ActiveRewardTable : CSVTable
{
    public enum ReawrdType
    {
        Coin,
        Iron
    }

    public class ActiveReward
    {
        public ReawrdType rewardType;
        public int count;
    }

    public List<ActiveReward> activeRewards = new List<ActiveReward>();

    public override void LoadTable(string[] tableLines)
    {
        base.LoadTable(tableLines);
        for (int i = 1; i < tableLines.Length; i++)
        {
            // Only exactly empty lines are skipped. A line holding just "\r" or spaces reaches the
            // parse and fails.
            if (tableLines[i] == "")
            {
                continue;
            }
            string[] dataStrs = tableLines[i].Split(',');
            // Enum.Parse is case-sensitive and throws on any name other than Coin or Iron. Entries
            // are appended, and the list is not cleared first.
            activeRewards.Add(new ActiveReward { rewardType = (ReawrdType)Enum.Parse(typeof(ReawrdType), dataStrs[0]), count = int.Parse(dataStrs[1]) });
        }
    }
}
