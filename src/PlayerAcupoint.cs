/*
 * Tracks one player's progress through the acupoint set identified by uid, recording it as the
 * highest unlocked index. The set is fetched again from GameConfigMgr on every access, and nothing
 * is cached. Attack and HP additions sum over the unlocked points. The set's single effect applies
 * only once every point is unlocked, and until then each getter returns its neutral default.
 */
using System.Globalization;
using UnityEngine;

public class PlayerAcupoint
{
    public int uid;

    /// <summary>
    /// Every point from 0 up to this index counts as unlocked, and -1 means none, so the value must
    /// stay below the acupoints count.
    /// </summary>
    public int unlockIndex = -1;

    public PlayerAcupoint() {}

    public PlayerAcupoint(int uid,int unlockIndex)
    {
        this.uid = uid;
        this.unlockIndex = unlockIndex;
    }

    private AcupointsData acupointsData
    {
        get
        {
            return MonoSinglton<GameConfigMgr>.Instance.FindAcupointsData(uid);
        }
    }

    public AcupointsData.Acupoint GetAcupoint(int index)
    {
        return acupointsData.acupoints[index];
    }

    /// <summary>
    /// With five points, an index of 4 or higher counts as all unlocked. With an empty list, Count
    /// - 1 is -1, so even the initial -1 passes.
    /// </summary>
    public bool isAllAcuUnlock()
    {
        return unlockIndex >= acupointsData.acupoints.Count -1;
    }

    public float GetAtkAddtion()
    {
        if(unlockIndex<0)
        {
            return 0f;
        }
        float value = 0f;
        // The bound is inclusive, so unlockIndex 2 sums points 0, 1 and 2.
        for (int i = 0; i <= unlockIndex; i++)
        {
            value += acupointsData.acupoints[i].atkAddtion;
        }
        return value;
    }

    public float GetHpAddtion()
    {
        if (unlockIndex < 0)
        {
            return 0f;
        }
        float value = 0f;
        for (int i = 0; i <= unlockIndex; i++)
        {
            value += acupointsData.acupoints[i].hpAddtion;
        }
        return value;
    }

    /// <summary>
    /// Stays at the 2.0 default until every point is unlocked, and even then the first effect
    /// parameter replaces it only when the set's effect is D_AtkMulti. The multiplier getters below
    /// follow the same pattern, each with its own effect type and default.
    /// </summary>
    public float GetAtkMulti()
    {
        float value = 2.0f;
        if(!isAllAcuUnlock())
        {
            return value;
        }
        if(acupointsData.effectData.effectType == AcupointsData.EffectType.D_AtkMulti)
        {
            // Parsed with the invariant culture, so a parameter such as 1.5 reads the same under
            // any system locale.
            value = float.Parse(acupointsData.effectData.effectParams[0], CultureInfo.InvariantCulture);
        }
        return value;
    }

    public float GetBonusMulti()
    {
        float value = 2.0f;
        if (!isAllAcuUnlock())
        {
            return value;
        }
        if (acupointsData.effectData.effectType == AcupointsData.EffectType.D_BonusMulti)
        {
            value = float.Parse(acupointsData.effectData.effectParams[0], CultureInfo.InvariantCulture);
        }
        return value;
    }

    public float GetAutoDurationMulti()
    {
        float value = 1f;
        if (!isAllAcuUnlock())
        {
            return value;
        }
        if (acupointsData.effectData.effectType == AcupointsData.EffectType.AutoDuration)
        {
            value = float.Parse(acupointsData.effectData.effectParams[0], CultureInfo.InvariantCulture);
        }
        return value;
    }

    public float GetAtkDurationMulti()
    {
        float value = 1f;
        if (!isAllAcuUnlock())
        {
            return value;
        }
        if (acupointsData.effectData.effectType == AcupointsData.EffectType.D_AtkDuration)
        {
            value = float.Parse(acupointsData.effectData.effectParams[0], CultureInfo.InvariantCulture);
        }
        return value;
    }

    public float GetBonusDurationMulti()
    {
        float value = 1f;
        if (!isAllAcuUnlock())
        {
            return value;
        }
        if (acupointsData.effectData.effectType == AcupointsData.EffectType.D_BonusDuration)
        {
            value = float.Parse(acupointsData.effectData.effectParams[0], CultureInfo.InvariantCulture);
        }
        return value;
    }

    /// <summary>
    /// Returns a 0 or 1 flag rather than a parsed parameter; GetTreasureAddition works the same way
    /// for its own effect type.
    /// </summary>
    public int GetGainAcuEnhance()
    {
        if (!isAllAcuUnlock())
        {
            return 0;
        }
        if (acupointsData.effectData.effectType == AcupointsData.EffectType.GainAcuEnhance)
        {
            return 1;
        }
        return 0;
    }

    public int GetTreasureAddition()
    {
        if (!isAllAcuUnlock())
        {
            return 0;
        }
        if (acupointsData.effectData.effectType == AcupointsData.EffectType.TreasureAddition)
        {
            return 1;
        }
        return 0;
    }
}
