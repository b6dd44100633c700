/*
 * Once at start, scales each listed rect's size and anchored position by canvas height over 1334.
 */
using UnityEngine;

public class UI_AdaptHelper1 : MonoBehaviour
{
    public RectTransform[] rects;
    // Use this for initialization
    void Start ()
    {
        foreach (var rect in rects)
        {
            float scale = MonoSinglton<UIMgr>.Instance.canvasHeigth / 1334;
            rect.localScale *= scale;
            rect.anchoredPosition *= scale;
        }
	}
}
