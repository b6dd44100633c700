using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel for sending free disciples on a mission. SchoolManager fills it and forwards each tap on a
/// free disciple; a tap picks the disciple into the first empty place, or puts a picked one back.
/// Dispatch needs every place filled and enough power.
/// </summary>
public class UI_ChooseDisciple : MonoBehaviour
{
    public int missionIndex;
    public int missionListIndex;
    /// <summary>
    /// One entry per place of the mission, the disciple index or -1 when empty.
    /// </summary>
    public List<int> missionDiscipleIndex = new List<int>();

    public Button dispatchButton;
    public Button closeButton;
    [Header("空位头像")]
    public Sprite emptyHeadIcon;

    private void Start()
    {
        dispatchButton.onClick.AddListener(OnDispatch);
        closeButton.onClick.AddListener(() =>
        {
            Destroy(gameObject);
        });
    }

    public void RefreshChooseDisciplePanel(int missionListIndex, int missionIndex, int discipleIndex, GameObject freeDiscipleItem)
    {
        SchoolData data = MonoSinglton<SchoolManager>.Instance.data;
        int missionPerson = data.mission[missionIndex].missionPerson;
        if (this.missionListIndex != missionListIndex || this.missionIndex != missionIndex || missionDiscipleIndex.Count != missionPerson)
        {
            this.missionListIndex = missionListIndex;
            this.missionIndex = missionIndex;
            missionDiscipleIndex.Clear();
            for (int i = 0; i < missionPerson; i++)
            {
                missionDiscipleIndex.Add(-1);
            }
        }

        int place = missionDiscipleIndex.IndexOf(discipleIndex);
        if (place >= 0)
        {
            missionDiscipleIndex[place] = -1;
            freeDiscipleItem.GetComponent<Image>().color = Color.white;
        }
        else
        {
            place = missionDiscipleIndex.IndexOf(-1);
            if (place < 0)
                return;
            missionDiscipleIndex[place] = discipleIndex;
            freeDiscipleItem.GetComponent<Image>().color = new Color(0.6f, 0.6f, 0.6f, 1f);
        }

        RefreshMissionInfo();
    }

    /// <summary>
    /// Shows the picked disciples in the mission's head icons and their power against the need.
    /// </summary>
    void RefreshMissionInfo()
    {
        SchoolData data = MonoSinglton<SchoolManager>.Instance.data;
        Transform missionItem = transform.Find("UI_MissionItem");
        Transform headIconGroup = missionItem.Find("MissionPerson");
        for (int i = 0; i < missionDiscipleIndex.Count && i < headIconGroup.childCount; i++)
        {
            Transform headIcon = headIconGroup.GetChild(i);
            int discipleIndex = missionDiscipleIndex[i];
            headIcon.GetComponent<Image>().sprite = discipleIndex == -1 ? emptyHeadIcon : data.disciple[discipleIndex].headicon;
            headIcon.GetComponentInChildren<Text>().text = discipleIndex == -1 ? "" : data.disciple[discipleIndex].name;
        }
        missionItem.Find("NeedFighting_txt").GetComponent<Text>().text = string.Format("{0}/{1}", GetChosenFighting(), data.mission[missionIndex].needFighting);
    }

    int GetChosenFighting()
    {
        SchoolData data = MonoSinglton<SchoolManager>.Instance.data;
        SchoolSavaData saveData = MonoSinglton<GameManager>.Instance.GetAdditionData().schoolData;
        int fighting = 0;
        foreach (int discipleIndex in missionDiscipleIndex)
        {
            if (discipleIndex == -1)
                continue;
            // Same power formula as the disciple rows.
            fighting += data.disciple[discipleIndex].initFighting + saveData.discipleSavaData[discipleIndex].level * data.disciple[discipleIndex].addFighting;
        }
        return fighting;
    }

    /// <summary>
    /// Sends the picked disciples: they go on the mission, the mission starts its countdown, and
    /// the panel closes.
    /// </summary>
    void OnDispatch()
    {
        SchoolData data = MonoSinglton<SchoolManager>.Instance.data;
        SchoolSavaData saveData = MonoSinglton<GameManager>.Instance.GetAdditionData().schoolData;

        if (missionDiscipleIndex.Count == 0 || missionDiscipleIndex.Contains(-1))
        {
            Utils.ShowSignPopups("人数不足");
            return;
        }
        if (GetChosenFighting() < data.mission[missionIndex].needFighting)
        {
            Utils.ShowSignPopups("战力不足");
            return;
        }

        MissionSavaData mission = saveData.eachMissionInfo[missionListIndex];
        mission.discipleIndexList = new List<int>(missionDiscipleIndex);
        mission.isTask = true;
        mission.missionState = (int)MissionState.Mission_Doing;
        mission.watchAdCount = 0;
        mission.missionBeginTime = UnbiasedTime.Instance.Now().ToBinary().ToString();
        foreach (int discipleIndex in missionDiscipleIndex)
        {
            saveData.discipleSavaData[discipleIndex].state = (int)DiscipleState.Disciple_Mission;
        }
        MonoSinglton<GameManager>.Instance.Save();

        MonoSinglton<DailyMissionManager>.Instance.UpdateMissionCounter(DailyMissionType.SendSchoolStd);

        Destroy(gameObject);
        MonoSinglton<SchoolManager>.Instance.RefreshMissionPanel();
        MonoSinglton<SchoolManager>.Instance.RefreshDisciplePanel();
    }
}
