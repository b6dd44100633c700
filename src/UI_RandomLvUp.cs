/*
 * A popup that raises one equipped skill by a single level after a rewarded ad finishes. SetSkill
 * must run before the player presses get, because the ad callback reads the slot index and skill
 * it stores. OnView pauses the battle, and Update redraws the countdown every frame. When a full
 * ad completes, the skill level goes up, the slot's EquipGroup is rebuilt, equipment is saved, the
 * offer is reset and the panel closes. The power refresh and the level-up effect run 0.2 seconds
 * later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_RandomLvUp : UIBase {

    public Button backButton;
    
    public Button getButton;
    public RectTransform leftSkill;
    public RectTransform rightSkill;
    public UI_Skill skill;

    public Text counterText;
    
    /// <summary>
    /// Index into playerEquipGroup, set by SetSkill, for the slot the upgrade is written to.
    /// </summary>
    private int slotIndex;
    void Start() {
        backButton.onClick.AddListener(Back);
        getButton.onClick.AddListener(onGet);
    }

    /// <summary>
    /// The left card shows the current level and the right card shows the next one. For example, a
    /// level 3 skill shows "3" on the left and "4" on the right, with the same icon and name on
    /// both.
    /// </summary>
    public void SetSkill(int slotIndex, UI_Skill skill) {
        this.slotIndex = slotIndex;
        this.skill = skill;
        leftSkill.Find("Lv/Text").GetComponent<Text>().text = skill.Level.ToString();
        leftSkill.Find("Lv").gameObject.SetActive(true);
        leftSkill.Find("icon").GetComponent<Image>().sprite = skill.Icon.sprite;
        leftSkill.Find("icon/Text").GetComponent<Text>().text = skill.NameText.text;

        rightSkill.Find("Lv/Text").GetComponent<Text>().text = (skill.Level+1).ToString();
        rightSkill.Find("Lv").gameObject.SetActive(true);
        rightSkill.Find("icon").GetComponent<Image>().sprite = skill.Icon.sprite;
        rightSkill.Find("icon/Text").GetComponent<Text>().text = skill.NameText.text;
    }
    
    public override void OnView() {
        base.OnView();
    
        MonoSinglton<GameManager>.Instance.PauseBattle();
    }

    public override void OnDisview() {
        base.OnDisview();

    }

    void onGet() {
        if (!GDTAD.couldShow()) {
            UI_Tips.ShowTips("");
            return;
        }

        // The callback is assigned before ShowReward. An ad that does not complete returns early
        // and changes nothing.
        GDTAD.ADFinishCallBack = (adComplete) => {
            if (!adComplete) {
                return;
            }
            // Exceptions are only logged. A failure stops the remaining steps, including Back, so
            // the panel stays open.
            try {
                skill.Level++;
                skill.LvText.text = skill.Level.ToString();
                
                UI_Main mainUI = MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>(nameof(UI_Main));
                
                // The slot entry is replaced with a new EquipGroup. It keeps the original group
                // and takes the raised level.
                EquipGroup origin = MonoSinglton<BattleManager>.Instance.playerCtl.playerEquipGroup[slotIndex];
                MonoSinglton<BattleManager>.Instance.playerCtl.playerEquipGroup[slotIndex] =
                    new EquipGroup(skill.Level, origin.group);
                
                MonoSinglton<GameManager>.Instance.SaveEquipmentData(mainUI.ui_Equipement.ToSaveData());
                MonoSinglton<GameManager>.Instance.ResetRandomLvUp();
                MonoSinglton<TimerManager>.Instance.ApplyTimer(0.2f, () => {

                MonoSinglton<BattleManager>.Instance.playerCtl.Status.RefreshPower();
                mainUI.ShowLvUpEffect(slotIndex, skill.groupType);
                }, true);
                Tea.onEvent("randomLvUp_get", new Dictionary<string, object>() {
                    {"randomLv", skill.Level}
                });
                Back();
            } catch (Exception e) {
                Debug.LogError(e);
            }
        };
        GDTAD.ShowReward("random_lvup");
    }

    void Back() {
        MonoSinglton<UIMgr>.Instance.CloseUI(Identity);
    }

    // Update is called once per frame
    void Update() {
        counterText.text =
            "倒计时：" + Utils.GetTimeString(MonoSinglton<GameManager>.Instance.GetRandomLvRestTime());
        // The panel closes itself as soon as the offer flag is off, whether or not the player
        // acted.
        if (!MonoSinglton<GameManager>.Instance.hasRandomLvUp) {
            Back();
        }
    }
}
