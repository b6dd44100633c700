/*
 * Fills the school screen's disciple cards and mission cards by combining the static SchoolData
 * asset with the player's saved school data, and handles the recruit, upgrade, dispatch and
 * disciple-choice clicks. Disciples are addressed by one index shared by data.disciple and
 * saveData.discipleSavaData; missions use an index into data.mission plus a position in
 * saveData.eachMissionInfo. Each click handler changes the saved records, calls
 * GameManager.Instance.Save and then redraws through UI_SchoolMain or the choose-disciple panel,
 * both found by their "(Clone)" instance names. AddMission rolls random missions, appends their
 * save records and renumbers every mission item. The timing helpers turn DateTime values stored as
 * binary strings into seconds remaining.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reached as SchoolManager.Instance through MonoSinglton. Awake loads the static tables and Start
/// caches the save record, so any method that reads the field saveData must run after Start.
/// </summary>
public class SchoolManager : MonoSinglton<SchoolManager>
{
    /// <summary>
    /// Static configuration: disciple rows are indexed by disciple index and mission rows by
    /// mission index. Every method here indexes into it without checking bounds.
    /// </summary>
    public SchoolData data;
    /// <summary>
    /// Cached school save record used by the mission, free-disciple and timing methods.
    /// SetDiscipleData and the two-argument SetMissionData fetch their own copy from GameManager
    /// instead.
    /// </summary>
    private SchoolSavaData saveData;

    public override void Awake()
    {
        // The path is relative to a Resources folder. Resources.Load returns null when no
        // SchoolData asset is at that path, and every later access to data would then throw.
        data = Resources.Load<SchoolData>("Config/School/SchoolData");
    }
    private void Start()
    {
        // Set in Start rather than Awake, so it is read after every object's Awake has run.
        saveData = GameManager.Instance.GetAdditionData().schoolData;
    }

    #region 传递数据

    public void SetDiscipleData(GameObject item, int discipleIndex, bool isFreeDisciple = false)
    {
        // This local hides the field and is fetched again on each call, so the method also works
        // if it is called before Start has cached the field.
        SchoolSavaData saveData = GameManager.Instance.GetAdditionData().schoolData;
        //角色详细信息
        Image head_icon = null;//角色头像
        Image state_sign = null;//角色状态标志
        Text name_txt = null;//角色名字
        Text level_txt = null;//等级
        Text fighting_txt = null;//战力
        Text skill_txt = null;//技能信息
        Text unlockLevel_txt = null;//技能解锁需求
        Text state_txt = null;//状态
        Text recruitCount_txt = null;//招募消耗
        Text upgrade_txt = null;//升级消耗
        Button upgrade_btn = null;//升级按钮
        Button recruit_btn = null;//招募按钮

        // Each Find path must match a child name in the card prefab exactly. A missing child makes
        // Find return null, and the chained GetComponent call then throws.
        head_icon = item.transform.Find("HeadIcon_img").GetComponent<Image>();
        name_txt = item.transform.Find("Name_txt").GetComponent<Text>();
        level_txt = item.transform.Find("Level_txt").GetComponent<Text>();
        fighting_txt = item.transform.Find("Fighting_txt").GetComponent<Text>();
        skill_txt = item.transform.Find("Info_txt").GetComponent<Text>();
        unlockLevel_txt = item.transform.Find("UnlockLevel_txt").GetComponent<Text>();
        // Free-disciple cards on the choose panel lack these children. In that mode the six
        // controls stay null and the whole block guarded by isFreeDisciple further down is
        // skipped.
        if (!isFreeDisciple)
        {
            state_sign = item.transform.Find("State").GetComponent<Image>();
            state_txt = item.transform.Find("State/State_txt").GetComponent<Text>();
            recruitCount_txt = item.transform.Find("RecruitInfo_txt").GetComponent<Text>();
            upgrade_txt = item.transform.Find("ExpInfo_txt").GetComponent<Text>();
            upgrade_btn = item.transform.Find("Upgrade_btn").GetComponent<Button>();
            recruit_btn = item.transform.Find("Recruit_btn").GetComponent<Button>();
        }



        Sprite headIcon = data.disciple[discipleIndex].headicon;
        Sprite lockIcon = data.disciple[discipleIndex].unlockIcon;
        string name = data.disciple[discipleIndex].name;
        int recruitExp = data.disciple[discipleIndex].recruitExp;
        int level = saveData.discipleSavaData[discipleIndex].level;
        // Fighting power grows linearly with level. For example, initFighting 100, addFighting 20
        // and level 3 give 100 + 3*20 = 160.
        int fighting = data.disciple[discipleIndex].initFighting + level * data.disciple[discipleIndex].addFighting;
        // The experience needed for the next level is level times addExp. For example, level 3
        // with addExp 50 needs 150. OnUpgradeButtonDown deducts this same amount.
        int upgradeCount = level * data.disciple[discipleIndex].addExp;
        int state = saveData.discipleSavaData[discipleIndex].state;

        name_txt.text = name;
        level_txt.text = string.Format("等级：{0}", level);
        fighting_txt.text = string.Format("战力：{0}", fighting);
        skill_txt.text = GetSkillInfo(discipleIndex);
        // On a free-disciple card only the name, level, fighting and skill texts are written, and
        // unlockLevel_txt keeps whatever the prefab holds.
        if (!isFreeDisciple)
        {
            unlockLevel_txt.text = string.Format("{0}级解锁", data.disciple[discipleIndex].unlockSkillLevel);

            // An unrecruited disciple shows the recruit cost and recruit button and hides the
            // upgrade and state widgets. Recruited disciples take the else branch.
            if (state == (int)DiscipleState.Disciple_Unrecruit)
            {
                upgrade_txt.gameObject.SetActive(false);
                recruitCount_txt.gameObject.SetActive(true);
                state_txt.transform.parent.gameObject.SetActive(false);
                upgrade_btn.gameObject.SetActive(false);
                recruit_btn.gameObject.SetActive(true);

                // The card background is drawn at half opacity and the skill text at 30% alpha, so
                // locked disciples look dimmed.
                item.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
                skill_txt.color = new Color(0, 0, 0, 0.3f);

                //刷新招募按钮状态
                if (saveData.totalExp >= recruitExp)
                {
                    // Setting enabled to false turns off the Button component itself, so clicks
                    // are ignored. The green or gray sprite and the Sign_img marker only mirror
                    // that state visually.
                    recruit_btn.enabled = true;
                    recruit_btn.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/UI_button_green");
                    recruit_btn.transform.Find("Sign_img").gameObject.SetActive(true);
                }
                else
                {
                    recruit_btn.enabled = false;
                    recruit_btn.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/UI_button_gray");
                    recruit_btn.transform.Find("Sign_img").gameObject.SetActive(false);
                }

                head_icon.sprite = lockIcon;
                // Cards are refreshed in place, so old listeners are cleared first; otherwise each
                // refresh would stack another recruit handler. The lambda captures discipleIndex
                // and the local saveData and looks up the records only when clicked.
                recruit_btn.onClick.RemoveAllListeners();
                recruit_btn.onClick.AddListener(() => { OnRecruitButtonDown(data.disciple[discipleIndex], saveData.discipleSavaData[discipleIndex]); });
            }
            else
            {
                // Recruited disciples, both free and on a mission, share this layout. The state
                // sign and text are filled in by the switch below.
                upgrade_txt.gameObject.SetActive(true);
                recruitCount_txt.gameObject.SetActive(false);
                state_txt.transform.parent.gameObject.SetActive(true);
                upgrade_btn.gameObject.SetActive(true);
                recruit_btn.gameObject.SetActive(false);

                item.GetComponent<Image>().color = new Color(1, 1, 1, 1);
                head_icon.sprite = headIcon;

                //刷新升级按钮状态
                if (saveData.discipleSavaData[discipleIndex].exp >= upgradeCount)
                {
                    upgrade_btn.enabled = true;
                    upgrade_btn.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/UI_button_yellow");
                    upgrade_btn.transform.Find("Sign_img").gameObject.SetActive(true);
                }
                else
                {
                    upgrade_btn.enabled = false;
                    upgrade_btn.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/UI_button_gray");
                    upgrade_btn.transform.Find("Sign_img").gameObject.SetActive(false);
                }
                //刷新技能显示
                if (saveData.discipleSavaData[discipleIndex].level >= data.disciple[discipleIndex].unlockSkillLevel)
                {
                    skill_txt.color = new Color(0, 0, 0, 1f);
                    unlockLevel_txt.gameObject.SetActive(false);
                }
                else
                {
                    skill_txt.color = new Color(0, 0, 0, 0.3f);
                    unlockLevel_txt.gameObject.SetActive(true);
                }
                upgrade_btn.onClick.RemoveAllListeners();
                // The button's GameObject is passed along so the upgrade effect can be spawned on
                // it.
                upgrade_btn.onClick.AddListener(() => { OnUpgradeButtonDown(data.disciple[discipleIndex], saveData.discipleSavaData[discipleIndex], upgrade_btn.gameObject); });

            }

            // Only these three states write text. For any other state value, the state and cost
            // texts keep their previous contents. The unrecruited case leaves state_sign alone
            // because its parent was hidden above.
            switch (state)
            {
                case (int)DiscipleState.Disciple_Unrecruit:

                    recruitCount_txt.text = string.Format("X{0}", recruitExp);

                    break;
                case (int)DiscipleState.Disciple_Free:
                    upgrade_txt.text = string.Format("{0}/{1}", saveData.discipleSavaData[discipleIndex].exp, upgradeCount);
                    state_sign.sprite = Resources.Load<Sprite>("UI/Guild/UI_Guild_person_free");
                    state_txt.text = "空闲中";
                    break;
                case (int)DiscipleState.Disciple_Mission:
                    upgrade_txt.text = string.Format("{0}/{1}", saveData.discipleSavaData[discipleIndex].exp, upgradeCount);
                    state_txt.text = "任务中";
                    state_sign.sprite = Resources.Load<Sprite>("UI/Guild/UI_Guild_person_inMission");
                    break;
            }
        }
    }

    /// <summary>
    /// Refreshes an existing card in the mission list from the saved entry at missionListIndex: its
    /// name, summed fighting power, duration, head icons, reward and dispatch handler.
    /// </summary>
    public void SetMissionData(GameObject item, int missionListIndex)
    {
        // Read fresh from GameManager instead of the field, like SetDiscipleData.
        SchoolSavaData saveData = GameManager.Instance.GetAdditionData().schoolData;
        Button get_btn = item.transform.Find("Get_btn").GetComponent<Button>();//领取返回按钮
        Button dispatch_btn = item.transform.Find("Dispatch_btn").GetComponent<Button>();//派遣按钮
        Button reduceTime_btn = item.transform.Find("ReduceTime_btn").GetComponent<Button>();//缩减时间按钮
        Image mission_sign = item.transform.Find("MissionName").GetComponent<Image>();//任务bg
        Text missionName_txt = item.transform.Find("MissionName/MissionName_txt").GetComponent<Text>();//任务名字
        Text needFighting_txt = item.transform.Find("NeedFighting_txt").GetComponent<Text>();//战力要求
        Text time_txt = item.transform.Find("MissionTime_txt").GetComponent<Text>();//任务时间        
        Image item_icon = item.transform.Find("Item_img").GetComponent<Image>();//任务物品icon
        Text itemName_txt = item_icon.transform.Find("Item_txt").GetComponent<Text>();//物品说明
        Transform head_icon_group = item.transform.Find("MissionPerson").transform;//任务人员头像
        Text itemCount_txt = item_icon.transform.Find("ItemCount_txt").GetComponent<Text>();//物品计数

        //任务静态数据
        int missionIndex = saveData.eachMissionInfo[missionListIndex].missionIndex;

        // The static row is chosen by the mission index stored in the saved entry, not by the list
        // position.
        string missionName = data.mission[missionIndex].missionName;
        int missionPerson_count = data.mission[missionIndex].missionPerson;
        int allFighting = 0;
        int recruitFighting = data.mission[missionIndex].needFighting;
        long time = data.mission[missionIndex].time;

        //检查状态并决定显示内容
        if (saveData.eachMissionInfo[missionListIndex].missionState == (int)MissionState.Mission_Complete)
        {
            // An entry whose state equals Mission_Complete shows only the dispatch button and the
            // second frame sprite, the same setup AddMission gives newly rolled missions.
            dispatch_btn.gameObject.SetActive(true);
            reduceTime_btn.gameObject.SetActive(false);
            get_btn.gameObject.SetActive(false);
            mission_sign.sprite = Resources.Load<Sprite>("UI/Guild/UI_Guild_frame_miss_2");
        }
        else
        {
            // Any other state shows the reduce-time button. get_btn's visibility is not changed in
            // this branch.
            dispatch_btn.gameObject.SetActive(false);
            reduceTime_btn.gameObject.SetActive(true);
            mission_sign.sprite = Resources.Load<Sprite>("UI/Guild/UI_Guild_frame_miss_1");
        }

        missionName_txt.text = missionName;

        // Sums the fighting power of the disciples assigned to this entry with the same level
        // formula as SetDiscipleData. An empty list leaves 0.
        for (int i = 0; i < saveData.eachMissionInfo[missionListIndex].discipleIndexList.Count; i++)
        {
            int curDicipleIndex = saveData.eachMissionInfo[missionListIndex].discipleIndexList[i];
            int level = saveData.discipleSavaData[curDicipleIndex].level;
            int fighting = data.disciple[curDicipleIndex].initFighting + level * data.disciple[curDicipleIndex].addFighting;
            allFighting += fighting;
        }

        // Shown as current/required. For example, two assigned disciples with 160 and 140 against
        // a need of 400 display "300/400".
        needFighting_txt.text = string.Format("{0}/{1}", allFighting, recruitFighting);
        time_txt.text = string.Format("{0}", Utils.GetTimeString(time));

        //检查并刷新任务人员头像框
        if (head_icon_group.childCount != missionPerson_count)
        {
            // New icons are appended to the group, not swapped in for the existing children. For
            // example, 0 children, missionPerson 3 and one assigned disciple give three icons: the
            // first labelled with that disciple's name and two blank.
            int count = saveData.eachMissionInfo[missionListIndex].discipleIndexList.Count;

            for (int i = 0; i < missionPerson_count; i++)
            {
                GameObject headIcon = Instantiate(Resources.Load<GameObject>("Prefabs/UI/HeadIcon_img"));
                headIcon.transform.SetParent(head_icon_group);
                headIcon.transform.localScale = Vector3.one;
                if (i <= count - 1)
                {
                    int curDicipleIndex = saveData.eachMissionInfo[missionListIndex].discipleIndexList[i];
                    headIcon.GetComponentInChildren<Text>().text = data.disciple[curDicipleIndex].name;
                }
                else
                {
                    headIcon.GetComponentInChildren<Text>().text = "";
                }
            }
        }
        else
        {
            // When the icon count already matches, only the labels of the assigned slots are
            // rewritten. The remaining slots keep their text.
            for (int i = 0, count = saveData.eachMissionInfo[missionListIndex].discipleIndexList.Count; i < count; i++)
            {
                GameObject icon = head_icon_group.GetChild(i).gameObject;
                int curDicipleIndex = saveData.eachMissionInfo[missionListIndex].discipleIndexList[i];
                icon.GetComponentInChildren<Text>().text = data.disciple[curDicipleIndex].name;
            }
        }

        //刷新成员头像
        int discipleCount = saveData.eachMissionInfo[missionListIndex].discipleIndexList.Count;
        // Head sprites are set only for assigned slots, so the group needs at least as many
        // children as the disciple list has entries.
        for (int i = 0; i < discipleCount; i++)
        {
            int curDicipleIndex = saveData.eachMissionInfo[missionListIndex].discipleIndexList[i];
            head_icon_group.GetChild(i).GetComponent<Image>().sprite = data.disciple[curDicipleIndex].headicon;
        }

        //刷新任务奖励物品显示
        if (data.mission[missionIndex].itemType == ItemType.Skill)
        {
            int count = data.mission[missionIndex].skillCount;
            item_icon.gameObject.SetActive(true);
            SkillGroupData.GroupType skill_type_big = data.mission[missionIndex].skillType_big;
            // The configured small skill type is stored 1-based and converted to a 0-based index.
            // For example, 3 selects index 2.
            int skill_type_small = data.mission[missionIndex].skillType_small - 1;
            item_icon.sprite = GameManager.Instance.GetSkillGroup(skill_type_big).GetIcon(skill_type_small);
            itemName_txt.text = GameManager.Instance.GetSkillGroup(skill_type_big).GetSingleSkillData(skill_type_small).skillData.skillName;
            itemCount_txt.text = "x " + count;
        }
        else if (data.mission[missionIndex].itemType == ItemType.Equip)
        {
            int count = data.mission[missionIndex].equipCount;
            item_icon.gameObject.SetActive(true);
            string equipidentity = data.mission[missionIndex].equipIdentity;
            QualityLevel equipLevel = data.mission[missionIndex].equipLevel;
            // A one-item PlayerEquipment is built only to reach its equipmentData and read the
            // icon for the configured quality level.
            PlayerEquipment equipment = new PlayerEquipment(equipidentity, equipLevel, 1);
            EquipmentData.QualitySetup qualitySetting = equipment.equipmentData.FindQualityByLevel(equipLevel);
            item_icon.sprite = qualitySetting.icon;
            itemName_txt.text = "";
            itemCount_txt.text = "x " + count;
        }
        else if (data.mission[missionIndex].itemType == ItemType.Gold)
        {
            int count = data.mission[missionIndex].goldCount;
            item_icon.gameObject.SetActive(true);
            item_icon.sprite = Resources.Load<Sprite>("UI/UI_NewSkill/UI_Gold");
            itemName_txt.text = "";
            itemCount_txt.text = "x " + count;
        }
        else if (data.mission[missionIndex].itemType == ItemType.Mat)
        {
            int count = data.mission[missionIndex].matCount;
            item_icon.gameObject.SetActive(true);
            item_icon.sprite = Resources.Load<Sprite>("UI/Equip/UI_Equip_icon_iron");
            itemName_txt.text = "";
            itemCount_txt.text = "x " + count;
        }
        else if (data.mission[missionIndex].itemType == ItemType.Nothing)
        {
            // With no reward the whole icon is hidden. The count text is a child of item_icon, so
            // it disappears with it.
            item_icon.gameObject.SetActive(false);
            itemName_txt.text = "";
        }

        // Cleared before adding so repeated refreshes of the same card register a single dispatch
        // handler.
        dispatch_btn.onClick.RemoveAllListeners();
        dispatch_btn.onClick.AddListener(() => { OnDispatchButtonDown(missionListIndex, missionIndex); });

    }

    //刷新选择面板中的任务信息
    public void SetMissionData(GameObject item, int missionListIndex, int missionIndex)
    {
        // Unlike the two-argument overload, this one reads the cached field saveData, takes
        // missionIndex from the caller, and does not touch the buttons, the frame sprite or the
        // state.
        Text missionName_txt = item.transform.Find("MissionName/MissionName_txt").GetComponent<Text>();//任务名字
        Text needFighting_txt = item.transform.Find("NeedFighting_txt").GetComponent<Text>();//战力要求
        Text time_txt = item.transform.Find("MissionTime_txt").GetComponent<Text>();//任务时间
        Transform head_icon_group = item.transform.Find("MissionPerson").transform;//任务人员头像
        Image item_icon = item.transform.Find("Item_img").GetComponent<Image>();//任务物品icon
        Text itemName_txt = item_icon.transform.Find("Item_txt").GetComponent<Text>();//物品说明
        Text itemCount_txt = item_icon.transform.Find("ItemCount_txt").GetComponent<Text>();//物品计数

        //任务静态数据
        string missionName = data.mission[missionIndex].missionName;
        int missionPerson_count = data.mission[missionIndex].missionPerson;
        int allFighting = 0;
        int recruitFighting = data.mission[missionIndex].needFighting;
        long time = data.mission[missionIndex].time;

        missionName_txt.text = missionName;

        // Same fighting-power sum as the other overload. An entry with no disciples shows 0.
        for (int i = 0; i < saveData.eachMissionInfo[missionListIndex].discipleIndexList.Count; i++)
        {
            int curDicipleIndex = saveData.eachMissionInfo[missionListIndex].discipleIndexList[i];
            int level = saveData.discipleSavaData[curDicipleIndex].level;
            int fighting = data.disciple[curDicipleIndex].initFighting + level * data.disciple[curDicipleIndex].addFighting;
            allFighting += fighting;
        }

        // The label text and a line break are part of the format string here, unlike the bare
        // "current/required" used elsewhere.
        needFighting_txt.text = string.Format("战力需求\n{0}/{1}", allFighting, recruitFighting);
        time_txt.text = string.Format("任务时间 {0}", Utils.GetTimeString(time));

        //检查并刷新任务人员头像框
        if (head_icon_group.childCount != missionPerson_count)
        {
            // Icons are created only when the child count differs. There is no branch that
            // relabels existing icons, so matching groups keep their current names.
            int count = saveData.eachMissionInfo[missionListIndex].discipleIndexList.Count;
            for (int i = 0; i < missionPerson_count; i++)
            {
                GameObject headIcon = Instantiate(Resources.Load<GameObject>("Prefabs/UI/HeadIcon_img"));
                headIcon.transform.SetParent(head_icon_group);
                headIcon.transform.localScale = Vector3.one;
                if (i <= count - 1)
                {
                    int curDicipleIndex = saveData.eachMissionInfo[missionListIndex].discipleIndexList[i];
                    headIcon.GetComponentInChildren<Text>().text = data.disciple[curDicipleIndex].name;
                }
                else
                {
                    headIcon.GetComponentInChildren<Text>().text = "";
                }
            }
        }

        //刷新任务奖励物品显示

        if (data.mission[missionIndex].itemType == ItemType.Skill)
        {
            int count = data.mission[missionIndex].skillCount;
            item_icon.gameObject.SetActive(true);
            SkillGroupData.GroupType skill_type_big = data.mission[missionIndex].skillType_big;
            int skill_type_small = data.mission[missionIndex].skillType_small - 1;
            item_icon.sprite = GameManager.Instance.GetSkillGroup(skill_type_big).GetIcon(skill_type_small);
            itemName_txt.text = GameManager.Instance.GetSkillGroup(skill_type_big).GetSingleSkillData(skill_type_small).skillData.skillName;
            itemCount_txt.text = "x " + count;
        }
        else if (data.mission[missionIndex].itemType == ItemType.Equip)
        {
            int count = data.mission[missionIndex].equipCount;
            item_icon.gameObject.SetActive(true);
            string equipidentity = data.mission[missionIndex].equipIdentity;
            QualityLevel equipLevel = data.mission[missionIndex].equipLevel;
            PlayerEquipment equipment = new PlayerEquipment(equipidentity, equipLevel, 1);
            EquipmentData.QualitySetup qualitySetting = equipment.equipmentData.FindQualityByLevel(equipLevel);
            item_icon.sprite = qualitySetting.icon;
            itemName_txt.text = "";
            itemCount_txt.text = "x " + count;
        }
        else if (data.mission[missionIndex].itemType == ItemType.Gold)
        {
            int count = data.mission[missionIndex].goldCount;
            item_icon.gameObject.SetActive(true);
            item_icon.sprite = Resources.Load<Sprite>("UI/UI_NewSkill/UI_Gold");
            itemName_txt.text = "";
            itemCount_txt.text = "x " + count;
        }
        else if (data.mission[missionIndex].itemType == ItemType.Mat)
        {
            int count = data.mission[missionIndex].matCount;
            item_icon.gameObject.SetActive(true);
            item_icon.sprite = Resources.Load<Sprite>("UI/Equip/UI_Equip_icon_iron");
            itemName_txt.text = "";
            itemCount_txt.text = "x " + count;
        }
        else if (data.mission[missionIndex].itemType == ItemType.Nothing)
        {
            item_icon.gameObject.SetActive(false);
            itemName_txt.text = "";
        }



        //刷新成员头像
        int discipleCount = saveData.eachMissionInfo[missionListIndex].discipleIndexList.Count;
        // The group needs at least as many children as there are assigned disciples, or GetChild
        // throws.
        for (int i = 0; i < discipleCount; i++)
        {
            int curDicipleIndex = saveData.eachMissionInfo[missionListIndex].discipleIndexList[i];
            head_icon_group.GetChild(i).GetComponent<Image>().sprite = data.disciple[curDicipleIndex].headicon;
        }
    }
    #endregion

    #region 按钮事件
    //招募按钮
    private void OnRecruitButtonDown(DiscipleStaticData data, DiscipleSavaData saveData)
    {
        // The fame is spent and the state saved before the refresh, so the redrawn panel reads the
        // new state.
        GameManager.Instance.GetAdditionData().schoolData.totalExp -= data.recruitExp;
        // The parameters hide the fields: saveData here is the clicked disciple's own record.
        // Nothing in this method checks totalExp; SetDiscipleData disables the recruit button when
        // totalExp is below recruitExp.
        saveData.state = (int)DiscipleState.Disciple_Free;
        GameManager.Instance.Save();
        RefreshDisciplePanel();
    }

    //升级按钮
    private void OnUpgradeButtonDown(DiscipleStaticData data, DiscipleSavaData saveData, GameObject upgrade_btn)
    {
        // The cost is computed from the level before the increment. For example, level 3 with
        // addExp 50 deducts 150 and then raises the level to 4.
        int upgradeCount = saveData.level * data.addExp;
        saveData.exp -= upgradeCount;
        saveData.level++;
        // Saving before the refresh means the redrawn cards read the new exp and level.
        GameManager.Instance.Save();
        MonoSinglton<AudioManager>.Instance.ClcickButton();
        // The effect is parented to the clicked button and destroys itself after two seconds.
        ShowUpgradeEffect(upgrade_btn);
        RefreshDisciplePanel();
        // Called last, after the save and the redraw have both happened.
        SchoolHelper.OnSchoolChange();
    }

    //派遣按钮
    public void OnDispatchButtonDown(int missionListIndex, int missionIndex)
    {
        // Creates the choose-disciple panel. Its instance name becomes
        // "UI_ChooseDisciplePanel(Clone)", which RefreshChooseDisciplePanel and
        // RefreshFreeDisciplePanel later search for.
        GameObject panel = Instantiate(Resources.Load<GameObject>("Prefabs/UI/UI_ChooseDisciplePanel"));
        UI_SchoolMain ui_schoolMain = MonoSinglton<UIMgr>.Instance.FindUI<UI_SchoolMain>("UI_SchoolMain");
        panel.transform.SetParent(ui_schoolMain.transform);
        // Zero offsets place the panel's edges on its anchors inside UI_SchoolMain. Position and
        // scale are reset because SetParent keeps the world transform.
        panel.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        panel.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        panel.transform.localPosition = Vector3.zero;
        panel.transform.localScale = Vector3.one;

        // UI_SchoolMain keeps a reference to the panel it now hosts.
        ui_schoolMain.chooseDisciplePanel = panel.GetComponent<RectTransform>();

        // Must run after the panel is parented, since the refresh locates the panel with
        // GameObject.Find by name.
        RefreshChooseDisciplePanel(missionListIndex, missionIndex);

    }

    //在选择门徒栏中点击门徒按钮
    public void OnDiscipleItemDown(int missionListIndex, int discipleIndex, GameObject freeDiscipleItem)
    {
        // Takes the first UI_ChooseDisciple in the scene, which holds the slots chosen so far for
        // this mission.
        UI_ChooseDisciple chooseDisciple = FindObjectOfType<UI_ChooseDisciple>();

        // Reads the cached field, so Start must have run.
        int missionIndex = saveData.eachMissionInfo[missionListIndex].missionIndex;
        int currentMissionDiscipleCount = 0;//该任务中已派遣的人数
        //计数
        for (int i = 0; i < chooseDisciple.missionDiscipleIndex.Count; i++)
        {
            // A value of -1 marks an empty slot. For example, [5, -1, -1] counts as one dispatched
            // disciple.
            if (chooseDisciple.missionDiscipleIndex[i] != -1)
            {
                currentMissionDiscipleCount++;
            }
        }

        int missionDiscipleCount = data.mission[missionIndex].missionPerson;//该任务需派遣移动人数

        // Another disciple is accepted only while the filled slots are fewer than the mission's
        // missionPerson. Otherwise a popup reports that the team is full.
        if (currentMissionDiscipleCount < missionDiscipleCount)
        {
            chooseDisciple.RefreshChooseDisciplePanel(missionListIndex, missionIndex, discipleIndex, freeDiscipleItem);
        }
        else
        {
            Utils.ShowSignPopups("人数已满");
        }
    }


    #endregion

    #region UI刷新
    //刷新弟子主页面
    public void RefreshDisciplePanel()
    {
        // Found by its instantiated name, so the main school UI must already be open.
        GameObject mainPanel = GameObject.Find("UI_SchoolMain(Clone)");
        UI_SchoolMain ui_school = mainPanel.GetComponent<UI_SchoolMain>();

        // The school summary is refreshed before the disciple list.
        ui_school.RefreshSchoolPanel();
        ui_school.RefreshDisciplePanel();
    }
    //刷新任务主页面
    public void RefreshMissionPanel()
    {
        GameObject mainPanel = GameObject.Find("UI_SchoolMain(Clone)");
        UI_SchoolMain ui_school = mainPanel.GetComponent<UI_SchoolMain>();

        ui_school.RefreshSchoolPanel();
        ui_school.RefreshMissionPanel();
    }
    //刷新选择弟子的界面
    private void RefreshFreeDisciplePanel(int missionListIndex)
    {
        // Rebuilds the list of free disciples on the open choose panel. Each item is wired to
        // OnDiscipleItemDown for this mission list entry.
        GameObject choosePanel = GameObject.Find("UI_ChooseDisciplePanel(Clone)");
        RectTransform content = choosePanel.GetComponentInChildren<ScrollRect>().content;

        // Children are destroyed from the last one back with DestroyImmediate, so each removal
        // takes effect at once and the remaining indices stay valid.
        for (int i = content.transform.childCount - 1; i >= 0; i--)//清空界面
        {
            DestroyImmediate(content.transform.GetChild(i).gameObject);
        }

        // Only disciples in the Free state get an item. Unrecruited disciples and disciples on a
        // mission are skipped.
        for (int i = 0; i < saveData.discipleSavaData.Length; i++)
        {
            if (saveData.discipleSavaData[i].state == (int)DiscipleState.Disciple_Free)
            {
                // Instantiate already parents the item to content; the scale reset undoes any
                // scaling picked up from the parent.
                GameObject freeDiscipleItem = Instantiate(Resources.Load<GameObject>("Prefabs/UI/UI_DiscipleItem_Free"), content);
                freeDiscipleItem.transform.SetParent(content);
                freeDiscipleItem.transform.localScale = Vector3.one;
                // The free flag makes SetDiscipleData skip the state, cost and button controls
                // that this prefab lacks.
                SetDiscipleData(freeDiscipleItem, i, true);
                // The real head icon is assigned explicitly on the free card.
                freeDiscipleItem.transform.Find("HeadIcon_img").GetComponent<Image>().sprite = data.disciple[i].headicon;
                // The loop variable i is a single variable shared by all iterations, so each
                // lambda captures its own copy. Otherwise every item would report the final value
                // of i.
                int curDiscipleIndex = i;
                freeDiscipleItem.GetComponent<Button>().onClick.RemoveAllListeners();
                freeDiscipleItem.GetComponent<Button>().onClick.AddListener(() => { OnDiscipleItemDown(missionListIndex, curDiscipleIndex, freeDiscipleItem); });
            }
        }
    }
    private void RefreshChooseDisciplePanel(int missionListIndex, int missionIndex)
    {
        // Fills the mission header of the choose panel and then rebuilds its free-disciple list.
        // The panel must already exist under its clone name.
        GameObject panel = GameObject.Find("UI_ChooseDisciplePanel(Clone)");
        GameObject missionItem = panel.transform.Find("UI_MissionItem").gameObject;
        // The panel stores both indexes so its own handlers know which mission and which saved
        // entry it is filling.
        panel.GetComponent<UI_ChooseDisciple>().missionIndex = missionIndex;
        panel.GetComponent<UI_ChooseDisciple>().missionListIndex = missionListIndex;

        // The scroll content is sized for the Free-state count, the same filter
        // RefreshFreeDisciplePanel uses to create items.
        SetContentSize(panel.GetComponentInChildren<ScrollRect>().content, GetFreeDiscipleCount());

        Text missionName_txt = missionItem.transform.Find("MissionName/MissionName_txt").GetComponent<Text>();//任务名字
        Text needFighting_txt = missionItem.transform.Find("NeedFighting_txt").GetComponent<Text>();//战力要求
        Text time_txt = missionItem.transform.Find("MissionTime_txt").GetComponent<Text>();//任务时间
        Transform head_icon_group = missionItem.transform.Find("MissionPerson").transform;//任务人员头像

        //任务静态数据
        string missionName = data.mission[missionIndex].missionName;
        int missionPerson_count = data.mission[missionIndex].missionPerson;
        int allFighting = 0;
        int recruitFighting = data.mission[missionIndex].needFighting;
        long time = data.mission[missionIndex].time;


        missionName_txt.text = missionName;

        // Sums the fighting power of disciples already stored on the saved entry, as the mission
        // cards do.
        for (int i = 0; i < saveData.eachMissionInfo[missionListIndex].discipleIndexList.Count; i++)
        {
            int curDicipleIndex = saveData.eachMissionInfo[missionListIndex].discipleIndexList[i];
            int level = saveData.discipleSavaData[curDicipleIndex].level;
            int fighting = data.disciple[curDicipleIndex].initFighting + level * data.disciple[curDicipleIndex].addFighting;
            allFighting += fighting;
        }

        needFighting_txt.text = string.Format("{0}/{1}", allFighting, recruitFighting);
        time_txt.text = string.Format("{0}", Utils.GetTimeString(time));

        //检查并刷新任务人员头像框
        if (head_icon_group.childCount != missionPerson_count)
        {
            // Slots are created blank and only when the child count differs; filling in the chosen
            // disciples is left to UI_ChooseDisciple.
            for (int i = 0; i < missionPerson_count; i++)
            {
                GameObject headIcon = Instantiate(Resources.Load<GameObject>("Prefabs/UI/HeadIcon_img"));
                headIcon.transform.SetParent(head_icon_group);
                headIcon.transform.localScale = Vector3.one;

                headIcon.GetComponentInChildren<Text>().text = "";

            }
        }

        // Runs last, so the header is filled before the list is rebuilt.
        RefreshFreeDisciplePanel(missionListIndex);
    }

    #endregion

    #region 任务接口
    public void AddMission(List<GameObject> missionList)
    {
        // The mission scroll content is looked up under UI_SchoolMain's MissionPanel, so the main
        // school UI must be open.
        RectTransform content = GameObject.Find("UI_SchoolMain(Clone)").transform.Find("MissionPanel").gameObject.GetComponentInChildren<ScrollRect>().content;
        Button refresh_Btn = GameObject.Find("UI_SchoolMain(Clone)").transform.Find("MissionPanel").gameObject.transform.Find("RefreshMission_btn").GetComponent<Button>();

        int freeDisciple = 0;
        // This counts every recruited disciple, including those on a mission, not just Free ones.
        for (int i = 0; i < saveData.discipleSavaData.Length; i++)
        {
            if (saveData.discipleSavaData[i].state != (int)DiscipleState.Disciple_Unrecruit)
            {
                freeDisciple++;
            }
        }

        // Unity's integer Random.Range excludes its maximum, so the number of new missions lies
        // between addMission_minimum and the recruited count inclusive.
        int addMissionCount = UnityEngine.Random.Range(data.addMissionCount_minimum, freeDisciple + 1);
        int weight = 0;
        // The highest mission index that can be rolled grows by 3 per recruited disciple and stays
        // at 29 from ten to twelve. For example, 4 recruited gives 11. Any count outside 1 to 12
        // leaves weight at 0, so only mission 0 can be rolled.
        switch (freeDisciple)//掉落计算
        {
            case 1: weight = 2; break;
            case 2: weight = 5; break;
            case 3: weight = 8; break;
            case 4: weight = 11; break;
            case 5: weight = 14; break;
            case 6: weight = 17; break;
            case 7: weight = 20; break;
            case 8: weight = 23; break;
            case 9: weight = 26; break;
            case 10: weight = 29; break;
            case 11: weight = 29; break;
            case 12: weight = 29; break;
        }
        for (int i = 0; i < addMissionCount; i++)
        {
            // The maximum is exclusive, so weight + 1 allows every index from 0 to weight
            // inclusive. For example, weight 11 rolls 0 to 11.
            int missionIndex = UnityEngine.Random.Range(0, weight + 1);

            GameObject item = Instantiate(Resources.Load<GameObject>("Prefabs/UI/UI_MissionItem"));
            item.transform.SetParent(content);
            item.transform.localScale = Vector3.one;

            Button get_btn = item.transform.Find("Get_btn").GetComponent<Button>();//领取返回按钮
            Button dispatch_btn = item.transform.Find("Dispatch_btn").GetComponent<Button>();//派遣按钮
            Button reduceTime_btn = item.transform.Find("ReduceTime_btn").GetComponent<Button>();//缩减时间按钮
            Image mission_sign = item.transform.Find("MissionName").GetComponent<Image>();//任务bg
            Text missionName_txt = item.transform.Find("MissionName/MissionName_txt").GetComponent<Text>();//任务名字
            Text needFighting_txt = item.transform.Find("NeedFighting_txt").GetComponent<Text>();//战力要求
            Text time_txt = item.transform.Find("MissionTime_txt").GetComponent<Text>();//任务时间
            Image item_icon = item.transform.Find("Item_img").GetComponent<Image>();//任务物品icon
            Text itemName_txt = item_icon.transform.Find("Item_txt").GetComponent<Text>();//物品说明
            Text itemCount_txt = item_icon.transform.Find("ItemCount_txt").GetComponent<Text>();//物品计数
            Transform head_icon_group = item.transform.Find("MissionPerson").transform;//任务人员头像

            string missionName = data.mission[missionIndex].missionName;
            int missionPerson_count = data.mission[missionIndex].missionPerson;
            // A new mission has no disciples yet, so its progress always reads "0/need".
            int allFighting = 0;
            int recruitFighting = data.mission[missionIndex].needFighting;
            long time = data.mission[missionIndex].time;

            dispatch_btn.gameObject.SetActive(true);
            reduceTime_btn.gameObject.SetActive(false);
            get_btn.gameObject.SetActive(false);
            mission_sign.sprite = Resources.Load<Sprite>("UI/Guild/UI_Guild_frame_miss_2");


            missionName_txt.text = missionName;

            //刷新进度
            needFighting_txt.text = string.Format("{0}/{1}", allFighting, recruitFighting);
            time_txt.text = string.Format("{0}", Utils.GetTimeString(time));


            // One blank head slot is created for each person the mission requires.
            for (int num = 0; num < missionPerson_count; num++)
            {
                GameObject headIcon = Instantiate(Resources.Load<GameObject>("Prefabs/UI/HeadIcon_img"));
                headIcon.transform.SetParent(head_icon_group);
                headIcon.transform.localScale = Vector3.one;


                headIcon.GetComponentInChildren<Text>().text = "";

            }

            // Taken before the Add below, so it equals the list position the new save entry will
            // get.
            int currentIndex = saveData.eachMissionInfo.Count;

            //刷新任务奖励信息

            if (data.mission[missionIndex].itemType == ItemType.Skill)
            {
                int count = data.mission[missionIndex].skillCount;
                item_icon.gameObject.SetActive(true);
                SkillGroupData.GroupType skill_type_big = data.mission[missionIndex].skillType_big;
                int skill_type_small = data.mission[missionIndex].skillType_small - 1;
                item_icon.sprite = GameManager.Instance.GetSkillGroup(skill_type_big).GetIcon(skill_type_small);
                itemName_txt.text = GameManager.Instance.GetSkillGroup(skill_type_big).GetSingleSkillData(skill_type_small).skillData.skillName;
                itemCount_txt.text = "x " + count;
            }
            else if (data.mission[missionIndex].itemType == ItemType.Equip)
            {
                int count = data.mission[missionIndex].equipCount;
                item_icon.gameObject.SetActive(true);
                string equipidentity = data.mission[missionIndex].equipIdentity;
                QualityLevel equipLevel = data.mission[missionIndex].equipLevel;
                PlayerEquipment equipment = new PlayerEquipment(equipidentity, equipLevel, 1);
                EquipmentData.QualitySetup qualitySetting = equipment.equipmentData.FindQualityByLevel(equipLevel);
                item_icon.sprite = qualitySetting.icon;
                itemName_txt.text = "";
                itemCount_txt.text = "x " + count;
            }
            else if (data.mission[missionIndex].itemType == ItemType.Gold)
            {
                int count = data.mission[missionIndex].goldCount;
                item_icon.gameObject.SetActive(true);
                item_icon.sprite = Resources.Load<Sprite>("UI/UI_NewSkill/UI_Gold");
                itemName_txt.text = "";
                itemCount_txt.text = "x " + count;
            }
            else if (data.mission[missionIndex].itemType == ItemType.Mat)
            {
                int count = data.mission[missionIndex].matCount;
                item_icon.gameObject.SetActive(true);
                item_icon.sprite = Resources.Load<Sprite>("UI/Equip/UI_Equip_icon_iron");
                itemName_txt.text = "";
                itemCount_txt.text = "x " + count;
            }
            else if (data.mission[missionIndex].itemType == ItemType.Nothing)
            {
                item_icon.gameObject.SetActive(false);
                itemName_txt.text = "";
            }

            // The new item is wired to its future list position and its rolled mission index.
            dispatch_btn.onClick.AddListener(() => { OnDispatchButtonDown(currentIndex, missionIndex); });

            MissionSavaData mission = new MissionSavaData();
            mission.missionIndex = missionIndex;
            // New entries start in the Mission_Complete state with no ad views, no disciples and a
            // begin time of "0", matching the dispatch-ready layout set above.
            mission.missionState = (int)MissionState.Mission_Complete;
            mission.watchAdCount = 0;
            mission.isTask = false;
            mission.missionBeginTime = "0";
            mission.discipleIndexList = new List<int>();
            saveData.eachMissionInfo.Add(mission);


            missionList.Add(item);
            // The game is saved after each mission is added, not once at the end.
            GameManager.Instance.Save();

            // The content is sized for every saved entry, counting both older missions and new
            // ones.
            SetContentSize(content, saveData.eachMissionInfo.Count);

            // Renumbers every item from its row. This assumes the content children appear in the
            // same order as eachMissionInfo and that each child carries a UI_MissionItem.
            for (int row = 0; row < content.childCount; row++)
            {
                UI_MissionItem ui_mission = content.GetChild(row).GetComponent<UI_MissionItem>();
                ui_mission.missionListIndex = row;
                ui_mission.missionIndex = saveData.eachMissionInfo[row].missionIndex;
            }

        }
    }

    //获取空闲弟子数
    private int GetFreeDiscipleCount()
    {
        // Counts only the Free state, unlike AddMission's count, which includes disciples on a
        // mission.
        int freeDisciple = 0;
        foreach (DiscipleSavaData item in saveData.discipleSavaData)
        {
            if (item.state == (int)DiscipleState.Disciple_Free)
            {
                freeDisciple++;
            }
        }
        return freeDisciple;
    }

    //获取技能描述
    string GetSkillInfo(int i)
    {
        var currentSkill = data.disciple[i].skill;
        string infoStr = "";
        foreach (EquipmentData.EquipmentEffect info in currentSkill)
        {
            // Each effect string is split on commas, and its first two parts are joined into one
            // line. The string must contain at least one comma, or split[1] throws.
            string[] split = EquipmentHelper.GetEquipmentEffectStr(info).Split(',');

            infoStr += split[0] + split[1] + "\n";
        }
        return infoStr;
    }

    void ShowUpgradeEffect(GameObject btn)
    {
        // The effect prefab is spawned at the button's local origin.
        GameObject effect = Instantiate(Resources.Load<GameObject>("Prefabs/Effect/MagicBuffBlue"));
        effect.transform.SetParent(btn.transform);
        effect.transform.localPosition = Vector3.zero;
        // Destroyed two seconds after it is spawned.
        Destroy(effect, 2f);
    }

    public static void ChangeButtonImage(Button btn, Sprite sprite)
    {
        btn.GetComponent<Image>().sprite = sprite;
    }

    /// <summary>
    /// Sets the scroll content's height to fit count grid rows of one cell each. Only the top
    /// padding is included.
    /// </summary>
    public static void SetContentSize(RectTransform content, int count)
    {
        float padding = content.GetComponent<GridLayoutGroup>().padding.top;
        float cellSizeY = content.GetComponent<GridLayoutGroup>().cellSize.y;
        float spacingY = content.GetComponent<GridLayoutGroup>().spacing.y;
        float x = content.sizeDelta.x;

        // For example, a top padding of 10, cell height 100, spacing 20 and count 3 give 10 +
        // 3*(100+20) = 370.
        float y = padding + count * (cellSizeY + spacingY);
        content.sizeDelta = new Vector2(x, y);
    }
    public float GetRefreshTaskRestTime()//获取当前时间与剩余时间差
    {
        // Uses UnbiasedTime instead of the system clock for the current moment.
        DateTime currentTime = UnbiasedTime.Instance.Now();
        // The cooldown start is stored as a string holding a DateTime.ToBinary value. A value that
        // is not a long makes long.Parse throw.
        DateTime time = DateTime.FromBinary(long.Parse(saveData.cutdownBeginTime));

        float restTime = data.missionCutdownTime;

        // The result is the remaining cooldown, clamped to the range 0 to the full cooldown. For
        // example, a 600-second cooldown with 200 seconds elapsed returns 400, and a negative
        // elapsed time returns 600.
        return Mathf.Clamp(restTime - (float)(currentTime - time).TotalSeconds, 0f, restTime);
    }

    public float GetTaskRestTime(int missionListIndex, int missionIndex)//获取当前时间与剩余时间差
    {
        DateTime currentTime = UnbiasedTime.Instance.Now();
        // The entry's begin time is stored the same way, as a binary DateTime string.
        DateTime time = DateTime.FromBinary(long.Parse(saveData.eachMissionInfo[missionListIndex].missionBeginTime));
        float restTime = GetTaskDurationTime(missionListIndex, missionIndex);

        // The result is clamped between 0 and the mission's current duration.
        return Mathf.Clamp(restTime - (float)(currentTime - time).TotalSeconds, 0f, restTime);
    }
    float GetTaskDurationTime(int missionListIndex, int missionIndex)
    {
        // Each ad view cuts the duration by a fixed amount. For example, 3600 - 600*2 gives 2400
        // seconds.
        return data.mission[missionIndex].time - data.watchAdReduceTime * saveData.eachMissionInfo[missionListIndex].watchAdCount;
    }
    #endregion
}
