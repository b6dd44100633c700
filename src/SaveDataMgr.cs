using System;
using System.IO;
using LitJson;
using UnityEngine;

/// <summary>
/// Saves are JSON files in Application.persistentDataPath, one per save class.
/// </summary>
public class SaveDataMgr : Singlton<SaveDataMgr>
{
    public void SavePlayerData<T>(T data) where T : SaveJsonData
    {
        File.WriteAllText(Path.Combine(Application.persistentDataPath, data.GetFileName), JsonMapper.ToJson(data));
    }

    /// <summary>
    /// A missing or unreadable file gives the default data, never null.
    /// </summary>
    public T LoadPlayerData<T>() where T : SaveJsonData, new()
    {
        T empty = new T();
        string path = Path.Combine(Application.persistentDataPath, empty.GetFileName);
        if (File.Exists(path))
        {
            try
            {
                T data = JsonMapper.ToObject<T>(File.ReadAllText(path));
                if (data != null)
                {
                    return data;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Can't Read Save " + path + ": " + e.Message);
            }
        }
        return empty.GetDefault<T>();
    }
}
