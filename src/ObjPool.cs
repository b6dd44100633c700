using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools UI objects by key. An empty pool instantiates the prefab Prefabs/UI/key.
/// </summary>
public class ObjPool : MonoSinglton<ObjPool>
{
    const string PREFAB_PATH = "Prefabs/UI/";

    Dictionary<string, Stack<GameObject>> pools = new Dictionary<string, Stack<GameObject>>();

    public GameObject Pop(string key)
    {
        Stack<GameObject> pool;
        if (pools.TryGetValue(key, out pool))
        {
            while (pool.Count > 0)
            {
                GameObject obj = pool.Pop();
                if (obj != null)
                {
                    obj.SetActive(true);
                    return obj;
                }
            }
        }
        return Instantiate(Resources.Load<GameObject>(PREFAB_PATH + key));
    }

    /// <summary>
    /// The object is hidden and parented under the pool.
    /// </summary>
    public void Push(string key, GameObject obj)
    {
        if (!pools.ContainsKey(key))
        {
            pools.Add(key, new Stack<GameObject>());
        }
        obj.SetActive(false);
        obj.transform.SetParent(transform, false);
        pools[key].Push(obj);
    }
}
