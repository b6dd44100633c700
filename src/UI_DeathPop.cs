/*
 * Death popup. It pauses the battle, closes itself after 10 seconds, and offers buttons that each
 * open another UI and close this one. Grid entries 3, 4 and 5 appear only once the best passed
 * level reaches their unlock level. All listeners are added in OnView. OnDisview stops the timer,
 * clears the four named buttons and resumes the battle. The grid buttons are cleared at the start
 * of the next OnView instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_DeathPop : UIBase
{
    public Button DeathButton;
    public Button btnDoubleAttack;
    public Button btnBuyLevel;
    public Button btnBuySkill;
    public GridLayoutGroup GridLayoutGroup;

    public override void OnView()
    {
        base.OnView();
        
        MonoSinglton<GameManager>.Instance.PauseBattle();
        // Started by name so that StopCoroutine with the same string in OnDisview can cancel it.
        StartCoroutine("DelayClose");
        DeathButton.onClick.AddListener( () => {
            MonoSinglton<UIMgr>.Instance.CloseUI(Identity, true);
            

        });

        // Uses >=, so reaching the unlock level is enough to show the entry.
        GridLayoutGroup.transform.GetChild(3).gameObject.SetActive(MonoSinglton<GameManager>.Instance.GetPlayerData().maxPassedSceneLevel >=
                                                                   MonoSinglton<GameConfigMgr>.Instance.gameConfig.unlockAcupointLevel);
        GridLayoutGroup.transform.GetChild(4).gameObject.SetActive(MonoSinglton<GameManager>.Instance.GetPlayerData().maxPassedSceneLevel >=
                                                                   MonoSinglton<GameConfigMgr>.Instance.gameConfig.unlockEquipLevel);
        GridLayoutGroup.transform.GetChild(5).gameObject.SetActive(MonoSinglton<GameManager>.Instance.GetPlayerData().maxPassedSceneLevel >=
                                                                   MonoSinglton<GameConfigMgr>.Instance.gameConfig.unlockChallengeLevel);

        float canvasWidth = MonoSinglton<UIMgr>.Instance.canvasWidth;
        // Each cell gets a third of the canvas width: a 750 canvas gives 250-wide cells, and the
        // cell height is kept.
        float cellWidth = canvasWidth / 3;
        GridLayoutGroup.cellSize = new Vector2(cellWidth,GridLayoutGroup.cellSize.y);
        
        btnDoubleAttack.onClick.AddListener( () => {
            MonoSinglton<UIMgr>.Instance.OpenUI<UI_AdPop>("UI_AdPop").OpenPop(UI_AdPop.ADType.DOUBLEATTACK);
            MonoSinglton<UIMgr>.Instance.CloseUI(Identity, true);
        });
        
        btnBuyLevel.onClick.AddListener( () => {
            MonoSinglton<UIMgr>.Instance.OpenUI<UI_Treasure>("UI_Treasure");
            MonoSinglton<UIMgr>.Instance.CloseUI(Identity, true);
        });
        
        btnBuySkill.onClick.AddListener( () => {
            MonoSinglton<UIMgr>.Instance.OpenUI<UI_Treasure>("UI_Treasure");
            MonoSinglton<UIMgr>.Instance.CloseUI(Identity, true);
        });
        
        // These grid buttons are not cleared in OnDisview, so clearing them here stops listeners
        // from piling up each time the popup is shown.
        GridLayoutGroup.transform.GetChild(3).GetComponentInChildren<Button>().onClick.RemoveAllListeners();
        GridLayoutGroup.transform.GetChild(4).GetComponentInChildren<Button>().onClick.RemoveAllListeners();
        GridLayoutGroup.transform.GetChild(5).GetComponentInChildren<Button>().onClick.RemoveAllListeners();
        GridLayoutGroup.transform.GetChild(3).GetComponentInChildren<Button>().onClick.AddListener( () =>
        {
            MonoSinglton<UIMgr>.Instance.OpenUI<UI_Acupoints>("UI_Acupoints");
            MonoSinglton<UIMgr>.Instance.CloseUI(Identity, true);
        });
        
        GridLayoutGroup.transform.GetChild(4).GetComponentInChildren<Button>().onClick.AddListener( () =>
        {
            MonoSinglton<UIMgr>.Instance.OpenUI<UI_Pack>("UI_Pack");
            MonoSinglton<UIMgr>.Instance.CloseUI(Identity, true);
        });
        
        GridLayoutGroup.transform.GetChild(5).GetComponentInChildren<Button>().onClick.AddListener( () =>
        {
            MonoSinglton<UIMgr>.Instance.OpenUI<UI_ChallengeManager>("UI_ChallengeManager");
            MonoSinglton<UIMgr>.Instance.CloseUI(Identity, true);
        });
        
    }

    IEnumerator DelayClose()
    {
        // Closes after 10 seconds of scaled time unless the popup was closed earlier.
        yield return new WaitForSeconds(10);
        MonoSinglton<UIMgr>.Instance.CloseUI(Identity, true);
    }

    public override void OnDisview()
    {
        StopCoroutine("DelayClose");
        DeathButton.onClick.RemoveAllListeners();
        btnBuyLevel.onClick.RemoveAllListeners();
        btnBuySkill.onClick.RemoveAllListeners();
        btnDoubleAttack.onClick.RemoveAllListeners();
        // The battle resumes before base teardown, matching the pause in OnView.
        MonoSinglton<GameManager>.Instance.ResumeBattle();
        base.OnDisview();
    }
}
