/*
 * Runs a pop-up that offers a rewarded ad for one of three boosts: double attack, double bonus, or
 * skipping the story cooldown. OnView pauses the battle and fills the five-ad coin reward text.
 * OpenPop then records the chosen ADType, fills the title, remaining time and button label, draws
 * the ad-count bar and starts the one-second SecCount refresh. ShowAd installs a completion
 * callback on GDTAD before requesting the ad; that callback applies the boost, advances the
 * per-type ad count and, on the fifth ad, plays a coin effect and grants coins before closing.
 * OnDisview stops the refresh, drops the button listeners and resumes the battle.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Logic.Firebase;

public class UI_AdPop : UIBase
{
    public Text title;
    public Text time;
    public Button btnAd;
    public Button Back;
    /// <summary>
    /// Set by OpenPop and read by getAddStr, SecCount, RefreshAdCount and the ad callback, so
    /// OpenPop must run before any of them.
    /// </summary>
    private ADType _adType;
    /// <summary>
    /// Its width is the full length of the ad-count bar; RefreshAdCount resizes Count to the
    /// fraction of five ads watched.
    /// </summary>
    public RectTransform CountBg;
    public GameObject Count;

    [Header("加元宝")]
    public Transform CoinBox;
    public Text CoinNum;
    public Text CoinGetNum;
    public Text CoinGetNumDesc;

    public override void OnView()
    {
        // The battle stays paused while the pop-up is open; OnDisview and the boost close paths in
        // the ad callback call ResumeBattle.
        MonoSinglton<GameManager>.Instance.PauseBattle();
        base.OnView();
        // OnDisview removes this listener again, so reopening the pop-up does not stack close
        // handlers.
        Back.onClick.AddListener(() =>
        {
            MonoSinglton<UIMgr>.Instance.CloseUI(this.Identity, true);
        });

        // Both labels show the configured FiveAdCoinNum, the amount ShowAddCoinOrFinish grants
        // when the fifth ad completes.
        CoinGetNum.text = $"{MonoSinglton<GameConfigMgr>.Instance.gameConfig.FiveAdCoinNum}元宝";
        CoinGetNumDesc.text = $"观看5次广告即可获得{MonoSinglton<GameConfigMgr>.Instance.gameConfig.FiveAdCoinNum}元宝";
    }

    public void OpenPop(ADType adType)
    {
        _adType = adType;
        // Each type reads its own remaining time from GameManager. The two boost types label the
        // button with the added duration from getAddStr, while the story type labels it as
        // skipping the cooldown.
        switch (_adType)
        {
            case ADType.DOUBLEATTACK:
                title.text = "双倍战力";
                var restAtkTime = MonoSinglton<GameManager>.Instance.GetDoubleAttackRestTime();
                time.text = Utils.GetTimeString(restAtkTime);
                btnAd.GetComponentInChildren<Text>().text = getAddStr();
                break;
            case ADType.DOUBLEBOUNS:
                title.text = "双倍收益";
                var restBonusTime = MonoSinglton<GameManager>.Instance.GetDoubleBonusRestTime();
                time.text = Utils.GetTimeString(restBonusTime);
                btnAd.GetComponentInChildren<Text>().text = getAddStr();
                break;
            case ADType.RESETSTORY:
                title.text = "剧情";
                var restStoryTime = MonoSinglton<GameManager>.Instance.GetStoryShowRestTime();
                time.text = Utils.GetTimeString(restStoryTime);
                btnAd.GetComponentInChildren<Text>().text = "跳过冷却";
                break;
        }
        // The coin total is cast to int for display and is written again after the five-ad reward
        // is granted.
        CoinNum.text = $"{(int)MonoSinglton<GameManager>.Instance.GetPlayerData().GetCoin()}";
        RefreshAdCount();
        // Started by name so that StopCoroutine("SecCount") in OnDisview can stop it, because
        // Unity's string overload only stops coroutines that were started with the same string.
        StartCoroutine("SecCount");
        btnAd.onClick.AddListener(ShowAd);
    }

    /// <summary>
    /// Builds the button label from the boost length in seconds: the config duration times the
    /// GameManager multiplier, with the multiplier cast to int first, so 1.5 becomes 1. Whole hours
    /// win over whole minutes, which win over seconds. For example, 1800 × 2 = 3600 gives "+ 1小时",
    /// 1800 × 1 gives "+ 30分钟", and 90 gives "+ 90秒". Any other type keeps the 3600 default.
    /// </summary>
    private string getAddStr()
    {
        int addSec = 3600;
        switch (_adType)
        {
            case ADType.DOUBLEATTACK:
                addSec = MonoSinglton<GameConfigMgr>.Instance.gameConfig.doubleAttackDuration * (int)MonoSinglton<GameManager>.Instance.GetAtkDurationMulti();
                break;
            case ADType.DOUBLEBOUNS:
                addSec = MonoSinglton<GameConfigMgr>.Instance.gameConfig.doubleMoneyDuration * (int)MonoSinglton<GameManager>.Instance.GetBonusDurationMulti();
                break;
        }

        if (addSec % 3600 == 0)
        {
            return string.Format("+ {0}小时", addSec / 3600);
        }
        else if (addSec % 60 == 0)
        {
            return string.Format("+ {0}分钟", addSec / 60);
        }
        else
        {
            return string.Format("+ {0}秒", addSec);
        }
    }

    /// <summary>
    /// When GDTAD reports no ad is available, it shows a tip and returns with the button still
    /// usable. Otherwise the button is disabled until the ad ends, so a second tap cannot request
    /// another ad. The callback is assigned before ShowReward so the ad's result reaches this
    /// pop-up.
    /// </summary>
    private void ShowAd()
    {
        if (!GDTAD.couldShow())
        {
            UI_Tips.ShowTips("", 200);
            return;
        }

        btnAd.interactable = false;
        // Captured once, so the finish actions below reset the ad counter on this same player data
        // object.
        var playerData = MonoSinglton<GameManager>.Instance.GetPlayerData();
        GDTAD.ADFinishCallBack = (bool adComplete) =>
        {
            // A skipped or failed ad grants nothing and re-enables the button for another try.
            if (adComplete == false)
            {
                btnAd.interactable = true;
                return;
            }
           
            // The count is advanced first, so RefreshAdCount and the adCount read below already
            // include this ad. The fifth completed ad therefore yields adCount 5 and triggers the
            // coin reward.
            MonoSinglton<GameManager>.Instance.SyncMainAdCount(_adType);
            RefreshAdCount();
            int adCount = MonoSinglton<GameManager>.Instance.GetMainAdCount(_adType);
            switch (_adType)
            {
                case ADType.DOUBLEATTACK:
                    // Less than half a second left counts as no active boost, so SyncDoubleAttack
                    // is called. Otherwise one config duration is added to
                    // cacheDoubleAttackDuration and saved. Either way the daily mission counter
                    // advances.
                    if (MonoSinglton<GameManager>.Instance.GetDoubleAttackRestTime() < 0.5f)
                    {
                        MonoSinglton<GameManager>.Instance.SyncDoubleAttack();
                        MonoSinglton<DailyMissionManager>.Instance.UpdateMissionCounter(DailyMissionType.ClickDoubleAtk);
                    }
                    else
                    {
                        playerData.cacheDoubleAttackDuration +=
                            MonoSinglton<GameConfigMgr>.Instance.gameConfig.doubleAttackDuration;
                        MonoSinglton<DailyMissionManager>.Instance.UpdateMissionCounter(DailyMissionType.ClickDoubleAtk);
                        MonoSinglton<GameManager>.Instance.Save();
                    }

                    ShowAddCoinOrFinish(adCount, () =>
                    {
                        // Resetting at 5 or more starts a fresh five-ad cycle after the reward has
                        // been handled.
                        if (adCount >= 5)
                        {
                            playerData.doubleAttackAdCount = 0;
                        }

                        MonoSinglton<UIMgr>.Instance.CloseUI(Identity, true);
                        MonoSinglton<GameManager>.Instance.ResumeBattle();
                    });
                    break;
                case ADType.DOUBLEBOUNS:
                    // Same rule as double attack: below half a second the bonus is synced,
                    // otherwise doubleMoneyDuration is added to cacheDoubleBonusDuration and
                    // saved.
                    if (MonoSinglton<GameManager>.Instance.GetDoubleBonusRestTime() < 0.5f)
                    {
                        MonoSinglton<GameManager>.Instance.SyncDoubleBonus();
                        MonoSinglton<DailyMissionManager>.Instance.UpdateMissionCounter(DailyMissionType.ClickDoubleBonus);
                    }
                    else
                    {
                        playerData.cacheDoubleBonusDuration +=
                            MonoSinglton<GameConfigMgr>.Instance.gameConfig.doubleMoneyDuration;
                        MonoSinglton<DailyMissionManager>.Instance.UpdateMissionCounter(DailyMissionType.ClickDoubleBonus);
                        MonoSinglton<GameManager>.Instance.Save();
                    }

                    ShowAddCoinOrFinish(adCount, () =>
                    {
                        if (adCount >= 5)
                        {
                            playerData.doubleBonusAdCount = 0;
                        }

                        MonoSinglton<UIMgr>.Instance.CloseUI(Identity, true);
                        MonoSinglton<GameManager>.Instance.ResumeBattle();
                    });
                    break;
                case ADType.RESETSTORY:
                    // Overwrites the last story show time with "0" and saves before the finish
                    // action opens UI_Story.
                    MonoSinglton<GameManager>.Instance.GetPlayerData().lastStoryShowTime = "0";
                    MonoSinglton<GameManager>.Instance.Save();

                    ShowAddCoinOrFinish(adCount, () =>
                    {
                        if (adCount >= 5)
                        {
                            playerData.storyAdCount = 0;
                        }

                        MonoSinglton<UIMgr>.Instance.OpenUI<UI_Story>(StringHelper.UI_Story);
                        MonoSinglton<UIMgr>.Instance.CloseUI(Identity, true);
                    });
                    break;
            }
        };
        GDTAD.ShowReward(_adType.ToString());
    }

    /// <summary>
    /// Rewrites the remaining-time label once per second for the current type. It loops until it is
    /// stopped by name in OnDisview or Unity halts it because the object is disabled.
    /// </summary>
    private IEnumerator SecCount()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            switch (_adType)
            {
                case ADType.DOUBLEATTACK:
                    var restAtkTime = MonoSinglton<GameManager>.Instance.GetDoubleAttackRestTime();
                    time.text = Utils.GetTimeString(restAtkTime);
                    break;
                case ADType.DOUBLEBOUNS:
                    var restBonusTime = MonoSinglton<GameManager>.Instance.GetDoubleBonusRestTime();
                    time.text = Utils.GetTimeString(restBonusTime);
                    break;
                case ADType.RESETSTORY:
                    var restStoryTime = MonoSinglton<GameManager>.Instance.GetStoryShowRestTime();
                    time.text = Utils.GetTimeString(restStoryTime);
                    break;
            }
        }
    }

    /// <summary>
    /// Runs finish immediately unless this is exactly the fifth ad. On the fifth, the coin effect
    /// plays from CoinBox toward the coin label; its callback grants FiveAdCoinNum coins, updates
    /// the label and, after a 0.2 second timer, runs finish and then saves.
    /// </summary>
    private void ShowAddCoinOrFinish(int adCount, Action finish)
    {
        if (adCount != 5)
        {
            finish?.Invoke();
            return;
        }

        MonoSinglton<GameManager>.Instance.ShowCoinAddEffect(CoinBox.position, CoinNum.transform, transform, () =>
        {
            MonoSinglton<GameManager>.Instance.GainCoin(MonoSinglton<GameConfigMgr>.Instance.gameConfig.FiveAdCoinNum,CoinSourceType.doubleAd);
            CoinNum.text = $"{(int)MonoSinglton<GameManager>.Instance.GetPlayerData().GetCoin()}";

            MonoSinglton<TimerManager>.Instance.ApplyTimer(0.2f, () =>
            {
                finish?.Invoke();
                MonoSinglton<GameManager>.Instance.Save();
            }, false);
        },false,10);
    }

    /// <summary>
    /// 刷新广告次数
    /// </summary>
    private void RefreshAdCount()
    {
        int adCount = MonoSinglton<GameManager>.Instance.GetMainAdCount(_adType);
        var width = Math.Abs(CountBg.rect.size.x);
        // Bar width is the watched fraction of five times the background width; for example, 3 ads
        // on a 400-wide background gives 240. Math.Abs keeps the width non-negative if the rect
        // reports a negative size.
        Count.GetComponent<RectTransform>().sizeDelta = new Vector2((adCount / 5f) * width, Count.GetComponent<RectTransform>().sizeDelta.y);
    }

    public override void OnDisview()
    {
        StopCoroutine("SecCount");
        base.OnDisview();
        // Clearing both buttons prevents the next OnView and OpenPop from adding duplicate
        // handlers.
        Back.onClick.RemoveAllListeners();
        btnAd.onClick.RemoveAllListeners();
        MonoSinglton<GameManager>.Instance.ResumeBattle();
    }

    /// <summary>
    /// The value's name is also passed as a string to GDTAD.ShowReward.
    /// </summary>
    public enum ADType
    {
        DOUBLEATTACK,
        DOUBLEBOUNS,
        RESETSTORY,
    }
}
