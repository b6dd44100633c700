/*
 * Inspector data for one enemy: level, type, model, portrait, base stats, an optional gear
 * attachment and its skills. Each skill has an attack rate, an optional buff, an icon and a flag
 * for challenge mode only.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One enemy: model, base attack and health (scaled by 1.5^multiplier in battle) and the skills it
/// uses in list order.
/// </summary>
[CreateAssetMenu]
public class EnemyData : ScriptableObject
{
    public enum EnemyType
    {
        Normal,
        Boss
    }

    /// <summary>
    /// Attaches gearObj to the model bone named by gearFollowBone, offset locally by
    /// localPositionOffset.
    /// </summary>
    [Serializable]
    public class GearData
    {
        [Header("挂件")]
        public GameObject gearObj;

        [Header("挂点骨骼")]
        public string gearFollowBone;

        [Header("位置偏移")]
        public Vector3 localPositionOffset;
    }

    [Serializable]
    public class EnemySkill
    {
        [Header("武功UID")]
        public string SkillIdentity;

        /// <summary>
        /// A default of 1 means a skill hits at the enemy's plain attack unless set otherwise.
        /// </summary>
        [Header("攻击系数")]
        public float SkillRate = 1;

        [Header("附加Buff")]
        public BuffData buffData;

        [Header("武功图标")]
        public Sprite SkillIcon;

        /// <summary>
        /// Marks a skill as special in challenge mode.
        /// </summary>
        [Header("挑战模式特殊技能")]
        public bool SpecialInChallengeMode;
    }

    [Header("敌人UID")]
    public string Identity;

    [Header("敌人等级")]
    public int EnemyLevel;

    [Header("敌人类型")]
    public EnemyType enemyType;

    [Header("敌人模型")]
    public GameObject EnemyModel;

    [Header("头像")]
    public Sprite HeadIcon;

    [Header("基础攻击")]
    public double Attack;

    [Header("基础血量")]
    public double Health;

    [Header("挂件配置")]
    public GearData gearData;

    /// <summary>
    /// Initialised here so a newly created asset has an empty list rather than null.
    /// </summary>
    [Header("武功列表（按顺序循环）")]
    public List<EnemySkill> enemySkillList = new List<EnemySkill>();
}
