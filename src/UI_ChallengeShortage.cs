/*
 * Holds the skill storage grid for the challenge screen. SyncShortage collects the grid's child
 * slots. SetupShortage then walks a fixed list of group-letter and index pairs, clones the host's
 * skill template for each unlocked pair, and places it in the next free slot. shortageSkills maps
 * a slot index to the skill in it, and SwitchShortage swaps two slots' contents through
 * RemoveFromShortage and AddToShortage.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class UI_ChallengeShortage
{
    public GridLayoutGroup content;
    public UI_ChallengeMode HostUI;
    public Dictionary<int, UI_Skill> shortageSkills = new Dictionary<int, UI_Skill>();
    public List<RectTransform> shortageSlots;

    /// <summary>
    /// Each entry is a GroupType name and a 1-based index within that group, and "null" entries are
    /// skipped. Only unlocked entries take slots, so slots fill without gaps: if A,2 is locked, B,1
    /// goes to slot 1.
    /// </summary>
    public string[] shortageSkillss = { "A,1","A,2","B,1","B,2","C,1","C,2","A,3","A,4","B,3","B,4","C,3","C,4"};
    public int SlotCount;
    public void SetupShortage()
    {
        SyncShortage();
        int index = 0;
        foreach(string skill in shortageSkillss)
        {
            if (skill.ToLower() == "null")
                continue;

            string[] skillsStr = skill.Split(',');
            // Enum.Parse throws on a name that is not in GroupType, and int.Parse throws on a
            // non-number.
            SkillGroupData.GroupType groupType = (SkillGroupData.GroupType)System.Enum.Parse(typeof(SkillGroupData.GroupType), skillsStr[0]);
            int groupIndex = int.Parse(skillsStr[1]);
            SkillGroup group = MonoSinglton<GameManager>.Instance.GetSkillGroup(groupType);

            // isGroupUnlock takes a 0-based index, hence groupIndex − 1.
            if (group != null  && group.isGroupUnlock(groupIndex-1))
            {
                UI_Skill ui_skill = CreateSkill(group, groupIndex);
                AddToShortage(index, ui_skill);
                index++;
            }
        }
    }
    /// <summary>
    /// Dictionary.Add throws if the slot already holds a skill, so callers must empty it first;
    /// slotIndex must also be below the slot count.
    /// </summary>
    public void AddToShortage(int slotIndex, UI_Skill uiSkill)
    {
        uiSkill.SetHost(shortageSlots[slotIndex]);

        uiSkill.transform.SetParent(shortageSlots[slotIndex]);
        uiSkill.transform.localPosition = Vector3.zero;
        shortageSkills.Add(slotIndex, uiSkill);
    }
    public void RemoveFromShortage(int index)
    {
        if (!isSlotEmpty(index))
        {
            shortageSkills.Remove(index);
        }
    }


    /// <summary>
    /// Both skills are removed before either is added back, so neither Add finds an occupied slot.
    /// Swapping with an empty slot just moves the one skill.
    /// </summary>
    public void SwitchShortage(int slot1, int slot2)
    {
        UI_Skill skill1 = null;
        UI_Skill skill2 = null;
        if(!isSlotEmpty(slot1))
        {
            skill1 = shortageSkills[slot1];
            RemoveFromShortage(slot1);

        }
        if (!isSlotEmpty(slot2))
        {
            skill2 = shortageSkills[slot2];
            RemoveFromShortage(slot2);
        }
        if (skill1 != null)
            AddToShortage(slot2, skill1);
        if (skill2 != null)
            AddToShortage(slot1, skill2);
    }

    public UI_Skill CreateSkill(SkillGroup groupData, int groupIndex)
    {
        // The clone is created under the host's transform, and AddToShortage then moves it into
        // its slot.
        UI_Skill ui_Skill = GameObject.Instantiate(HostUI.uiSkillTemp.gameObject, HostUI.transform).GetComponent<UI_Skill>();
        ui_Skill.SetInfo(groupData, groupIndex, true);
        return ui_Skill;
    }

    public bool isSlotEmpty(int slot)
    {
        return !(shortageSkills.ContainsKey(slot));
    }



    public void SyncShortage()
    {
        shortageSlots = new List<RectTransform>();

        for (int i = 0; i < content.transform.childCount; i++)
        {
            RectTransform rf = content.transform.GetChild(i).GetComponent<RectTransform>();
            // Each slot is renamed to its position in the grid.
            rf.name = i.ToString();
            shortageSlots.Add(rf);
        }
        SlotCount = shortageSlots.Count;
    }


}
