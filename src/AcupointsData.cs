using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One meridian line: its points in opening order and the effect granted once all are open.
/// </summary>
[CreateAssetMenu]
public class AcupointsData : ScriptableObject
{
    /// <summary>
    /// Unity stores enum fields in assets by value, so inserting a member shifts the effect of
    /// every later one in existing assets.
    /// </summary>
    public enum EffectType
    {
        None,
        D_AtkMulti,         //双倍攻击倍率
        D_BonusMulti,       //双倍收益倍率
        AutoDuration,       //自动合成持续时间
        D_AtkDuration,      //双倍攻击持续时间
        D_BonusDuration,    //双倍收益持续时间
        GainAcuEnhance,     //打坐加强
        TreasureAddition,   //关卡宝箱额外秘籍
    }

    [Serializable]
    public class Acupoint
    {
        [Header("穴位名称")]
        public string acupName;

        [Header("攻击加成")]
        public float atkAddtion;

        [Header("生命加成")]
        public float hpAddtion;

        [Header("所需真气")]
        public double needMat;
    }

    [Serializable]
    public class EffectData
    {
        [Header("效果类型")]
        public EffectType effectType;

        [Header("效果参数")]
        public string[] effectParams;
    }

    [Header("经脉UID")]
    public int uid;

    [Header("经脉名称")]
    public string totalName;

    [Header("解锁关卡")]
    public int unlockSceneLevel;

    [Header("经脉界面")]
    public GameObject acupointUI;

    /// <summary>
    /// List order is the opening order. All of them must be open for effectData to apply.
    /// </summary>
    [Header("穴位列表")]
    public List<Acupoint> acupoints;

    [Header("全部打通效果")]
    public EffectData effectData;
}
