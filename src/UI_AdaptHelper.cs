/*
 * Scales each listed rect's size and anchored position by canvas width over 750, e.g. 1080 gives
 * 1.44.
 */
using UnityEngine;

public class UI_AdaptHelper : MonoBehaviour
{
    public RectTransform[] rects;
    // Use this for initialization
    void Start ()
    {
        foreach (var rect in rects)
        {
            float scale = MonoSinglton<UIMgr>.Instance.canvasWidth / 750f;
            rect.localScale *= scale;
            rect.anchoredPosition *= scale;
        }
	}
}
