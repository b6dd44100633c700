/*
 * A popup that pays a money reward after a rewarded ad. OnView pauses the battle and fixes the
 * amount at buyLevel times the configured RandomMoneyRatio. When the ad completes, a coin
 * animation runs toward the main UI's money text. At its end, the money is granted (doubled while
 * the double-bonus timer runs), the panel closes and the offer resets. Update keeps the countdown
 * and the double badge current, and closes the panel once the offer is gone.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_RandomMoney : UIBase {

    public RectTransform moneyBg;
    public RectTransform IconBg;
    public Text MoneyText;
    public Button backButton;
    public Button getButton;

    /// <summary>
    /// Set in OnView and read later in the ad callback, so the payout uses the amount from when the
    /// panel opened.
    /// </summary>
    private double addMoney;

    public Text counterText;
    public RectTransform doubleImage;


    void Start()
    {
        backButton.onClick.AddListener(() => { MonoSinglton<UIMgr>.Instance.CloseUI(Identity); });
        getButton.onClick.AddListener(onGet);
    }

    public override void OnView()
    {
        base.OnView();
        
        MonoSinglton<GameManager>.Instance.PauseBattle();
        // Turned back on at every opening because the ad callback disables it.
        backButton.interactable = true;
        
        // For example, a buyLevel of 50 with a ratio of 300 gives 15000, which is at least 10000
        // and so is shown with the "0.0" format.
        addMoney = MonoSinglton<GameManager>.Instance.GetPlayerData().buyLevel * MonoSinglton<GameConfigMgr>.Instance.gameConfig.RandomMoneyRatio;
        if (addMoney < 10000) {
            MoneyText.text = Utils.GetNumberString(addMoney, "0");
        } else {
            MoneyText.text = Utils.GetNumberString(addMoney, "0.0");
        }
    }

    void onGet()
    {
        if (!GDTAD.couldShow()) {
            UI_Tips.ShowTips("");
            return;
        }
        
        GDTAD.ADFinishCallBack = (adComplete) => {
            if (!adComplete) {
                return;
            }
            // Disabling back stops the panel from being closed through it while the coin animation
            // plays.
            backButton.interactable = false;
            UI_Main ui_main = MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>(nameof(UI_Main));
            MonoSinglton<GameManager>.Instance.ShowCoinAddEffect(IconBg.transform.position, ui_main.moneytext.transform, transform, () => {
                Tea.onEvent("medicine_get", new Dictionary<string, object>() {
                    {"if_double_reward", MonoSinglton<GameManager>.Instance.GetDoubleBonusRestTime() > 0}
                });
                // The double bonus is checked when the animation ends, not when the ad finishes.
                // For example, 15000 pays out 30000 if the timer is still running at that point.
                if (MonoSinglton<GameManager>.Instance.GetDoubleBonusRestTime() > 0) {
                    MonoSinglton<GameManager>.Instance.GainMoney(2*addMoney);
                }
                else {
                    MonoSinglton<GameManager>.Instance.GainMoney(addMoney);
                }
                MonoSinglton<UIMgr>.Instance.CloseUI(Identity);
                MonoSinglton<GameManager>.Instance.ResetRandomMoney();
            }, true, 10);
            
        };
        GDTAD.ShowReward("random_money");
    }

    public override void OnDisview() {
        base.OnDisview();

    }

    void Update() {
        counterText.text =
            "倒计时：" + Utils.GetTimeString(MonoSinglton<GameManager>.Instance.GetRandomMoneyRestTime());
        if (!MonoSinglton<GameManager>.Instance.hasRandomMoney) {
            MonoSinglton<UIMgr>.Instance.CloseUI(Identity);
        }

        doubleImage.gameObject.SetActive(MonoSinglton<GameManager>.Instance.GetDoubleBonusRestTime() > 0);
    }
}
