using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Storage grid of the main screen: maps slot index to the UI_Skill in it, saves after each change,
/// and merges equal cards by itself while auto-merge time is left.
/// </summary>
public class UI_Shortage
{
    public GridLayoutGroup content;

    public UI_Main HostUI = null;

    public Dictionary<int, UI_Skill> shortageSkills = new Dictionary<int, UI_Skill>();

    public List<RectTransform> shortageSlots;

    public int SlotCount;

    /// <summary>
    /// Pairs of slots waiting to be merged by auto-merge, merged into the first slot of each pair.
    /// </summary>
    public Queue<KeyValuePair<int, int>> autoMergeTasks = new Queue<KeyValuePair<int, int>>();

    /// <summary>
    /// Boxes sit in a slot until they are destroyed; they are not saved.
    /// </summary>
    private Dictionary<int, UI_Box> shortageBoxes = new Dictionary<int, UI_Box>();

    private bool autoMergeEnable = true;

    #region Base Func

    /// <summary>
    /// True when every unlocked slot holds a card.
    /// </summary>
    public bool isFull
    {
        get { return shortageSkills.Count >= SlotCount; }
    }

    public bool isSlotEmpty(int slot)
    {
        return !shortageSkills.ContainsKey(slot) && !(shortageBoxes.ContainsKey(slot) && shortageBoxes[slot] != null);
    }

    /// <summary>
    /// -1 when no unlocked slot is free.
    /// </summary>
    public int GetFirstEmptySlot()
    {
        for (int i = 0; i < SlotCount; i++)
        {
            if (isSlotEmpty(i))
                return i;
        }
        return -1;
    }

    public void InitShortage(List<string> shortageList)
    {
        SyncShortageCount();
        LoadList(shortageList);
    }

    /// <summary>
    /// Clears all slots, then fills them from saved entries "GroupType,level" by position; "Null"
    /// entries stay empty.
    /// </summary>
    public void LoadList(List<string> shortageList)
    {
        foreach (var item in shortageSkills)
        {
            item.Value.enabled = false;
            item.Value.gameObject.SetActive(false);
            item.Value.DestoryUISkill();
        }
        shortageSkills.Clear();
        autoMergeTasks.Clear();
        // A merged card still waiting to show is gone now, so nothing would clear the flag.
        MonoSinglton<GameManager>.Instance.inAutoMergingAnima = false;

        for (int i = 0; i < shortageList.Count && i < SlotCount; i++)
        {
            if (shortageList[i] == "Null" || !isSlotEmpty(i))
                continue;
            string[] info = shortageList[i].Split(',');
            SkillGroupData.GroupType groupType = (SkillGroupData.GroupType)System.Enum.Parse(typeof(SkillGroupData.GroupType), info[0]);
            int groupLv = int.Parse(info[1]);
            SkillGroup skillGroup = MonoSinglton<GameManager>.Instance.GetSkillGroup(groupType);
            if (skillGroup != null)
            {
                PlaceSkill(i, CreateSkill(skillGroup, groupLv));
            }
        }

        MonoSinglton<GameManager>.Instance.SaveShortageData(ToSaveData());
    }

    /// <summary>
    /// Slots are the children of content, renamed to their index. Two slots are unlocked per
    /// storage level (level 5 opens all ten); the rest stay in the grid with the lock sprite.
    /// </summary>
    public void SyncShortageCount()
    {
        int SlotNum = MonoSinglton<GameManager>.Instance.GetPlayerData().shortageLevel * 2;

        shortageSlots = new List<RectTransform>();
        for (int i = 0; i < content.transform.childCount; i++)
        {
            RectTransform shortageSlot = content.transform.GetChild(i).GetComponent<RectTransform>();
            shortageSlot.name = i.ToString();
            if (i < SlotNum)
            {
                shortageSlot.GetComponent<Image>().sprite = HostUI.UnlockShortageSprite;
                shortageSlot.gameObject.tag = "ShortageSlot";
                shortageSlots.Add(shortageSlot);
            }
            else
            {
                shortageSlot.gameObject.tag = "Untagged";
                shortageSlot.GetComponent<Image>().sprite = HostUI.lockShortageSprite;
            }
        }
        SlotCount = shortageSlots.Count;
    }

