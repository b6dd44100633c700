using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Banner over the battle naming a skill or a boss entrance; it removes itself after its show
/// time, the same time both fighters stay frozen.
/// </summary>
public class UI_CharEffect : MonoBehaviour
{
    public Text effectText;

    public void Play(float showTime, string effectName)
    {
        effectText.text = effectName;
        StartCoroutine(DelayDestroy(showTime));
    }

    IEnumerator DelayDestroy(float showTime)
    {
        // Real time, so the slowed timeScale of a freeze does not stretch the banner.
        yield return new WaitForSecondsRealtime(showTime);
        Destroy(gameObject);
    }
}
