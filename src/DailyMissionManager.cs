/*
 * Tracks a fixed set of daily missions and the activity points they award. Each DailyMissionType
 * value minus one indexes a DailyMissionData in GameManager's FixSaveDataPart1, whose state moves
 * from 0 Unfinished to 1 Finished to 2 Got. UpdateMissionCounter bumps a counter. CheckAllMissions
 * promotes missions that reached their configured target and recounts the in-memory
 * finishedMissionCount. GetDailyMissionReward turns a finished mission into 10 activity points,
 * GainActiveReward pays a reward-table entry once per index, and ResetAllDailyMission starts the
 * cycle over. Every change ends in SaveMissionData.
 */
using System.Collections.Generic;
using UnityEngine;

public enum DailyMissionType
{
    /// <summary>
    /// Values start at 1 and run without gaps: code here uses value − 1 as the list index and loops
    /// from 1 to GainFreeCoin, so a type added after GainFreeCoin would be skipped by those loops.
    /// </summary>
    PassLevel = 1,
    PassChanllengeLevel,
    WaitchStory,
    ClickDoubleAtk,
    ClickDoubleBonus,
    GainAcupower,
    GainAcupoint,
    SendSchoolStd,
    GainMaxBox,
    GainFreeBox,
    GainFreeCoin,
}

/// <summary>
/// 每日任务数据
/// </summary>
public class DailyMissionData
{
    /// <summary>
    /// 任务类型
    /// </summary>
    public DailyMissionType dailyMissionType;
    /// <summary>
    /// 完成次数
    /// </summary>
    public int completeCounter;
    /// <summary>
    /// 任务状态 0未完成 1已完成 2已领取
    /// </summary>
    public int state;
}

public class DailyMissionManager : MonoSinglton<DailyMissionManager>
{
    /// <summary>
    /// Values 0, 1 and 2 match the int codes kept in DailyMissionData.state.
    /// </summary>
    public enum MissionState
    {
        Unfinished,
        
        Finished,

        Got,
    }

    /// <summary>
    /// 更新任务进度
    /// </summary>
    public void UpdateMissionCounter(DailyMissionType dailyMissionType)
    {
        // PassLevel (1) maps to list index 0 and GainFreeCoin (11) to index 10.
        int dailyMissionId = (int)dailyMissionType - 1;
        GameManager.FixSaveDataPart1 fixSaveDataPart1 = MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1();
        if (dailyMissionId < fixSaveDataPart1.dailyMissionDatas.Count)
        {
            DailyMissionData dailyMissionData = fixSaveDataPart1.dailyMissionDatas[dailyMissionId];
            // Missions already Finished or Got ignore further progress, so their counters stop at
            // completion.
            if (dailyMissionData.state != (int)MissionState.Unfinished)
            {
                return;
            }
            dailyMissionData.completeCounter++;
            Debug.Log(dailyMissionType + " 完成次数 = " + dailyMissionData.completeCounter);
            // CheckAllMissions does the Unfinished to Finished promotion and the save; this method
            // itself writes nothing to disk.
            CheckAllMissions();
        }
        else
        {
            Debug.LogError("Can't Find Daily Mission Type = " + dailyMissionType);
        }
    }

    /// <summary>
    /// 领取活跃度奖励
    /// </summary>
    public bool GetDailyMissionReward(DailyMissionType dailyMissionType)
    {
        int dailyMissionId = (int)dailyMissionType - 1;
        GameManager.FixSaveDataPart1 fixSaveDataPart1 = MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1();
        if (dailyMissionId < fixSaveDataPart1.dailyMissionDatas.Count)
        {
            DailyMissionData dailyMissionData = fixSaveDataPart1.dailyMissionDatas[dailyMissionId];
            // Only Finished missions pay out; Unfinished or already claimed ones return false with
            // nothing changed.
            if (dailyMissionData.state == (int)MissionState.Finished)
            {
                dailyMissionData.state = (int)MissionState.Got;

                //领取活跃度
                fixSaveDataPart1.dailyActiveCount += 10;
                // Each claim adds a fixed 10 activity points, saved here before the event is sent.
                SaveMissionData();

                // Keeps hasFinishedMission in step without a full CheckAllMissions pass.
                finishedMissionCount--;

				string eventName = "dailytask_accomplish";
				Dictionary<string, object> eventParam = new Dictionary<string, object>();
				eventParam.Add("task_type",dailyMissionType.ToString());
				eventParam.Add("liveness",fixSaveDataPart1.dailyActiveCount);
				// Sends the mission type name and the new activity total.
				Tea.onEvent(eventName,eventParam);
				return true;
            }
        }
        else
        {
            Debug.LogError("Can't Find Daily Mission Type = " + dailyMissionType);
        }
        return false;
    }

