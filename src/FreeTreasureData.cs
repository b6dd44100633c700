/*
 * An Inspector-edited list of free treasure entries, each with a QualityLevel and paired flags
 * that pin an equipment type or a specific equipment identity; this asset holds no logic.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class FreeTreasureData : ScriptableObject {

    [Serializable]
    public class TreasureInfo
    {
        [Header("装备等级")]
        public QualityLevel QualityLevel;

        [Header("是否指定类型")]
        public bool mustInType;

        [Header("指定装备类型")]
        public EquipmentData.EquipmentTpye EquipmentType;

        [Header("是否指定装备")]
        public bool mustInEquipment;

        [Header("装备ID")]
        public string equipIdentity;
    }

    public List<TreasureInfo> TreasureInfos;
}
