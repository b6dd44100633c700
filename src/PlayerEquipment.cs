/*
 * Represents one owned equipment item as a quality level, an upgrade level and a lock flag, tied
 * to the config entry that GameConfigMgr returns for its identity. The item is rebuilt from a
 * comma-separated save string, and ToSaveString writes the fields back in the same order. Each
 * bonus getter resolves levelSetup from the current quality and level, walks that setup's effect
 * list, and sums the numeric parameter of one effect type. Because nothing is cached, results
 * follow any later change to qualityLevel or equipmentLevel. The sprite getters index their name
 * arrays by the quality enum's integer value.
 */
using System;
using System.Globalization;
using UnityEngine;

public class PlayerEquipment {

	/// <summary>
	/// Indexed by (int)qualityLevel, so the order must follow QualityLevel's declared order and
	/// hold one entry per value, or getQualitySprite throws IndexOutOfRangeException.
	/// </summary>
	string[] qualitySprites = { 
		"UI_Equip_frame_lv1",
		"UI_Equip_frame_lv2", 
		"UI_Equip_frame_lv3", 
		"UI_Equip_frame_lv4",
		"UI_Equip_frame_lv5",
	};

	/// <summary>
	/// Indexed the same way as qualitySprites, and the first two quality levels share one frame.
	/// </summary>
	string[] qualityBgSprites = {
		"UI_Skills_frame_1", // Grey,
		"UI_Skills_frame_1", // White
		"UI_Skills_frame_2", // Blue
		"UI_Skills_frame_3", // Purple
		"UI_Skills_frame_4", // Gold
	};

    public QualityLevel qualityLevel;
	public EquipmentData equipmentData;

	public int equipmentLevel = 1;

	public bool isLock; // 是否已锁定

	/// <summary>
	/// Looked up on every read rather than stored, so it always reflects the current qualityLevel.
	/// </summary>
	public EquipmentData.QualitySetup qualitySetup {
		get {
			return equipmentData.FindQualityByLevel(qualityLevel);
		}
	}

	/// <summary>
	/// Rebuilt on each access, and every bonus getter below reads it once per call to get the
	/// effect list for the current quality and level.
	/// </summary>
	public EquipmentData.LevelSetUp levelSetup {
		get {
			return equipmentData.FindLevelSetUp(qualityLevel, equipmentLevel);
		}
	}

	public Sprite getQualitySprite() {
		// Resources.Load searches a Resources folder for UI/Equip/<name> and yields null when the
		// asset is missing or is not a Sprite.
		return Resources.Load("UI/Equip/" + qualitySprites[(int)qualityLevel], typeof(Sprite)) as Sprite;
	}

	public Sprite getQualityBgSprite()
	{
		return Resources.Load("UI/Skill/" + qualityBgSprites[(int)qualityLevel], typeof(Sprite)) as Sprite;
	}

	/// <summary>
	/// Reads "&lt;identity&gt;,&lt;quality&gt;,&lt;level&gt;[,&lt;lock&gt;]". For example,
	/// "&lt;identity&gt;,Gold,0,1" loads Gold at level 1 through the clamp below, and locked. Fewer
	/// than three fields throws IndexOutOfRangeException, and an unknown quality name makes
	/// Enum.Parse throw ArgumentException.
	/// </summary>
	public PlayerEquipment(string saveString) {
		
		string[] equipmentString = saveString.Split(',');
		string equipmentIdentity = equipmentString[0];
		qualityLevel = (QualityLevel)Enum.Parse(typeof(QualityLevel), equipmentString[1]);
		// Clamps the level to at least 1, so a saved 0 or a negative number loads as 1. The other
		// constructor has no such clamp.
		equipmentLevel = Math.Max(int.Parse(equipmentString[2]), 1);

		equipmentData = MonoSinglton<GameConfigMgr>.Instance.FindEquipmentData(equipmentIdentity);

		// A three-field string leaves isLock false, and any fourth field other than exactly "1"
		// also reads as unlocked.
		if (equipmentString.Length > 3)
		{
			isLock = equipmentString[3].Equals("1");  // 0 或 1， 默认0
		}

	}

