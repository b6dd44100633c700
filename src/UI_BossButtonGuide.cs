/*
 * Points the player at the boss-challenge button on the level bar. OnView pauses the battle,
 * blocks saving and raises the in-guide flag, then half a second later places a bobbing thumb and
 * a hint on that button. A 4-second timer, started at the same moment, closes the UI and reports
 * the condition guide finished. OnDisview clears the flag, re-enables saving and saves, so the
 * save blocked on entry happens once the guide closes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UI_BossButtonGuide : UIBase
{
    public RectTransform Thumb;

    public RectTransform hintRect;
    public Text hintText;

    void Start()
    {
    }

    public override void OnView()
    {
        base.OnView();
        MonoSinglton<GameManager>.Instance.PauseBattle();
        MonoSinglton<GameManager>.Instance.SetCanSave(false);
        UI_Main ui_main = MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main");

        // The button's position is read only when this 0.5 s timer fires, not in OnView itself;
        // the lambda captures the local ui_main.
        MonoSinglton<TimerManager>.Instance.ApplyTimer(0.5f, () =>
        {
            Thumb.DOKill();
            Thumb.transform.position = ui_main.uiLevelBar.GetBossLevelItem().challengeBossButton.transform.position;
            Thumb.anchoredPosition += new Vector2(0, -50);
            Thumb.DOAnchorPos(Thumb.anchoredPosition + new Vector2(0, -10), 1).SetLoops(-1, LoopType.Yoyo);
            Thumb.gameObject.SetActive(true);

            hintRect.transform.position = Thumb.transform.position;
            hintRect.anchoredPosition = Thumb.anchoredPosition + new Vector2(0, -125);
            ShowHint("提升实力后可以随时再次挑战强敌");
        }, true);

        MonoSinglton<GuideManager>.Instance.SetInGuide(true);

        // Both timers start together, so the thumb and hint are visible from about 0.5 s to 4 s.
        MonoSinglton<TimerManager>.Instance.ApplyTimer(4, onFinish, true);
    }

    void onFinish()
    {
        MonoSinglton<UIMgr>.Instance.CloseUI(Identity, true);
        MonoSinglton<GuideManager>.Instance.FinishConditionGuide(GuideManager.ConditionGuideState.BossButtonGuide);
    }

    public override void OnDisview()
    {
        base.OnDisview();
        MonoSinglton<GuideManager>.Instance.SetInGuide(false);
        MonoSinglton<GameManager>.Instance.SetCanSave(true);
        MonoSinglton<GameManager>.Instance.Save();
    }

    void ShowHint(string text)
    {
        hintRect.gameObject.SetActive(true);
        hintText.text = text;
    }
    void HideHint()
    {
        hintRect.gameObject.SetActive(false);
    }
}
