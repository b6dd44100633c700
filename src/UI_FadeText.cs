/*
 * Fades a background image and a text in or out together with DOTween, switching the object on
 * before a fade-in and off after a fade-out. The background tween alone carries the callbacks, so
 * onFinish follows its timing. ShowAndAutoHide chains the two through TimerManager, holding for
 * heapDuration between the fade-in and the fade-out.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UI_FadeText : MonoBehaviour
{
    public Image imageBg;
    public Text fadeText;

    public void Show(float duration, Action onFinish)
    {
        // A fade still running is killed with its callbacks, so an earlier hide cannot deactivate
        // this showing.
        imageBg.DOKill();
        fadeText.DOKill();
        gameObject.SetActive(true);

        Color tempBgColor = imageBg.color;
        imageBg.color = new Color(tempBgColor.r, tempBgColor.g, tempBgColor.b, 0);
        // SetUpdate(true) runs the tween on unscaled time, so the fade still plays while
        // Time.timeScale is 0.
        imageBg.DOColor(new Color(tempBgColor.r, tempBgColor.g, tempBgColor.b, 1), duration)
            .SetUpdate(true)
            .OnComplete(() => { if (onFinish != null) onFinish(); });

        Color tempTextColor = fadeText.color;
        fadeText.color = new Color(tempTextColor.r, tempTextColor.g, tempTextColor.b, 0);
        fadeText.DOColor(new Color(tempTextColor.r, tempTextColor.g, tempTextColor.b, 1), duration)
            .SetUpdate(true);
    }

    /// <summary>
    /// Fades both colours to alpha 0 from their current alpha, then deactivates the object and
    /// calls onFinish. Running tweens are not killed here.
    /// </summary>
    public void Hide(float duration, Action onFinish)
    {

        Color tempBgColor = imageBg.color;
        imageBg.DOColor(new Color(tempBgColor.r, tempBgColor.g, tempBgColor.b, 0), duration)
            .SetUpdate(true)
            .OnComplete(() => {
                this.gameObject.SetActive(false);
                if (onFinish != null) onFinish();
            });

        Color tempTextColor = fadeText.color;
        fadeText.DOColor(new Color(tempTextColor.r, tempTextColor.g, tempTextColor.b, 0), duration)
            .SetUpdate(true);
    }


    /// <summary>
    /// The hold timer starts only after the fade-in completes, so the total time is about
    /// fadeDuration twice plus heapDuration.
    /// </summary>
    public void ShowAndAutoHide(float fadeDuration, float heapDuration, Action onFinish)
    {
        Show(fadeDuration, () =>
        {
            MonoSinglton<TimerManager>.Instance.ApplyTimer(heapDuration, () =>
            {
                Hide(fadeDuration, onFinish);
            }, true);
        });
    }

    public void SetText(string text)
    {
        fadeText.text = text;
    }
}
