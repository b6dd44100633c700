/*
 * Manages a row of skill slots for a host UI: which UI_Skill sits in which slot, how many slots
 * are unlocked, and the list of strings saved for the row. A UI_Skill placed by EquipSkill is also
 * registered with the battle player controller, and one removed by UnequipSkill is unregistered.
 * Each of those calls saves ToSaveData, so every change is saved at once. InitEquip must run
 * before anything else, because it builds equipSlots and SlotCount from the children of content.
 * The host drives Update each frame to show a hint over slots that stay empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_Equipement
{
    public HorizontalLayoutGroup content;

    /// <summary>
    /// Maps a slot index to the skill placed there. A missing key means the slot is empty.
    /// </summary>
    public Dictionary<int, UI_Skill> equipSkills = new Dictionary<int, UI_Skill>();

    public UI_Main HostUI = null;

    public List<RectTransform> equipSlots;

    public int SlotCount;

    /// <summary>
    /// Per-slot time a slot has stayed empty. It is only kept while counting toward the hint.
    /// </summary>
    private Dictionary<int, float> emptySlotCounter = new Dictionary<int, float>();

    #region Base Func

    public bool isSlotEmpty(int slot)
    {
        return !equipSkills.ContainsKey(slot);
    }

    /// <summary>
    /// Slots must be counted before loading, because LoadList and EquipSkill both stop at
    /// SlotCount.
    /// </summary>
    public void InitEquip(List<string> equipList)
    {
        RefreshEquipSlotCount();
        LoadList(equipList);
    }

    /// <summary>
    /// Takes down every placed skill, then rebuilds the row from saved strings of the form
    /// "GroupType,level".
    /// </summary>
    public void LoadList(List<string> equipList)
    {
        for (int i = 0; i < SlotCount; i++)
        {
            if (!isSlotEmpty(i))
            {
                UI_Skill curSkill = equipSkills[i];
                UnequipSkill(i);
                curSkill.enabled = false;
                curSkill.gameObject.SetActive(false);
                curSkill.DestoryUISkill();
            }
        }

        // UnequipSkill already removed each entry. Clear also drops any key at or above SlotCount.
        equipSkills.Clear();

        // Grows only when a skill is placed, so "Null" entries and unknown groups close the gaps.
        // For example, ["A,1","Null","B,2"] fills slots 0 and 1. Entries past SlotCount are
        // skipped by EquipSkill's range check.
        int index = 0;
        foreach (var item in equipList)
        {
            if (item != "Null")
            {
                string[] info = item.Split(',');
                // Enum.Parse and int.Parse throw on text that does not match, so saved entries
                // must come from ToSaveData.
                SkillGroupData.GroupType groupType = (SkillGroupData.GroupType)System.Enum.Parse(typeof(SkillGroupData.GroupType), info[0]);
                int groupLv = int.Parse(info[1]);
                SkillGroup skillGroup = MonoSinglton<GameManager>.Instance.GetSkillGroup(groupType);

                if (skillGroup != null)
                {
                    UI_Skill skill = CreateSkill(skillGroup, groupLv);
                    EquipSkill(index, skill);

                    index++;
                }
            }
        }
    }

    /// <summary>
    /// Unlocks the first SlotNum children of content as usable slots, marks the rest as locked, and
    /// sets SlotCount to the number unlocked. If SlotNum exceeds the child count, SlotCount is the
    /// child count.
    /// </summary>
    public void RefreshEquipSlotCount()
    {

        int SlotNum = MonoSinglton<GameManager>.Instance.GetEquipmentSlotCount();

        
    
        //新手没开通数量为5
        if ( !MonoSinglton<GameConfigMgr>.Instance.gameConfig.isOpenGuide)
        {
            // With the guide turned off in config, the saved slot count is ignored and five slots
            // are unlocked.
            SlotNum = 5;
        }

        equipSlots = new List<RectTransform>();
        for (int i = 0; i < content.transform.childCount; i++)
        {
            if (i < SlotNum)
            {
                RectTransform equipSlot = content.transform.GetChild(i).GetComponent<RectTransform>();
                // Children are renamed to their index, so a slot object's name is its slot number.
                equipSlot.name = i.ToString();
                equipSlot.GetComponent<Image>().sprite = HostUI.UnlockShortageSprite;
                equipSlot.gameObject.tag = "EqupeSlot";
                equipSlots.Add(equipSlot);
            }
            else
            {
                RectTransform equipSlot = content.transform.GetChild(i).GetComponent<RectTransform>();
                equipSlot.name = i.ToString();
                equipSlot.gameObject.tag = "LockedEquipSlot";
                equipSlot.GetComponent<Image>().sprite = HostUI.lockShortageSprite;
            }
        }
        SlotCount = equipSlots.Count;
    }

    /// <summary>
    /// Places a skill in a slot, replacing any skill already there, parents it under the slot at
    /// zero offset, registers it with the player controller, and saves.
    /// </summary>
    public void EquipSkill(int slot, UI_Skill ui_skill)
    {
        // Slots past the unlocked range are ignored silently, and the skill is left where it was.
        if (slot >= SlotCount) return;

        // Needed because Dictionary.Add throws on a key that already exists. The replaced skill is
        // only unequipped; its object is not destroyed here.
        if (!isSlotEmpty(slot))
        {
            UnequipSkill(slot);
            MonoSinglton<BattleManager>.Instance.playerCtl.RemoveSkill(slot);
        }

        ui_skill.SetHost(equipSlots[slot]);
        ui_skill.transform.SetParent(equipSlots[slot]);
        ui_skill.transform.localPosition = Vector3.zero;

        equipSkills.Add(slot, ui_skill);

        MonoSinglton<BattleManager>.Instance.playerCtl.AddSkill(slot, ui_skill);

        MonoSinglton<GameManager>.Instance.SaveEquipmentData(ToSaveData());
    }

    /// <summary>
    /// Removes the skill from the slot and the player controller and stops its coroutines. The
    /// UI_Skill object survives, so the caller decides whether to reuse or destroy it.
    /// </summary>
    public void UnequipSkill(int slot)
    {
        if (equipSkills.ContainsKey(slot))
        {
            UI_Skill uiSkill = equipSkills[slot];
            uiSkill.StopAllCoroutines();
            uiSkill.SetUsed(false);
            equipSkills.Remove(slot);

            MonoSinglton<BattleManager>.Instance.playerCtl.RemoveSkill(slot);

            MonoSinglton<GameManager>.Instance.SaveEquipmentData(ToSaveData());
        }
    }

    /// <summary>
    /// Both slots are emptied before either is refilled, so neither EquipSkill call finds its
    /// target taken. An empty slot turns the swap into a plain move.
    /// </summary>
    public void SwitchEquip(int slot1, int slot2)
    {
        //行囊的个数以及每个格子里的东西暂存
        UI_Skill curSkill = null;
        if (!isSlotEmpty(slot1))
        {
            curSkill = equipSkills[slot1];
            UnequipSkill(slot1);
        }

        UI_Skill nextSkill = null;
        if (!isSlotEmpty(slot2))
        {
            nextSkill = equipSkills[slot2];
            UnequipSkill(slot2);
        }

        if (curSkill != null)
            EquipSkill(slot2, curSkill);
        if (nextSkill != null)
            EquipSkill(slot1, nextSkill);
    }

    /// <summary>
    /// Creates a new skill from the host's template under the host transform; EquipSkill then moves
    /// it into a slot.
    /// </summary>
    UI_Skill CreateSkill(SkillGroup group, int groupLv)
    {
        UI_Skill ui_skill = GameObject.Instantiate(HostUI.uiSkillTemp.gameObject, HostUI.transform).GetComponent<UI_Skill>();
        ui_skill.SetInfo(group, groupLv, false);
        return ui_skill;
    }

    /// <summary>
    /// 合成技能
    /// </summary>
    /// <param name="slot1"></param>
    /// <param name="slot2"></param>
    /// <returns>成功合成</returns>
    public bool MergeSkill(int slot1, int slot2, int mergeSlot)
    {
        // Both slots must hold a skill; the dictionary indexer throws KeyNotFoundException on an
        // empty one.
        UI_Skill skill1_ui = equipSkills[slot1];
        UI_Skill skill2_ui = equipSkills[slot2];

        if (skill1_ui.groupType == skill2_ui.groupType
            && skill1_ui.Level == skill2_ui.Level)
        {
            SkillGroup oriSkill = MonoSinglton<GameManager>.Instance.GetSkillGroup(skill1_ui.groupType);
            // Two level-2 skills of the same group become one level-3 skill in mergeSlot, which
            // may be either source slot or another one.
            int newLevel = skill2_ui.Level + 1;

            //卸载装备栏
            UnequipSkill(slot1);
            UnequipSkill(slot2);

            //播放动画
            Vector3 mergeSlotPos = equipSlots[mergeSlot].position;
            // The two old skills fly to the merge slot with opposite offsets over half the merge
            // time. The new one appears at the full time plus 0.02.
            skill1_ui.AnimaDestroy(mergeSlotPos, 0.2f, HostUI.mergeAnimaTime / 2);
            skill2_ui.AnimaDestroy(mergeSlotPos, -0.2f, HostUI.mergeAnimaTime / 2);

            //卸载装备，装备技能
            UI_Skill mergeSkill = CreateSkill(oriSkill, newLevel);
            EquipSkill(mergeSlot, mergeSkill);
            mergeSkill.OnMerge();

            //添加延时显示
            mergeSkill.DelayShow(HostUI.mergeAnimaTime + 0.02f);

            HostUI.newSkillUpCounter++;
            HostUI.CheckNewSkillUp(mergeSlot, mergeSkill);

            return true;
        }
        return false;
    }


    /// <summary>
    /// Merges two given skills without touching the slots first: only the animation, the new skill
    /// and its placement happen. The new skill replaces whatever is in mergeSlot through
    /// EquipSkill.
    /// </summary>
    public bool MergeSkill(UI_Skill skill1_ui, UI_Skill skill2_ui, int mergeSlot)
    {
        if (skill1_ui.groupType == skill2_ui.groupType
            && skill1_ui.Level == skill2_ui.Level)
        {
            SkillGroup oriSkill = MonoSinglton<GameManager>.Instance.GetSkillGroup(skill1_ui.groupType);
            int newLevel = skill2_ui.Level + 1;

            //播放动画
            Vector3 mergeSlotPos = equipSlots[mergeSlot].position;
            skill1_ui.AnimaDestroy(mergeSlotPos, 0.2f, HostUI.mergeAnimaTime / 2);
            skill2_ui.AnimaDestroy(mergeSlotPos, -0.2f, HostUI.mergeAnimaTime / 2);

            //装备技能
            UI_Skill mergeSkill = CreateSkill(oriSkill, newLevel);
            EquipSkill(mergeSlot, mergeSkill);
            mergeSkill.OnMerge();

            //添加延时显示
            mergeSkill.DelayShow(HostUI.mergeAnimaTime + 0.02f);
            HostUI.newSkillUpCounter++;
            HostUI.CheckNewSkillUp(mergeSlot, mergeSkill);

            return true;
        }
        return false;
    }

    #endregion

    #region Update Config

    /// <summary>
    /// Adds heap to each empty slot's counter and shows that slot's hint 0.5 units above it once
    /// the counter reaches 2. It hides the hint when the slot is filled. EmptyEquipSlotHint needs
    /// at least SlotCount entries.
    /// </summary>
    public void Update(float heap)
    {
        // During the guide every hint is hidden and counters are frozen.
        if (MonoSinglton<GuideManager>.Instance.inGuide)
        {
            for (int i = 0; i < SlotCount; i++)
            {
                if (HostUI.EmptyEquipSlotHint[i].gameObject.activeSelf)
                    HostUI.EmptyEquipSlotHint[i].gameObject.SetActive(false);
            }
            return;
        }

        for (int i = 0; i < SlotCount; i++)
        {
            if (isSlotEmpty(i))
            {
                if (!emptySlotCounter.ContainsKey(i))
                {
                    emptySlotCounter.Add(i, 0);
                }
                emptySlotCounter[i] += heap;
                if (emptySlotCounter[i] >= 2)
                {
                    // The counter is dropped once the hint shows, so counting restarts from 0
                    // while the hint stays visible until the slot is filled.
                    emptySlotCounter.Remove(i);

                    HostUI.EmptyEquipSlotHint[i].transform.position =
                        equipSlots[i].position + new Vector3(0, 0.5f, 0);
                    HostUI.EmptyEquipSlotHint[i].gameObject.SetActive(true);
                }
            }
            else
            {
                if (HostUI.EmptyEquipSlotHint[i].gameObject.activeSelf)
                    HostUI.EmptyEquipSlotHint[i].gameObject.SetActive(false);
            }

            // Visible hints follow their slot each frame, in case the layout moves.
            if (HostUI.EmptyEquipSlotHint[i].gameObject.activeSelf)
                HostUI.EmptyEquipSlotHint[i].transform.position = equipSlots[i].position + new Vector3(0, 0.5f, 0);
        }
    }

    public void SetSkillUsed(string SkillIdentity, bool used)
    {
    }

    public void SetAllSkillUnused()
    {
    }

    /// <summary>
    /// Does nothing when the slot is empty.
    /// </summary>
    public void SetCurrentSkill(int curSlot)
    {
        if (equipSkills.ContainsKey(curSlot))
        {
            equipSkills[curSlot].SetCurrent(true);
        }
    }


    /// <summary>
    /// Gives one entry per unlocked slot, in slot order, with "Null" for an empty slot. LoadList
    /// reads this format back but closes the gaps.
    /// </summary>
    public List<string> ToSaveData()
    {
        List<string> data_EquipmentSkills = new List<string>();
        for (int i = 0; i < SlotCount; i++)
        {
            if (equipSkills.ContainsKey(i))
            {
                // The level is taken from the displayed LvText, so that text must be a bare number
                // for int.Parse in LoadList to read it back.
                string skillID = equipSkills[i].groupType.ToString()
                    + "," + equipSkills[i].LvText.text;
                data_EquipmentSkills.Add(skillID);
            }
            else
            {
                data_EquipmentSkills.Add("Null");
            }
        }
        return data_EquipmentSkills;
    }

    /// <summary>
    /// Reloads every placed skill of the group with the group's current data, keeping each skill's
    /// level and slot.
    /// </summary>
    public void RefreshGroupSkill(SkillGroupData.GroupType groupType, int index)
    {
        Stack<int> slots = new Stack<int>();
        Stack<UI_Skill> ui_skills = new Stack<UI_Skill>();

        // Matches are gathered first, because unequipping inside the foreach would change
        // equipSkills while it is being enumerated and throw.
        foreach (var item in equipSkills)
        {
            if (item.Value.groupType == groupType)
            {
                slots.Push(item.Key);
                ui_skills.Push(item.Value);
            }
        }
        while (slots.Count > 0)
        {
            int slot = slots.Pop();
            UnequipSkill(slot);

            UI_Skill ui_skill = ui_skills.Pop();
            ui_skill.SetInfo(MonoSinglton<GameManager>.Instance.GetSkillGroup(groupType), ui_skill.Level, false);
            EquipSkill(slot, ui_skill);
        }
    }

    /// <summary>
    /// Returns a new snapshot of the slot, level and group of each placed skill; later slot changes
    /// do not alter it.
    /// </summary>
    public Dictionary<int, EquipGroup> GetEquipGroup()
    {
        Dictionary<int, EquipGroup> equipGroup = new Dictionary<int, EquipGroup>();
        foreach (KeyValuePair<int, UI_Skill> item in equipSkills)
        {
            EquipGroup skillEquip = new EquipGroup(item.Value.Level,
                MonoSinglton<GameManager>.Instance.GetSkillGroup(item.Value.groupType));
            equipGroup.Add(item.Key, skillEquip);
        }
        return equipGroup;
    }
    #endregion
}
