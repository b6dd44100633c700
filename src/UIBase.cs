using UnityEngine;

public class UIBase : MonoBehaviour
{
    /// <summary>
    /// The name the screen was opened with.
    /// </summary>
    public string Identity;

    public virtual void OnView()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the screen and takes it off the open list, also when a screen calls it to close itself.
    /// </summary>
    public virtual void OnDisview()
    {
        gameObject.SetActive(false);
        MonoSinglton<UIMgr>.Instance.RemoveOpened(this);
    }
}