	/// <summary>
	/// Stores level exactly as given, without the minimum of 1 used by the save-string constructor,
	/// and isLock starts false.
	/// </summary>
	public PlayerEquipment(string identity, QualityLevel quality, int level = 1) {
		qualityLevel = quality;
		equipmentLevel = level;

		equipmentData = MonoSinglton<GameConfigMgr>.Instance.FindEquipmentData(identity);
	}

	/// <summary>
	/// 设置装备锁定状态
	/// </summary>
	/// <param name="isLock">If set to <c>true</c> is lock.</param>
	public void setLock(bool isLock) {
		this.isLock = isLock;
	}

	/// <summary>
	/// Sums the first parameter of every AtkAddition effect at the current level. For example,
	/// effects "0.1" and "0.05" give 0.15, and no match gives 0. The invariant culture makes "0.1"
	/// parse the same under any device locale.
	/// </summary>
	public float GetAtkAddtion() {

		float atkValue = 0.0f;
		foreach (EquipmentData.EquipmentEffect effect in levelSetup.equipmentEffects) {
			if (effect.effectType == EquipmentData.EffectType.AtkAddition)
			{
				atkValue += float.Parse(effect.effectParams[0], CultureInfo.InvariantCulture);
			}
		}
		return atkValue;
	}

	/// <summary>
	/// Same summation as GetAtkAddtion, applied to HpAddition effects.
	/// </summary>
	public float GetHpAddtion() {

		float hpValue = 0.0f;
		foreach (EquipmentData.EquipmentEffect effect in levelSetup.equipmentEffects) {
			if (effect.effectType == EquipmentData.EffectType.HpAddition)
			{
				hpValue += float.Parse(effect.effectParams[0], CultureInfo.InvariantCulture);
			}
		}
		return hpValue;
	}

	/// <summary>
	/// The key is the group type name plus the one-based index, so group A with index 0 matches an
	/// effect whose first parameter is "A,1". The added value comes from the second parameter.
	/// </summary>
	public float GetGroupSkillAtkEnhance(SkillGroupData.GroupType groupType, int groupIndex) {

		string typeId = groupType.ToString() + "," + (groupIndex + 1);
		float byValue = 0.0f;
		foreach (EquipmentData.EquipmentEffect effect in levelSetup.equipmentEffects) {

			if (effect.effectType == EquipmentData.EffectType.EnhanceSkillAtk && 
				typeId == effect.effectParams[0]) {

				byValue += float.Parse(effect.effectParams[1], CultureInfo.InvariantCulture);
			}
		}
		return byValue;
	}

	/// <summary>
	/// Same key matching as GetGroupSkillAtkEnhance, applied to EnhanceSkillHp effects.
	/// </summary>
	public float GetGroupSkillHpEnhance(SkillGroupData.GroupType groupType, int groupIndex) {
		string typeId = groupType.ToString() + "," + (groupIndex + 1);
		float byValue = 0.0f;
		foreach (EquipmentData.EquipmentEffect effect in levelSetup.equipmentEffects) {

			if (effect.effectType == EquipmentData.EffectType.EnhanceSkillHp && 
				typeId == effect.effectParams[0]) {

				byValue += float.Parse(effect.effectParams[1], CultureInfo.InvariantCulture);
			}
		}
		return byValue;
	}


	/// <summary>
	/// Sums the first parameter of HealAddition effects and returns 0 when none exist. The two
	/// getters that follow do the same for DoubleAddition and MoneyAddition.
	/// </summary>
	public float GetHealAddtion() {

		float healValue = 0.0f;
		foreach (EquipmentData.EquipmentEffect effect in levelSetup.equipmentEffects) {
			if (effect.effectType == EquipmentData.EffectType.HealAddition)
			{
				healValue += float.Parse(effect.effectParams[0], CultureInfo.InvariantCulture);
			}
		}
		return healValue;
	}

