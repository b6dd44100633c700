/*
 * Tracks which skill sits in each equipment slot. SetupEquip must run first to collect the slots
 * from the layout's children. Then EquipSkill, UnequipSkill and SwitchEquip move skills between
 * slots and notify BattleManager after each change, and GetEquipGroup reports the result by slot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_ChallengeEquipment {
    public HorizontalLayoutGroup content;
    public List<RectTransform> equipSlots;
    public int SlotCount;
    public Dictionary<int, UI_Skill> equipSkills = new Dictionary<int, UI_Skill>();

    public void SetupEquip() {
        SyncEquipSlotCount();
    }

    void SyncEquipSlotCount() {
        equipSlots = new List<RectTransform>();
        for (int i = 0; i < content.transform.childCount; ++i) {
            var slot = content.transform.GetChild(i).GetComponent<RectTransform>();
            // Each slot object is renamed to its index, so child i is named "i".
            slot.name = i + "";
            equipSlots.Add(slot);
        }

        SlotCount = equipSlots.Count;
    }

    public bool isSlotEmpty(int slot) {
        return !equipSkills.ContainsKey(slot);
    }

    public void UnequipSkill(int slot) {
        if (isSlotEmpty(slot)) {
            return;
        }
        var skill = equipSkills[slot];
        skill.StopAllCoroutines();
        skill.SetUsed(false);
        equipSkills.Remove(slot);
        MonoSinglton<BattleManager>.Instance.ChangeChallengeSkill();
    }

    public void EquipSkill(int slot, UI_Skill skill) {
        // Emptying an occupied slot first keeps the dictionary Add from meeting a duplicate key.
        if (!isSlotEmpty(slot)) {
            UnequipSkill(slot);
        }

        skill.SetHost(equipSlots[slot]);
        skill.transform.SetParent(equipSlots[slot]);
        skill.transform.localPosition = Vector3.zero;
        equipSkills.Add(slot, skill);
        MonoSinglton<BattleManager>.Instance.ChangeChallengeSkill();

        if (MonoSinglton<GuideManager>.Instance.inGuide) {
            // During the guide, equipping into slot 0 finishes the open-challenge guide UI.
            if (slot == 0) {
                MonoSinglton<UIMgr>.Instance.FindUI<UI_OpenChallengeGuide>("UI_OpenChallengeGuide").onFinish();
            }
        }
    }

    public void SwitchEquip(int slot1, int slot2) {
        UI_Skill skill1 = null;
        UI_Skill skill2 = null;
        // Both slots are emptied before either is refilled, so re-equipping one skill does not
        // unequip the other. Swapping a slot with itself takes the skill out and puts it back, and
        // a swap of two filled slots notifies BattleManager four times.
        if (!isSlotEmpty(slot1)) {
            skill1 = equipSkills[slot1];
            UnequipSkill(slot1);
        }

        if (!isSlotEmpty(slot2)) {
            skill2 = equipSkills[slot2];
            UnequipSkill(slot2);
        }

        if (skill1 != null) {
            EquipSkill(slot2, skill1);
        }

        if (skill2 != null) {
            EquipSkill(slot1, skill2);
        }
    }

    public Dictionary<int, EquipGroup> GetEquipGroup() {
        Dictionary<int, EquipGroup> equipGroup = new Dictionary<int, EquipGroup>();
        foreach (var es in equipSkills) {
            var group = new EquipGroup(es.Value.Level,
                MonoSinglton<GameManager>.Instance.GetSkillGroup(es.Value.groupType));
            equipGroup.Add(es.Key, group);
        }

        return equipGroup;
    }
}
