/*
 * Inspector data for challenge mode. Its challengeSet entries carry the same map details as
 * ChallengeData, plus a CSV asset of stages and an hourly iron amount. SwapDurationSet lists
 * durations in seconds. blueprintDrops gives, for each unlock point, an overall drop chance and
 * the chances per quality.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Challenge maps in order (the index is the map index), the AFK swap durations and the blueprint
/// drops of the swap.
/// </summary>
[CreateAssetMenu]
public class ChallengeAsset : ScriptableObject
{
    [Serializable]
    public class ChallengeCsv
    {
        [Header("地图名称")]
        public string mapName;

        [Header("地图图标")]
        public Sprite mapIcon;

        [Header("地图大图")]
        public Sprite mapBigIcon;

        [Header("解锁关卡")]
        public int unlockLevel;

        /// <summary>
        /// Holds the chest's AwardConfig asset itself, not an identifier.
        /// </summary>
        [Header("通关宝箱")]
        public AwardConfig awardId;

        [Header("关卡提示")]
        public List<string> chalengeTips;

        /// <summary>
        /// CSV text asset in the stage layout described on ChallengeData.
        /// </summary>
        [Header("关卡配置表")]
        public TextAsset challengeItems;

        [Header("每小时推演铁块")]
        public int IronMatPerHour;
    }

    [Serializable]
    public class DropInfo
    {
        [Header("品质")]
        public QualityLevel qualityLevel;

        [Header("概率")]
        public float DropRate;
    }

    [Serializable]
    public class BlueprintDrop
    {
        /// <summary>
        /// A drop entry is tied to both a map index and a stage index within that map.
        /// </summary>
        [Header("解锁地图")]
        public int unlockMapindex;

        [Header("解锁关卡")]
        public int unlockLevelIndex;

        [Header("掉落概率")]
        public float dropRate;

        /// <summary>
        /// One chance for each quality that can drop, separate from the overall dropRate above.
        /// </summary>
        [Header("品质概率")]
        public List<DropInfo> dropInfos;
    }

    [Header("挑战地图")]
    public List<ChallengeCsv> challengeSet;

    [Header("推演时长（秒）")]
    public List<float> SwapDurationSet;

    [Header("推演图纸掉落")]
    public List<BlueprintDrop> blueprintDrops;
}
