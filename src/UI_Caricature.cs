/*
 * Plays a sequence of panels one at a time. SetCaricature instantiates the configured prefab,
 * scales its panels to the canvas width and starts NextStep, which reveals each panel with a small
 * pop-in. Clicking the mask skips the wait to the next panel, and after the last panel a timer
 * closes the UI. On close, if showMap was set to true after OnView, the map opens at the player's
 * highest passed level.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class UI_Caricature : UIBase {
    [Header("步骤")] public GameObject StepGroup;
    private int index = 0;
    private RectTransform[] steps;
    public UI_CaricaturePart Caricature = null;
    public bool showMap = false;
    public Button MaskButton;
    public float stepAnimTime = 1.5f;
    public float resizeRatio = 1.0f;
    public bool resized = false;
    
   

    public void Resize() {
        // Guard so scale and position are multiplied only once per comic's panels; SetCaricature
        // clears it when it destroys the old comic.
        if (resized) {
            return;
        }
        foreach (var c in steps) {
            // The ratio is canvas width over 750, so a 1500-wide canvas doubles each panel's scale
            // and anchored position.
            resizeRatio =  MonoSinglton<UIMgr>.Instance.canvasWidth/750.0f;
            var oldScale = c.localScale;
            c.localScale = resizeRatio * oldScale;
            c.anchoredPosition = resizeRatio * c.anchoredPosition;
        }
        resized = true;
    }
    
    public void SetCaricature(int caricatureIndex) {
        index = 0;
        if (Caricature != null) {
            // DestroyImmediate removes the old panels before the new prefab is created, and
            // clearing resized lets the new panels be scaled.
            DestroyImmediate(Caricature.gameObject);
            resized = false;
        }

        if (MonoSinglton<GameConfigMgr>.Instance.gameConfig.CaricatureParts[caricatureIndex]==null) {
            MonoSinglton<UIMgr>.Instance.CloseUI(Identity);            
            return;
        }
        
        Caricature=Instantiate(MonoSinglton<GameConfigMgr>.Instance.gameConfig.CaricatureParts[caricatureIndex].gameObject,this.transform).GetComponent<UI_CaricaturePart>();
        // As first sibling the panels draw beneath the other children of this UI, such as the mask
        // button.
        Caricature.transform.SetAsFirstSibling();
        steps = Caricature.caricatureParts;
        Resize();
        for (int i = 0; i < steps.Length; i++) {
            steps[i].gameObject.SetActive(false);
        }

        StartCoroutine("NextStep");
        MaskButton.onClick.AddListener(MaskClick);
        MaskButton.interactable = true;
    }

    public override void OnView() {
        base.OnView();
        showMap = false;
        transform.SetAsLastSibling();
        StopAllCoroutines();
    }
    

    private void MaskClick() {
        MaskButton.interactable = false;
        // Restarting the coroutine shows the next panel at once instead of waiting out
        // stepAnimTime.
        StopCoroutine("NextStep");
        if (index < steps.Length) {
            StartCoroutine("NextStep");
        } else {
            
            MonoSinglton<TimerManager>.Instance.ApplyTimer(1f, () => {
                onFinish();
            });
        }
           
    }

    private IEnumerator NextStep() {
        Debug.Log("Next Step index = "+index);
        while (index < steps.Length ) {
            
            steps[index].gameObject.SetActive(true);
            // Each panel starts at 0.9 of its resized scale and grows to full size in 0.2 seconds,
            // and the button is enabled again when the tween ends.
            steps[index].GetComponent<RectTransform>().localScale = new Vector3(0.9f*resizeRatio, 0.9f*resizeRatio, 0.9f*resizeRatio);

            steps[index].transform.DOScale(Vector3.one*resizeRatio, 0.2f)
                .OnComplete(() => { MaskButton.interactable = true; });
            index++;
            yield return new WaitForSeconds(stepAnimTime);
            if (index == steps.Length) {
                MaskButton.interactable = true;
                MonoSinglton<TimerManager>.Instance.ApplyTimer(2f, () => {
                    onFinish();
                });
            }
        }
    }

    private void onFinish() {
        StopAllCoroutines();
        MonoSinglton<UIMgr>.Instance.CloseUI(Identity);
    }

    public override void OnDisview() {
        MaskButton.onClick.RemoveListener(MaskClick);
        base.OnDisview();
        if (showMap) {
            UI_Map ui_Map=MonoSinglton<UIMgr>.Instance.OpenUI<UI_Map>("UI_Map");
            GameManager.PlayerSaveData userData=MonoSinglton<GameManager>.Instance.GetPlayerData();
            // A level whose value mod 500 is 1, such as 501, is shown in place for 3 seconds.
            // Otherwise, for level 42, the map starts at level 41's position, moves to 42 over 2
            // seconds and closes after 7.
            if (userData.maxPassedSceneLevel%500==1) {
                ui_Map.SetCurMapPos(ui_Map.Level2MapIndex(userData.maxPassedSceneLevel));
                ui_Map.DelayClose(3f);
                
            }
            else {
                ui_Map.SetCurMapPos(ui_Map.Level2MapIndex(userData.maxPassedSceneLevel-1));
                ui_Map.Move2MapPos(ui_Map.Level2MapIndex(userData.maxPassedSceneLevel),2f);
                ui_Map.DelayClose(7f);
            }
        }
    }
}
