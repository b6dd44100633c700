/*
 * Drives one shop entry for a treasure box, showing its state and handling its purchase. Init
 * reads the player's per-box ad count and last-ad timestamp, keyed by treasure.boxId, and sets the
 * label, button sprite, interactability and red dot for the box's award method. OnSecond only
 * calls Init, so each call refreshes the countdown. BuyAction checks the same per-box state and
 * then either plays a rewarded ad through GDTAD or spends coins. The ad callbacks record a new
 * timestamp and count, and BuyAction then saves and calls Init again. The click listener is added
 * in Awake and removed in OnDestroy.
 */
using System;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TreasureInfo : MonoBehaviour
{
    public TreasureData treasure;
    public Text title;
    public Image Icon;
    public Button btnBuy;
    public Text intervalText;
    public AwardConfig AwardConfig;
    public Text CoinHint;
    /// <summary>
    /// Duration in seconds of the coin-hint fade in ShowCoinHint.
    /// </summary>
    public float HintTime = 1.5f;
    /// <summary>
    /// Optional, since every use is null-checked.
    /// </summary>
    public GameObject redPoint;
    private void Awake()
    {
        btnBuy.onClick.AddListener(BuyAction);
    }

    void Start()
    {

    }

    private void OnEnable()
    {

    }

    /// <summary>
    /// Init is not called from Start or OnEnable, so the display fills in only through OnSecond or
    /// after a purchase.
    /// </summary>
    private void Init()
    {
        title.text = treasure.title;
        int adCount = MonoSinglton<GameManager>.Instance.GetPlayerData().BoxAdCount[treasure.boxId];
        // Holds either "0", meaning ready, or a DateTime.ToBinary string of the last ad time,
        // which getResetTime parses.
        string adIntervalTime = MonoSinglton<GameManager>.Instance.GetPlayerData().ADIntervalTime[treasure.boxId];
        Icon.sprite = treasure.iconPath;
        switch (treasure.awardMethod)
        {
            case TreasureData.AwardType.WATCHAD:
                Text txtCount = btnBuy.GetComponentInChildren<Text>();
                // The box is sold out once the used count reaches the limit. Example: with limit 5
                // and 5 uses, this branch runs.
                if (adCount >= treasure.adCount)
                {
                    txtCount.text = "已售罄";
                    // The label is centred here because the ad icon is hidden; the other branch
                    // shifts it 32 to the right to make room for the icon.
                    txtCount.GetComponent<RectTransform>().localPosition = Vector3.zero;
                    // Passing true includes inactive children, so the icon can be found again
                    // later to be shown.
                    txtCount.GetComponentInChildren<Image>(true).gameObject.SetActive(false);
                    btnBuy.interactable = false;
                    btnBuy.GetComponent<Image>().sprite = Resources.Load("UI/UI_button_gray", typeof(Sprite)) as Sprite;
                    intervalText.text = "";
                    if (redPoint != null)
                    {
                        redPoint.SetActive(false);
                    }
                }
                else
                {
                    txtCount.GetComponent<RectTransform>().localPosition = new Vector3(32, 0, 0);
                    txtCount.GetComponentInChildren<Image>(true).gameObject.SetActive(true);
                    // Example: with limit 5 and 2 used, this shows 3.
                    intervalText.text = string.Format("今日剩余次数 {0}", treasure.adCount - adCount);
                    // Remaining cooldown of 0.5 s or less counts as ready. Writing "0" is what
                    // lets BuyAction accept a WATCHAD click, so a purchase works only after Init
                    // has run once the cooldown is over.
                    if (getResetTime(adIntervalTime) <= 0.5f)
                    {
                        btnBuy.GetComponent<Image>().sprite = Resources.Load("UI/UI_button_yellow", typeof(Sprite)) as Sprite;
                        MonoSinglton<GameManager>.Instance.GetPlayerData().ADIntervalTime[treasure.boxId] = "0";
                        btnBuy.interactable = true;
                        btnBuy.GetComponentInChildren<Text>().text = "免费";
                        if (redPoint != null)
                        {
                            redPoint.SetActive(true);
                        }
                    }
                    else
                    {
                        btnBuy.GetComponent<Image>().sprite = Resources.Load("UI/UI_button_gray", typeof(Sprite)) as Sprite;
                        btnBuy.interactable = false;
                        // The float cooldown is cut to whole seconds before it is formatted.
                        btnBuy.GetComponentInChildren<Text>().text = sec_to_hms((long)getResetTime(adIntervalTime));
                        if (redPoint != null)
                        {
                            redPoint.SetActive(false);
                        }
                    }
                }
                break;
            case TreasureData.AwardType.COSTGEM:
                btnBuy.GetComponentInChildren<Text>().text = treasure.costCount.ToString();
                btnBuy.interactable = true;
                break;
            // While ads remain, the AD child is shown; once they run out, the Coin child, the
            // price and the countdown are shown. The button stays clickable in both cases.
            case TreasureData.AwardType.WATCHTHENCOST:
                if (adCount < treasure.adCount)
                {
                    btnBuy.transform.Find("Coin").gameObject.SetActive(false);
                    btnBuy.transform.Find("AD").gameObject.SetActive(true);
                    intervalText.text = treasure.desc;
                }
                else
                {
                    btnBuy.transform.Find("Coin").gameObject.SetActive(true);
                    btnBuy.transform.Find("AD").gameObject.SetActive(false);
                    intervalText.text = sec_to_hms((long)getResetTime(adIntervalTime)) + "后免费开启";
                    btnBuy.GetComponentInChildren<Text>().text = treasure.costCount.ToString();
                }
                btnBuy.interactable = true;
                break;
        }
    }

    public void OnSecond()
    {
        Init();
    }

    private void BuyAction()
    {
        // This value is captured at click time, and the later callbacks write it plus 1 rather
        // than reading the count again.
        int adOpenCount = MonoSinglton<GameManager>.Instance.GetPlayerData().BoxAdCount[treasure.boxId];
        switch (treasure.awardMethod)
        {
            case TreasureData.AwardType.WATCHAD:
                // Returning here skips the Save and Init at the end.
                if (MonoSinglton<GameManager>.Instance.GetPlayerData().ADIntervalTime[treasure.boxId] != "0"
                    || adOpenCount >= treasure.adCount) return;
                if (GDTAD.couldShow())
                {
                    // The handler is assigned before ShowReward so it is in place when the ad
                    // ends. An incomplete ad records nothing.
                    GDTAD.ADFinishCallBack = (adComplete) =>
                    {
                        if (adComplete)
                        {
                            Tea.onEvent("open_box", new Dictionary<string, object> { { "box_type", treasure.title }, { "box_source", "shop" }, { "open_type", "rv" } });
                            // When earnGem is set, the counters update at once and awardCount
                            // coins are granted only after the fly-to-counter effect completes.
                            // Otherwise the counters update inside the callback passed to
                            // ShowReward.
                            if (treasure.earnGem)
                            {
                                MonoSinglton<GameManager>.Instance.GetPlayerData().ADIntervalTime[treasure.boxId] = UnbiasedTime.Instance.Now().ToBinary().ToString();
                                MonoSinglton<GameManager>.Instance.GetPlayerData().BoxAdCount[treasure.boxId] = adOpenCount + 1;
                                MonoSinglton<GameManager>.Instance.ShowCoinAddEffect(Icon.transform.position, UI_Treasure.Instance.CoinNum.transform, UI_Treasure.Instance.transform, () =>
                                {
                                    MonoSinglton<GameManager>.Instance.GainCoin(treasure.awardCount, "shop");
                                    UI_Treasure.Instance.RefreshTop();
                                    MonoSinglton<DailyMissionManager>.Instance.UpdateMissionCounter(DailyMissionType.GainFreeCoin);
                                }, false, 10);
                            }
                            else
                            {
                                MonoSinglton<UIMgr>.Instance.OpenUI<UI_Reward>("UI_Reward").ShowReward(AwardConfig, () =>
                                {
                                    MonoSinglton<GameManager>.Instance.GetPlayerData().ADIntervalTime[treasure.boxId] = UnbiasedTime.Instance.Now().ToBinary().ToString();
                                    MonoSinglton<GameManager>.Instance.GetPlayerData().BoxAdCount[treasure.boxId] = adOpenCount + 1;
                                    MonoSinglton<DailyMissionManager>.Instance.UpdateMissionCounter(DailyMissionType.GainFreeBox);
                                });
                            }
                        }
                    };
                    GDTAD.ShowReward(treasure.title);
                }
                else
                    UI_Tips.ShowTips("", 0, 1.5f,false);
                break;
            case TreasureData.AwardType.COSTGEM:
                // CostCoin reports success as a bool, and when it fails the coin hint is shown
                // instead of a reward.
                if (MonoSinglton<GameManager>.Instance.CostCoin(treasure.costCount, "shop"))
                {
                    Tea.onEvent("open_box", new Dictionary<string, object> { { "box_type", treasure.title }, { "box_source", "shop" }, { "open_type", "gold" } });
                    MonoSinglton<UIMgr>.Instance.OpenUI<UI_Reward>("UI_Reward").ShowReward(AwardConfig, null);
                    UI_Treasure.Instance.RefreshTop();
                }
                else
                {
                    ShowCoinHint();
                }
                break;
            case TreasureData.AwardType.WATCHTHENCOST:
                if (adOpenCount < treasure.adCount)
                {
                    if (GDTAD.couldShow())
                    {
                        GDTAD.ADFinishCallBack = (adComplete) =>
                        {
                            if (adComplete)
                            {
                                Tea.onEvent("open_box", new Dictionary<string, object> { { "box_type", treasure.title }, { "box_source", "shop" }, { "open_type", "rv" } });
                                MonoSinglton<UIMgr>.Instance.OpenUI<UI_Reward>("UI_Reward").ShowReward(AwardConfig, () =>
                                {
                                    MonoSinglton<GameManager>.Instance.GetPlayerData().ADIntervalTime[treasure.boxId] = UnbiasedTime.Instance.Now().ToBinary().ToString();
                                    MonoSinglton<GameManager>.Instance.GetPlayerData().BoxAdCount[treasure.boxId] = adOpenCount + 1;
                                    MonoSinglton<DailyMissionManager>.Instance.UpdateMissionCounter(DailyMissionType.GainMaxBox);
                                });
                            }
                        };
                        GDTAD.ShowReward("monstar");
                    }
                    else
                        UI_Tips.ShowTips("", 0, 1.5f, false);
                }
                else if (MonoSinglton<GameManager>.Instance.CostCoin(treasure.costCount, "shop"))
                {
                    Tea.onEvent("open_box", new Dictionary<string, object> { { "box_type", treasure.title }, { "box_source", "shop" }, { "open_type", "gold" } });
                    MonoSinglton<UIMgr>.Instance.OpenUI<UI_Reward>("UI_Reward").ShowReward(AwardConfig, null);
                    UI_Treasure.Instance.RefreshTop();
                    MonoSinglton<DailyMissionManager>.Instance.UpdateMissionCounter(DailyMissionType.GainMaxBox);
                }
                else
                {
                    ShowCoinHint();
                }
                break;
        }
        // In the ad flows this runs right after the ad is requested, before the completion
        // callback changes the counters.
        MonoSinglton<GameManager>.Instance.Save();
        Init();
    }

    void OnDestroy()
    {
        btnBuy.onClick.RemoveAllListeners();
    }

    public void ShowCoinHint()
    {
        // Entries without a hint label do nothing here.
        if (CoinHint == null) return;
        CoinHint.gameObject.SetActive(true);
        // Passing false stops a running fade without completing it, so that fade's OnComplete does
        // not hide the label while a new fade is starting.
        CoinHint.DOKill(false);
        Color color = CoinHint.color;
        // Alpha is reset to 1 so that repeated failures restart the fade from fully visible.
        CoinHint.color = new Color(color.r, color.g, color.b, 1);
        CoinHint.DOColor(new Color(color.r, color.g, color.b, 0), HintTime).OnComplete(() =>
        {
            CoinHint.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Hours absorb the days, and the hours field is dropped when it is zero. Example: 90061 s is 1
    /// day, 1 h, 1 min and 1 s, which gives "25:01:01", while 125 s gives "02:05".
    /// </summary>
    private string sec_to_hms(long duration)
    {
        // Convert.ToInt32 throws if the value exceeds int range, but the values passed here are
        // clamped to intervalTime.
        TimeSpan ts = new TimeSpan(0, 0, Convert.ToInt32(duration));
        int hours = ts.Days * 24 + ts.Hours;
        if (hours <= 0)
            return string.Format("{0:00}:{1:00}", ts.Minutes, ts.Seconds);
        else
            return string.Format("{0:00}:{1:00}:{2:00}", hours, ts.Minutes, ts.Seconds);
    }

    /// <summary>
    /// Returns the cooldown seconds left, intervalTime minus the time elapsed, clamped to [0,
    /// intervalTime]. Example: with an interval of 300 and 120 s elapsed, it returns 180. A stored
    /// "0" parses to tick 0, so the elapsed time is huge and the result clamps to 0.
    /// </summary>
    private float getResetTime(string time)
    {
        DateTime now = UnbiasedTime.Instance.Now();
        // long.Parse throws on text that is not numeric, so the stored value must be "0" or a
        // ToBinary string.
        DateTime final = DateTime.FromBinary(long.Parse(time));
        return Mathf.Clamp(treasure.intervalTime - (float)(now - final).TotalSeconds, 0, treasure.intervalTime);
    }
}