    public void ResetAllDailyMission()
    {
        GameManager.FixSaveDataPart1 fixSaveDataPart1 = MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1();

        // Needs dailyMissionDatas to hold at least 11 entries, one per type up to GainFreeCoin, or
        // the indexer throws.
        for (int dailyMissionType = 1; dailyMissionType <= (int)DailyMissionType.GainFreeCoin; dailyMissionType++)
        {
            int dailyMissionId = dailyMissionType - 1;

            DailyMissionData dailyMissionData = fixSaveDataPart1.dailyMissionDatas[dailyMissionId];

            dailyMissionData.completeCounter = 0;
            dailyMissionData.state = (int)MissionState.Unfinished;
        }
        fixSaveDataPart1.dailyActiveCount = 0;
		// Claimed activity-reward indices are cleared too, so GainActiveReward can pay each index
		// again after a reset.
		fixSaveDataPart1.dailyActiveReward.Clear();
        finishedMissionCount = 0;
        SaveMissionData();
    }

    /// <summary>
    /// 获取任务完成所需次数
    /// </summary>
    public int GetMissionCompleteCount(DailyMissionType type)
    {
        // Reads the target count from the config table, keyed by the mission type itself.
        return MonoSinglton<GameConfigMgr>.Instance.dailyMissionTable.dailyMissionConfigs[type].completeCount;
    }

