/*
 * Runs the school screen while battle is paused. OnView fills the reputation header, the disciple
 * rows and the mission rows. Update rewrites the refresh countdown every frame. The refresh button
 * checks the daily limit and then the countdown, adds missions through SchoolManager, restarts the
 * countdown, saves, and redraws both panels. SchoolManager fills every row by its index. OnDisview
 * destroys any open disciple chooser, hides the award panel and resumes battle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// School screen: the sect's reputation, one row per disciple, and the mission list. Mission rows
/// keep the order of schoolData.eachMissionInfo, in missionList and under the mission content.
/// </summary>
public class UI_SchoolMain : UIBase
{
    public Button backButton;

    [Header("声望")]
    public Text totalExpText;
    [Header("任务刷新倒计时")]
    public Text refreshTimeText;

    [Header("弟子列表")]
    public RectTransform discipleContent;
    [Header("弟子模版")]
    public GameObject discipleItemTemp;

    [Header("任务面板")]
    public RectTransform MissionPanel;

    [Header("任务奖励面板")]
    public GameObject awardInfoPanel;

    /// <summary>
    /// Not serialized, so the inspector never sets it. OnDisview destroys it whenever it is set.
    /// </summary>
    [NonSerialized]
    public RectTransform chooseDisciplePanel;

    /// <summary>
    /// Row i belongs to eachMissionInfo[i]. AddMission receives this list.
    /// </summary>
    [NonSerialized]
    public List<GameObject> missionList = new List<GameObject>();

    private List<GameObject> discipleItems = new List<GameObject>();

    private void Start()
    {
        backButton.onClick.AddListener(() =>
        {
            MonoSinglton<UIMgr>.Instance.CloseUI(Identity);
        });
        // The button is looked up by child name under MissionPanel, so renaming that child breaks
        // the lookup.
        MissionPanel.Find("RefreshMission_btn").GetComponent<Button>().onClick.AddListener(OnRefreshMission);
    }

    public override void OnView()
    {
        base.OnView();
        MonoSinglton<GameManager>.Instance.PauseBattle();
        RefreshSchoolPanel();
        RefreshMissionPanel();
    }

    public override void OnDisview()
    {
        if (chooseDisciplePanel != null)
        {
            Destroy(chooseDisciplePanel.gameObject);
            chooseDisciplePanel = null;
        }
        awardInfoPanel.SetActive(false);
        base.OnDisview();
        MonoSinglton<GameManager>.Instance.ResumeBattle();
    }

    private void Update()
    {
        // Rewritten each frame so the countdown keeps ticking.
        refreshTimeText.text = GetRefreshText();
    }

    string GetRefreshText()
    {
        SchoolSavaData saveData = MonoSinglton<GameManager>.Instance.GetAdditionData().schoolData;
        // The limit is checked before the timer. With a maximum of 3 and 3 used, the limit text
        // shows even while the timer runs. With 1 used and the timer at 0, the text reads 剩余2次.
        int restCount = MonoSinglton<SchoolManager>.Instance.data.maximumDailyRefreshMissionCount - saveData.dailyRefreshMissionCount;
        if (restCount <= 0)
        {
            return "今日刷新次数已用完";
        }
        float restTime = MonoSinglton<SchoolManager>.Instance.GetRefreshTaskRestTime();
        if (restTime > 0)
        {
            return string.Format("{0}后可刷新", Utils.GetTimeString(restTime));
        }
        return string.Format("可刷新（今日剩余{0}次）", restCount);
    }

    /// <summary>
    /// The header and the disciple rows: fame gates recruiting, and a claimed mission frees its disciples.
    /// </summary>
    public void RefreshSchoolPanel()
    {
        totalExpText.text = string.Format("声望：{0}", MonoSinglton<GameManager>.Instance.GetAdditionData().schoolData.totalExp);
        refreshTimeText.text = GetRefreshText();
        RefreshDisciplePanel();
    }

    /// <summary>
    /// Rows are built once from the template, one per configured disciple, then refilled.
    /// </summary>
    public void RefreshDisciplePanel()
    {
        SchoolData data = MonoSinglton<SchoolManager>.Instance.data;
        // Rows are only added here, and rows that already exist are reused and refilled.
        while (discipleItems.Count < data.disciple.Length)
        {
            GameObject item = Instantiate(discipleItemTemp, discipleContent);
            item.transform.localScale = Vector3.one;
            item.SetActive(true);
            discipleItems.Add(item);
        }
        // Sizes the scroll content to the number of rows.
        SchoolManager.SetContentSize(discipleContent, discipleItems.Count);

        for (int i = 0; i < discipleItems.Count; i++)
        {
            MonoSinglton<SchoolManager>.Instance.SetDiscipleData(discipleItems[i], i);
        }
    }

    /// <summary>
    /// Rebuilds the rows when they no longer match the saved missions, then refills each row.
    /// </summary>
    public void RefreshMissionPanel()
    {
        SchoolSavaData saveData = MonoSinglton<GameManager>.Instance.GetAdditionData().schoolData;
        RectTransform content = MissionPanel.GetComponentInChildren<ScrollRect>().content;

        // If there are 3 rows and AddMission raised the saved missions to 5, the counts differ and
        // every row is rebuilt. If the counts are equal, the rows are only refilled.
        if (missionList.Count != saveData.eachMissionInfo.Count)
        {
            // DestroyImmediate, so the child indices match the save list at once.
            for (int i = content.childCount - 1; i >= 0; i--)
            {
                // Removes every child of content, not only the objects in missionList.
                DestroyImmediate(content.GetChild(i).gameObject);
            }
            missionList.Clear();
            for (int i = 0; i < saveData.eachMissionInfo.Count; i++)
            {
                GameObject item = Instantiate(Resources.Load<GameObject>("Prefabs/UI/UI_MissionItem"), content);
                item.transform.localScale = Vector3.one;
                missionList.Add(item);
            }
        }

        for (int i = 0; i < missionList.Count; i++)
        {
            UI_MissionItem ui_mission = missionList[i].GetComponent<UI_MissionItem>();
            // missionListIndex is the position of the row, while missionIndex comes from the saved
            // entry.
            ui_mission.missionListIndex = i;
            ui_mission.missionIndex = saveData.eachMissionInfo[i].missionIndex;
            MonoSinglton<SchoolManager>.Instance.SetMissionData(missionList[i], i);
        }
        SchoolManager.SetContentSize(content, missionList.Count);
    }

    /// <summary>
    /// A refresh adds new missions; it waits for the countdown and counts against the daily limit.
    /// </summary>
    void OnRefreshMission()
    {
        SchoolSavaData saveData = MonoSinglton<GameManager>.Instance.GetAdditionData().schoolData;
        // Same checks as GetRefreshText, in the same order, so the message matches the label.
        if (saveData.dailyRefreshMissionCount >= MonoSinglton<SchoolManager>.Instance.data.maximumDailyRefreshMissionCount)
        {
            Utils.ShowSignPopups("今日刷新次数已用完");
            return;
        }
        if (MonoSinglton<SchoolManager>.Instance.GetRefreshTaskRestTime() > 0)
        {
            Utils.ShowSignPopups("刷新时间未到");
            return;
        }

        MonoSinglton<SchoolManager>.Instance.AddMission(missionList);
        // The start time is stored as text holding the DateTime.ToBinary value.
        saveData.cutdownBeginTime = UnbiasedTime.Instance.Now().ToBinary().ToString();
        saveData.dailyRefreshMissionCount++;
        MonoSinglton<GameManager>.Instance.Save();

        // Run after saving; the header shows the new count, and the mission rows are rebuilt
        // because the count changed.
        RefreshSchoolPanel();
        RefreshMissionPanel();
    }
}