	public float GetDoubleAddtion() {
		float doubleValue = 0.0f;
		foreach (EquipmentData.EquipmentEffect effect in levelSetup.equipmentEffects) {
			if (effect.effectType == EquipmentData.EffectType.DoubleAddition)
			{
				doubleValue += float.Parse(effect.effectParams[0], CultureInfo.InvariantCulture);
			}
		}
		return doubleValue;
	}

	public float GetMoneyAddtion() {
		float moneyValue = 0.0f;
		foreach (EquipmentData.EquipmentEffect effect in levelSetup.equipmentEffects) {
			if (effect.effectType == EquipmentData.EffectType.MoneyAddition)
			{
				moneyValue += float.Parse(effect.effectParams[0], CultureInfo.InvariantCulture);
			}
		}
		return moneyValue;
	}

	/// <summary>
	/// Returns true at the first EnhanceBuffValue effect naming the paidu buff type, without
	/// reading its value parameter.
	/// </summary>
	public bool GetQaingQuSan() {
		foreach (EquipmentData.EquipmentEffect effect in levelSetup.equipmentEffects) {
			if (effect.effectType == EquipmentData.EffectType.EnhanceBuffValue)
			{
				if(CBuffType.paidu.ToString() == effect.effectParams[0])
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Sums the second parameter of EnhanceBuffValue effects whose first parameter equals the buff
	/// type's enum name.
	/// </summary>
	public float GetBuffValueEnhance(CBuffType cBuffType)
	{
		float fAdd = 0.0f;
		foreach (EquipmentData.EquipmentEffect effect in levelSetup.equipmentEffects) {
			if (effect.effectType == EquipmentData.EffectType.EnhanceBuffValue)
			{
				if(cBuffType.ToString() == effect.effectParams[0])
				{
					fAdd += float.Parse(effect.effectParams[1], CultureInfo.InvariantCulture);
				}
			}
		}
		return fAdd;
	}
	/// <summary>
	/// Works like GetBuffValueEnhance but reads EnhanceBuffRound effects with int.Parse, so a
	/// decimal such as "1.5" throws FormatException.
	/// </summary>
	public int GetBuffRoundEnhance(CBuffType cBuffType)
	{
		int roundAdd = 0;
		foreach (EquipmentData.EquipmentEffect effect in levelSetup.equipmentEffects) {
			if (effect.effectType == EquipmentData.EffectType.EnhanceBuffRound)
			{
				if(cBuffType.ToString() == effect.effectParams[0])
				{
					roundAdd += int.Parse(effect.effectParams[1]);
				}
			}
		}
		return roundAdd;
	}
	public float GetCriticalDmgEnhance() {
		float criticalValue = 0.0f;
		foreach (EquipmentData.EquipmentEffect effect in levelSetup.equipmentEffects) {
			if (effect.effectType == EquipmentData.EffectType.EnhanceCriticalDmg)
			{
				criticalValue += float.Parse(effect.effectParams[0], CultureInfo.InvariantCulture);
			}
		}
		return criticalValue;
	}

	/// <summary>
	/// Writes the fields in the order the save-string constructor reads them, with the lock stored
	/// as "1" or "0".
	/// </summary>
	public string ToSaveString() {
		return equipmentData.Identity + "," + qualityLevel.ToString() + "," + equipmentLevel + "," + (isLock ? "1" : "0");
	}

	/// <summary>
	/// 是否可升级
	/// </summary>
	/// <returns><c>true</c>, if lv up was caned, <c>false</c> otherwise.</returns>
	public bool CanLvUp() {
		// Every quality other than Gold reports true at any level. Only Gold is capped by its
		// number of level entries: with 10 entries, levels 1 to 9 return true and level 10 returns
		// false.
		if (qualityLevel != QualityLevel.Gold) {
			return true;
		}

		return equipmentLevel < qualitySetup.levelSetUps.Count;
	}
}
