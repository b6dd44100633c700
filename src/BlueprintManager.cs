/*
 * Keeps the player's blueprint counts in a two-level dictionary keyed by equipment type, then
 * quality, and stores them in the game's addition data as a list of "type,quality,count" strings.
 * Init loads that list. Load rebuilds the cache by passing every entry through GainBlueprint.
 * Every gain or spend calls Save at once, which rewrites the whole list and asks GameManager to
 * save. GetBlueprintCount is the read path and treats an absent key as zero.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 图纸管理类
/// 维护一个二级字典，key1为装备类型，key2为装备品质
/// 一个装备图纸能锻造一件对应类型、品质的装备
/// 不同的图纸对应的道具Icon也不同
/// </summary>
public class BlueprintManager : Singlton<BlueprintManager>
{
    /// <summary>
    /// GainBlueprint creates the inner dictionaries as needed; an entry spent down to zero stays in
    /// place, so it is still saved and still counted by GetBlueprintTypeCount.
    /// </summary>
    public Dictionary<EquipmentData.EquipmentTpye, Dictionary<QualityLevel, int>> blueprintCache
        = new Dictionary<EquipmentData.EquipmentTpye, Dictionary<QualityLevel, int>>();

    protected override void Init()
    {
        base.Init();
		Load(MonoSinglton<GameManager>.Instance.GetAdditionData().blueprints);
    }

    public void Load(List<string> saveData)
    {
        blueprintCache.Clear();

        // Lines are parsed by enum name, so they round-trip with ToSaveData; a line with fewer
        // than three fields or an unknown name throws. Duplicate lines add together. The loop
        // walks the list passed in, while each Save assigns a fresh list to the save field, so the
        // enumeration is not disturbed.
        foreach (string itemData in saveData)
        {
            string[] dataSplit = itemData.Split(',');

            EquipmentData.EquipmentTpye eqType = (EquipmentData.EquipmentTpye)System.Enum.Parse(typeof(EquipmentData.EquipmentTpye), dataSplit[0]);
            QualityLevel quLevel = (QualityLevel)System.Enum.Parse(typeof(QualityLevel), dataSplit[1]);
            int itemCount = int.Parse(dataSplit[2]);
            // init true skips the blueprint guide check while loading, but Save still runs once
            // for every line.
            GainBlueprint(eqType, quLevel, itemCount,true);
        }
    }

    public List<string> ToSaveData()
    {
        List<string> saveData = new List<string>();

        foreach (var primaryKVP in blueprintCache)
        {
            string keyString = primaryKVP.Key.ToString();
            foreach (var secondaryKVP in primaryKVP.Value)
            {
                string secondKeyString = secondaryKVP.Key.ToString();
                // For example, three White blueprints of one type give "<type name>,White,3".
                string item = keyString + "," + secondKeyString + "," + secondaryKVP.Value;
                saveData.Add(item);
            }
        }
		return saveData;
    }

    public void Save()
    {
		MonoSinglton<GameManager>.Instance.GetAdditionData().blueprints = ToSaveData();
		MonoSinglton<GameManager>.Instance.Save();
    }

    /// <summary>
    /// 获取图纸
    /// </summary>
    public void GainBlueprint(EquipmentData.EquipmentTpye eqType, QualityLevel quType, int count, bool init = false)
    {
        // Makes sure the [eqType][quType] slot exists with 0 before adding, so the += below never
        // hits a missing key.
        if (!blueprintCache.ContainsKey(eqType))
        {
            Dictionary<QualityLevel, int> temp = new Dictionary<QualityLevel, int>();
            temp.Add(quType, 0);
            blueprintCache.Add(eqType, temp);
        }
        else
        {
            if (!blueprintCache[eqType].ContainsKey(quType))
            {
                blueprintCache[eqType].Add(quType, 0);
            }
        }
        blueprintCache[eqType][quType] += count;

        Save();

        if (!init)
        {
            MonoSinglton<GameManager>.Instance.CheckBlueprintGuide();
        }
    }

    /// <summary>
    /// 获取图纸数量
    /// </summary>
    public int GetBlueprintCount(EquipmentData.EquipmentTpye eqType, QualityLevel quType)
    {
        if (blueprintCache.ContainsKey(eqType))
        {
            if (blueprintCache[eqType].ContainsKey(quType))
            {
                return blueprintCache[eqType][quType];
            }
        }
        return 0;
    }

    /// <summary>
    /// 消耗图纸
    /// </summary>
    public bool CostBlueprint(EquipmentData.EquipmentTpye eqType, QualityLevel quType, int count)
    {
        if (count <= 0)//如果消耗0张图纸，认为消耗成功
        {
            return true;
        }
        // GetBlueprintCount returns 0 for missing keys, so when this passes with count above 0
        // both keys exist and the indexer below cannot throw.
        if (GetBlueprintCount(eqType, quType) >= count)
        {
            blueprintCache[eqType][quType] -= count;
            Save();
            return true;
        }
        return false;
    }

    /// <summary>
    /// 是否可以消耗图纸
    /// </summary>
    public bool CanCostBlueprint(EquipmentData.EquipmentTpye eqType, QualityLevel quType, int count)
    {
        if (count <= 0)//如果消耗0张图纸，认为消耗成功
        {
            return true;
        }
        if (GetBlueprintCount(eqType, quType) >= count)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 获取总共的图纸种类数
    /// </summary>
    public int GetBlueprintTypeCount()
    {
        int count = 0;

        foreach (var primaryKVP in blueprintCache)
        {
            // Counts type and quality pairs, not blueprints: a type holding five White and one
            // other quality adds 2.
            count += primaryKVP.Value.Count;
        }

        return count;
    }
}
