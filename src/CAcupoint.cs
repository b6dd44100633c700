/*
 * Keeps the character's acupoints keyed by id, filled from a saved list or by single gains, and
 * tells the controller's Status after every gain. Attack and HP totals start at 1 and add each
 * acupoint's share. The multiplier getters take the first value above a default of 2 or 1, and the
 * count getters add up across all acupoints. ToSaveData flattens the map back into a list. Awake
 * caches the CControler, which GainAcupoint needs.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(CControler))]
public class CAcupoint : MonoBehaviour
{
    /// <summary>
    /// Keyed by acupoint uid, so there is one entry per id and later gains replace its unlockIndex.
    /// </summary>
    Dictionary<int, PlayerAcupoint> CAcupoints = new Dictionary<int, PlayerAcupoint>();

    CControler cControler;

    void Awake()
    {
        cControler = GetComponent<CControler>();
    }

    void Start()
    {

    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void InitCAcupoionts(List<PlayerAcupoint> playerAcupoints)
    {
        // If the list holds an id twice, the later entry's unlockIndex wins because GainAcupoint
        // overwrites it.
        foreach (PlayerAcupoint acupoint in playerAcupoints)
        {
            GainAcupoint(acupoint.uid, acupoint.unlockIndex);
        }
    }

    public int GetAcuNextPointIndex(int acuId)
    {
        if (CAcupoints.ContainsKey(acuId))
        {
            // Next index is one past the unlocked one: unlockIndex 3 gives 4. An unknown id gives
            // 0.
            return CAcupoints[acuId].unlockIndex + 1;
        }
        return 0;
    }

    

    /// <summary>
    /// 获取穴位
    /// </summary>
    public void GainAcupoint(int acuId, int pointIndex)
    {
        if (!CAcupoints.ContainsKey(acuId))
        {
            PlayerAcupoint acupoint = new PlayerAcupoint(acuId, pointIndex);
            CAcupoints.Add(acupoint.uid, acupoint);
        }
        else
        {
            // The new index is stored without comparing it to the old one, so it can also go down.
            CAcupoints[acuId].unlockIndex = pointIndex;
        }
        // Status is notified both for new acupoints and for updated ones.
        cControler.Status.onGainAcupoint(this);
    }

    public float GetTotalAtkAddtion()
    {
        // Starts from 1 and adds each addition: acupoints giving 0.1 and 0.2 yield 1.3. With no
        // acupoints it stays 1.
        float output = 1f;
        foreach (var acupoint in CAcupoints)
        {
            output += acupoint.Value.GetAtkAddtion();
        }
        return output;
    }

    public float GetTotalHpAddtion()
    {
        float output = 1f;
        foreach (var acupoint in CAcupoints)
        {
            output += acupoint.Value.GetHpAddtion();
        }
        return output;
    }

    /// <summary>
    /// 获取穴位增加的攻击力倍数
    /// </summary>
    /// <returns></returns>
    public float GetAtkMulti()
    {
        // Returns the first value above 2. If none is above 2, it returns the last acupoint's
        // value, which may be below 2. An empty map yields 2.
        float output = 2f;
        foreach (var acupoint in CAcupoints)
        {
            output = acupoint.Value.GetAtkMulti();
            if (output > 2f)
            {
                break;
            }
        }
        return output;
    }

    /// <summary>
    /// 获取必得倍数
    /// </summary>
    /// <returns></returns>
    public float GetBonusMulti()
    {
        float output = 2f;
        foreach (var acupoint in CAcupoints)
        {
            output = acupoint.Value.GetBonusMulti();
            if (output > 2f)
            {
                break;
            }
        }
        return output;
    }

    //获取自动攻击速度加成
    public float GetAutoDurationMulti()
    {
        // Same pattern with a default of 1: the first value above 1 wins, otherwise the last
        // acupoint's value, and an empty map gives 1.
        float output = 1f;
        foreach (var acupoint in CAcupoints)
        {
            output = acupoint.Value.GetAutoDurationMulti();
            if (output > 1f)
            {
                break;
            }
        }
        return output;
    }

    //获取普通技能攻击速度加成
    public float GetAtkDurationMulti()
    {
        float output = 1f;
        foreach (var acupoint in CAcupoints)
        {
            output = acupoint.Value.GetAtkDurationMulti();
            if (output > 1f)
            {
                break;
            }
        }
        return output;
    }

    //获取必得速度加成
    public float GetBonusDurationMulti()
    {
        float output = 1f;
        foreach (var acupoint in CAcupoints)
        {
            output = acupoint.Value.GetBonusDurationMulti();
            if (output > 1f)
            {
                break;
            }
        }
        return output;
    }

    /// <summary>
    /// 获取额外阵容槽个数
    /// </summary>
    /// <returns></returns>
    public int GetGainAcuEnhance()
    {
        // Sums across all acupoints, so an empty map gives 0.
        int enhanceLevel = 0;
        foreach (var acupoint in CAcupoints)
        {
            enhanceLevel += acupoint.Value.GetGainAcuEnhance();
        }
        return enhanceLevel;
    }

    /// <summary>
    /// 获取额外宝物个数
    /// </summary>
    /// <returns></returns>
    public int GetTreasureAddition()
    {
        int num = 0;
        foreach (var acupoint in CAcupoints)
        {
            num += acupoint.Value.GetTreasureAddition();
        }
        return num;
    }

    /// <summary>
    /// 转化成存储格式
    /// </summary>
    /// <returns></returns>
    public List<PlayerAcupoint> ToSaveData()
    {
        // Entries come out in the dictionary's enumeration order.
        List<PlayerAcupoint> acupoints = new List<PlayerAcupoint>();
        foreach(var data in CAcupoints)
        {
            acupoints.Add(data.Value);
        }

        return acupoints;
    }
}
