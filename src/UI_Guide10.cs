/*
 * Introduces a newly unlocked equipment slot. Start waits half a second, then clones UI_Main's
 * equip slot 4 under this UI with the same position, scale and size, and points a bobbing thumb
 * and a hint at the copy. A second timer at 3.5 s closes the UI, moves GuideManager past Guide10
 * and starts the level battle. OnView and OnDisview bracket the guide with the in-guide flag and a
 * save block, saving on close.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UI_Guide10 : UIBase
{
    UI_Main ui_main;
    /// <summary>
    /// Start overwrites this field with the clone of equip slot 4, so any inspector value is
    /// replaced.
    /// </summary>
    public RectTransform slot;
    public RectTransform Thumb;

    public RectTransform hintRect;
    public Text hintText;

    void ShowHint(string text)
    {
        hintRect.gameObject.SetActive(true);
        hintText.text = text;
    }
    void HideHine()
    {
        hintRect.gameObject.SetActive(false);
    }

    void Start()
    {
        // The thumb stays hidden until the clone exists, because its position is taken from the
        // clone.
        Thumb.gameObject.SetActive(false);
        MonoSinglton<TimerManager>.Instance.ApplyTimer(0.5f, () =>
        {
            ui_main = MonoSinglton<UIMgr>.Instance.OpenUI<UI_Main>("UI_Main");
            slot = Instantiate(ui_main.ui_Equipement.equipSlots[4].gameObject, transform).GetComponent<RectTransform>();
            slot.transform.position = ui_main.ui_Equipement.equipSlots[4].transform.position;
            slot.transform.localScale = ui_main.ui_Equipement.equipSlots[4].transform.localScale;
            slot.sizeDelta = ui_main.ui_Equipement.equipSlots[4].sizeDelta;

            Thumb.DOKill();
            Thumb.transform.position = slot.transform.position;
            Thumb.anchoredPosition += new Vector2(0, -80);
            Thumb.DOAnchorPos(Thumb.anchoredPosition + new Vector2(0, 10), 1).SetLoops(-1, LoopType.Yoyo);
            Thumb.gameObject.SetActive(true);

            // Only the hint's anchored position is set, 150 units left of and 125 units below the
            // thumb; its world position is not copied from the thumb.
            hintRect.anchoredPosition = Thumb.anchoredPosition + new Vector2(-150, -125);
            ShowHint("你又解锁了一个新的装备格子，如果让格子空着会被敌人攻击，记得要装备武功");
        }, true);

        // Both timers start in Start, so the thumb and hint stay on screen for about 3 seconds.
        MonoSinglton<TimerManager>.Instance.ApplyTimer(3.5f, ()=> 
        {
            onFinish();
        }, true);
    }

    void onFinish()
    {
        MonoSinglton<UIMgr>.Instance.CloseUI(Identity, true);
        MonoSinglton<GuideManager>.Instance.NextGuide(GuideManager.GuideState.Guide10);
        MonoSinglton<GameManager>.Instance.BeginSceneLevelBattle();
    }

    public override void OnView()
    {
        base.OnView();
        MonoSinglton<GuideManager>.Instance.SetInGuide(true);
        MonoSinglton<GameManager>.Instance.SetCanSave(false);
    }

    public override void OnDisview()
    {
        base.OnDisview();
        MonoSinglton<GuideManager>.Instance.SetInGuide(false);
        MonoSinglton<GameManager>.Instance.SetCanSave(true);
        MonoSinglton<GameManager>.Instance.Save();
    }
}
