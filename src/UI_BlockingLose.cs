/*
 * Loss screen for blocking mode: the back button closes this screen and the blocking mode screen
 * through UIMgr, then opens the daily mission screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_BlockingLose : UIBase
{
    public Button backButton;

    void Start()
    {
        backButton.onClick.AddListener(onBack);
    }

    public override void OnView()
    {
        base.OnView();
    }

    public override void OnDisview()
    {
        base.OnDisview();
    }

    void onBack()
    {
        MonoSinglton<UIMgr>.Instance.CloseUI(this.Identity, false);
        MonoSinglton<UIMgr>.Instance.CloseUI(StringHelper.UI_BlockingMode, false);
        MonoSinglton<UIMgr>.Instance.OpenUI<UI_DailyMission>(StringHelper.UI_DailyMission);
    }
}
