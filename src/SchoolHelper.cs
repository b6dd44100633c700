/*
 * Collects the equipment-style effects granted by unlocked school disciples and turns them into
 * stat multipliers. OnSchoolChange rebuilds the cached list from SchoolManager's static disciple
 * data and the saved school progress, then tells the player's Status to refresh. The getters only
 * read that cache, so they return their starting values until OnSchoolChange has run.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class SchoolHelper
{
    /// <summary>
    /// Starts empty and is replaced wholesale, never edited, on each school change.
    /// </summary>
    static List<EquipmentData.EquipmentEffect> schoolEffects = new List<EquipmentData.EquipmentEffect>();


    public static void OnSchoolChange()
    {
        // Rebuilt before notifying Status, so anything that reads these getters during the refresh
        // sees the new list.
        schoolEffects = GetSchoolEffects();
        MonoSinglton<BattleManager>.Instance.playerCtl.Status.onSchoolChange();
    }


    static List<EquipmentData.EquipmentEffect> GetSchoolEffects()
    {
        List<EquipmentData.EquipmentEffect> effects = new List<EquipmentData.EquipmentEffect>();
        DiscipleStaticData[] dataArray = MonoSinglton<SchoolManager>.Instance.data.disciple;
        SchoolSavaData schoolSava = MonoSinglton<GameManager>.Instance.GetAdditionData().schoolData;
        for (int i = 0; i < dataArray.Length; i++)
        {
            // Save entries are matched to static disciples by position, so discipleSavaData needs
            // at least as many entries as disciple. A disciple contributes only with a positive
            // state and a level at or above its unlockSkillLevel.
            if (schoolSava.discipleSavaData[i].state > 0 && schoolSava.discipleSavaData[i].level >= dataArray[i].unlockSkillLevel)
            {
                foreach (EquipmentData.EquipmentEffect eff in dataArray[i].skill)
                {
                    // Invalid entries are skipped, so they never reach the getters.
                    if (eff.effectType!= EquipmentData.EffectType.Invalid)
                    {
                        Debug.Log("School Add effect => "+ eff.effectType+" = "+eff.effectParams[0]);
                        effects.Add(eff);
                    }
                }

            }
        }
        return effects;
    }

    public static float GetTotalAtkAddtion()
    {
        // Starts at 1 and adds each fraction, so effects of 0.1 and 0.05 give a 1.15 multiplier.
        float result = 1f;
        foreach (EquipmentData.EquipmentEffect effect in schoolEffects)
        {
            if (effect.effectType == EquipmentData.EffectType.AtkAddition)
            {
                result += float.Parse(effect.effectParams[0], CultureInfo.InvariantCulture);
            }
        }
        return result;
    }

    public static float GetTotalHpAddtion()
    {
        float result = 1f;
        foreach (EquipmentData.EquipmentEffect effect in schoolEffects)
        {
            if (effect.effectType == EquipmentData.EffectType.HpAddition)
            {
                result += float.Parse(effect.effectParams[0], CultureInfo.InvariantCulture);
            }
        }
        return result;
    }

    public static float GetGroupSkillAtkEnhance(SkillGroupData.GroupType groupType, int groupIndex)
    {
        // Builds the same "GroupType,N" key EquipmentHelper parses, with N one-based: groupIndex 0
        // looks for the group name followed by ",1". The comparison is exact, so a key with
        // different spacing or case in the data does not match.
        string param = groupType.ToString() + "," + (groupIndex+1);
        float result = 1f;
        foreach (EquipmentData.EquipmentEffect effect in schoolEffects)
        {
            if (effect.effectType == EquipmentData.EffectType.EnhanceSkillAtk && effect.effectParams[0]==param)
            {
                result += float.Parse(effect.effectParams[1], CultureInfo.InvariantCulture);
            }
        }
        return result;
    }

    public static float GetGroupSkillHpEnhance(SkillGroupData.GroupType groupType, int groupIndex)
    {
        // Same key and summing as the attack version, for health effects.
        string param = groupType.ToString() + "," + (groupIndex+1);
        float result = 1f;
        foreach (EquipmentData.EquipmentEffect effect in schoolEffects)
        {
            if (effect.effectType == EquipmentData.EffectType.EnhanceSkillHp && effect.effectParams[0] == param)
            {
                result += float.Parse(effect.effectParams[1], CultureInfo.InvariantCulture);
            }
        }
        return result;
    }

    /// <summary>
    /// Returns a fixed multiplier of 1 without reading schoolEffects.
    /// </summary>
    public static float GetHealAddtion()
    {
        float result = 1f;
        return result;
    }
    /// <summary>
    /// Fixed 0, the neutral value for an additive bonus; the getters below return fixed values the
    /// same way.
    /// </summary>
    public static float GetDoubleAddtion()
    {
        float result = 0f;
        return result;
    }
    public static float GetMoneyAddtion()
    {
        float result = 0f;
        return result;
    }

    public static int GetBuffRoundEnhance(CBuffType cBuffType)
    {
        int result = 0;
        return result;
    }

    public static float GetBuffValueEnhance(CBuffType cBuffType)
    {
        float result = 0f;
        return result;
    }

    public static float GetCriticalDmgEnhance()
    {
        float result = 0f;
        return result;
    }
}
