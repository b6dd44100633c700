/*
 * Runs a timed tutorial pop-up over the newest floating number in the main UI. OnView pauses the
 * battle, freezes that number's tweens, parks a bobbing thumb just below it with the hint under
 * the thumb, and starts a 3-second timer. When the timer fires, onFinish resumes the number's
 * tweens, closes the UI and marks the condition guide finished with GuideManager. The captured
 * number is shared between the two methods through the damage field.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UI_BlockingSucceedGuide : UIBase
{
    public RectTransform Thumb;

    public RectTransform hintRect;
    public Text hintText;

    private UI_Main ui_main;
    /// <summary>
    /// Holds the last child of FloatNumbers as it was when OnView ran; OnView pauses its tweens and
    /// onFinish resumes them.
    /// </summary>
    private Transform damage;

    public override void OnView()
    {
        base.OnView();
        MonoSinglton<GameManager>.Instance.PauseBattle();
        ui_main = MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main");
        // OnView needs at least one floating number to exist, because with zero children the index
        // below is -1 and GetChild throws.
        int damageCount = ui_main.moveItemPanel.Find("FloatNumbers").childCount;

        damage = ui_main.moveItemPanel.Find("FloatNumbers").GetChild(damageCount - 1);
        damage.DOPause();
        Thumb.DOKill();
        Thumb.transform.position = damage.transform.position;
        // The thumb takes the number's world position and is then shifted 50 units down in
        // anchored space. The tween moves it a further 10 units down and back, reversing each
        // second, forever (-1 loops).
        Thumb.anchoredPosition += new Vector2(0, -50);
        Thumb.DOAnchorPos(Thumb.anchoredPosition + new Vector2(0, -10), 1).SetLoops(-1, LoopType.Yoyo);
        Thumb.gameObject.SetActive(true);

        hintRect.transform.position = Thumb.transform.position;
        hintRect.anchoredPosition = Thumb.anchoredPosition + new Vector2(0, -200);
        ShowHint("格挡成功的话可以抵消25%的伤害");

        MonoSinglton<TimerManager>.Instance.ApplyTimer(3, onFinish, true);
    }

    void onFinish()
    {
        // Unity's == null is also true for a destroyed object, so a number removed during the 3
        // seconds is not touched.
        if(damage != null)
        {
            damage.DOPlay();
        }
        MonoSinglton<UIMgr>.Instance.CloseUI(Identity, false);
        MonoSinglton<GuideManager>.Instance.FinishConditionGuide(GuideManager.ConditionGuideState.BlockingSucceedGuide);
    }

    public override void OnDisview()
    {
        base.OnDisview();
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
