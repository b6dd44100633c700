/*
 * Shows the sign-in rewards, with one UI_DayItem for each entry in the config's rewardInfos, and
 * lets the player claim the next one. OnView brings the panel to the front, pauses the battle
 * through GameManager and redraws, and OnDisview resumes the battle. RefreshDays creates any
 * missing items from the template, marks each day as claimed or unclaimed against the player data,
 * and decides whether the get button works. onGet checks the same condition, records the claim,
 * grants coin, skill material or equipment by the day's type, saves and redraws.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Seven-day sign-in. getSignRewardDay is the index of the last day claimed (-1 before the first);
/// while canGetSignReward is set, the get button grants the next day's reward once.
/// </summary>
public class UI_SignIn : UIBase
{
    [Header("装备品质底图")]
    public Sprite[] EquipBgSprites;

    public RectTransform dayGroup;
    [Header("每日奖励模版")]
    public UI_DayItem dayItemTemp;
    public Button getButton;
    public Button closeButton;

    private List<UI_DayItem> dayItems = new List<UI_DayItem>();

    void Start()
    {
        getButton.onClick.AddListener(onGet);
        closeButton.onClick.AddListener(() =>
        {
            MonoSinglton<UIMgr>.Instance.CloseUI(Identity);
        });
    }

    public override void OnView()
    {
        base.OnView();
        // UGUI draws later siblings on top, so this puts the panel above the others under the same
        // parent.
        transform.SetAsLastSibling();
        MonoSinglton<GameManager>.Instance.PauseBattle();
        RefreshDays();
    }

    public override void OnDisview()
    {
        base.OnDisview();
        MonoSinglton<GameManager>.Instance.ResumeBattle();
    }

    void RefreshDays()
    {
        var rewardInfos = MonoSinglton<GameConfigMgr>.Instance.gameConfig.rewardInfos;
        // Items are built once from the template, one per configured day.
        while (dayItems.Count < rewardInfos.Count)
        {
            // Clones are activated explicitly so they show even when the template object itself is
            // inactive.
            UI_DayItem item = Instantiate(dayItemTemp.gameObject, dayGroup).GetComponent<UI_DayItem>();
            item.gameObject.SetActive(true);
            dayItems.Add(item);
        }

        var playerData = MonoSinglton<GameManager>.Instance.GetPlayerData();
        for (int i = 0; i < rewardInfos.Count; i++)
        {
            dayItems[i].SetDayItem(this, rewardInfos[i]);
            // With getSignRewardDay 2, days 0 to 2 show as claimed; with -1, none do.
            if (i <= playerData.getSignRewardDay)
                dayItems[i].SetGet();
            else
                dayItems[i].SetUnget();
        }
        // With seven rewards and getSignRewardDay 6, the check 7 < 7 fails, so the button stays
        // off even if canGetSignReward is set.
        getButton.interactable = playerData.canGetSignReward && playerData.getSignRewardDay + 1 < rewardInfos.Count;
    }

    void onGet()
    {
        var playerData = MonoSinglton<GameManager>.Instance.GetPlayerData();
        var rewardInfos = MonoSinglton<GameConfigMgr>.Instance.gameConfig.rewardInfos;
        int day = playerData.getSignRewardDay + 1;
        if (!playerData.canGetSignReward || day >= rewardInfos.Count)
            return;

        // The claim is recorded before granting, so a second tap finds nothing to take.
        playerData.canGetSignReward = false;
        playerData.getSignRewardDay = day;

        SignInData signInData = rewardInfos[day];
        // A type not listed here grants nothing, yet the claim recorded above is still saved.
        switch (signInData.signInType)
        {
            case SignInData.SignInType.Coin:
                MonoSinglton<GameManager>.Instance.GainCoin(signInData.rewardCount, "signIn");
                break;
            case SignInData.SignInType.SkillMat:
                // groupIndex is one-based in sign-in data.
                MonoSinglton<GameManager>.Instance.GetSkillGroup(signInData.groupType).GainMat(signInData.groupIndex - 1, signInData.rewardCount);
                break;
            case SignInData.SignInType.Equipment:
                // A rewardCount of 3 gives three separate PlayerEquipment entries.
                for (int i = 0; i < signInData.rewardCount; i++)
                {
                    MonoSinglton<GameManager>.Instance.GainEquipment(new PlayerEquipment(signInData.equipmentIdentity, signInData.qualityLevel, 1));
                }
                break;
        }
        MonoSinglton<GameManager>.Instance.Save();

        // Redrawing marks the new day as claimed and, with canGetSignReward now false, turns the
        // button off.
        RefreshDays();
    }
}
