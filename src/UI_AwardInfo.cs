/*
 * Shows, then grants, the reward for a finished school mission. SetAwardInfo stores the mission's
 * slot in the saved list, its definition index and its list item. It then builds head icons for
 * the dispatched disciples, fills the experience labels and the reward row for the item type, and
 * logs a finish event. OnConfirmButtonDown grants that reward, gives each disciple experience and
 * state 1, and adds total experience. It then destroys the icons and item, removes the mission
 * from both lists, repairs the remaining items' slot numbers and dispatch handlers, and saves.
 * SetAwardInfo must run before confirming, because confirm reads the stored indices.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_AwardInfo : MonoBehaviour
{
    public Button confirm_btn;
    public Transform headiconParent;
    public Transform addExpParent;
    public Text addTotalExp_txt;
    public Image item_img;
    public Text item_txt;
    public Text addCoin_txt;
    public Text addMat_txt;
    public Text itemCount_txt;

    /// <summary>
    /// Index into saveData.eachMissionInfo and UI_SchoolMain.missionList. It is distinct from
    /// missionIndex, which indexes the mission definitions in SchoolData.mission.
    /// </summary>
    private int missionListIndex;
    private int missionIndex;
    /// <summary>
    /// The mission list entry that is destroyed when the reward is confirmed.
    /// </summary>
    private GameObject missionItem;

    private void Awake()
    {
        confirm_btn.onClick.AddListener(() =>
        {
            this.OnConfirmButtonDown();
        });
    }

    public void SetAwardInfo(int missionListIndex,int missionIndex, GameObject missionItem)
    {
        SchoolData data = MonoSinglton<SchoolManager>.Instance.data;
        SchoolSavaData saveData = MonoSinglton<GameManager>.Instance.GetAdditionData().schoolData;


        this.missionListIndex = missionListIndex;
        this.missionIndex = missionIndex;
        this.missionItem = missionItem;

        int addTotalExp = data.mission[missionIndex].addTotalExp;
        int addExp = data.mission[missionIndex].addExp;

        // The dispatched disciples come from the saved entry for this slot, not from the mission
        // definition.
        int discipleCount = saveData.eachMissionInfo[missionListIndex].discipleIndexList.Count;

        int addGoldCount = data.mission[missionIndex].goldCount;
        int addMatCount = data.mission[missionIndex].matCount;

        for (int i = 0; i < discipleCount; i++)
        {
            int discipleIndex = saveData.eachMissionInfo[missionListIndex].discipleIndexList[i];
            string name = data.disciple[discipleIndex].name;
            Sprite headicon = data.disciple[discipleIndex].headicon;
            // One head icon prefab is loaded from Resources and instantiated per disciple.
            // localScale is reset after SetParent so the parent's scale does not distort it.
            GameObject tmpHeadIcon = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/UI/HeadIcon_img"));

            tmpHeadIcon.transform.SetParent(headiconParent);
            tmpHeadIcon.transform.localScale = Vector3.one;
            tmpHeadIcon.GetComponentInChildren<Text>().text = name;
            tmpHeadIcon.GetComponentInChildren<Image>().sprite = headicon;
        }

        // Label slots beyond the disciple count are blanked; with 4 slots and 2 disciples, slots 0
        // and 1 show the experience and slots 2 and 3 are empty.
        for (int i = 0; i < addExpParent.childCount; i++)
        {
            Text addExp_txt = addExpParent.GetChild(i).GetComponent<Text>();

            if (i <= discipleCount - 1)
            {
                addExp_txt.text = string.Format("经验+{0}", addExp);
            }
            else
            {
                addExp_txt.text = "";
            }
        }

        addTotalExp_txt.text = string.Format("声望+{0}", addTotalExp);

        // Reward quantity reported to analytics; it stays 0 when the item type is 0.
        int count = 0;

        if (data.mission[missionIndex].itemType == ItemType.Skill)
        {
            addCoin_txt.gameObject.SetActive(false);
            addMat_txt.gameObject.SetActive(false);
            item_img.gameObject.SetActive(true);

            int skillCount = data.mission[missionIndex].skillCount;

            count = skillCount;

            SkillGroupData.GroupType skillType = data.mission[missionIndex].skillType_big;
            // skillType_small is one-based in the mission data, so a value of 1 maps to level
            // index 0.
            int skillLevelIndex = data.mission[missionIndex].skillType_small - 1;

            item_img.sprite = MonoSinglton<GameManager>.Instance.GetSkillGroup(skillType).GetIcon(skillLevelIndex);
            item_txt.text = MonoSinglton<GameManager>.Instance.GetSkillGroup(skillType).GetSingleSkillData(skillLevelIndex).skillData.skillName;
            itemCount_txt.text = skillCount.ToString();

        }
        else if (data.mission[missionIndex].itemType == ItemType.Equip)
        {
            addCoin_txt.gameObject.SetActive(false);
            addMat_txt.gameObject.SetActive(false);
            item_img.gameObject.SetActive(true);

            int equipCount = data.mission[missionIndex].equipCount;
            count = equipCount;
            string equipIdentity = data.mission[missionIndex].equipIdentity;
            QualityLevel equipLevel = data.mission[missionIndex].equipLevel;
            // A PlayerEquipment at count 1 is built here only to look up the icon for the
            // mission's quality.
            PlayerEquipment playerEquip = new PlayerEquipment(equipIdentity, equipLevel, 1);

            item_img.sprite = playerEquip.equipmentData.FindQualityByLevel(equipLevel).icon;
            item_txt.text = "";
            itemCount_txt.text = equipCount.ToString();
        }
        else if (data.mission[missionIndex].itemType == ItemType.Gold)
        {
            addMat_txt.gameObject.SetActive(false);
            addCoin_txt.text = string.Format("元宝+{0}", addGoldCount);
            addCoin_txt.gameObject.SetActive(true);
            item_img.gameObject.SetActive(false);
            item_txt.text = "";
            count = addGoldCount;
        }
        else if (data.mission[missionIndex].itemType == ItemType.Mat)
        {
            addCoin_txt.gameObject.SetActive(false);
            addMat_txt.text = string.Format("铁块+{0}", addMatCount);
            addMat_txt.gameObject.SetActive(true);
            item_img.gameObject.SetActive(false);
            item_txt.text = "";
            count = addMatCount;
        }
        else if (data.mission[missionIndex].itemType == 0)
        {
            addCoin_txt.gameObject.SetActive(false);
            addMat_txt.gameObject.SetActive(false);
            item_img.gameObject.SetActive(false);
            item_txt.text = "";
        }
        // Reports the reward type name and quantity through Tea.onEvent each time the panel is
        // filled, before the player confirms.
        string eventid = "school_task_finish";
        Dictionary<string, object>  keyValuePairs =   new Dictionary<string, object>();
        keyValuePairs.Add("reward_type",data.mission[missionIndex].itemType.ToString());
        keyValuePairs.Add("reward_number", count); 
        Tea.onEvent(eventid,keyValuePairs);
    }

    public void OnConfirmButtonDown()
    {
        SchoolData data = MonoSinglton<SchoolManager>.Instance.data;
        SchoolSavaData saveData = MonoSinglton<GameManager>.Instance.GetAdditionData().schoolData;

        if (data.mission[missionIndex].itemType == ItemType.Skill)
        {
            SkillGroupData.GroupType skillType = data.mission[missionIndex].skillType_big;
            int skillLevelIndex = data.mission[missionIndex].skillType_small - 1;
            int skillCount = data.mission[missionIndex].skillCount;

            MonoSinglton<GameManager>.Instance.GetSkillGroup(skillType).GainMat(skillLevelIndex, skillCount);
        }
        else if (data.mission[missionIndex].itemType == ItemType.Equip)
        {
            int equipCount = data.mission[missionIndex].equipCount;
            string equipIdentity = data.mission[missionIndex].equipIdentity;
            QualityLevel equipLevel = data.mission[missionIndex].equipLevel;
            PlayerEquipment playerEquip = new PlayerEquipment(equipIdentity, equipLevel, 1);

            // Each copy is granted through its own GainEquipment call, all using the same
            // PlayerEquipment instance.
            for (int i = 0; i < equipCount; i++)
            {
                MonoSinglton<GameManager>.Instance.GainEquipment(playerEquip, false);
            }
        }
        else if (data.mission[missionIndex].itemType == ItemType.Gold)
        {
            int addGoldCount = data.mission[missionIndex].goldCount;
            
            MonoSinglton<GameManager>.Instance.GainCoin(addGoldCount,CoinSourceType.schoolTask);

        }
        else if (data.mission[missionIndex].itemType == ItemType.Mat)
        {
            int addMatCount = data.mission[missionIndex].matCount;
            
            MonoSinglton<GameManager>.Instance.GainEquipMat(addMatCount,EquipMatSourceType.schoolTask);
        }

        int addTotalExp = data.mission[missionIndex].addTotalExp;
        int addExp = data.mission[missionIndex].addExp;
        
        //给予弟子经验并将他们的状态设置为休息状态
        int discipleCount = saveData.eachMissionInfo[missionListIndex].discipleIndexList.Count;

        for (int i = 0; i < discipleCount; i++)
        {
            int discipleIndex = saveData.eachMissionInfo[missionListIndex].discipleIndexList[i];

            saveData.discipleSavaData[discipleIndex].exp += addExp;
            saveData.discipleSavaData[discipleIndex].state = 1;
        }

        saveData.totalExp += addTotalExp;

        //销毁headicon,销毁missionItem,销毁错误信息数据
        for (int i = headiconParent.childCount - 1; i >= 0; i--)
        {
            // Children are destroyed from the last index down, because DestroyImmediate detaches
            // each one at once and a forward loop would skip the shifted children.
            GameObject.DestroyImmediate(headiconParent.GetChild(i).gameObject);
        }

        this.gameObject.SetActive(false);
        // DestroyImmediate takes effect before the loops below read the scroll content's children.
        GameObject.DestroyImmediate(missionItem);

        // The same slot is removed from the UI list and the saved list so both stay aligned by
        // index.
        Object.FindObjectOfType<UI_SchoolMain>().missionList.RemoveAt(missionListIndex);
        saveData.eachMissionInfo.RemoveAt(missionListIndex);

        Object.FindObjectOfType<UI_SchoolMain>().RefreshSchoolPanel();

        //处理missionItem上错误的missionListIndex
        int missionCount = saveData.eachMissionInfo.Count;
        RectTransform content = GameObject.Find("MissionPanel").gameObject.GetComponentInChildren<ScrollRect>().content;

        for (int i = saveData.eachMissionInfo.Count-1; i>=0; i--)
        {
            // Items whose stored slot is at or past the removed one move down by one; removing
            // slot 1 from slots 0–3 turns 2 and 3 into 1 and 2.
            if (content.GetChild(i).GetComponentInChildren<UI_MissionItem>().missionListIndex >= missionListIndex)
            {
                content.GetChild(i).GetComponentInChildren<UI_MissionItem>().missionListIndex--;
            }
        }

        //合法化每个missionItem的onClick.AddListener()
        for (int i = 0; i < saveData.eachMissionInfo.Count; i++)
        {
            Button dispatchButton = content.GetChild(i).Find("Dispatch_btn").GetComponent<Button>();
            // Old handlers captured outdated slot numbers, so each dispatch button is cleared and
            // rebound with its current position and mission definition index.
            dispatchButton.onClick.RemoveAllListeners();

            int cutMissionIndex = content.GetChild(i).GetComponentInChildren<UI_MissionItem>().missionIndex;
            // Copied to a local so each lambda captures its own value rather than the single loop
            // variable shared by every iteration of a for loop.
            int itemIndex = i;

            dispatchButton.onClick.AddListener(() =>
            {
                MonoSinglton<SchoolManager>.Instance.OnDispatchButtonDown(itemIndex,cutMissionIndex);
            });
        }
        
        SchoolManager.SetContentSize(content,missionCount);


        // Saves once, after all grants and list changes.
        MonoSinglton<GameManager>.Instance.Save();
    }
}
