/*
 * Editor asset for one skill move: its id, display names and per-second income. It also has a
 * multi-step flag with a list of step records, each carrying its own state name, animation and
 * attack range.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu]
public class SkillData : ScriptableObject {

	[Header("UID")]
    public string identity;

	[Header("招式名称")]
	public string skillName;

	[Header("招式简称")]
	public string skillTypeName;

	[HideInInspector]
	[Header("攻击距离")]
	public float attackDistance;

	[Header("每秒收益")]
	public ulong outputMoneySecond;

	[HideInInspector]
	[Header("状态Type")]
	public string stateName;

	[HideInInspector]
	[Header("动画")]
	public string animation;

	[Header("是否是多段技能")]
	public bool isMultiStepSkill;

	[HideInInspector]
	[Header("技能阶段数据")]
	public List<SkillStepData> skillStepList;

	/// <summary>
	/// Defaults to a single damage hit.
	/// </summary>
	[Header("伤害段数")]
	public int DamageStepCount = 1;

	[System.Serializable]
	public class SkillStepData 
	{
		[Header("状态Type")]
		public string stateName;

		[Header("动画")]
		public string animation;

		[Header("攻击距离")]
		public float attackDistance;
		
	}
}
