/*
 * Runs a timed "swap" that turns the player's cleared challenge maps into iron and a chance at one
 * blueprint. BeginSwap records the chosen duration index, the start time as a ToBinary string and
 * an in-progress flag in the addition data. GetSwapResteTime and IsSwapDone read these back
 * against the configured duration. Once the swap is done, EndSwap computes the reward and clears
 * the flag. Unlock, map progress and rewards all come from challengeResult: an entry of 6 or more
 * counts as cleared, and counting stops at the first entry below 6.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// 胜率模拟器管理类
/// </summary>
public class ChallengeSwapManager : Singlton<ChallengeSwapManager>
{

    public class SwapResult
    {
        //掉落铁碎片
        public int IronCount = 0;
        //掉落的图纸装备类型
        public EquipmentData.EquipmentTpye equipmentTpye;
        //掉落的图纸品质
        public QualityLevel qualityLevel;
        //掉落图纸个数
        public int printCount = 0;

        /// <summary>
        /// Full configured duration in seconds, filled in by EndSwap.
        /// </summary>
        public float totalTime = 0;
    }

    /// <summary>
    /// 是否解锁胜率模拟器
    /// </summary>
    public bool isUnlockSwap
    {
        get
		{
            if (MonoSinglton<GameManager>.Instance.GetAdditionData().challengeResult == null || MonoSinglton<GameManager>.Instance.GetAdditionData().challengeResult.Count == 0)
            {
                return false;
            }
            // Unlocked once the first challenge entry reaches 6; a null or empty list means
            // locked.
            return MonoSinglton<GameManager>.Instance.GetAdditionData().challengeResult[0] >= 6;
        }
    }

    public void BeginSwap(int swapDuration)
    {
        if (!isUnlockSwap)
        {
            return;
        }
        // A running swap is never restarted, so its start time and duration index stay fixed until
        // EndSwap.
        if (IsInSwap())
        {
            return;
        }
		MonoSinglton<GameManager>.Instance.GetAdditionData().challengeSwapDuration = swapDuration;
		// Stored as a ToBinary string so GetSwapResteTime can rebuild the exact DateTime with
		// long.Parse and FromBinary.
		MonoSinglton<GameManager>.Instance.GetAdditionData().challengeSwapTime = UnbiasedTime.Instance.Now().ToBinary().ToString();
		MonoSinglton<GameManager>.Instance.GetAdditionData().inChallengeSwap = true;
		MonoSinglton<GameManager>.Instance.Save();
    }

    /// <summary>
    /// 是否在推演中
    /// </summary>
    public bool IsInSwap()
    {
        return MonoSinglton<GameManager>.Instance.GetAdditionData().inChallengeSwap;
    }

    /// <summary>
    /// 获取推演剩余时间
    /// </summary>
    public float GetSwapResteTime()
    {
        // Depends on an earlier BeginSwap, because the stored time string is parsed here without a
        // check.
        DateTime challengeSwapTimeValue = DateTime.FromBinary(long.Parse(MonoSinglton<GameManager>.Instance.GetAdditionData().challengeSwapTime));
        float timePassed = (float)(UnbiasedTime.Instance.Now() - challengeSwapTimeValue).TotalSeconds;

        // challengeSwapDuration is an index into SwapDurationSet, not seconds. With a set value of
        // 3600 and 3000 seconds passed this gives 600; after 3700 seconds it is clamped to 0.
        float remainSeconds = MonoSinglton<GameConfigMgr>.Instance.gameConfig.ChallengeAsset.SwapDurationSet[MonoSinglton<GameManager>.Instance.GetAdditionData().challengeSwapDuration] - timePassed;

        return Mathf.Max(0, remainSeconds);
    }

    /// <summary>
    /// 推演是否已完成
    /// </summary>
    public bool IsSwapDone()
    {
        if (!IsInSwap())
        {
            return false;
        }
        // Counts as done once less than 0.1 s remains, not only at exactly zero.
        return GetSwapResteTime() <= 0.1f;
    }

    /// <summary>
    /// 结束推演
    /// </summary>
	public SwapResult EndSwap()
    {
        if (!isUnlockSwap)
        {
            return null;
        }
        if (!IsInSwap())
        {
            return null;
        }
        // Each early return leaves inChallengeSwap set, so the swap can still be ended later.
        if (!IsSwapDone())
        {
            return null;
        }


        int mapIndex = 0;
        int lvIndex = 0;

        int win = 0;
        // Counts the leading entries of 6 or more. For [6, 6, 4] the loop ends with mapIndex 2,
        // lvIndex 2 and win 4; if every entry passes, win keeps the last entry's value.
        foreach (var chellengeResult in MonoSinglton<GameManager>.Instance.GetAdditionData().challengeResult)
        {
            win = chellengeResult;
            if (win < 6)
            {
                break;
            }

            mapIndex++;
            lvIndex = mapIndex;
        }
        if (mapIndex <= 0)
        {
            return null;
        }

        int ironCount = 0;
        // Sums the hourly iron of the first mapIndex challenge configs, so challengeSet needs at
        // least that many entries.
        for (int i = 0; i < mapIndex; i++)
        {
            ChallengeAsset.ChallengeCsv config = MonoSinglton<GameConfigMgr>.Instance.gameConfig.ChallengeAsset.challengeSet[i];
            ironCount += config.IronMatPerHour;
        }

        float totalTime = MonoSinglton<GameConfigMgr>.Instance.gameConfig.ChallengeAsset.SwapDurationSet[MonoSinglton<GameManager>.Instance.GetAdditionData().challengeSwapDuration];
        float totalTimeHour = totalTime / (60 * 60);
        // Iron is prorated by hours and truncated to an int: configs giving 10 and 20 per hour
        // with a 7200 s duration yield 2 × 30 = 60.
        SwapResult swapResule = new SwapResult()
        {
            IronCount = (int)(totalTimeHour * ironCount),
            totalTime = totalTime
        };

        // Fills in the blueprint fields of the result only on a successful roll; otherwise
        // printCount stays 0.
        DropBlueprint(lvIndex, win, swapResule);

        // The flag is cleared only after the reward is built, and it is saved in the same step.
        MonoSinglton<GameManager>.Instance.GetAdditionData().inChallengeSwap = false;
        MonoSinglton<GameManager>.Instance.Save();
        return swapResule;
    }

    /// <summary>
    /// 获取掉落图标数量
    /// </summary>
    public int GetDropIconCount(int swapDuration)
    {
        // Uses the same map counting and iron formula as EndSwap, but for a given duration index
        // and without a running swap. It returns the iron a swap of that duration would yield.
        int mapIndex = 0;

        int win = 0;
        foreach (var chellengeResult in MonoSinglton<GameManager>.Instance.GetAdditionData().challengeResult)
        {
            win = chellengeResult;
            if (win < 6)
            {
                break;
            }
            mapIndex++;
        }
        if (mapIndex <= 0)
        {
            return 0;
        }

        int ironCount = 0;
        for (int i = 0; i < mapIndex; i++)
        {
            ChallengeAsset.ChallengeCsv config = MonoSinglton<GameConfigMgr>.Instance.gameConfig.ChallengeAsset.challengeSet[i];
            ironCount += config.IronMatPerHour;
        }

        float totalTime = MonoSinglton<GameConfigMgr>.Instance.gameConfig.ChallengeAsset.SwapDurationSet[swapDuration];
        float totalTimeHour = totalTime / (60 * 60);

        return (int)(totalTimeHour * ironCount);
    }

    /// <summary>
    /// Picks the drop table by scanning blueprintDrops from the last entry back. It takes the first
    /// entry whose unlockMapindex is below the first argument or whose unlockLevelIndex is below
    /// the second, so later entries win when several match.
    /// </summary>
    private void DropBlueprint(int mapIndex, int lvIndex, SwapResult swapResult)
    {
        Debug.Log("mapIndex = " + mapIndex + ",lvIndex = " + lvIndex);
        ChallengeAsset.BlueprintDrop blueprintDrop = null;

        List<ChallengeAsset.BlueprintDrop> blueprintDrops = MonoSinglton<GameConfigMgr>.Instance.gameConfig.ChallengeAsset.blueprintDrops;

        for (int i = blueprintDrops.Count - 1; i >= 0; i--)
        {
            ChallengeAsset.BlueprintDrop candidate = blueprintDrops[i];
            if (mapIndex > candidate.unlockMapindex)
            {
                blueprintDrop = candidate;
                break;
            }
            else if (lvIndex > candidate.unlockLevelIndex)
            {
                blueprintDrop = candidate;
                break;
            }
        }
        if (blueprintDrop == null)
        {
            Debug.LogError("Drop Error , Can't Find Blueprint Drop Info");
            return;
        }

        //掉落一张图纸
        if (UnityEngine.Random.Range(0, 100) < blueprintDrop.dropRate * 100f)
        {
            swapResult.printCount = 1;
            float randomValue = UnityEngine.Random.Range(0f, 1f);
            float currentValue = 0;
            // Stays White if the rates add up to less than the roll. With rates 0.6, 0.3 and 0.1
            // and a roll of 0.75, the running sum first reaches the roll at 0.9, so the second
            // entry is chosen.
            QualityLevel qualityLevel = QualityLevel.White;

            // The chosen quality is the first entry whose running sum of rates, its own included,
            // is at least the roll.
            foreach (var blueprintDropInfo in blueprintDrop.dropInfos)
            {
                currentValue += blueprintDropInfo.DropRate;
                if (randomValue <= currentValue)
                {
                    qualityLevel = blueprintDropInfo.qualityLevel;
                    break;
                }
            }
            swapResult.qualityLevel = qualityLevel;

            // The int overload excludes 4, so the type is one of the enum values 0 to 3.
            swapResult.equipmentTpye = (EquipmentData.EquipmentTpye)UnityEngine.Random.Range(0, 4);

            Debug.Log("掉落图纸类型 = " + swapResult.equipmentTpye + ",掉落图纸品级 = " + swapResult.qualityLevel);
            return;
        }

        Debug.Log("未掉落图纸");
    }

}
