/*
 * Win screen for blocking mode that pauses the battle when shown. Its button grants 100 coins,
 * closes both blocking screens, sets passBlockingLevel in the fixed save data and saves it through
 * SaveDataMgr, then opens the daily mission screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_BlockingWin : UIBase
{
    public Button getButton;
    void Start()
    {
        getButton.onClick.AddListener(onGet);
    }

    void onGet()
    {
        MonoSinglton<GameManager>.Instance.GainCoin(100, CoinSourceType.BlockWin);
        MonoSinglton<UIMgr>.Instance.CloseUI(this.Identity, false);
        MonoSinglton<UIMgr>.Instance.CloseUI(StringHelper.UI_BlockingMode, false);


        MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1().passBlockingLevel = true;
        Singlton<SaveDataMgr>.Instance.SavePlayerData(MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1());

        MonoSinglton<UIMgr>.Instance.OpenUI<UI_DailyMission>(StringHelper.UI_DailyMission);
    }

    public override void OnView()
    {
        base.OnView();
        MonoSinglton<GameManager>.Instance.PauseBattle();
    }

    public override void OnDisview()
    {
        base.OnDisview();
    }
}
