/*
 * Offers a one-level upgrade of a skill slot in exchange for watching a rewarded video, showing
 * the current and next levels side by side. The UI_Main host is fetched in OnView and used by the
 * back button, get and close, so the panel must be shown before its buttons are used. A completed
 * video raises the skill level, rebuilds the slot's equip group, saves the equipment and resets
 * the random level-up, then closes. interval and count, set by NotifyCDAndCount, go with each
 * analytics event for detail, ad request and cancel.
 */
using DG.Tweening;
using System.Collections.Generic;
using Umeng;
using UnityEngine;
using UnityEngine.UI;

public class UI_NewSkillLvUp : UIBase
{
    public Button backButton;
    public Button getButton;

    public RectTransform leftSkill;
    public RectTransform rightSkill;


    /// <summary>
    /// Skill widget being upgraded; on success its Level and LvText are changed directly.
    /// </summary>
    public UI_Skill skill;
    /// <summary>
    /// Slot in playerEquipGroup that is replaced when the upgrade is applied.
    /// </summary>
    int slotIndex;

    private UI_Main HostUI;
    public float interval;
    public float count;
    // Start is called before the first frame update
    void Start()
    {
        backButton.onClick.AddListener(() =>
        {
            // Cancel is reported before closing, while interval and count still hold this offer's
            // values.
            NotifyCancel();
            HostUI.ChangeSkillUpCD(true);
            Back();
        });
        getButton.onClick.AddListener(onGet);
    }

    public void SetSkill(int slotIndex, UI_Skill skill)
    {
        this.slotIndex = slotIndex;
        this.skill = skill;

        // The left side shows the current level and the right side Level + 1; both use the same
        // icon and name.
        leftSkill.Find("Lv/Text").GetComponent<Text>().text = skill.Level.ToString();
        leftSkill.Find("Lv").gameObject.SetActive(true);
        leftSkill.Find("icon").GetComponent<Image>().sprite = skill.Icon.sprite;
        leftSkill.Find("icon/Text").GetComponent<Text>().text = skill.NameText.text;

        
        rightSkill.Find("Lv/Text").GetComponent<Text>().text = (skill.Level + 1).ToString();
        rightSkill.Find("Lv").gameObject.SetActive(true);
        rightSkill.Find("icon").GetComponent<Image>().sprite = skill.Icon.sprite;
        rightSkill.Find("icon/Text").GetComponent<Text>().text = skill.NameText.text;
    }

    public override void OnView()
    {
        base.OnView();
        MonoSinglton<GameManager>.Instance.PauseBattle();
        // The host UI is looked up on each show and later used by OnDisview and both buttons.
        HostUI = MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main");
    }

    public override void OnDisview()
    {
        base.OnDisview();
        // Closing by either path lets the main UI reset its upgrade offer.
        HostUI.ResetNewSkillUp();
    }

    void onGet()
    {
        if (!GDTAD.couldShow())
        {
            UI_Tips.ShowTips("今日视频已经看完啦", 0, 1.5f, false);
            return;
        }

        GDTAD.ADFinishCallBack = (bool adComplete) => 
        {
            // An unfinished video leaves the skill and the save data unchanged.
            if (!adComplete)
            {
                return;
            }
            try
            {
                // The level rises before the equip group is rebuilt, so the new EquipGroup takes
                // the raised level with the old group's content; a level 3 slot becomes a level 4
                // group.
                skill.Level += 1;
                skill.LvText.text = skill.Level.ToString();
                var equipCtl = MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main");
                var oldGroup = MonoSinglton<BattleManager>.Instance.playerCtl.playerEquipGroup[slotIndex];
                MonoSinglton<BattleManager>.Instance.playerCtl.playerEquipGroup[slotIndex] = new EquipGroup(skill.Level, oldGroup.group);
                // Saves the equipment panel's state after the slot has been updated.
                MonoSinglton<GameManager>.Instance.SaveEquipmentData(equipCtl.ui_Equipement.ToSaveData());
                MonoSinglton<GameManager>.Instance.ResetRandomLvUp();
                HostUI.ChangeSkillUpCD(false);
                // After 0.2 seconds, independent of time scale, the player's power is recomputed
                // and the main panel plays the level-up effect for this slot.
                MonoSinglton<TimerManager>.Instance.ApplyTimer(200 / 1000f, () =>
                {
                    MonoSinglton<BattleManager>.Instance.playerCtl.Status.RefreshPower();
                    var mainPanel = MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main");
                    mainPanel.ShowLvUpEffect(slotIndex, skill.groupType);
                }, ignoreTimeScale: true);
                Back();
            }
            catch (System.Exception e)
            {
                // Errors during the upgrade are logged rather than propagated out of the video
                // callback.
                Debug.LogError(e);
            }


        };
        // The callback is assigned before the video is requested, so it is in place when the
        // result arrives.
        GDTAD.ShowReward("random_lvup");

        Dictionary<string, string> drapData = new Dictionary<string, string>
        {
            { "interval", interval + "" },
            { "count", count + "" },
            { "detail", $"{interval}, {count}" },
        };
        // The ad event is sent as soon as the video is requested, whatever its outcome.
        Umeng.Analytics.Event("SkillLevelAd", drapData);
    }

    void Back()
    {
        MonoSinglton<UIMgr>.Instance.CloseUI(Identity);
    }

    /// <summary>
    /// Stores the offer's interval and count for later events and reports them as SkillLevelDetail,
    /// sent as strings plus a combined detail value.
    /// </summary>
    public void NotifyCDAndCount(float interval, float count)
    {
        Debug.Log($"Notify interval = {interval},count = {count}");
        this.interval = interval;
        this.count = count;
        Dictionary<string, string> drapData = new Dictionary<string, string>
        {
            { "interval", interval + "" },
            { "count", count + "" },
            { "detail", $"{interval}, {count}" },
        };
        Umeng.Analytics.Event("SkillLevelDetail", drapData);
    }

    public void NotifyCancel()
    {
        Debug.Log("Notify Cancel");
        Dictionary<string, string> drapData = new Dictionary<string, string>
        {
            { "interval", interval + "" },
            { "count", count + "" },
            { "detail", $"{interval}, {count}" },
        };
        Umeng.Analytics.Event("SkillLevelAdCancel", drapData);
    }
}
