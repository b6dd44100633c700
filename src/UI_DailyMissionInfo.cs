/*
 * Shows one daily mission row and handles its claim button. SetDailyMission turns
 * DailyMissionData.state into the row's State: 1 becomes CanGet, 2 becomes Got, and any other
 * value becomes Unfinish. UI_DailyMission sorts its rows on that State. A claim plays an activity
 * effect toward the panel's activeIcon. When the effect ends, it claims through
 * DailyMissionManager, reloads this row and refreshes the panel's coin and activity display.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UI_DailyMissionInfo : MonoBehaviour
{
    /// <summary>
    /// The numeric values set the sort order in UI_DailyMission, where higher values come first.
    /// </summary>
    public enum State
    {
        Got = 0,
        Unfinish = 1,
        CanGet = 2
    }
    public Button GetButton;
    public Text ProgressText;
    public Text MissionDesText;
    public DailyMissionType dailyMissionType;
    public bool missionFinished;
    public Sprite canGetSprite;
    public Sprite cantGetSprite;
    public GameObject onGetBg;

    public Text activeRewardCount;
    public Text missionTitle;
    public Image missionIcon;

    public State state;
    // Start is called before the first frame update
    void Start()
    {
        GetButton.onClick.AddListener(onGet);
        
    }

    public void SetDailyMission(DailyMissionData dmd)
    {
        dailyMissionType = dmd.dailyMissionType;
        GameConfig.DailyMissionBaseConfig dailyMissionBaseConfig = MonoSinglton<GameConfigMgr>.Instance.gameConfig.FindDailyMissionBase(dmd.dailyMissionType);
        missionTitle.text = dailyMissionBaseConfig.MissionTitle;
        missionIcon.sprite = dailyMissionBaseConfig.MissionIcon;
        // Produces text such as "description (3/5)": the recorded progress over the required
        // count.
        MissionDesText.text = String.Format("{0} ({1}/{2})"
        ,MonoSinglton<DailyMissionManager>.Instance.GetMissionDes(dailyMissionType),
        dmd.completeCounter, MonoSinglton<DailyMissionManager>.Instance.GetMissionCompleteCount(dailyMissionType));
        missionFinished = dmd.state == 1;
        

        GetButton.GetComponentInChildren<Text>().text = missionFinished ? "领取" : "未完成";
        
        GetButton.image.sprite = missionFinished ? canGetSprite : cantGetSprite;
        onGetBg.SetActive(false);
        GetButton.gameObject.SetActive(true);

        state = missionFinished ? State.CanGet : State.Unfinish;
        
        if (dmd.state == 2)
        {
            state = State.Got;
            // A claimed row hides the button; a reused row later refreshed to another state shows
            // it again above.
            GetButton.gameObject.SetActive(false);
            onGetBg.SetActive(true);
        }
        
        // Activity reward text comes from dailyMissionTable keyed by mission type.
        activeRewardCount.text = "+" + MonoSinglton<GameConfigMgr>.Instance.dailyMissionTable.dailyMissionConfigs[dailyMissionType].activeReward;

        // Re-enables the button that onGet disabled while its effect was playing.
        GetButton.interactable = true;
    }

    void onGet()
    {

        if (missionFinished)
        {
            // Looks up the open panel by name to reach its activeIcon and refresh methods.
            var ui = MonoSinglton<UIMgr>.Instance.FindUI<UI_DailyMission>("UI_DailyMission");
            MonoSinglton<GameManager>.Instance.ShowActiveEffect(GetButton.transform.position,ui.activeIcon.transform,ui.transform,
                () =>
                {
                    MonoSinglton<DailyMissionManager>.Instance.GetDailyMissionReward(dailyMissionType);
                    SetDailyMission(MonoSinglton<DailyMissionManager>.Instance.GetMissionData(dailyMissionType));
                    ui.RefreshCoinNum();
                    ui.RefreshActiveCount();
                }
            );
            // Disabled until the callback's SetDailyMission runs, so repeated taps start no extra
            // effects or claims.
            GetButton.interactable = false;
        }
        else
        {
            Utils.ShowSignPopups("还未完成该任务");
        }
        
    }
    
}
