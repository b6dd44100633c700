/*
 * Inspector-edited record for one blueprint: the equipment type and quality it belongs to, plus
 * its name, icon and description.
 */
using System;
using UnityEngine;

[Serializable]
public class BlueprintQuality
{
    [Header("装备类型")]
    public EquipmentData.EquipmentTpye equipmentTpye;

    [Header("品质")]
    public QualityLevel qualityLevel;

    [Header("图纸名称")]
    public string Name;

    [Header("图纸图标")]
    public Sprite Icon;

    [Header("图纸描述")]
    public string Description;
}
