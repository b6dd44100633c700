using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A chest: its pictures, its description and the rewards it grants. LoadTable fills rewards from
/// awardTable, a CSV with the header "Kind,Count,Id,Index,Quality" and one reward a row:
/// Money / Coin / Iron / BuyMat use Count only; SkillMat: Id = group (A, B, C), Index = skill (1-based);
/// Equipment: Id = EquipmentData.Identity, Quality; Blueprint: Id = EquipmentTpye name, Quality.
/// </summary>
[CreateAssetMenu]
public class AwardConfig : ScriptableObject
{
    public enum RewardKind
    {
        Money,
        Coin,
        Iron,
        BuyMat,
        SkillMat,
        Equipment,
        Blueprint
    }

    public class Reward
    {
        public RewardKind kind;
        public double count;
        public SkillGroupData.GroupType groupType;
        public int groupIndex;
        public string equipIdentity;
        public EquipmentData.EquipmentTpye equipType;
        public QualityLevel quality;
    }

    [Header("宝箱图片")]
    public Sprite boxImage;

    [Header("宝箱打开图片")]
    public Sprite boxOpenImage;

    [Header("奖励描述")]
    public string awardDesc;

    [Header("奖励表")]
    public TextAsset awardTable;

    public List<Reward> rewards = new List<Reward>();

    public void LoadTable()
    {
        rewards.Clear();
        if (awardTable == null)
        {
            return;
        }
        string[] lines = awardTable.text.Replace("\r", "").Split('\n');
        for (int i = 1; i < lines.Length; i++)
        {
            if (lines[i] == "")
            {
                continue;
            }
            string[] cols = lines[i].Split(',');
            Reward reward = new Reward();
            reward.kind = (RewardKind)Enum.Parse(typeof(RewardKind), cols[0]);
            reward.count = double.Parse(cols[1], CultureInfo.InvariantCulture);
            switch (reward.kind)
            {
                case RewardKind.SkillMat:
                    reward.groupType = (SkillGroupData.GroupType)Enum.Parse(typeof(SkillGroupData.GroupType), cols[2]);
                    reward.groupIndex = int.Parse(cols[3]);
                    break;
                case RewardKind.Equipment:
                    reward.equipIdentity = cols[2];
                    reward.quality = (QualityLevel)Enum.Parse(typeof(QualityLevel), cols[4]);
                    break;
                case RewardKind.Blueprint:
                    reward.equipType = (EquipmentData.EquipmentTpye)Enum.Parse(typeof(EquipmentData.EquipmentTpye), cols[2]);
                    reward.quality = (QualityLevel)Enum.Parse(typeof(QualityLevel), cols[4]);
                    break;
            }
            rewards.Add(reward);
        }
    }
}
