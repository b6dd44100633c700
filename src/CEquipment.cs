/*
 * Holds at most one equipment per equipment type for a character and turns the equipped set into
 * combat multipliers and bonuses. Every successful gain or loss rebuilds the set-effect cache,
 * pushes new totals into the controller's status through onChangeEquipment, and writes the
 * equipped list back to the save data. The addition and enhance getters each sum two sources: each
 * item's own contribution and every active set effect of the matching type, parsed from its string
 * parameters. The attack, health, group skill and heal totals start from 1, and the rest start
 * from 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

[RequireComponent(typeof(CControler))]
public class CEquipment : MonoBehaviour
{
    /// <summary>
    /// Cached in Awake. RequireComponent guarantees a CControler on the same object, and every gain
    /// or loss reaches the status through it.
    /// </summary>
    CControler cControler;
    private void Awake()
    {
        cControler = GetComponent<CControler>();
    }
    // Start is called before the first frame update
    void Start()
    {

    }


    /// <summary>
    /// Equipped items keyed by type, so a second item of an already-filled type is refused rather
    /// than replacing the first.
    /// </summary>
    Dictionary<EquipmentData.EquipmentTpye, PlayerEquipment> CEquipments = new Dictionary<EquipmentData.EquipmentTpye, PlayerEquipment>();

    /// <summary>
    /// Active set effects per unit identity, rebuilt from scratch by CheckUnit after every change.
    /// The getters read only this cache.
    /// </summary>
    Dictionary<string, List<UnitData.UnitEffect>> unitEffects = new Dictionary<string, List<UnitData.UnitEffect>>();

    /// <summary>
    /// Working tally of how many equipped items share each unit identity, also rebuilt in
    /// CheckUnit.
    /// </summary>
    Dictionary<string, int> unitCount = new Dictionary<string, int>();

    /// <summary>
    /// Loads a saved list of quality identities. Entries equal to the text Null stand for empty
    /// slots and are skipped.
    /// </summary>
    public void InitCEquipment(List<string> usedEquipments)
    {
        List<string> usedQualityIdentities = new List<string>();
        usedQualityIdentities.AddRange(usedEquipments);

        foreach (var item in usedQualityIdentities)
        {
            if (item != "Null")
            {
                PlayerEquipment playerEquipment = new PlayerEquipment(item);
                // Each item goes through GainEquipment, so set effects, status refresh and save
                // run once per loaded item. A later item of an already-filled type is logged and
                // dropped.
                GainEquipment(playerEquipment);
            }
        }

    }

    /// <summary>
    /// Returns null when that type slot is empty.
    /// </summary>
    public PlayerEquipment GetPlayerEquipment(EquipmentData.EquipmentTpye equipmentTpye)
    {
        if (CEquipments.ContainsKey(equipmentTpye))
        {
            return CEquipments[equipmentTpye];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Returns true only when the type slot was free.
    /// </summary>
    public bool GainEquipment(PlayerEquipment equip)
    {
        if (!CEquipments.ContainsKey(equip.equipmentData.equipmentTpye))
        {
            CEquipments.Add(equip.equipmentData.equipmentTpye, equip);
            // Order matters: set effects must be rebuilt before onChangeEquipment reads the
            // totals, and the save runs last.
            CheckUnit();
            cControler.Status.onChangeEquipment(this);
            this.SaveCurEquipment();
            return true;
        }
        else
        {
            // The warning names the item already in the slot, not the refused one.
            Debug.LogWarning(string.Format("CEquipment Warning:\r\nAlreadly Has Same Type Equipment ,type is <{0}>,equipement name is <{1}>", equip.equipmentData.equipmentTpye, CEquipments[equip.equipmentData.equipmentTpye].qualitySetup.equipmentName));
            return false;
        }
    }

    /// <summary>
    /// Removes whatever item occupies the given item's type slot, even if it is a different
    /// instance. An empty slot does nothing and skips refresh and save.
    /// </summary>
    public void LoseEquipment(PlayerEquipment equip)
    {
        if (CEquipments.ContainsKey(equip.equipmentData.equipmentTpye))
        {
            CEquipments.Remove(equip.equipmentData.equipmentTpye);
            CheckUnit();
            cControler.Status.onChangeEquipment(this);
            this.SaveCurEquipment();
        }
    }

    /// <summary>
    /// Rebuilds set effects in two passes. First it counts equipped items per non-empty unit
    /// identity, then for each unit it takes every effect whose activeCount is at most that count.
    /// Example: three items of one unit whose effects need 2 and 4 pieces activate only the 2-piece
    /// effect, while four items activate both and they stack.
    /// </summary>
    void CheckUnit()
    {
        unitEffects.Clear();
        unitCount.Clear();
        foreach (var item in CEquipments)
        {
            string unit = item.Value.qualitySetup.unitIdentity;
            if (!string.IsNullOrEmpty(unit))
            {
                if (!unitCount.ContainsKey(unit))
                {
                    unitCount.Add(unit, 0);
                }

                unitCount[unit]++;
            }
        }

        foreach (var item in unitCount)
        {
            // Looks up the unit's effect table in the game config by identity.
            UnitData unitData = MonoSinglton<GameConfigMgr>.Instance.FindUnitsData(item.Key);

            for (int i = 0; i < unitData.unitEffects.Count; i++)
            {
                if (item.Value >= unitData.unitEffects[i].activeCount)
                {
                    if (!unitEffects.ContainsKey(item.Key))
                    {
                        unitEffects.Add(unitData.identity, new List<UnitData.UnitEffect>());
                    }

                    unitEffects[item.Key].Add(unitData.unitEffects[i]);
                }
            }
        }
    }

    /// <summary>
    /// Multiplier that starts at 1 and adds each item's attack addition plus the first parameter of
    /// every active AtkAddition set effect. Example: items giving 0.1 and 0.2 plus one set effect
    /// of 0.15 yield 1.45. CStatus stores the result as equip_atk_addtion.
    /// </summary>
    public float GetTotalAtkAddtion()
    {
        float total = 1;

        foreach (var item in CEquipments)
        {
            total += item.Value.GetAtkAddtion();
        }

        foreach (var item in unitEffects)
        {
            foreach (var effect in item.Value)
            {
                if (effect.unitEffect.effectType == EquipmentData.EffectType.AtkAddition)
                {
                    // Parameters are parsed with the invariant culture, so a dot decimal reads the
                    // same under every system locale.
                    total += float.Parse(effect.unitEffect.effectParams[0], CultureInfo.InvariantCulture);
                }
            }
        }



        return total;
    }

    /// <summary>
    /// Same scheme as the attack total, using HpAddition effects. The result becomes
    /// equip_hp_addtion.
    /// </summary>
    public float GetTotalHpAddtion()
    {
        float total = 1;

        foreach (var item in CEquipments)
        {
            total += item.Value.GetHpAddtion();
        }

        foreach (var item in unitEffects)
        {
            foreach (var effect in item.Value)
            {
                if (effect.unitEffect.effectType == EquipmentData.EffectType.HpAddition)
                {
                    total += float.Parse(effect.unitEffect.effectParams[0], CultureInfo.InvariantCulture);
                }
            }
        }

        return total;
    }

    /// <summary>
    /// Bonus multiplier for one skill group. Set effects name their group in parameter 0 as the
    /// group type's name, a comma and a one-based index, with the value in parameter 1. So
    /// groupIndex 0 of a type matches that type's name followed by ,1.
    /// </summary>
    public float GetGroupSkillAtkEnhance(SkillGroupData.GroupType groupType, int groupIndex)
    {
        string group = groupType.ToString() + "," + (groupIndex + 1);
        float total = 1;
        foreach (var item in CEquipments)
        {
            total += item.Value.GetGroupSkillAtkEnhance(groupType, groupIndex);
        }

        foreach (var item in unitEffects)
        {
            foreach (var effect in item.Value)
            {
                if (effect.unitEffect.effectType == EquipmentData.EffectType.EnhanceSkillAtk && group == effect.unitEffect.effectParams[0])
                {
                    total += float.Parse(effect.unitEffect.effectParams[1], CultureInfo.InvariantCulture);
                }
            }
        }
        return total;
    }

    /// <summary>
    /// Health counterpart of GetGroupSkillAtkEnhance, with the same parameter layout, read through
    /// EnhanceSkillHp effects.
    /// </summary>
    public float GetGroupSkillHpEnhance(SkillGroupData.GroupType groupType, int groupIndex)
    {
        string group = groupType.ToString() + "," + (groupIndex + 1);
        float total = 1;
        foreach (var item in CEquipments)
        {
            total += item.Value.GetGroupSkillHpEnhance(groupType, groupIndex);
        }

        foreach (var item in unitEffects)
        {
            foreach (var effect in item.Value)
            {
                if (effect.unitEffect.effectType == EquipmentData.EffectType.EnhanceSkillHp && group == effect.unitEffect.effectParams[0])
                {
                    total += float.Parse(effect.unitEffect.effectParams[1], CultureInfo.InvariantCulture);
                }
            }
        }
        return total;
    }

    /// <summary>
    /// Starts at 1 and adds item bonuses and HealAddition set bonuses.
    /// </summary>
    public float GetHealAddtion()
    {
        float total = 1;
        foreach (var item in CEquipments)
        {
            total += item.Value.GetHealAddtion();
        }

        foreach (var item in unitEffects)
        {
            foreach (var effect in item.Value)
            {
                if (effect.unitEffect.effectType == EquipmentData.EffectType.HealAddition)
                {
                    total += float.Parse(effect.unitEffect.effectParams[0], CultureInfo.InvariantCulture);
                }
            }
        }

        return total;
    }

    /// <summary>
    /// Additive total starting at 0. CStatus.doubleMultiRate adds it to the acupoint attack
    /// multiplier.
    /// </summary>
    public float GetDoubleAddtion()
    {
        float total = 0;
        foreach (var item in CEquipments)
        {
            total += item.Value.GetDoubleAddtion();
        }


        foreach (var item in unitEffects)
        {
            foreach (var effect in item.Value)
            {
                if (effect.unitEffect.effectType == EquipmentData.EffectType.DoubleAddition)
                {
                    total += float.Parse(effect.unitEffect.effectParams[0], CultureInfo.InvariantCulture);
                }
            }
        }

        return total;
    }

    /// <summary>
    /// Additive total starting at 0, built from items and MoneyAddition set effects.
    /// </summary>
    public float GetMoneyAddtion()
    {
        float total = 0;
        foreach (var item in CEquipments)
        {
            total += item.Value.GetMoneyAddtion();
        }
        foreach (var item in unitEffects)
        {
            foreach (var effect in item.Value)
            {
                if (effect.unitEffect.effectType == EquipmentData.EffectType.MoneyAddition)
                {
                    total += float.Parse(effect.unitEffect.effectParams[0], CultureInfo.InvariantCulture);
                }
            }
        }
        return total;
    }

    /// <summary>
    /// Extra rounds for one buff type. Set effects give the buff type name in parameter 0 and a
    /// whole number of rounds in parameter 1.
    /// </summary>
    public int GetBuffRoundEnhance(CBuffType cBuffType)
    {
        int total = 0;
        foreach (var item in CEquipments)
        {
            total += item.Value.GetBuffRoundEnhance(cBuffType);
        }

        foreach (var item in unitEffects)
        {
            foreach (var effect in item.Value)
            {
                if (effect.unitEffect.effectType == EquipmentData.EffectType.EnhanceBuffRound && cBuffType.ToString() == effect.unitEffect.effectParams[0])
                {
                    // Parsed as an integer, so a parameter with a decimal part throws a
                    // FormatException.
                    total += int.Parse(effect.unitEffect.effectParams[1]);
                }
            }
        }
        return total;
    }

    /// <summary>
    /// Same layout as the round bonus, but parameter 1 is a decimal value.
    /// </summary>
    public float GetBuffValueEnhance(CBuffType cBuffType)
    {
        float total = 0;
        foreach (var item in CEquipments)
        {
            total += item.Value.GetBuffValueEnhance(cBuffType);
        }

        foreach (var item in unitEffects)
        {
            foreach (var effect in item.Value)
            {
                if (effect.unitEffect.effectType == EquipmentData.EffectType.EnhanceBuffValue && cBuffType.ToString() == effect.unitEffect.effectParams[0])
                {
                    total += float.Parse(effect.unitEffect.effectParams[1], CultureInfo.InvariantCulture);
                }
            }
        }
        return total;
    }

    /// <summary>
    /// Additive critical-damage bonus starting at 0.
    /// </summary>
    public float GetCriticalDmgEnhance()
    {
        float total = 0;
        foreach (var item in CEquipments)
        {
            total += item.Value.GetCriticalDmgEnhance();
        }

        foreach (var item in unitEffects)
        {
            foreach (var effect in item.Value)
            {
                if (effect.unitEffect.effectType == EquipmentData.EffectType.EnhanceCriticalDmg)
                {
                    total += float.Parse(effect.unitEffect.effectParams[0], CultureInfo.InvariantCulture);
                }
            }
        }
        return total;
    }

    /// <summary>
    /// Returns true on the first item reporting the flag. Otherwise it returns true when any active
    /// EnhanceBuffValue set effect targets the paidu buff type.
    /// </summary>
    public bool GetQiangQuSan()
    {
        foreach (var item in CEquipments)
        {
            if (item.Value.GetQaingQuSan())
                return true;
        }

        foreach (var item in unitEffects)
        {
            foreach (var effect in item.Value)
            {
                if (effect.unitEffect.effectType == EquipmentData.EffectType.EnhanceBuffValue && CBuffType.paidu.ToString() == effect.unitEffect.effectParams[0])
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Replaces the save data's newUsedEquipments list with each equipped item's save string, in
    /// dictionary enumeration order, then writes the save.
    /// </summary>
    public void SaveCurEquipment()
    {
        MonoSinglton<GameManager>.Instance.GetAdditionData().newUsedEquipments.Clear();
        foreach (var item in CEquipments)
        {
            MonoSinglton<GameManager>.Instance.GetAdditionData().newUsedEquipments.Add(item.Value.ToSaveString());
        }
        MonoSinglton<GameManager>.Instance.Save();
    }
}
