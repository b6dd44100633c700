/*
 * Defines a skill group's config asset: a group type and a list of slots, each with an icon and a
 * CSV text asset. LoadSingleSkillData parses that CSV into per-star rows, and lookups find a row
 * by slot and star level. EquipGroup is a small read-only pairing of a level with a player
 * SkillGroup.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipGroup {

	public int groupLv {
		get;
		private set;
	}

	public SkillGroup group {
		get;
		private set;
	}

    public EquipGroup(int lv, SkillGroup group)
    {
        groupLv = lv;
		this.group = group;
    }
}

[CreateAssetMenu]
public class SkillGroupData : ScriptableObject
{
	public enum GroupType
	{
		A,
		B,
		C
	};

	[Header("Group类别")]
	public GroupType groupType;

	[Header("全组技能(A1-A4)")]
	public List<GroupSkillData> groupSkillDatas = new List<GroupSkillData>();

	[System.Serializable]
	public class GroupSkillData
	{
		[Header("组技能图标")]
		public Sprite groupSkillIcon;

		[HideInInspector]
		public List<SingleSkillData> starSkillList = new List<SingleSkillData>();

		[Header("单组技能配置表")]
		public TextAsset SingleSkillListTable;
		public void LoadSingleSkillData()
		{
			// Without a table asset the list keeps whatever it already held.
			if(null != SingleSkillListTable)
			{
				SingleSkillTable singleSkillTable=new SingleSkillTable();
				Singlton<CSVTableManager>.Instance.LoadTableDirectly(SingleSkillListTable.text,singleSkillTable);
				starSkillList=singleSkillTable.GetSingelSkillDatas();
			}
		}

	}

	[System.Serializable]
	public class SingleSkillData
	{
		[Header("星级")]
		public int starLevel;

		[Header("技能数据")]
		public SkillData skillData;

		[Header("升级所需材料")]
		public int needMat;

		[Header("技能血量")]
		public double BaseHealth;

		[Header("技能攻击")]
		public double BaseAttack;

		[Header("附加Buff类型")]
		public BuffData buffData;

		[Header("离线奖励")]
		public double offlineBonus;
	}

	/// <summary>
	/// Linear search by star level that returns null when nothing matches, for example star 0 or a
	/// star beyond the table.
	/// </summary>
	public SingleSkillData GetSingleSkillData (int index, int starLevel) {
		foreach (var item in groupSkillDatas[index].starSkillList) {
			if (item.starLevel == starLevel) return item;
		}
		return null;
	}

	/// <summary>
	/// Counts rows, so this equals the top star only when stars run from 1 upward without gaps.
	/// </summary>
	public int MaxStarLevel(int _groupIndex)
	{ 
		return groupSkillDatas[_groupIndex].starSkillList.Count;
	}

}
