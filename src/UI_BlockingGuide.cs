using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Tutorial overlay for blocking. OnView pauses the battle, places a working copy of UI_Main's
/// block button on this panel, sets a bouncing thumb just below it and shows the hint text.
/// Pressing the copy hides the guide visuals, flags the player's block as successful and runs
/// UI_Main's normal block handling. It then closes the panel and marks the blocking guide finished.
/// </summary>
public class UI_BlockingGuide : UIBase
{
    public RectTransform Thumb;
    public RectTransform hintRect;
    public Text hintText;


    private Button blockButton;
    private UI_Main ui_main;

    public override void OnView()
    {
        base.OnView();

        MonoSinglton<GameManager>.Instance.PauseBattle();
        ui_main = MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main");

        // A copy on this panel takes the press above the overlay; the real button stays below. The
        // copy of an earlier showing is dropped first.
        if (blockButton != null)
            Destroy(blockButton.gameObject);
        blockButton = Instantiate(ui_main.BlockButton.gameObject, transform).GetComponent<Button>();
        blockButton.transform.position = ui_main.BlockButton.transform.position;

        blockButton.onClick.AddListener(onClickBlock);


        // Kills the previous bobbing tween before the thumb moves; otherwise an old loop would
        // keep driving anchoredPosition from its earlier start.
        Thumb.DOKill();
        Thumb.transform.position = ui_main.BlockButton.transform.position;
        // The world position is copied first and the offsets are applied in anchored space. The
        // thumb rests 50 below the button and bobs down to 60 below and back each second, without
        // end.
        Thumb.anchoredPosition += new Vector2(0, -50);


        Thumb.DOAnchorPos(Thumb.anchoredPosition + new Vector2(0, -10), 1.0f).SetLoops(-1, LoopType.Yoyo);
        Thumb.gameObject.SetActive(true);




        hintRect.transform.position = Thumb.transform.position;
        // The hint sits 200 below the thumb's resting point.
        hintRect.anchoredPosition = Thumb.anchoredPosition + new Vector2(0, -200);
        ShowHint("在敌人攻击前一瞬间按这个按钮可以格挡敌人的攻击");
    }
    public override void OnDisview()
    {
        base.OnDisview();

    }
    void onClickBlock()
    {
        Thumb.gameObject.SetActive(false);

        HideHint();
        // Both flags are set before onBlock runs.
        ui_main.canClickBlock = true;
        MonoSinglton<BattleManager>.Instance.playerCtl.blockingSucceedFlag = true;
        ui_main.onBlock();
        MonoSinglton<UIMgr>.Instance.CloseUI(Identity);
        MonoSinglton<GuideManager>.Instance.FinishConditionGuide(GuideManager.ConditionGuideState.BlockingGuide);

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
