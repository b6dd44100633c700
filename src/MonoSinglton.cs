using UnityEngine;

/// <summary>
/// The instance is the one whose Awake ran, else one found in the scene, else a new object made on
/// first access.
/// </summary>
public class MonoSinglton<T> : MonoBehaviour where T : MonoSinglton<T>
{
    static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
                if (instance == null)
                {
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return instance;
        }
    }

    public virtual void Awake()
    {
        instance = (T)this;
    }
}
