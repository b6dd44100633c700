/// <summary>
/// Created on first access; Init runs once, right after.
/// </summary>
public class Singlton<T> where T : Singlton<T>, new()
{
    static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new T();
                instance.Init();
            }
            return instance;
        }
    }

    protected virtual void Init()
    {
    }
}
