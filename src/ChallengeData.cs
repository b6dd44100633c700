/*
 * Runtime form of one challenge map. The map fields are plain data. LoadTable appends one
 * ChallengeItem for each non-empty CSV line after the header. ChallengeItems is not created here,
 * so it must be set before LoadTable runs.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// One challenge map and its stages. LoadTable reads a CSV with the header
/// "challengeIndex,challengeSpawnId,dangerDegree,ironCount,blueprintType,blueprintQuality,blueprintCount";
/// the last three columns form blueprintConfig, "Type,Quality,count" as BlueprintManager saves it.
/// </summary>
public class ChallengeData
{
    public class ChallengeItem
    {
        public int challengeIndex;
        public string challengeSpawnId;
        public float dangerDegree;
        public int ironCount;
        public string blueprintConfig;
    }

    public int mapIndex;
    public string mapName;
    public Sprite mapIcon;
    public Sprite mapBigIcon;
    public int unlockLevel;
    public AwardConfig awardConfig;
    public List<ChallengeItem> ChallengeItems;
    public List<string> challengeTips;

    public void LoadTable(TextAsset table)
    {
        // Removing '\r' lets CRLF files parse. The empty string left after a final newline is then
        // skipped below.
        string[] lines = table.text.Replace("\r", "").Split('\n');
        for (int i = 1; i < lines.Length; i++)
        {
            if (lines[i] == "")
            {
                continue;
            }
            string[] cols = lines[i].Split(',');
            ChallengeItem item = new ChallengeItem();
            item.challengeIndex = int.Parse(cols[0]);
            item.challengeSpawnId = cols[1];
            // The invariant culture makes "0.5" parse the same under any locale.
            item.dangerDegree = float.Parse(cols[2], CultureInfo.InvariantCulture);
            item.ironCount = int.Parse(cols[3]);
            // Rejoins columns 4 to 6 with commas into the one blueprintConfig string. A row with
            // fewer than seven columns throws here.
            item.blueprintConfig = string.Join(",", cols, 4, 3);
            ChallengeItems.Add(item);
        }
    }
}
