/*
 * Gives a scale pop each time the object is enabled: it grows, then tweens back to 1.
 */
using DG.Tweening;
using UnityEngine;

public class ReboundEffect : MonoBehaviour {

    public bool isCriticalStrike;

    void OnEnable()
    {
        float value = 0;
        if (isCriticalStrike)
        {
            value = 2.2f;
        }
        else
        {
            value = 1.7f;
        }
        // Each leg takes 0.1 s, and a critical strike overshoots to 2.2 instead of 1.7.
        transform.DOScale(value, 0.1f).OnComplete(() =>
        {
            transform.DOScale(1, 0.1f);
        });
    }
}
