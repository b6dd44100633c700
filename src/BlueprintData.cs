/*
 * Keeps the inspector list of blueprints and builds a lookup by equipment type, then quality. Init
 * must run before FindBlueprintQuality, or every lookup returns null because the dictionary is
 * still empty.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every blueprint, one per equipment type and quality; Init indexes them for FindBlueprintQuality.
/// </summary>
[CreateAssetMenu]
public class BlueprintData : ScriptableObject
{
    [Header("图纸列表")]
    public List<BlueprintQuality> blueprintQualities;

    private Dictionary<EquipmentData.EquipmentTpye, Dictionary<QualityLevel, BlueprintQuality>> blueprintDic = new Dictionary<EquipmentData.EquipmentTpye, Dictionary<QualityLevel, BlueprintQuality>>();

    public void Init()
    {
        // Clearing first lets Init run again after the list changes, without stale entries.
        blueprintDic.Clear();
        foreach (var item in blueprintQualities)
        {
            if (!blueprintDic.ContainsKey(item.equipmentTpye))
                blueprintDic.Add(item.equipmentTpye, new Dictionary<QualityLevel, BlueprintQuality>());

            // Assignment rather than Add, so a repeated type and quality pair does not throw: the
            // later list entry replaces the earlier one.
            blueprintDic[item.equipmentTpye][item.qualityLevel] = item;
        }
    }

    public BlueprintQuality FindBlueprintQuality(EquipmentData.EquipmentTpye type, QualityLevel quality)
    {
        // Returns null when either the type or the quality has no entry.
        if (blueprintDic.ContainsKey(type) && blueprintDic[type].ContainsKey(quality))
            return blueprintDic[type][quality];

        return null;
    }
}
