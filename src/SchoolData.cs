/*
 * Declares the sect feature's editor config together with its static disciple and mission tables.
 * It also declares the serializable save records for sect progress, the mission list and each
 * disciple's level, experience and state.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// CreateAssetMenu lets a SchoolData asset be created from the Unity Assets menu.
/// </summary>
[CreateAssetMenu]
public class SchoolData : ScriptableObject {

	[Header("单日刷新任务的最大次数")]
	public int maximumDailyRefreshMissionCount;

	[Header("任务倒计时时间")]
	public long missionCutdownTime;

	/// <summary>
	/// Together with addMissionCount_maximum, this sets the range for how many missions one refill
	/// adds.
	/// </summary>
	[Header("每次添加任务的最小数量")]
	public int addMissionCount_minimum;

	[Header("每次添加任务的最大数量")]
	public int addMissionCount_maximum;

	[Header("看广告减的时间")]
	public long watchAdReduceTime;

	[Header("弟子信息")]
	public DiscipleStaticData[] disciple;

	[HideInInspector]
	[Header("任务信息")]
	public MissionStaticData[] mission;
}

/// <summary>
/// 门派存档
/// </summary>
[System.Serializable]
public class SchoolSavaData {

	/// <summary>
	/// 是否第一次进入门派
	/// </summary>
	public bool isFirstEnterSchool;

	/// <summary>
	/// 门派名字
	/// </summary>
	public string schoolName;

	/// <summary>
	/// 门派经验
	/// </summary>
	public int totalExp;

	/// <summary>
	/// 任务倒计时的时间
	/// </summary>
	public string cutdownBeginTime;

	/// <summary>
	/// 每天刷新任务的次数
	/// </summary>
	public int dailyRefreshMissionCount;

	/// <summary>
	/// 每个任务存档信息
	/// </summary>
	public List<MissionSavaData> eachMissionInfo;

	/// <summary>
	/// 弟子存档
	/// </summary>
	public DiscipleSavaData[] discipleSavaData;
}

/// <summary>
/// 弟子静态信息表
/// </summary>
[System.Serializable]
public class DiscipleStaticData {

	/// <summary>
	/// Per the headers, headicon is the unlocked avatar and unlockIcon is the one shown while the
	/// disciple is still locked, which is the reverse of what the field names suggest.
	/// </summary>
	[Header("解锁状态的头像")]
	public Sprite headicon;

	[Header("未解锁状态的头像")]
	public Sprite unlockIcon;

	[Header("名字")]
	public string name;

	[Header("初始战力")]
	public int initFighting;

	[Header("每升一级增加的经验")]
	public int addExp;

	[Header("每升一级增加的战力")]
	public int addFighting;

	[Header("招募所需的声望")]
	public int recruitExp;

	[Header("解锁技能的等级")]
	public int unlockSkillLevel;

	/// <summary>
	/// Reuses the equipment effect record, so a disciple's unlocked skill carries the same effect
	/// type plus string parameters as gear.
	/// </summary>
	[Header("解锁的技能")]
	public List<EquipmentData.EquipmentEffect> skill;
}

/// <summary>
/// 任务静态信息表
/// </summary>
[System.Serializable]
public class MissionStaticData {

	[Header("任务名")]
	public string missionName;

	/// <summary>
	/// The header labels this as the mission level, although the field is named missionType.
	/// </summary>
	[Header("任务等级")]
	public int missionType;

	[Header("所需的战力")]
	public int needFighting;

	[Header("任务所需时间")]
	public long time;

	[Header("增加的声望")]
	public int addTotalExp;

	[Header("增加的经验")]
	public int addExp;

	/// <summary>
	/// Header gives this as the number of disciples the mission takes.
	/// </summary>
	[Header("任务人数")]
	public int missionPerson;
    
	[Header("获得的物品类型")]
	public ItemType itemType;

	[Header("铁块数量")]
	public int matCount;

	[Header("元宝数量")]
	public int goldCount;

	[Header("获得武功秘籍类型")]
	public SkillGroupData.GroupType skillType_big;

	/// <summary>
	/// Picks the specific manual within the group chosen by skillType_big.
	/// </summary>
	[Header("获得的具体的武功秘籍")]
	public int skillType_small;

 	[Header("装备标识")]
    public string equipIdentity;

	[Header("装备等级")]
    public QualityLevel equipLevel;

	[Header("秘籍数量")]
    public int skillCount;

	[Header("装备数量")]
    public int equipCount;
}

/// <summary>
/// 弟子动态存档信息
/// </summary>
[System.Serializable]
public class DiscipleSavaData {

	public int level;

	public int exp;

	public int state;
}

/// <summary>
/// 任务存档
/// </summary>
[System.Serializable]
public class MissionSavaData {

	/// <summary>
	/// 是否存的是任务，否则存的是单个弟子信息
	/// </summary>
	public bool isTask;

	/// <summary>
	/// 看广告的次数
	/// </summary>
	public int watchAdCount;

	/// <summary>
	/// 任务开始的时间
	/// </summary>
	public string missionBeginTime;

	/// <summary>
	/// 任务状态
	/// </summary>
	public int missionState;

	/// <summary>
	/// 静态表的任务Index
	/// </summary>
	public int missionIndex;

	/// <summary>
	/// 派遣的弟子index列表
	/// </summary>
	public List<int> discipleIndexList;
}