    /// <summary>
    /// Creates a card of the group at the level and puts it in the slot at once; the caller plays
    /// the show animation.
    /// </summary>
    public void AddToShortage(int slot, SkillGroup group, int level)
    {
        if (slot < 0 || slot >= SlotCount) return;

        AddToShortage(slot, CreateSkill(group, level));
    }

    public void AddToShortage(int slot, UI_Skill ui_skill)
    {
        // Slots beyond the unlocked count are ignored silently, as in the skill bar.
        if (slot < 0 || slot >= SlotCount) return;

        PlaceSkill(slot, ui_skill);

        MonoSinglton<GameManager>.Instance.SaveShortageData(ToSaveData());
    }

    void PlaceSkill(int slot, UI_Skill ui_skill)
    {
        ui_skill.SetHost(shortageSlots[slot]);
        ui_skill.transform.SetParent(shortageSlots[slot]);
        ui_skill.transform.localPosition = Vector3.zero;

        // Add requires an empty key; callers free the slot first.
        shortageSkills.Add(slot, ui_skill);
    }

    /// <summary>
    /// Takes the card out of the slot without destroying it.
    /// </summary>
    public void RemoveFromShortage(int slot)
    {
        if (shortageSkills.ContainsKey(slot))
        {
            shortageSkills.Remove(slot);

            MonoSinglton<GameManager>.Instance.SaveShortageData(ToSaveData());
        }
    }

    /// <summary>
    /// Either slot may be empty, so this also moves a card into an empty slot.
    /// </summary>
    public void SwitchShortage(int slot1, int slot2)
    {
        UI_Skill curSkill = null;
        if (shortageSkills.ContainsKey(slot1))
        {
            curSkill = shortageSkills[slot1];
            RemoveFromShortage(slot1);
        }

        UI_Skill nextSkill = null;
        if (shortageSkills.ContainsKey(slot2))
        {
            nextSkill = shortageSkills[slot2];
            RemoveFromShortage(slot2);
        }

        if (curSkill != null)
            AddToShortage(slot2, curSkill);
        if (nextSkill != null)
            AddToShortage(slot1, nextSkill);
    }

    UI_Skill CreateSkill(SkillGroup group, int groupLv)
    {
        UI_Skill ui_skill = GameObject.Instantiate(HostUI.uiSkillTemp.gameObject, HostUI.transform).GetComponent<UI_Skill>();
        ui_skill.SetInfo(group, groupLv, false);
        return ui_skill;
    }

    /// <summary>
    /// 合成技能
    /// </summary>
    /// <returns>成功合成</returns>
    public bool MergeSkill(int slot1, int slot2, int mergeSlot)
    {
        UI_Skill skill1_ui = shortageSkills[slot1];
        UI_Skill skill2_ui = shortageSkills[slot2];

        if (skill1_ui.groupType == skill2_ui.groupType
            && skill1_ui.Level == skill2_ui.Level)
        {
            RemoveFromShortage(slot1);
            RemoveFromShortage(slot2);

            return MergeSkill(skill1_ui, skill2_ui, mergeSlot);
        }
        return false;
    }

    /// <summary>
    /// Variant for cards not in storage slots: the caller has already taken them out of their
    /// slots, and mergeSlot must be free.
    /// </summary>
    public bool MergeSkill(UI_Skill skill1_ui, UI_Skill skill2_ui, int mergeSlot)
    {
        if (skill1_ui.groupType == skill2_ui.groupType
            && skill1_ui.Level == skill2_ui.Level)
        {
            SkillGroup oriSkill = MonoSinglton<GameManager>.Instance.GetSkillGroup(skill1_ui.groupType);
            // Two level 3 cards become one level 4.
            int newLevel = skill2_ui.Level + 1;

            //播放动画
            Vector3 mergeSlotPos = shortageSlots[mergeSlot].position;
            skill1_ui.AnimaDestroy(mergeSlotPos, 0.2f, HostUI.mergeAnimaTime / 2);
            skill2_ui.AnimaDestroy(mergeSlotPos, -0.2f, HostUI.mergeAnimaTime / 2);

            UI_Skill mergeSkill = CreateSkill(oriSkill, newLevel);
            AddToShortage(mergeSlot, mergeSkill);
            mergeSkill.OnMerge();

            //添加延时显示
            mergeSkill.DelayShow(HostUI.mergeAnimaTime + 0.02f);

            HostUI.newSkillUpCounter++;

            return true;
        }
        return false;
    }

