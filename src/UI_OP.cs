/*
 * Plays a tutorial of five step images, revealing one at a time with a pop-in, and lets a tap on a
 * full-screen mask button skip the wait to the next step. The NextStep coroutine and MaskClick
 * share index and the button's interactable flag: a tap stops the coroutine and restarts it, which
 * reveals the next step at once. Once all five are shown, either a tap or a timeout marks the
 * intro as seen in saved player data and hands off to the map or main screen.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UI_OP : UIBase
{
    [Header("步骤")]
    public GameObject StepGroup;
    public Button MaskButton;

    int index = 0;
    public float stepAnimTime = 1.5f;
    private Image[] steps;
    public float resizeRatio = 1f;
    public override void OnView()
    {
        base.OnView();
        // Includes inactive children so hidden steps are found; NextStep reads indexes 0 to 4, so
        // StepGroup needs at least five Images.
        steps = StepGroup.GetComponentsInChildren<Image>(true);
        for (int i = 1; i < steps.Length; i++)
        {
            steps[i].gameObject.SetActive(false);
        }
        foreach (var item in steps)
        {
            // Both size and position are scaled by canvas width over 750, e.g. a 1125-wide canvas
            // gives 1.5.
            resizeRatio = MonoSinglton<UIMgr>.Instance.canvasWidth / 750f;
            var scale = item.rectTransform.localScale;
            item.rectTransform.localScale = resizeRatio * scale;
            item.rectTransform.anchoredPosition = resizeRatio * item.rectTransform.anchoredPosition;
        }
        StartCoroutine(nameof(NextStep));
        MaskButton.onClick.AddListener(MaskClick);
        MaskButton.interactable = true;
    }

    private void MaskClick()
    {
        // Stays disabled until the next step's pop tween completes, so rapid taps cannot skip
        // several steps at once.
        MaskButton.interactable = false;
        StopCoroutine(nameof(NextStep));
        if (index < 5)
        {
            StartCoroutine(nameof(NextStep));
            return;
        }
        MonoSinglton<TimerManager>.Instance.ApplyTimer(1f, () =>
        {
            MonoSinglton<GameManager>.Instance.GetPlayerData().opLoaded = 1;
            MonoSinglton<GameManager>.Instance.Save();
            onFinish();
        }, false);
    }

    private IEnumerator NextStep()
    {
        while (index < 5)
        {
            steps[index].gameObject.SetActive(true);
            steps[index].GetComponent<RectTransform>().localScale = new Vector3(.9f * resizeRatio, .9f * resizeRatio, .9f * resizeRatio);
            steps[index].transform.DOScale(Vector3.one * resizeRatio, .2f).OnComplete(() =>
            {
                MaskButton.interactable = true;
            });
            index++;
            yield return new WaitForSeconds(stepAnimTime);
            if (index == 5)
            {
                MaskButton.interactable = true;
                MonoSinglton<TimerManager>.Instance.ApplyTimer(2f, () =>
                {
                    // A tap since then turned the mask off and set its own finish instead of this
                    // one.
                    if (!MaskButton.interactable)
                    {
                        return;
                    }
                    MonoSinglton<GameManager>.Instance.GetPlayerData().opLoaded = 1;
                    MonoSinglton<GameManager>.Instance.Save();
                    onFinish();
                }, false);
            }
        }
    }

    void onFinish()
    {
        if (MonoSinglton<GameManager>.Instance.GetPlayerData().maxPassedSceneLevel == 1)
        {
            // On the first cleared level the map is shown for 5 seconds before the main screen
            // opens.
            MonoSinglton<UIMgr>.Instance.CloseUI(this.Identity, true);
            UI_Map uiMap = MonoSinglton<UIMgr>.Instance.OpenUI<UI_Map>(nameof(UI_Map));
            uiMap.SetCurMapPos(uiMap.Level2MapIndex(MonoSinglton<GameManager>.Instance.GetPlayerData().maxPassedSceneLevel));
            uiMap.DelayClose(5f);
            MonoSinglton<TimerManager>.Instance.ApplyTimer(5f, () =>
            {
                MonoSinglton<UIMgr>.Instance.OpenUI<UI_Main>(nameof(UI_Main));
            }, true);
            return;
        }

        MonoSinglton<UIMgr>.Instance.OpenUI<UI_Main>(nameof(UI_Main));
        MonoSinglton<UIMgr>.Instance.CloseUI(this.Identity, true);
    }

    public override void OnDisview()
    {
        MaskButton.onClick.RemoveListener(MaskClick);
        base.OnDisview();
    }
}
