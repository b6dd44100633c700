/*
 * Serializable buff record pairing a buff type with its numeric parameters.
 */
using UnityEngine;

/// <summary>
/// Buff存储格式
/// </summary>
[System.Serializable]
public class BuffData
{
    [Header("Buff类型")]
    public CBuffType buffType;
    [Header("Buff参数")]
    public float[] buffParams;
}