    /// <summary>
    /// Puts a box in a free slot; a slot that is locked or taken is ignored.
    /// </summary>
    public void AddBoxToShortage(int slot, UI_Box.BoxType boxType)
    {
        if (slot < 0 || slot >= SlotCount || !isSlotEmpty(slot)) return;

        UI_Box box = GameObject.Instantiate(HostUI.uiBoxTemp.gameObject, shortageSlots[slot]).GetComponent<UI_Box>();
        box.SetHost(shortageSlots[slot]);
        box.transform.localPosition = Vector3.zero;
        box.SetBox(boxType);
        shortageBoxes[slot] = box;
    }

    #endregion

    #region Auto Merge

    /// <summary>
    /// Pauses (false) or resumes (true) auto-merge; pausing drops the queued pairs.
    /// </summary>
    public void AutoMerge(bool enable)
    {
        autoMergeEnable = enable;
        if (!enable)
            autoMergeTasks.Clear();
    }

    /// <summary>
    /// Called each frame by UI_Main with the real elapsed time. While auto-merge time is left, it
    /// queues every pair of equal cards and merges one pair at a time, waiting for the merged card
    /// to show before the next.
    /// </summary>
    public void Update(float heap)
    {
        if (!autoMergeEnable
            || MonoSinglton<GameManager>.Instance.GetAutoMergeRestTime() <= 0
            || MonoSinglton<GuideManager>.Instance.inGuide
            || MonoSinglton<GameManager>.Instance.inAutoMergingAnima)
            return;

        if (autoMergeTasks.Count == 0)
        {
            Dictionary<string, int> firstSlots = new Dictionary<string, int>();
            for (int i = 0; i < SlotCount; i++)
            {
                if (!shortageSkills.ContainsKey(i))
                    continue;
                string key = shortageSkills[i].groupType + "," + shortageSkills[i].Level;
                if (firstSlots.ContainsKey(key))
                {
                    autoMergeTasks.Enqueue(new KeyValuePair<int, int>(firstSlots[key], i));
                    firstSlots.Remove(key);
                }
                else
                {
                    firstSlots.Add(key, i);
                }
            }
            return;
        }

        // A pair may have changed since it was queued (moved, sold, dragged), so it is checked
        // again before merging.
        KeyValuePair<int, int> task = autoMergeTasks.Dequeue();
        if (!shortageSkills.ContainsKey(task.Key) || !shortageSkills.ContainsKey(task.Value))
            return;
        UI_Skill skill1 = shortageSkills[task.Key];
        UI_Skill skill2 = shortageSkills[task.Value];
        if (skill1.isDraging || skill2.isDraging || skill1.delayShow || skill2.delayShow)
            return;
        if (MergeSkill(task.Key, task.Value, task.Key))
        {
            MonoSinglton<GameManager>.Instance.inAutoMergingAnima = true;
        }
    }

    #endregion

    #region Update Config

    public List<string> ToSaveData()
    {
        List<string> data_ShortageSkills = new List<string>();
        for (int i = 0; i < content.transform.childCount; i++)
        {
            if (shortageSkills.ContainsKey(i))
            {
                data_ShortageSkills.Add(shortageSkills[i].groupType.ToString() + "," + shortageSkills[i].Level);
            }
            else
            {
                data_ShortageSkills.Add("Null");
            }
        }
        return data_ShortageSkills;
    }

    /// <summary>
    /// Redraws the cards of a group after its active skill changed; they keep their slots.
    /// </summary>
    public void RefreshGroupSkill(SkillGroupData.GroupType groupType, int index)
    {
        foreach (var item in shortageSkills)
        {
            if (item.Value.groupType == groupType)
            {
                item.Value.SetInfo(MonoSinglton<GameManager>.Instance.GetSkillGroup(groupType), item.Value.Level, false);
            }
        }
    }

    #endregion
}
