/*
 * Runs the daily panel, which has the mission rows, activity rewards, currency counts, sound
 * switches and the entry to the blocking challenge. Awake builds one row per configured daily
 * mission and wires every button once. Each OnView pauses the battle and reloads the rows and
 * counters from the save data that GameManager holds. An activity reward or mission claim first
 * plays a fly-in effect, and only its callback records the claim and refreshes the display. Rows
 * are re-sorted on every view so their order in the layout group follows their claim state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_DailyMission : UIBase
{
    public Button backButton;
    public GameObject missionItemTemp;
    public VerticalLayoutGroup group;
    public Text ironNumText;
    public Text coinNumText;
    public Button SoundSwitch;
    public Button BgmSwitch;
    public Sprite SwitchOn;
    public Sprite SwitchOff;
    public Button blcokingButton;
    public GameObject passHint;
    public Image activeFill;
    [Header("活跃度奖励")]
    public Button[] activeRewards;
    public RectTransform activeIcon;
    

    public List<UI_DailyMissionInfo> ui_DailyMissionInfoList = new List<UI_DailyMissionInfo>();

    void Awake()
    {
        // Canvas width relative to a 750 reference width: a 1500-wide canvas gives 2, so rows end
        // up 1.9 times the template in x and y.
        var scale = MonoSinglton<UIMgr>.Instance.canvasWidth / 750f;
        backButton.onClick.AddListener(onBack);

        //任务
        for (int i = 0; i < MonoSinglton<GameConfigMgr>.Instance.gameConfig.dailyMissionBaseConfigs.Count; i++)
        {
            // Rows are created in config order and attached to the layout group;
            // RefreshMissionItem later reorders them.
            UI_DailyMissionInfo missionInfo = GameObject.Instantiate(missionItemTemp, group.transform).
                GetComponent<UI_DailyMissionInfo>();
            ui_DailyMissionInfoList.Add(missionInfo);
            missionInfo.GetComponent<RectTransform>().localScale = new Vector3(0.95f * scale,0.95f * scale,0.9f * scale);
            missionInfo.SetDailyMission(MonoSinglton<DailyMissionManager>.Instance.GetMissionData(MonoSinglton<GameConfigMgr>.Instance.gameConfig.dailyMissionBaseConfigs[i].dailyMissionType));
        }
        //设置
        BgmSwitch.onClick.AddListener(ChangeBgm);
        SoundSwitch.onClick.AddListener(ChangeSound);
        //每日格挡
        blcokingButton.onClick.AddListener(EnterBlock);
        //活跃度奖励
        for (int i = 0; i < activeRewards.Length; i++)
        {
            // Copies the loop variable so each listener keeps its own index; capturing i would see
            // activeRewards.Length once the loop ends.
            var index = i;
            activeRewards[i].onClick.AddListener(() =>
            {
                // A reward whose index is already in dailyActiveReward is ignored with no message.
                if (MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1().dailyActiveReward.Contains(index))
                {
                    return;
                }
                // Reward index n needs 20*(n+1) activity: index 0 needs 20 and index 4 needs 100,
                // which matches the fill bar's scale of 100.
                if (MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1().dailyActiveCount >= 20 * (index + 1))
                {
                    // The reward type comes from activeRewardTable at the same index; any type
                    // other than Coin takes the forging-material path.
                    if (MonoSinglton<GameConfigMgr>.Instance.activeRewardTable.activeRewards[index].rewardType == ActiveRewardTable.ReawrdType.Coin)
                    {
                        MonoSinglton<GameManager>.Instance.ShowCoinAddEffect
                            (activeRewards[index].transform.position
                            , coinNumText.transform.parent, this.transform,
                            () =>
                            {
                                // The claim is recorded only when the effect finishes, so closing
                                // mid-flight depends on the effect still calling back.
                                MonoSinglton<DailyMissionManager>.Instance.GainActiveReward(index);
                                RefreshActiveRewards();
                                RefreshCoinNum();
                            }, false);
                    }
                    else
                    {
                        MonoSinglton<GameManager>.Instance.ShowSteelAddEffect
                            (activeRewards[index].transform.position
                            , ironNumText.transform.parent, this.transform,
                            () =>
                            {
                                MonoSinglton<DailyMissionManager>.Instance.GainActiveReward(index);
                                RefreshActiveRewards();
                                // Forging material is re-read from GetAdditionData, the same
                                // source OnView uses.
                                ironNumText.text = MonoSinglton<GameManager>.Instance.GetAdditionData().equipMat.ToString();
                            });
                    }
                    // Disabled at once, so taps during the fly-in start no other effect; the
                    // callback's refresh sets it again.
                    activeRewards[index].interactable = false;
                }

                else
                {
                    Utils.ShowSignPopups2("活跃度不够");
                }


            });
        }
        
    }

    private void onBack()
    {
        MonoSinglton<UIMgr>.Instance.CloseUI(Identity, false);

    }

    public override void OnView()
    {
        base.OnView();
        // Battle is paused every time the panel is shown.
        MonoSinglton<GameManager>.Instance.PauseBattle();
        //任务
        RefreshMissionItem();
        //金币
        RefreshCoinNum();
        //锻币
        ironNumText.text = MonoSinglton<GameManager>.Instance.GetAdditionData().equipMat.ToString();
        //开关
        RefreshSwitchState();
        //活跃度
        RefreshActiveCount();
        //每日格挡
        blcokingButton.interactable = !MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1().passBlockingLevel;
        // The pass hint is visible exactly when the blocking button is disabled, both driven by
        // passBlockingLevel.
        passHint.gameObject.SetActive(MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1().passBlockingLevel);

    }

    public override void OnDisview()
    {
        base.OnDisview();

    }

    void RefreshMissionItem()
    {
        foreach (UI_DailyMissionInfo missionInfo in ui_DailyMissionInfoList)
        {
            // Re-reads each row's data by its stored mission type, so the rows stay bound to their
            // missions after reordering.
            missionInfo.SetDailyMission(MonoSinglton<DailyMissionManager>.Instance.GetMissionData(missionInfo.dailyMissionType));
        }
        // Sorts by state in descending order: CanGet (2) first, then Unfinish (1), then Got (0).
        // List.Sort is unstable, so rows with equal state may swap between refreshes.
        ui_DailyMissionInfoList.Sort((a, b) =>
            {
                if (a.state != b.state)
                {
                    return (a.state < b.state) ? 1 : -1;
                }

                return 0;
            }
        );
        
        for (int i = 0; i < ui_DailyMissionInfoList.Count; i++)
        {
            // Sibling order is what the VerticalLayoutGroup lays out, so this makes the sorted
            // list order visible.
            ui_DailyMissionInfoList[i].transform.SetSiblingIndex(i);
        }
        
        Debug.Log("RefreshMissionItem");
    }

    public void RefreshActiveCount()
    {
        // Activity of 40 fills 0.4 of the bar; Image.fillAmount clamps anything above 100 to full.
        activeFill.fillAmount = MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1().dailyActiveCount / 100f;
        RefreshActiveRewards();
    }

    private void RefreshActiveRewards()
    {
        // Only claimed status drives interactable; the activity threshold is checked in the click
        // handler instead.
        for (int i = 0; i < activeRewards.Length; i++)
        {
            //奖励领过了
            if (MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1().dailyActiveReward.Contains(i))
            {
                activeRewards[i].interactable = false;
            }
            else
            {
                activeRewards[i].interactable = true;
            }
        }
    }

    public void RefreshCoinNum()
    {
        coinNumText.text = Utils.GetNumberString(MonoSinglton<GameManager>.Instance.GetPlayerData().GetCoin());
    }

    void RefreshSwitchState()
    {
        SoundSwitch.image.sprite = MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1().SoundMute ? SwitchOff : SwitchOn;
        BgmSwitch.image.sprite = MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1().BgmMute ? SwitchOff : SwitchOn;
    }

    
    void ChangeSound()
    {
        // Flips the flag in the shared save data and persists the whole part before applying it to
        // SoundMgr, then updates the switch sprite.
        MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1().SoundMute = !MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1().SoundMute;
        Singlton<SaveDataMgr>.Instance.SavePlayerData(MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1());
        MonoSinglton<SoundMgr>.Instance.SetSountMute(MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1().SoundMute);
        RefreshSwitchState();
    }

    void ChangeBgm()
    {
        MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1().BgmMute = !MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1().BgmMute;
        Singlton<SaveDataMgr>.Instance.SavePlayerData(MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1());
        MonoSinglton<SoundMgr>.Instance.SetBgmMute(MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1().BgmMute);
        RefreshSwitchState();
    }

    void EnterBlock()
    {

        // The comparison is strict, so with an unlock level of 10 a player whose best is 10 stays
        // locked and 11 unlocks.
        if (MonoSinglton<GameManager>.Instance.GetPlayerData().maxPassedSceneLevel <=
            MonoSinglton<GameConfigMgr>.Instance.gameConfig.BlockingModeUnlockLevel)
        {
            Utils.ShowSignPopups2("通过" + MonoSinglton<GameConfigMgr>.Instance.gameConfig.BlockingModeUnlockLevel + "关解锁格挡挑战");
            return;
        }

        if (MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1().passBlockingLevel)
        {
            Utils.ShowSignPopups2("今日已通关格挡挑战");
            return;
        }


        // This panel is closed before UI_BlockingMode is opened.
        MonoSinglton<UIMgr>.Instance.CloseUI(Identity, false);
        MonoSinglton<UIMgr>.Instance.OpenUI<UI_BlockingMode>("UI_BlockingMode");
    }
}
