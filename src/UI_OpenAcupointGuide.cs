/*
 * A step-by-step tutorial overlay for the acupoint screen. On view it pauses battle, blocks saving
 * and enters guide mode. Each step clones a real button from UI_Main or UI_Acupoints onto this
 * overlay at the same screen spot, rewires the clone's click to the next step, and aims a bobbing
 * thumb and a hint bubble at it. Steps chain through clone clicks or TimerManager delays in a
 * fixed order: enter, gain power, skip, get, show power, switch panel, gain point, show result,
 * back. ui_Acupoints is set by the first click and read by every later step.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class UI_OpenAcupointGuide : UIBase
{
    /// <summary>
    /// Pointer graphic that each step moves next to its target and bobs with a looping DOTween
    /// animation.
    /// </summary>
    public RectTransform Thumb;
    public RectTransform hintRect;
    public Text hintText;

    public Button acuButton;
    public Button gainPowerbutton;
    public Button skipButton;
    public Button getButton;
    public Button acupointsButton;
    public Button gainPointButton;
    public Button backButton;
    /// <summary>
    /// Set only in onEnterAcu; every later step dereferences it, so they depend on that click
    /// having happened first.
    /// </summary>
    UI_Acupoints ui_Acupoints;
    void Start()
    {

    }
    public override void OnView()
    {
        base.OnView();
        // Uses += on the current position, so each call to OnView shifts the panel another 300
        // units along negative z.
        GetComponent<RectTransform>().anchoredPosition3D += new Vector3(0, 0, -300);
        MonoSinglton<GameManager>.Instance.PauseBattle();
        MonoSinglton<GameManager>.Instance.SetCanSave(false);
        UI_Main ui_main = MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main");
        // The clone is parented to this overlay, and its position and scale are copied from the
        // original so it covers the same spot. The original button in UI_Main is left as it is.
        acuButton = Instantiate(ui_main.AcupointsButton.gameObject, transform).GetComponent<Button>();
        acuButton.image.rectTransform.position = ui_main.AcupointsButton.transform.position;
        acuButton.image.rectTransform.localScale = ui_main.AcupointsButton.transform.localScale;
        acuButton.onClick.RemoveAllListeners();
        acuButton.onClick.AddListener(onEnterAcu);
        // Stops any running tween on Thumb before it is repositioned; otherwise an earlier yoyo
        // tween would keep writing anchoredPosition and fight the new placement.
        Thumb.DOKill();
        Thumb.transform.position = acuButton.transform.position;
        // Example: the thumb is placed on the button, dropped 70 units, then tweened 10 units
        // further down over 1 s. SetLoops(-1, Yoyo) makes it bounce between those two points until
        // the next DOKill.
        Thumb.anchoredPosition += new Vector2(0, -70);
        Thumb.DOAnchorPos(Thumb.anchoredPosition + new Vector2(0, -10), 1f).SetLoops(-1, LoopType.Yoyo);
        Thumb.gameObject.SetActive(true);
        // The hint offset is relative to the thumb, so it must be set after the thumb has been
        // placed.
        hintRect.anchoredPosition = Thumb.anchoredPosition + new Vector2(-150, -150);
        ShowHint("经脉系统已开启");
        // Cleared again in OnDisview.
        MonoSinglton<GuideManager>.Instance.SetInGuide(true);
    }
    void onEnterAcu()
    {
        // Hides only the clone. The overlay keeps covering the screen while UI_Acupoints opens.
        acuButton.gameObject.SetActive(false);
        ui_Acupoints = MonoSinglton<UIMgr>.Instance.OpenUI<UI_Acupoints>("UI_Acupoints");
        gainPowerbutton = Instantiate(ui_Acupoints.DoGainPowerButton.gameObject, transform).GetComponent<Button>();
        gainPowerbutton.image.rectTransform.position = ui_Acupoints.DoGainPowerButton.transform.position;
        gainPowerbutton.image.rectTransform.localScale = ui_Acupoints.DoGainPowerButton.transform.localScale;
        gainPowerbutton.onClick.RemoveAllListeners();
        gainPowerbutton.onClick.AddListener(onGainPower);
        Thumb.DOKill();
        Thumb.transform.position = gainPowerbutton.transform.position;
        Thumb.anchoredPosition += new Vector2(0, -70);
        Thumb.DOAnchorPos(Thumb.anchoredPosition + new Vector2(0, -10), 1f).SetLoops(-1, LoopType.Yoyo);
        Thumb.gameObject.SetActive(true);
        // Hint goes 225 units above the thumb, which is a different offset from the first step.
        hintRect.anchoredPosition = Thumb.anchoredPosition + new Vector2(0, 225);
        ShowHint("通过打坐可以获得真气，用于打通经脉");
        // UI_Acupoints was opened after this overlay, so the overlay is moved back to the end of
        // its sibling list to keep it drawn on top.
        transform.SetAsLastSibling();
    }
    void onGainPower()
    {
        // Starts a power-gain session only if one is not already running, so the tutorial does not
        // restart an existing one.
        if(!MonoSinglton<GameManager>.Instance.GetAdditionData().inGainAcuPower)
        {
            MonoSinglton<GameManager>.Instance.SyncGainAcuPower();
        }
        Thumb.gameObject.SetActive(false);
        gainPowerbutton.gameObject.SetActive(false);
        HideHint();
        // A 0.5 s pause before the skip button is shown.
        MonoSinglton<TimerManager>.Instance.ApplyTimer(0.5f, onShowSkip, true);
    }
    void onShowSkip()
    {
        // Reads SkipButton's position from the ui_Acupoints instance kept from onEnterAcu.
        skipButton = Instantiate(ui_Acupoints.SkipButton.gameObject, transform).GetComponent<Button>();
        skipButton.image.rectTransform.position = ui_Acupoints.SkipButton.transform.position;
        skipButton.image.rectTransform.localScale = ui_Acupoints.SkipButton.transform.localScale;
        skipButton.onClick.RemoveAllListeners();
        skipButton.onClick.AddListener(onSkip);
        Thumb.DOKill();
        Thumb.transform.position = skipButton.transform.position;
        Thumb.anchoredPosition += new Vector2(0, -70);
        Thumb.DOAnchorPos(Thumb.anchoredPosition + new Vector2(0, -10), 1f).SetLoops(-1, LoopType.Yoyo);
        Thumb.gameObject.SetActive(true);
        hintRect.anchoredPosition = Thumb.anchoredPosition + new Vector2(0, 225);
        ShowHint("打坐过程很漫长，让我们来加速一下");
    }
    void onSkip()
    {
        // Speeds up the gain session started in onGainPower.
        MonoSinglton<GameManager>.Instance.FasterGainAcuPower();
        // Refreshes UI_Acupoints after the speed-up. The return value is not kept; ui_Acupoints
        // still refers to the panel opened in onEnterAcu.
        MonoSinglton<UIMgr>.Instance.OpenUI<UI_Acupoints>("UI_Acupoints");
        Thumb.gameObject.SetActive(false);
        skipButton.gameObject.SetActive(false);
        HideHint();
        // Another 0.5 s pause before the collect step.
        MonoSinglton<TimerManager>.Instance.ApplyTimer(0.5f, onShowGet, true);
    }
    void onShowGet()
    {
        // Clones GainButton, the button that collects the result in this step.
        getButton = Instantiate(ui_Acupoints.GainButton.gameObject, transform).GetComponent<Button>();
        getButton.image.rectTransform.position = ui_Acupoints.GainButton.transform.position;
        getButton.image.rectTransform.localScale = ui_Acupoints.GainButton.transform.localScale;
        getButton.onClick.RemoveAllListeners();
        getButton.onClick.AddListener(onGet);
        Thumb.DOKill();
        Thumb.transform.position = getButton.transform.position;
        Thumb.anchoredPosition += new Vector2(0, -70);
        Thumb.DOAnchorPos(Thumb.anchoredPosition + new Vector2(0, -10), 1f).SetLoops(-1, LoopType.Yoyo);
        Thumb.gameObject.SetActive(true);
        hintRect.anchoredPosition = Thumb.anchoredPosition + new Vector2(80, 225);
        ShowHint("打坐结束时可以获得真气");
    }
    void onGet()
    {
        // Performs the real collect on the panel, so the tutorial grants actual power.
        ui_Acupoints.NormalGain();
        Thumb.gameObject.SetActive(false);
        getButton.gameObject.SetActive(false);
        HideHint();
        // Alpha of 1/255 makes the dim backdrop almost invisible, but the Image still blocks
        // clicks while the result shows. onShowPower sets it back to 64/255.
        GetComponent<Image>().color = new Color(0, 0, 0, 1/255f);
        // The 1 s wait lets the gain result play out before the guide resumes.
        MonoSinglton<TimerManager>.Instance.ApplyTimer(1.0f, onShowPower, true);
    }
    void onShowPower()
    {
        GetComponent<Image>().color = new Color(0, 0, 0, 64 / 255f);
        Thumb.DOKill();
        // Points at a text field, not a button. This step has no clickable target and moves on by
        // itself after 3 s.
        Thumb.transform.position = ui_Acupoints.AcupowerText.transform.position;
        Thumb.anchoredPosition += new Vector2(0, -70);
        Thumb.DOAnchorPos(Thumb.anchoredPosition + new Vector2(0, -10), 1f).SetLoops(-1, LoopType.Yoyo);
        Thumb.gameObject.SetActive(true);
        hintRect.anchoredPosition = Thumb.anchoredPosition + new Vector2(-150, -125);
        ShowHint("现在你获得了真气，去尝试打通经脉吧");
        MonoSinglton<TimerManager>.Instance.ApplyTimer(3.0f, onShowSwitchPanel, true);
    }
    void onShowSwitchPanel()
    {
        // Clones GainAcuButton, whose click switches the acupoints panel.
        acupointsButton = Instantiate(ui_Acupoints.GainAcuButton.gameObject, transform).GetComponent<Button>();
        acupointsButton.image.rectTransform.position = ui_Acupoints.GainAcuButton.transform.position;
        acupointsButton.image.rectTransform.localScale = ui_Acupoints.GainAcuButton.transform.localScale;
        acupointsButton.onClick.RemoveAllListeners();
        acupointsButton.onClick.AddListener(onSwitchPanel);
        Thumb.DOKill();
        Thumb.transform.position = acupointsButton.transform.position;
        Thumb.anchoredPosition += new Vector2(0, -70);
        Thumb.DOAnchorPos(Thumb.anchoredPosition + new Vector2(0, -10), 1f).SetLoops(-1, LoopType.Yoyo);
        Thumb.gameObject.SetActive(true);
        hintRect.anchoredPosition = Thumb.anchoredPosition + new Vector2(-50, -125);
        ShowHint("点击这里可以查看经脉");
    }
    void onSwitchPanel()
    {
        // The panel is switched before gainPointButton's position is read below, so the clone
        // lands where the button sits on the newly selected panel.
        ui_Acupoints.SelectAcuPanel();
        Thumb.gameObject.SetActive(false);
        acupointsButton.gameObject.SetActive(false);
        HideHint();
        gainPointButton = Instantiate(ui_Acupoints.gainPointButton.gameObject, transform).GetComponent<Button>();
        gainPointButton.image.rectTransform.position = ui_Acupoints.gainPointButton.transform.position;
        gainPointButton.image.rectTransform.localScale = ui_Acupoints.gainPointButton.transform.localScale;
        gainPointButton.onClick.RemoveAllListeners();
        gainPointButton.onClick.AddListener(onGainAcu);
        Thumb.DOKill();
        Thumb.transform.position = gainPointButton.transform.position;
        Thumb.anchoredPosition += new Vector2(0, -70);
        Thumb.DOAnchorPos(Thumb.anchoredPosition + new Vector2(0, -10), 1f).SetLoops(-1, LoopType.Yoyo);
        Thumb.gameObject.SetActive(true);
        hintRect.anchoredPosition = Thumb.anchoredPosition + new Vector2(0, 225);
        ShowHint("拥有足够真气时可以点击这里打通经脉");
    }
    void onGainAcu()
    {
        ui_Acupoints.GainPoint();
        Thumb.gameObject.SetActive(false);
        gainPointButton.gameObject.SetActive(false);
        HideHint();
        // Same near-transparent click block as in onGet; onShowResult restores 64/255.
        GetComponent<Image>().color = new Color(0, 0, 0, 1 / 255f);
        MonoSinglton<TimerManager>.Instance.ApplyTimer(1.0f, onShowResult, true);
    }
    void onShowResult()
    {
        GetComponent<Image>().color = new Color(0, 0, 0, 64 / 255f);
        Thumb.DOKill();
        Thumb.transform.position = ui_Acupoints.pointAtkText.transform.position;
        // Offset (-50, -90) instead of the usual (0, -70), so the thumb sits beside the attack
        // text.
        Thumb.anchoredPosition += new Vector2(-50, -90);
        Thumb.DOAnchorPos(Thumb.anchoredPosition + new Vector2(0, -10), 1f).SetLoops(-1, LoopType.Yoyo);
        Thumb.gameObject.SetActive(true);
        hintRect.anchoredPosition = Thumb.anchoredPosition + new Vector2(0, -125);
        ShowHint("恭喜你打通了一个穴位，现在你的攻击力提升了");
        // As with the power step, this one advances on a 3 s timer.
        MonoSinglton<TimerManager>.Instance.ApplyTimer(3.0f, onShowBack, true);
    }
    void onShowBack()
    {
        // The back step shows only the thumb, with no hint text.
        HideHint();
        backButton = Instantiate(ui_Acupoints.BackButton.gameObject, transform).GetComponent<Button>();
        backButton.image.rectTransform.position = ui_Acupoints.BackButton.transform.position;
        backButton.image.rectTransform.localScale = ui_Acupoints.BackButton.transform.localScale;
        backButton.onClick.RemoveAllListeners();
        backButton.onClick.AddListener(onFinish);
        Thumb.DOKill();
        Thumb.transform.position = backButton.transform.position;
        Thumb.anchoredPosition += new Vector2(0, -70);
        Thumb.DOAnchorPos(Thumb.anchoredPosition + new Vector2(0, -10), 1f).SetLoops(-1, LoopType.Yoyo);
        Thumb.gameObject.SetActive(true);
    }
    void onFinish()
    {
        // Closes this overlay by its Identity, then UI_Acupoints, then reports the
        // OpenAcupointGuide condition guide as finished to GuideManager.
        MonoSinglton<UIMgr>.Instance.CloseUI(Identity, true);
        MonoSinglton<UIMgr>.Instance.CloseUI("UI_Acupoints", false);
        MonoSinglton<GuideManager>.Instance.FinishConditionGuide(GuideManager.ConditionGuideState.OpenAcupointGuide);
    }
    /// <summary>
    /// Undoes OnView's guide flag and save lock, then saves at once so progress made during the
    /// tutorial is written.
    /// </summary>
    public override void OnDisview()
    {
        base.OnDisview();
        MonoSinglton<GuideManager>.Instance.SetInGuide(false);
        MonoSinglton<GameManager>.Instance.SetCanSave(true);
        MonoSinglton<GameManager>.Instance.Save();
    }
    /// <summary>
    /// Shares one hint object across all steps. Callers position hintRect before or after this;
    /// only the text and visibility change here.
    /// </summary>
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
