using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Sits on a horizontal ScrollRect whose content holds pages of equal width. After a drag the
/// content snaps to the nearest page and OnPageChanged gets the new page index.
/// </summary>
public class PageView : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    [Header("翻页吸附时间")]
    public float snapTime = 0.3f;

    public int AutoIndex { get; set; }

    public Action<int> OnPageChanged { get; set; }

    private ScrollRect scrollRect;
    private float pageWidth;
    private int curIndex;

    /// <summary>
    /// Called by the owner once its pages are built; the page width is the width of one item.
    /// </summary>
    public void SetUp(float pageWidth)
    {
        this.pageWidth = pageWidth;
        scrollRect = GetComponent<ScrollRect>();
    }

    /// <summary>
    /// Jumps to AutoIndex at once, without raising OnPageChanged.
    /// </summary>
    public void pageToAutoIndex()
    {
        curIndex = Mathf.Clamp(AutoIndex, 0, Math.Max(scrollRect.content.childCount - 1, 0));
        scrollRect.content.DOKill();
        scrollRect.content.anchoredPosition = new Vector2(-curIndex * pageWidth, scrollRect.content.anchoredPosition.y);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        scrollRect.content.DOKill();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Page i sits at x = -i * pageWidth, so the nearest page is the rounded ratio.
        int index = (int)Math.Round(-scrollRect.content.anchoredPosition.x / pageWidth);
        index = Mathf.Clamp(index, 0, Math.Max(scrollRect.content.childCount - 1, 0));
        scrollRect.content.DOAnchorPos(new Vector2(-index * pageWidth, scrollRect.content.anchoredPosition.y), snapTime).SetUpdate(true).OnComplete(() =>
        {
            if (index != curIndex)
            {
                curIndex = index;
                AutoIndex = index;
                OnPageChanged?.Invoke(index);
            }
        });
    }
}
