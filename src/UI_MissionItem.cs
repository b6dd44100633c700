/*
 * Shows one mission entry. Every frame it switches between idle text, a running countdown with a
 * speed-up button, and a collect button once the time has run out. Awake reads shared data from
 * the school and game managers, so those singletons must exist before this object wakes.
 * missionListIndex and missionIndex locate the entry and must be set for Update to read the right
 * mission.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 表示单个任务项,可能是任务选项，也有可能是进行中的任务
/// </summary>
public class UI_MissionItem : MonoBehaviour
{
    /// <summary>
    /// 表示这一项的任务是否正在进行
    /// </summary>
    public bool isTask;
    /// <summary>
    /// 倒计时文本
    /// </summary>
    public Text cutdown_txt;

    public Image item_img;
    public Text item_txt;

    public Button get_btn;
    public Button reduceTime_btn;

    /// <summary>
    /// 这一项所在的任务的任务列表
    /// </summary>
    public int missionListIndex;
    /// <summary>
    /// 这一项在任务列表中对应的位置
    /// </summary>
    public int missionIndex;

    private SchoolData data;
    /// <summary>
    /// Save data whose eachMissionInfo is indexed by missionListIndex; watchAdCount is incremented
    /// here.
    /// </summary>
    private SchoolSavaData saveData;

    private void Awake()
    {
        data = MonoSinglton<SchoolManager>.Instance.data;
        saveData = MonoSinglton<GameManager>.Instance.GetAdditionData().schoolData;

        reduceTime_btn.onClick.AddListener(() => { OnReduceTimeButtonDown(); });
        get_btn.onClick.AddListener(() => { OnGetButtonDown(); });
    }

    private void Update()
    {
        // The running state is read from the save data for the whole list, not from the isTask
        // field.
        if (!saveData.eachMissionInfo[missionListIndex].isTask)
        {
            cutdown_txt.transform.Find("txt").GetComponent<Text>().text = "任务时间";
            return;
        }
        else
        {
            // Remaining time comes from SchoolManager and is queried a second time for the
            // countdown text when it is positive.
            if (MonoSinglton<SchoolManager>.Instance.GetTaskRestTime(missionListIndex, missionIndex) <= 0)
            {
                cutdown_txt.gameObject.SetActive(false);
                reduceTime_btn.gameObject.SetActive(false);
                get_btn.gameObject.SetActive(true);
                cutdown_txt.text = "";
            }
            else
            {
                cutdown_txt.gameObject.SetActive(true);
                reduceTime_btn.gameObject.SetActive(true);
                get_btn.gameObject.SetActive(false);
                cutdown_txt.text = Utils.GetTimeString(MonoSinglton<SchoolManager>.Instance.GetTaskRestTime(missionListIndex, missionIndex));
                cutdown_txt.transform.Find("txt").GetComponent<Text>().text = "进行中";
            }
        }
    }


    public void OnGetButtonDown()
    {
        // The award panel is taken from the school main screen in the scene, given this entry's
        // indexes and object, and then shown.
        GameObject obj = UnityEngine.Object.FindObjectOfType<UI_SchoolMain>().awardInfoPanel;
        obj.GetComponent<UI_AwardInfo>().SetAwardInfo(missionListIndex, missionIndex, this.gameObject);
        obj.SetActive(true);
    }

    public void OnReduceTimeButtonDown()
    {
        // When no more videos can be shown today, a tip appears and nothing changes.
        if (!GDTAD.couldShow())
        {
            UI_Tips.ShowTips("今日视频已经看完啦", 0, 1.5f, false);
            return;
        }

        GDTAD.ADFinishCallBack = (bool adComplete) =>
        {
            if (adComplete)
            {
                // Only a completed video increments this list's watchAdCount; an incomplete one
                // leaves the save data untouched.
                saveData.eachMissionInfo[missionListIndex].watchAdCount++;
            }
        };
        GDTAD.ShowReward("missionItem");
    }
}
