/*
 * Fills a reused chest popup and grants its contents on one tap. ShowReward stores the config and
 * callback, clears the rows of the previous chest and builds one row per reward from the template,
 * with its icon from GetIcon. The rows show the same skill bonus that GrantReward later adds, so
 * the numbers shown match what is given. OnView brings the popup to the front and pauses battle,
 * and OnDisview resumes it. onGet closes the popup, grants the contents and then calls back, in
 * that order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Chest popup: lists what an AwardConfig holds; the get button grants it all once, closes the
/// popup and then runs the caller's callback.
/// </summary>
public class UI_Reward : UIBase
{
    public Image boxImage;
    public Text descText;
    [Header("奖励列表")]
    public RectTransform rewardGroup;
    [Header("奖励模版")]
    public GameObject rewardItemTemp;
    public Button getButton;

    [Header("奖励图标")]
    public Sprite moneyIcon;
    public Sprite coinIcon;
    public Sprite ironIcon;
    public Sprite buyMatIcon;

    /// <summary>
    /// Kept from ShowReward so that onGet grants the same config that was shown.
    /// </summary>
    private AwardConfig config;
    private System.Action onFinish;
    /// <summary>
    /// ShowReward resets this, so a popup reused for a new chest can grant again.
    /// </summary>
    private bool hasGot;
    private List<GameObject> rewardItems = new List<GameObject>();

    void Start()
    {
        getButton.onClick.AddListener(onGet);
    }

    public override void OnView()
    {
        base.OnView();
        // Last sibling draws above every other child of the same parent.
        transform.SetAsLastSibling();
        MonoSinglton<GameManager>.Instance.PauseBattle();
    }

    public override void OnDisview()
    {
        base.OnDisview();
        MonoSinglton<GameManager>.Instance.ResumeBattle();
    }

    /// <summary>
    /// config may be null: the popup is then empty and only runs onFinish. onFinish may be null.
    /// </summary>
    public void ShowReward(AwardConfig config, System.Action onFinish)
    {
        this.config = config;
        this.onFinish = onFinish;
        hasGot = false;
        getButton.interactable = true;

        // Only the cloned rows are tracked, so the hidden template itself is never destroyed.
        foreach (var item in rewardItems)
        {
            Destroy(item);
        }
        rewardItems.Clear();

        if (config == null)
        {
            descText.text = "";
            return;
        }
        // A config without an open image keeps whatever sprite the box already shows.
        if (config.boxOpenImage != null)
            boxImage.sprite = config.boxOpenImage;
        descText.text = config.awardDesc;

        // The bonus applies once, to the first SkillMat row only. With a bonus of 2 and SkillMat
        // rewards of 5 then 3, the rows read x7 and x3, as in GrantReward.
        int skillBonus = MonoSinglton<GameManager>.Instance.GetAcuTreasureAddition();
        foreach (var reward in config.rewards)
        {
            GameObject item = Instantiate(rewardItemTemp, rewardGroup);
            item.SetActive(true);
            item.transform.Find("Icon").GetComponent<Image>().sprite = GetIcon(reward);
            int count = (int)reward.count;
            if (reward.kind == AwardConfig.RewardKind.SkillMat)
            {
                count += skillBonus;
                skillBonus = 0;
            }
            item.transform.Find("Num").GetComponent<Text>().text = "x" + count;
            rewardItems.Add(item);
        }
    }

    Sprite GetIcon(AwardConfig.Reward reward)
    {
        switch (reward.kind)
        {
            case AwardConfig.RewardKind.Money:
                return moneyIcon;
            case AwardConfig.RewardKind.Coin:
                return coinIcon;
            case AwardConfig.RewardKind.Iron:
                return ironIcon;
            case AwardConfig.RewardKind.BuyMat:
                return buyMatIcon;
            case AwardConfig.RewardKind.SkillMat:
                // groupIndex counts from 1 in the config, but GetIcon and GainMat take an index
                // from 0, so groupIndex 1 maps to 0.
                return MonoSinglton<GameManager>.Instance.GetSkillGroup(reward.groupType).GetIcon(reward.groupIndex - 1);
            case AwardConfig.RewardKind.Equipment:
                // A level-1 equipment is built only to read the icon of its quality.
                return new PlayerEquipment(reward.equipIdentity, reward.quality, 1).qualitySetup.icon;
            case AwardConfig.RewardKind.Blueprint:
                return MonoSinglton<GameConfigMgr>.Instance.blueprintData.FindBlueprintQuality(reward.equipType, reward.quality).Icon;
        }
        // Any other kind gets no sprite.
        return null;
    }

    void onGet()
    {
        // The flag keeps a repeated tap from granting the chest twice.
        if (hasGot)
            return;
        hasGot = true;
        getButton.interactable = false;

        // Closing first runs OnDisview, which resumes battle. The callback then runs only after
        // the rewards are granted and saved.
        MonoSinglton<UIMgr>.Instance.CloseUI(Identity);
        GrantReward();
        onFinish?.Invoke();
    }

    /// <summary>
    /// Acupoints that add treasure give that many extra pieces to the chest's first skill material.
    /// </summary>
    void GrantReward()
    {
        if (config == null)
            return;

        int skillBonus = MonoSinglton<GameManager>.Instance.GetAcuTreasureAddition();
        foreach (var reward in config.rewards)
        {
            int count = (int)reward.count;
            switch (reward.kind)
            {
                case AwardConfig.RewardKind.Money:
                    MonoSinglton<GameManager>.Instance.GainMoney(reward.count);
                    break;
                case AwardConfig.RewardKind.Coin:
                    MonoSinglton<GameManager>.Instance.GainCoin(reward.count, "box");
                    break;
                case AwardConfig.RewardKind.Iron:
                    MonoSinglton<GameManager>.Instance.GainEquipMat(count, "box");
                    break;
                case AwardConfig.RewardKind.BuyMat:
                    MonoSinglton<GameManager>.Instance.GainBuyLevelMat(count);
                    break;
                case AwardConfig.RewardKind.SkillMat:
                    MonoSinglton<GameManager>.Instance.GetSkillGroup(reward.groupType).GainMat(reward.groupIndex - 1, count + skillBonus);
                    skillBonus = 0;
                    break;
                case AwardConfig.RewardKind.Equipment:
                    // A count of 3 gives three separate level-1 pieces.
                    for (int i = 0; i < count; i++)
                    {
                        MonoSinglton<GameManager>.Instance.GainEquipment(new PlayerEquipment(reward.equipIdentity, reward.quality, 1));
                    }
                    break;
                case AwardConfig.RewardKind.Blueprint:
                    Singlton<BlueprintManager>.Instance.GainBlueprint(reward.equipType, reward.quality, count);
                    break;
            }
        }
        // GainBuyLevelMat does not save by itself.
        MonoSinglton<GameManager>.Instance.Save();
    }
}
