/*
 * Asset describing a gear set by identity and, for each set effect, how many pieces are needed to
 * activate it.
 */
using System.Collections.Generic;
using UnityEngine;


[CreateAssetMenu]
public class UnitData : ScriptableObject
{
    [Header("套装标识")]
    public string identity;
    [Header("套装效果")]
    public List<UnitEffect> unitEffects;

    [System.Serializable]
    public class UnitEffect
    {
        [Header("激活需要件数")]
        public int activeCount;
        [Header("特效效果")]
        public EquipmentData.EquipmentEffect unitEffect;
    }
}
