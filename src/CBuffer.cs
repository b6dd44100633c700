using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The buffs a fighter has cast and that are in effect, with their parameters. A buff is kept by its
/// caster: tiebi and shuairuo protect the caster, pofang, qianghua and xuli strengthen the caster's
/// hits, du hurts the opponent at the start of the opponent's turns. The first parameter of each
/// buff is raised by the caster's equipment.
/// </summary>
public class CBuffer : MonoBehaviour
{
    Dictionary<CBuffType, float[]> buffs = new Dictionary<CBuffType, float[]>();
    double duDamage;
    int duTimes;

    CControler controler
    {
        get { return GetComponent<CControler>(); }
    }

    public float tiebiRate
    {
        get { return GetValue(CBuffType.tiebi); }
    }

    public float pofangRate
    {
        get { return GetValue(CBuffType.pofang); }
    }

    /// <summary>
    /// paidu clears what the opponent cast on this fighter (du, pofang, shuairuo), and with the
    /// qiangqusan equipment also the opponent's own buffs. A du that is still running keeps its
    /// count when cast again.
    /// </summary>
    public void AddBuff(CBuffType type, float[] buffParams)
    {
        if (type == CBuffType.paidu)
        {
            CControler other = MonoSinglton<BattleManager>.Instance.GetOther(controler.isPlayer);
            if (other != null)
            {
                other.ClearSpecialBuff(CBuffType.du);
                other.ClearSpecialBuff(CBuffType.pofang);
                other.ClearSpecialBuff(CBuffType.shuairuo);
                if (controler.cEquipment != null && controler.cEquipment.GetQiangQuSan())
                {
                    other.ClearSpecialBuff(CBuffType.qianghua);
                    other.ClearSpecialBuff(CBuffType.tiebi);
                    other.ClearSpecialBuff(CBuffType.xuli);
                }
            }
            return;
        }
        if (type == CBuffType.du && buffs.ContainsKey(CBuffType.du))
        {
            return;
        }
        buffs[type] = buffParams;
        if (type == CBuffType.du)
        {
            duDamage = controler.Status.GetAttack() * GetValue(CBuffType.du);
            duTimes = (int)buffParams[1];
        }
    }

    public void RemoveBuff(CBuffType type)
    {
        buffs.Remove(type);
    }

    public void ClearAllBuff()
    {
        buffs.Clear();
    }

    /// <summary>
    /// Example: 100 with a critical rate of 1.5, qianghua 0.2 on the attacker and tiebi 0.3 on the
    /// target gives 100 × 1.5 × 1.2 × 0.7 = 126.
    /// </summary>
    public double CalculateRealDamage(double damage, CBuffer target, float criticalRate)
    {
        double result = damage * criticalRate;
        result *= (1 + GetValue(CBuffType.qianghua)) * (1 + GetValue(CBuffType.xuli)) * (1 + pofangRate);
        result *= Mathf.Max(0, 1 - target.tiebiRate) * Mathf.Max(0, 1 - target.GetValue(CBuffType.shuairuo));
        return result;
    }

    public double CalculateBlood(double damage)
    {
        return damage * GetValue(CBuffType.xixue);
    }

    public double CalculateKillHeal(CStatus killed)
    {
        return killed.GetHealth() * GetValue(CBuffType.shixue);
    }

    public double CalculateHeal(CStatus self)
    {
        return self.GetHealth() * GetValue(CBuffType.huifu);
    }

    /// <summary>
    /// baoji and lianji give their chance in percent.
    /// </summary>
    public bool RandomIsCritical()
    {
        return buffs.ContainsKey(CBuffType.baoji) && Random.Range(0f, 100f) < GetValue(CBuffType.baoji);
    }

    public bool RandomIsNextAttack()
    {
        return buffs.ContainsKey(CBuffType.lianji) && Random.Range(0f, 100f) < GetValue(CBuffType.lianji);
    }

    /// <summary>
    /// Called at the start of the opponent's turn: a running du deals its damage, which never kills,
    /// and ends when its count is used up.
    /// </summary>
    public void CheckDuDamage()
    {
        if (!buffs.ContainsKey(CBuffType.du))
        {
            return;
        }
        MonoSinglton<BattleManager>.Instance.FixedDamageOther(controler, duDamage, false);
        duTimes--;
        if (duTimes <= 0)
        {
            controler.ClearSpecialBuff(CBuffType.du);
            RemoveBuff(CBuffType.du);
        }
    }

    float GetValue(CBuffType type)
    {
        float[] buffParams;
        if (!buffs.TryGetValue(type, out buffParams) || buffParams == null || buffParams.Length == 0)
        {
            return 0;
        }
        float enhance = SchoolHelper.GetBuffValueEnhance(type);
        if (controler.cEquipment != null)
        {
            enhance += controler.cEquipment.GetBuffValueEnhance(type);
        }
        return buffParams[0] + enhance;
    }
}
