/*
 * Tracks the player's progress in one skill group and the slot currently in use. For each slot it
 * keeps a star level, a material count and a recorded maximum level. The group's static config
 * comes from GameConfigMgr by group type and is cached on first use. The per-slot lists are
 * indexed by slot and must match the config's slot count, which GetDefault ensures. Gaining
 * material can unlock a locked slot or flag an affordable upgrade, and a level-up makes the
 * player's status recompute skill health and power.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillGroup {
	/// <summary>
	/// Star level per slot, where 0 means the slot is still locked.
	/// </summary>
	public List<int> skillStarLevel = new List<int>();
	/// <summary>
	/// Upgrade material held per slot, reduced by the cost when a star is gained.
	/// </summary>
	public List<int> skillStarMats = new List<int>();



	/// <summary>
	/// Highest level recorded per slot by CheckMaxLevel, padded with zeros on demand when the list
	/// is empty.
	/// </summary>
	public List<int> skillMaxLevel = new List<int>();

    public int groupIndex;
	/// <summary>
	/// Stored as an int and cast back to GroupType wherever the config or callbacks need it.
	/// </summary>
	public int groupType = (int)SkillGroupData.GroupType.A;

	private SkillGroupData _groupData;
	private System.Action<SkillGroupData.GroupType, int> onChangeGroupIndexCB;

	/// <summary>
	/// Cached after the first lookup, so a later change to groupType does not replace the config
	/// already loaded.
	/// </summary>
	private SkillGroupData groupData {
		get {
			if (_groupData == null)
			{
				_groupData = MonoSinglton<GameConfigMgr>.Instance.FindSkillGroup((SkillGroupData.GroupType)groupType);
			}

			return _groupData;
		}
	}

	public int MaxStarLevel(int _groupIndex)
	{
		return groupData.MaxStarLevel(_groupIndex);
	}

	/// <summary>
	/// Only a star level above 0 counts as unlocked. An index past the end returns false, but a
	/// negative index still throws.
	/// </summary>
	public bool isGroupUnlock(int groupIndex) {
		if (groupIndex < skillStarLevel.Count && skillStarLevel[groupIndex] > 0) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Asking for a locked slot leaves groupIndex unchanged and fires no callback.
	/// </summary>
	public bool ChangeGroupIndex(int groupIndex) {
		bool isUlock = isGroupUnlock(groupIndex);
		if (isUlock)
		{
			this.groupIndex = groupIndex;
			if (onChangeGroupIndexCB != null) {
				onChangeGroupIndexCB((SkillGroupData.GroupType)groupType, this.groupIndex);
			}
		}
		
		return isUlock;
	}

	/// <summary>
	/// Handlers accumulate on the delegate, so a handler added twice is called twice.
	/// </summary>
	public void AddGroupIndexCB(System.Action<SkillGroupData.GroupType, int> cb) {
		onChangeGroupIndexCB += cb;
	}

	public void RemoveGroupIndexCB(System.Action<SkillGroupData.GroupType, int> cb) {
		if (onChangeGroupIndexCB != null) {
			onChangeGroupIndexCB -= cb;
		}
	}

    public SkillData GetCurrentSkill() {
		return GetSkillData(groupIndex);
    }

    /// <summary>
    /// Looks up the row for the slot's exact star level. If no row has that level, the config
    /// returns null and reading skillData throws NullReferenceException.
    /// </summary>
    public SkillData GetSkillData(int _groupIndex) {
		if(_groupIndex >= skillStarLevel.Count)
		{
			return null;
		}
        int starLevel = skillStarLevel[_groupIndex];
		
		return groupData.GetSingleSkillData(_groupIndex, starLevel).skillData;
    }

	/// <summary>
	/// Treats star 0 as star 1, so a locked slot yields its first-star skill.
	/// </summary>
	public SkillData GetSkillDataOrDefault(int _groupIndex) {
		if(_groupIndex >= skillStarLevel.Count)
		{
			return null;
		}
        int starLevel = skillStarLevel[_groupIndex];
		if(starLevel==0)
		{
			starLevel = 1;
		}
		return groupData.GetSingleSkillData(_groupIndex, starLevel).skillData;
    }

	public SkillData GetSkillData(int _groupIndex, int star) {
        return groupData.GetSingleSkillData(_groupIndex, star).skillData;
    }

	public Sprite GetCurrentIcon() {
		return GetIcon(groupIndex);
	}

	public Sprite GetIcon(int _groupIndex) {
		if(_groupIndex>=groupData.groupSkillDatas.Count)
		{
			return null;
		}
		return groupData.groupSkillDatas[_groupIndex].groupSkillIcon;
	}

    public SkillGroupData.SingleSkillData GetCurrentSingleSkill() {
		return GetSingleSkillData(groupIndex);
    }

	/// <summary>
	/// Raises star levels of 0 or below to 1. Unlike GetSkillData, it has no bounds check on the
	/// index.
	/// </summary>
	public SkillGroupData.SingleSkillData GetSingleSkillData(int _groupIndex) {
		int starLevel = skillStarLevel[_groupIndex];

		if (starLevel <= 0) {
			starLevel = 1;
		}

		return GetSingleSkillData(_groupIndex, starLevel);
	}

	public SkillGroupData.SingleSkillData GetSingleSkillData(int _groupIndex, int star) {
		return groupData.GetSingleSkillData(_groupIndex, star);
	}

	/// <summary>
	/// The number of star rows is the cap. Below it, enough material buys one star and deducts the
	/// cost, otherwise the level stays. The player's skill health and power are recomputed on every
	/// call, even when nothing changed.
	/// </summary>
	public void SkillLevelUp(int _groupIndex) {
		var maxLevel = groupData.groupSkillDatas[_groupIndex].starSkillList.Count;

		int curLevel = skillStarLevel[_groupIndex];
		if (curLevel < maxLevel) {
			var needMat = GetNextNeedMat(_groupIndex);
			var curMat = GetCurMat(_groupIndex);
			if (curMat >= needMat) {
				curMat -= needMat;
				skillStarMats[_groupIndex] = curMat;
				curLevel++;
			}
		}
        skillStarLevel[_groupIndex] = curLevel;
		//刷新技能提升影响人物属性
		MonoSinglton<BattleManager>.Instance.playerCtl.Status.CalculateSkillHealth();
		//强化过后重新计算一些战力
		MonoSinglton<BattleManager>.Instance.playerCtl.Status.RefreshPower();
		MonoSinglton<GameManager>.Instance.SyncHaveItemLevelUp();
	}

	public int GetStarLevel(int _groupIndex)
	{
		return skillStarLevel[_groupIndex];
	}

	/// <summary>
	/// Fills an empty list with one zero per config slot before reading, so the index is valid for
	/// a record whose list was never populated.
	/// </summary>
	public int GetMaxLevel(int _groupIndex) {
		if (skillMaxLevel.Count == 0) {
			for (int i = 0; i < groupData.groupSkillDatas.Count; i++) {
				skillMaxLevel.Add(0);
			}
		}
		return skillMaxLevel[_groupIndex];
	}

	/// <summary>
	/// Updates only the current slot, and only when level exceeds the stored maximum, saving the
	/// game only in that case.
	/// </summary>
	public void CheckMaxLevel(int level) {
		if (skillMaxLevel.Count == 0) {
			for (int i = 0; i < groupData.groupSkillDatas.Count; i++) {
				skillMaxLevel.Add(0);
			}
		}

		if (skillMaxLevel[groupIndex] < level) {
			skillMaxLevel[groupIndex] = level;
			MonoSinglton<GameManager>.Instance.Save();
		}
	}

	/// <summary>
	/// The cost comes from the next star's row, so at star 2 it returns the needMat of star 3. At
	/// the cap it returns int.MaxValue so that no material count can satisfy it.
	/// </summary>
	public int GetNextNeedMat(int _groupIndex) {
		int curLevel = skillStarLevel[_groupIndex];

		if (curLevel < groupData.groupSkillDatas[_groupIndex].starSkillList.Count) {
			curLevel++;
			return GetSingleSkillData(_groupIndex, curLevel).needMat;
		}

		return int.MaxValue;
	}

	public int GetCurMat(int _groupIndex) {
		return skillStarMats[_groupIndex];
	}

	public bool canLevelUp(int _groupIndex) {
		var nextMat = GetNextNeedMat(_groupIndex);
		if (GetCurMat(_groupIndex) >= nextMat) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Adds the material first. If the slot is locked and now holds enough for star 1, it unlocks
	/// through SkillLevelUp and records a "&lt;type&gt;#&lt;index&gt;" hint such as "B#2" in player
	/// data and on the main screen. Otherwise it only sets a flag when an upgrade is affordable.
	/// The game is saved in every case.
	/// </summary>
	public void GainMat(int _groupIndex, int matCount) {
		int curMatCount = skillStarMats[_groupIndex];
		curMatCount += matCount;
		skillStarMats[_groupIndex] = curMatCount;

		int nextNeedMat = GetNextNeedMat(_groupIndex);

		if (GetStarLevel(_groupIndex) == 0 && curMatCount >= nextNeedMat) {  // 未解锁
			SkillLevelUp(_groupIndex);
			MonoSinglton<GameManager>.Instance.GetPlayerData().newSkillHint.Add(groupData.groupType + "#" + _groupIndex);
			MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main").AddNewSkillShow(groupData.groupType + "#" + _groupIndex);
		} else if (canLevelUp(_groupIndex)) {
			MonoSinglton<GameManager>.Instance.GetPlayerData().haveItemLevelUp = true;
		}

		MonoSinglton<GameManager>.Instance.Save();
	}

	/// <summary>
	/// Creates a fresh record where only group A starts with slot 0 at star 1. All other slots, and
	/// every slot of groups B and C, start locked with zero material and zero max level.
	/// </summary>
	public static SkillGroup GetDefault(SkillGroupData.GroupType groupType) {
		var ret = new SkillGroup();
		ret.groupIndex = 0;
        ret.groupType = (int)groupType;
		var groupData = MonoSinglton<GameConfigMgr>.Instance.FindSkillGroup(groupType);
		if (groupType == SkillGroupData.GroupType.A) {
			ret.skillStarLevel.Add(1);
		}
		else {
			ret.skillStarLevel.Add(0);
		}
		// Starts at 1 because slot 0 was already added above.
		for (int i = 1; i < groupData.groupSkillDatas.Count; i++) {
			ret.skillStarLevel.Add(0);
		}

		for (int i = 0; i < groupData.groupSkillDatas.Count; i++) {
			ret.skillStarMats.Add(0);
			ret.skillMaxLevel.Add(0);
		}
		return ret;
	}
}
