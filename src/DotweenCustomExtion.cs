/*
 * Adds DOTween helpers: a color tween for a UI Shadow's effect color, and a button press animation
 * that shrinks and restores a button from its recorded resting scale.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;

public static class DotweenCustomExtion
{
    public static Tweener DOColor(this Shadow target, Color endValue, float duration)
    {
        return DOTween.To(delegate ()
        {
            return target.effectColor;
        }, delegate (Color x)
        {
            target.effectColor = x;
        }, endValue, duration)
            .SetTarget(target);
    }


    /// <summary>
    /// Resting scales are keyed by transform name plus local y position, so two buttons with the
    /// same name at the same height share one entry.
    /// </summary>
    static Dictionary<string, Vector3> btnScales = new Dictionary<string, Vector3>();
    public static void DoClick(this Button btn)
    {
        try
        {
            Vector3 originScale = Vector3.one;

            if (!btnScales.ContainsKey(btn.transform.name + btn.transform.localPosition.y))
            {
                btnScales.Add(btn.transform.name + btn.transform.localPosition.y, btn.transform.localScale);
            }
            else
            {
                // When the current scale differs from the recorded resting scale, the click is
                // ignored, so a press landing mid-animation cannot record or start from a shrunken
                // scale.
                if (btnScales[btn.transform.name + btn.transform.localPosition.y] != btn.transform.localScale)
                    return;
            }

            originScale = btnScales[btn.transform.name + btn.transform.localPosition.y];

            btn.DOKill();
            var seq = DOTween.Sequence();
            // With a resting scale of 1, the button shrinks to 0.9 over 0.1 s, then returns to 1
            // over 0.05 s.
            seq.Append(btn.transform.DOScale(originScale * 0.9f, 0.1f));
            seq.Append(btn.transform.DOScale(originScale, 0.05f));
            seq.PlayForward();
        }catch (System.Exception e)
        {
            Debug.LogError(e);
        }
    }

}
