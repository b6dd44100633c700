/*
 * Grows the object from zero to full scale over 0.2 s, then destroys it after destroyTime seconds.
 */
using DG.Tweening;
using UnityEngine;

public class Zoom : MonoBehaviour
{
    public float destroyTime;

    private void Awake()
    {
        transform.DOScale(0, 0);
        transform.DOScale(1, 0.2f);

        Destroy(gameObject, destroyTime);
    }
}
