/*
 * Teaches the double-attack button. OnView pauses the battle and blocks saving, then after half a
 * second clones UI_Main's DoubleAttackButton under this UI and wires the copy to onFinish, with a
 * bobbing thumb and a hint pointing at it. No timer closes this guide; it waits for that click.
 * The click triggers the double attack through GameManager, counts the daily mission, closes the
 * UI, moves past Guide12 and starts the battle. OnDisview re-enables saving and saves.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UI_Guide12 : UIBase
{
    public RectTransform Thumb;

    public RectTransform hintRect;
    public Text hintText;

    public Button doubleAtkButton;

    void Start()
    {
    }

    public override void OnView()
    {
        base.OnView();
        MonoSinglton<GameManager>.Instance.PauseBattle();
        MonoSinglton<GameManager>.Instance.SetCanSave(false);
        UI_Main ui_main = MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main");
        ui_main = MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main");

        MonoSinglton<TimerManager>.Instance.ApplyTimer(0.5f, () =>
        {
            // The copy is parented to this guide UI and placed at the original button's world
            // position.
            doubleAtkButton = Instantiate(ui_main.DoubleAttackButton, transform);
            doubleAtkButton.transform.position = ui_main.DoubleAttackButton.transform.position;
            // Runtime listeners on the copy are cleared before onFinish is added, so the click's
            // effects come from onFinish's own calls.
            doubleAtkButton.onClick.RemoveAllListeners();
            doubleAtkButton.onClick.AddListener(onFinish);

            Thumb.DOKill();
            Thumb.transform.position = doubleAtkButton.transform.position;
            // The thumb starts 20 units below the button and bobs 10 units further down and back
            // each second.
            Thumb.anchoredPosition += new Vector2(0, -20);
            Thumb.DOAnchorPos(Thumb.anchoredPosition + new Vector2(0, -10), 1).SetLoops(-1, LoopType.Yoyo);
            Thumb.gameObject.SetActive(true);

            hintRect.transform.position = Thumb.transform.position;
            // The hint sits 50 units right of and 185 units above the thumb.
            hintRect.anchoredPosition = Thumb.anchoredPosition + new Vector2(50, 185);
            ShowHint("点击双倍伤害按钮可以让你的战斗力短时间加倍，并可进行格挡");
        }, true);
    }

    void onFinish()
    {
        // These two calls run before CloseUI, so the double attack and the mission count are
        // applied before the guide closes.
        MonoSinglton<GameManager>.Instance.SyncDoubleAttack();
        MonoSinglton<DailyMissionManager>.Instance.UpdateMissionCounter(DailyMissionType.ClickDoubleAtk);
        MonoSinglton<UIMgr>.Instance.CloseUI(Identity, true);
        MonoSinglton<GuideManager>.Instance.NextGuide(GuideManager.GuideState.Guide12);
        MonoSinglton<GameManager>.Instance.BeginSceneLevelBattle();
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
    void HideHine()
    {
        hintRect.gameObject.SetActive(false);
    }
}
