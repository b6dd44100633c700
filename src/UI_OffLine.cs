/*
 * Offers the money earned while offline, either as is or doubled after a rewarded video. SetMoney
 * sets the amount that both paths pay out. Each path locks the buttons and plays a coin effect
 * toward the main UI's money text; when the effect ends, it pays, closes and marks the offline
 * money as collected. OnView unlocks the buttons and pauses the battle, and OnDisview resumes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_OffLine : UIBase
{
    public Button getButton;
    public Button doubleGetButton;
    public Text moneyText;

    /// <summary>
    /// Amount set by SetMoney; the double path pays twice this value.
    /// </summary>
    private double offlineMoney;
    // Start is called before the first frame update
    void Start()
    {
        getButton.onClick.AddListener(onGet);
        doubleGetButton.onClick.AddListener(onDoubleGet);
    }

    void onGet()
    {
        // The buttons lock at once, so a second press cannot start another payout while the coin
        // effect plays.
        getButton.interactable = false;
        doubleGetButton.interactable = false;
        var uiMain = MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main");
        MonoSinglton<GameManager>.Instance.ShowCoinAddEffect(moneyText.transform.position, uiMain.moneytext.transform, this.transform, () =>
        {
            // Money is granted only when the coin effect finishes; then the panel closes and the
            // collection is recorded.
            MonoSinglton<GameManager>.Instance.GainMoney(offlineMoney);
            MonoSinglton<UIMgr>.Instance.CloseUI(Identity);
            MonoSinglton<GameManager>.Instance.SetGainOfflineMoney();
        });
    }
    void onDoubleGet()
    {
        if (!GDTAD.couldShow())
        {
            UI_Tips.ShowTips("今日视频已经看完啦", 0, 1.5f, false);
            return;
        }
        // The buttons stay locked while the ad plays; an ad that does not complete unlocks them
        // again.
        getButton.interactable = false;
        doubleGetButton.interactable = false;
        GDTAD.ADFinishCallBack = (bool adComplete) => 
        {
            if (!adComplete)
            {
                getButton.interactable = true;
                doubleGetButton.interactable = true;
                return;
            }
            var uiMain = MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main");
            MonoSinglton<GameManager>.Instance.ShowCoinAddEffect(moneyText.transform.position, uiMain.moneytext.transform, this.transform, () =>
            {
                // Pays twice the offline amount; a displayed 1500 pays 3000.
                MonoSinglton<GameManager>.Instance.GainMoney(2f * offlineMoney);
                MonoSinglton<UIMgr>.Instance.CloseUI(Identity);
                MonoSinglton<GameManager>.Instance.SetGainOfflineMoney();
                MonoSinglton<GameManager>.Instance.ResumeBattle();
            });
        };
        GDTAD.ShowReward("offline");
    }

    public override void OnView()
    {
        base.OnView();
        getButton.interactable = true;
        doubleGetButton.interactable = true;
        MonoSinglton<GameManager>.Instance.PauseBattle();
        transform.SetAsLastSibling();
    }

    public override void OnDisview()
    {
        base.OnDisview();
        MonoSinglton<GameManager>.Instance.ResumeBattle();
    }

    public void SetMoney(double money)
    {
        // The text is formatted by Utils while the raw double is kept for payment, and the panel
        // is also moved to the front.
        moneyText.text = Utils.GetNumberString(money);
        offlineMoney = money;
        transform.SetAsLastSibling();
    }
}
