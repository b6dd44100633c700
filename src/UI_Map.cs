/*
 * Shows the chapter map as a vertical scroll view with a marker on the player's current map point,
 * and opens a chapter's comic from its point. Awake scales the marker and points to the canvas
 * width, and Start binds one click handler per point. OnView opens the map in a locked display
 * mode, which ShowTitle(true) later turns into the browsable one. SetCurMapPos, Move2MapPos and
 * RoleShake all drive the mapRole marker with DOTween and kill earlier tweens first. curMapIndex,
 * set by SetCurMapPos, decides which comics may open.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UI_Map : UIBase
{
    public ScrollRect scrollRect;
    public RectTransform content;
    public RectTransform refPos;
    public RectTransform[] mapPosList;
    public RectTransform mapRole;
    public Vector2 mapRoleOffset;
    public GameObject mapTitle;
    public Button backButton;

    public float yValue;
    /// <summary>
    /// Highest map point reached; OpenCaricature allows indexes up to and including this one.
    /// </summary>
    public int curMapIndex;

    private void Awake()
    {
        Resize();
    }

    // Start is called before the first frame update
    private void Start()
    {
        backButton.onClick.AddListener(Back);

        int cariIndex = 0;
        foreach (RectTransform rect in mapPosList)
        {
            // Copies the counter so that each listener captures its own index instead of the
            // single shared variable.
            int i = cariIndex;
            rect.GetComponent<Button>().onClick.AddListener(delegate { OpenCaricature(i); });
            cariIndex++;
        }
    }
    /// <summary>
    /// 打开漫画
    /// </summary>
    /// <param name="index"></param>
    public void OpenCaricature(int index)
    {
        // Points past the current map index are locked; an unlocked point opens only when a comic
        // part is configured at that index.
        if(index <= curMapIndex)
        {
            if(MonoSinglton<GameConfigMgr>.Instance.gameConfig.CaricatureParts.Count > index && MonoSinglton<GameConfigMgr>.Instance.gameConfig.CaricatureParts[index] != null)
            {
                var ui = MonoSinglton<UIMgr>.Instance.OpenUI<UI_Caricature>("UI_Caricature");
                ui.SetCaricature(index);
            }
            else
            {
                Utils.ShowSignPopups2("该章节剧情还未完工");
            }
        }
        else
        {
            Utils.ShowSignPopups2("还未解锁剧情");
        }
    }

    void Back()
    {
        MonoSinglton<UIMgr>.Instance.CloseUI(Identity);
    }

    void Resize()
    {
        // The layout is built for a 750-wide canvas; a 1080 canvas gives a ratio of 1.44, which
        // scales the marker and points and stretches their x positions while y is unchanged.
        float widthRatio = MonoSinglton<UIMgr>.Instance.canvasWidth / 750f;
        mapRole.localScale = widthRatio * mapRole.localScale;
        foreach (RectTransform rect in mapPosList)
        {
            Vector3 localScale = rect.localScale;
            rect.localScale = widthRatio * localScale;
            Vector2 pos = rect.anchoredPosition;
            pos.x = widthRatio * pos.x;
            rect.anchoredPosition = pos;
        }
    }

    public void ShowTitle(bool show)
    {
        if (show)
        {
            // When shown, the marker is placed at the map point of the current level before the
            // title and back button appear.
            SetCurMapPos(Level2MapIndex(MonoSinglton<GameManager>.Instance.GetCurrentSceneLevel().LevelID));
        }
        mapTitle.SetActive(show);
        backButton.gameObject.SetActive(show);
        scrollRect.enabled = show;
        foreach (RectTransform rect in mapPosList)
        {
            // Re-enables the point buttons that OnView disabled; this runs for both show and hide.
            rect.GetComponent<Button>().interactable = true;
        }
    }

    public override void OnView()
    {
        base.OnView();
        MonoSinglton<GameManager>.Instance.PauseBattle();
        ShowTitle(false);
        // Moving to the last sibling draws the map above the other UI.
        transform.SetAsLastSibling();
        foreach(var rect in mapPosList)
        {
            // This must come after ShowTitle(false), which has just re-enabled the points;
            // otherwise they would stay clickable while the map is locked.
            rect.GetComponent<Button>().interactable = false;
        }
    }

    public override void OnDisview()
    {
        base.OnDisview();
        // Resetting the scroll to the bottom makes the next opening start from the first point.
        scrollRect.verticalNormalizedPosition = 0f;
    }

    public void SetCurMapPos(int mapIndex)
    {
        curMapIndex = mapIndex;

        // The marker snaps to the point's world position, and then the offset is added in anchored
        // space, meaning the content's local units.
        mapRole.position = mapPosList[mapIndex].position;
        mapRole.anchoredPosition += mapRoleOffset;

        RoleShake();

        // The first point scrolls to the bottom and the last two scroll to the top. Any other
        // point scrolls to its top edge over the content height, clamped to 0..1; for example, y
        // 600 plus height 100 over 2800 gives 0.25.
        if(mapIndex == 0)
        {
            scrollRect.verticalNormalizedPosition = 0f;
        }
        else if(mapIndex >= (mapPosList.Length - 2))
        {
            scrollRect.verticalNormalizedPosition = 1f;
        }
        else
        {
            float v = (mapPosList[mapIndex].anchoredPosition.y + mapPosList[mapIndex].sizeDelta.y) / content.sizeDelta.y;
            scrollRect.verticalNormalizedPosition = Mathf.Clamp01(v);
        }
    }

    public void Move2MapPos(int dstMapIndex,float delay = 1f)
    {
        // Runs after the delay regardless of time scale, so the marker still moves while the
        // battle is paused; it tweens over 2 seconds to the target point plus the offset and then
        // starts shaking.
        MonoSinglton<TimerManager>.Instance.ApplyTimer(delay, () =>
        {
            mapRole.DOKill();
            mapRole.DOAnchorPos(mapPosList[dstMapIndex].anchoredPosition + mapRoleOffset, 2, false).SetUpdate(true).OnComplete(RoleShake);
        }, ignoreTimeScale: true);
    }

    public void DelayClose(float delay)
    {
        // After the delay, the map closes and the main UI refreshes its unlocked buttons.
        MonoSinglton<TimerManager>.Instance.ApplyTimer(delay, () =>
        {
            MonoSinglton<UIMgr>.Instance.CloseUI(Identity);
            var uiMain = MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main");
            uiMain.RefreshButtonUnlock();
        }, ignoreTimeScale: true);
    }

    private void RoleShake()
    {
        mapRole.DOKill();
        // An endless yoyo between the current position and 30 units lower, updated independently
        // of time scale.
        mapRole.DOAnchorPos(new Vector2(mapRole.anchoredPosition.x, mapRole.anchoredPosition.y - 30), 1, false).SetLoops(-1,LoopType.Yoyo).SetUpdate(true);
    }

    public int Level2MapIndex(int level_id)
    {
        // Each map point covers 50 levels, and the index wraps around; with 5 points, level 1 maps
        // to 0, level 51 to 1, and level 251 back to 0.
        return ((level_id - 1) / 50) % mapPosList.Length;
    }
}
