/*
 * Holds the active SpawnData and deals enemy identities out of its spawnList in order.
 * LoadSpawnData resets every counter, looks up the data and counts the Normal-type entries as
 * snotlings. Gameplay then pulls identities with GetCurrentEnemyUID, reports kills with
 * KillSnotling, and checks progress with isCurSpawnEnd and isKillAllSnotling. The composition
 * checks read curSpawndata without a null check, so LoadSpawnData must have run first.
 */
using UnityEngine;

public class SpawnManager : MonoSinglton<SpawnManager>
{
    private int spawnCount = 0;
    private SpawnData curSpawndata;
    private int killSnotlingCount = 0;
    public int CurSpawnCount
    {
        get
        {
            return spawnCount;
        }
    }
    public int TotalSpawnCount
    {
        get
        {
            if (curSpawndata != null)
                return curSpawndata.spawnList.Count;
            return 0;
        }
    }
    public void KillSnotling()
    {
        killSnotlingCount += 1;
    }
    public bool isKillAllSnotling()
    {
        // With no Normal entries in the list this is true before any kill.
        return killSnotlingCount == SnotlingsCount;
    }
    /// <summary>
    /// curSpawndata is kept; only the counters return to zero.
    /// </summary>
    public void Reset()
    {
        spawnCount = 0;
        killSnotlingCount = 0;
        _snotlingsCount = 0;
    }
    private int _snotlingsCount = 0;
    public int SnotlingsCount
    {
        get
        {
            return _snotlingsCount;
        }
    }
    public void LoadSpawnData(string spawnIdentity)
    {
        Reset();
        curSpawndata = MonoSinglton<GameConfigMgr>.Instance.FindSpawnData(spawnIdentity);
        Debug.Log("加载刷怪 = " + curSpawndata.Identity);
        _snotlingsCount = 0;
        foreach (SpawnData.SpawnOnce so in curSpawndata.spawnList)
        {
            if (MonoSinglton<GameConfigMgr>.Instance.FindEnemyDataByUid(so.EnemyIdentity).enemyType == EnemyData.EnemyType.Normal)
            {
                _snotlingsCount++;
            }
        }
    }
    public float MinSpawnDistance
    {
        get
        {
            if (curSpawndata != null)
                return curSpawndata.MinDistance2PC;
            return 0;
        }
    }
    public float MaxSpawnDistance
    {
        get
        {
            if (curSpawndata != null)
                return curSpawndata.MaxDistance2PC;
            return 0;
        }
    }
    public float SpawnHeap
    {
        get
        {
            if (curSpawndata != null)
                return curSpawndata.SpawnHeap;
            else
                return 0;
        }
    }
    public string GetCurrentEnemyUID()
    {
        if (curSpawndata != null)
        {
            // Wraps to the start once the list is used up. With 3 entries, three calls return
            // entries 0, 1 and 2 and leave spawnCount at 3, which makes isCurSpawnEnd true. A
            // fourth call returns entry 0 and sets spawnCount to 1.
            if (spawnCount >= curSpawndata.spawnList.Count)
            {
                spawnCount = 0;
            }
            string enemyindentity = curSpawndata.spawnList[spawnCount].EnemyIdentity;
            spawnCount += 1;
            return enemyindentity;
        }
        // Returns null when no spawn data has been loaded.
        return null;
    }
    public bool isCurSpawnEnd()
    {
        // With no data loaded both counts are 0, so this is true.
        return CurSpawnCount == TotalSpawnCount;
    }
    public bool isEnemyMixed()
    {
        // True only when the list holds at least one Boss and at least one Normal entry. An empty
        // list counts as both only-boss and only-snotling, so it is not mixed.
        return !OnlyContainBoss() && !OnlyContainSnotlings();
    }
    public bool OnlyContainSnotlings()
    {
        // Returns false at the first Boss entry; other types do not affect the result.
        foreach (SpawnData.SpawnOnce so in curSpawndata.spawnList)
        {
            if (MonoSinglton<GameConfigMgr>.Instance.FindEnemyDataByUid(so.EnemyIdentity).enemyType == EnemyData.EnemyType.Boss)
            {
                return false;
            }
        }
        return true;

    }
    public bool OnlyContainBoss()
    {
        foreach (SpawnData.SpawnOnce so in curSpawndata.spawnList)
        {
            if (MonoSinglton<GameConfigMgr>.Instance.FindEnemyDataByUid(so.EnemyIdentity).enemyType == EnemyData.EnemyType.Normal)
            {
                return false;
            }
        }
        return true;
    }
}