    bool CheckDailyMissionDone(DailyMissionData dailyMissionData, DailyMissionType dailyMissionType)
    {
        int completeNeedCount = GetMissionCompleteCount(dailyMissionType);
        if (dailyMissionData.completeCounter >= completeNeedCount)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only as current as the last CheckAllMissions, ResetAllDailyMission or reward claim.
    /// finishedMissionCount is not saved, so this reads false after startup until CheckAllMissions
    /// runs.
    /// </summary>
    public bool hasFinishedMission
    {
        get
        {
            return finishedMissionCount > 0;
        }
    }

    private int finishedMissionCount = 0;

    public void CheckAllMissions()
    {
        GameManager.FixSaveDataPart1 fixSaveDataPart1 = MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1();

        finishedMissionCount = 0;

        for (int dailyMissionType = 1; dailyMissionType <= (int)DailyMissionType.GainFreeCoin; dailyMissionType++)
        {
            int dailyMissionId = dailyMissionType - 1;

            DailyMissionData dailyMissionData = fixSaveDataPart1.dailyMissionDatas[dailyMissionId];

            if (dailyMissionData.state == (int)MissionState.Unfinished)
            {
                // Looks up the target with the type stored in the data, not with the loop counter.
                bool isMissionDone = CheckDailyMissionDone(dailyMissionData, dailyMissionData.dailyMissionType);
                if (isMissionDone)
                {
                    dailyMissionData.state = (int)MissionState.Finished;
                }
            }

            // Counted after promotion, so missions finished in this pass are included; Got
            // missions are not counted.
            if (dailyMissionData.state == (int)MissionState.Finished)
            {
                finishedMissionCount++;
            }
        }
        // Saves on every call, even when no state changed.
        SaveMissionData();
    }

    /// <summary>
    /// 保存任务数据
    /// </summary>
    public void SaveMissionData()
    {
        // Writes only FixSaveDataPart1, which holds the mission list, the activity points and the
        // claimed reward indices.
        Singlton<SaveDataMgr>.Instance.SavePlayerData<GameManager.FixSaveDataPart1>(MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1());
    }

    /// <summary>
    /// 获取任务描述
    /// </summary>
    public string GetMissionDes(DailyMissionType dailyMissionType)
    {
        // Each case puts the configured completion count into a text template; any other value
        // yields an empty string.
        switch (dailyMissionType)
        {
            case DailyMissionType.PassLevel:
                {
                    return string.Format("通过{0}关", GetMissionCompleteCount(dailyMissionType));
                }
            case DailyMissionType.PassChanllengeLevel:
                {
                    return string.Format("通过{0}个挑战关卡", GetMissionCompleteCount(dailyMissionType));
                }
            case DailyMissionType.WaitchStory:
                {
                    return string.Format("观看{0}次剧情", GetMissionCompleteCount(dailyMissionType));
                }
            case DailyMissionType.ClickDoubleAtk:
                {

                    return string.Format("点击{0}次双倍攻击", GetMissionCompleteCount(dailyMissionType));
                }
            case DailyMissionType.ClickDoubleBonus:
                {
                    return string.Format("点击{0}次双倍收益", GetMissionCompleteCount(dailyMissionType));
                }
            case DailyMissionType.GainAcupower:
                {
                    return string.Format("进行{0}次打坐", GetMissionCompleteCount(dailyMissionType));
                }
            case DailyMissionType.GainAcupoint:
                {
                    return string.Format("打通{0}个穴位", GetMissionCompleteCount(dailyMissionType));
                }
            case DailyMissionType.SendSchoolStd:
                {
                    return string.Format("派遣弟子进行{0}次任务", GetMissionCompleteCount(dailyMissionType));
                }
            case DailyMissionType.GainMaxBox:
                {
                    return string.Format("领取{0}次至尊宝箱", GetMissionCompleteCount(dailyMissionType));
                }
            case DailyMissionType.GainFreeBox:
                {
                    return string.Format("领取{0}次免费宝箱", GetMissionCompleteCount(dailyMissionType));
                }
            case DailyMissionType.GainFreeCoin:
                {
                    return string.Format("领取{0}次五十元宝", GetMissionCompleteCount(dailyMissionType));
                }
            default:
                return "";
        }
    }

    /// <summary>
    /// 获取任务标题
    /// </summary>
    public string GetMissionTitle(DailyMissionType dailyMissionType)
    {
        // Builds the same string as GetMissionDes for every type.
        switch (dailyMissionType)
        {
            case DailyMissionType.PassLevel:
                {
                    return string.Format("通过{0}关", GetMissionCompleteCount(dailyMissionType));
                }
            case DailyMissionType.PassChanllengeLevel:
                {
                    return string.Format("通过{0}个挑战关卡", GetMissionCompleteCount(dailyMissionType));
                }
            case DailyMissionType.WaitchStory:
                {
                    return string.Format("观看{0}次剧情", GetMissionCompleteCount(dailyMissionType));
                }
            case DailyMissionType.ClickDoubleAtk:
                {

                    return string.Format("点击{0}次双倍攻击", GetMissionCompleteCount(dailyMissionType));
                }
            case DailyMissionType.ClickDoubleBonus:
                {
                    return string.Format("点击{0}次双倍收益", GetMissionCompleteCount(dailyMissionType));
                }
            case DailyMissionType.GainAcupower:
                {
                    return string.Format("进行{0}次打坐", GetMissionCompleteCount(dailyMissionType));
                }
            case DailyMissionType.GainAcupoint:
                {
                    return string.Format("打通{0}个穴位", GetMissionCompleteCount(dailyMissionType));
                }
            case DailyMissionType.SendSchoolStd:
                {
                    return string.Format("派遣弟子进行{0}次任务", GetMissionCompleteCount(dailyMissionType));
                }
            case DailyMissionType.GainMaxBox:
                {
                    return string.Format("领取{0}次至尊宝箱", GetMissionCompleteCount(dailyMissionType));
                }
            case DailyMissionType.GainFreeBox:
                {
                    return string.Format("领取{0}次免费宝箱", GetMissionCompleteCount(dailyMissionType));
                }
            case DailyMissionType.GainFreeCoin:
                {
                    return string.Format("领取{0}次五十元宝", GetMissionCompleteCount(dailyMissionType));
                }
            default:
                return "";
        }
    }


    public DailyMissionData GetMissionData(DailyMissionType dailyMissionType)
    {
        // Returns the live object from the save data, so edits to it change the mission state
        // directly; null when the type is past the end of the list.
        int dailyMissionId = (int)dailyMissionType - 1;
        GameManager.FixSaveDataPart1 fixSaveDataPart1 = MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1();
        if (dailyMissionId < fixSaveDataPart1.dailyMissionDatas.Count)
        {
            return fixSaveDataPart1.dailyMissionDatas[dailyMissionId];
        }
        return null;
    }

    /// <summary>
    /// 领取活跃度奖励
    /// </summary>
    public bool GainActiveReward(int index)
    {
        // Each reward index pays once until ResetAllDailyMission clears the list; a repeat claim
        // returns false.
        if (MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1().dailyActiveReward.Contains(index))
        {
            return false;
        }
        // index must be a valid position in activeRewards.
        ActiveRewardTable.ActiveReward activeReward = MonoSinglton<GameConfigMgr>.Instance.activeRewardTable.activeRewards[index];

        // A Coin reward pays coins; any other reward type pays equipment material.
        if (activeReward.rewardType == ActiveRewardTable.ReawrdType.Coin)
        {
            MonoSinglton<GameManager>.Instance.GainCoin(activeReward.count,"");
        }
        else
        {
            MonoSinglton<GameManager>.Instance.GainEquipMat(activeReward.count, "");
        }


        // Recorded only after payment, then saved with the mission data.
        MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1().dailyActiveReward.Add(index);

        SaveMissionData();
        return true;
    }
}
