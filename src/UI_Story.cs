/*
 * Shows one step of a branching story as a dialog while the battle is paused, and moves the
 * player's story progress along. OnView either shows a cooldown panel, whose ad button re-enters
 * OnView, or loads the StoryData indexed by the saved stepId and wires the choice buttons. A
 * choice grants the step's coin reward once per "StoryId_stepId" key. OnSelect then shows the
 * outcome and sets the next stepId, and ending choices reset stepId to 1. OnDisview resumes the
 * battle and removes the listeners that OnView added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_Story : UIBase
{
    public Text Title;
    public Text storyText;
    public GameObject MoneyPart;
    [Header("奖励已领取")]
    public GameObject Reward_Get;
    [Header("元宝奖励")]
    public GameObject Reward_Coin;
    public Text CoinNum;

    [Header("A选项")] public Button btnPlayA;
    [Header("B选项")] public Button btnPlayB;

    [Header("剧情完结")] public Button btnEnd;
    [Header("剧情树状图")] public Button btnStruct;
    [Header("地图按钮")] public Button btnMap;

    /// <summary>
    /// Story table, read from the first asset under the Resources path Config/Story on every OnView
    /// and indexed by stepId - 1.
    /// </summary>
    private StoryDictionary StotyDictionary;
    private bool openAdPop = false;
    /// <summary>
    /// True when the current step's reward key is already collected; the choice handlers then skip
    /// the coin effect and the reward and only advance the story.
    /// </summary>
    private bool RevertStory = false;
    void RefreshCoin()
    {
        if (CoinNum != null)
        {
            // Shows the coin total as a whole number; nothing happens when no CoinNum is assigned.
            CoinNum.text = ((int)MonoSinglton<GameManager>.Instance.GetPlayerData().GetCoin()).ToString();
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        // Added once here. OnView and OnDisview never remove it, so it stays across reopenings.
        btnMap.onClick.AddListener(onOpenMap);
    } 


    void onOpenMap()
    {
      var uimap=  MonoSinglton<UIMgr>.Instance.OpenUI<UI_Map>("UI_Map");
        uimap.ShowTitle(true);
    }

    public override void OnView()
    {
        RevertStory = false;
        RefreshCoin();
        // Clearing first matters because OnView runs on every open and also re-enters itself after
        // an ad. Without it, each pass would stack another handler and one click would fire
        // several times.
        btnPlayA.onClick.RemoveAllListeners();
        btnPlayB.onClick.RemoveAllListeners();
        btnEnd.onClick.RemoveAllListeners();
        btnStruct.onClick.RemoveAllListeners();
        StotyDictionary = Resources.LoadAll<StoryDictionary>("Config/Story")[0];
        base.OnView();
        // 暂停游戏
        MonoSinglton<GameManager>.Instance.PauseBattle();
        // Cooldown branch: a remaining rest time beyond 0.5 in either sign shows the ad offer
        // instead of the story and returns early.
        if (Math.Abs(MonoSinglton<GameManager>.Instance.GetStoryShowRestTime()) > 0.5f)
        {
            MoneyPart.SetActive(false);
            openAdPop = true;
            Title.text = "冷却中";
            storyText.text = "剧情功能冷却中, 观看广告可直接观看剧情";
            btnPlayA.gameObject.SetActive(true);
            btnPlayB.gameObject.SetActive(true);
            btnPlayA.GetComponentInChildren<Text>().text = "取消";
            btnPlayB.GetComponentInChildren<Text>().text = "去看广告";
            btnPlayA.onClick.AddListener(() =>
            {
                MonoSinglton<UIMgr>.Instance.CloseUI(Identity, false);
            });
            btnPlayB.onClick.AddListener(() => {
                if (!GDTAD.couldShow())
                    return;
                // When the ad completes, the last show time is set to "0" and OnView runs again to
                // rebuild the panel. An incomplete ad leaves the panel unchanged.
                GDTAD.ADFinishCallBack = (bool adComplete) =>
                {
                    if (!adComplete) return;
                    MonoSinglton<GameManager>.Instance.GetPlayerData().lastStoryShowTime = "0";
                    OnView();
                };
                GDTAD.ShowReward("story");
            });
            return;
        }

        storyText.text = "";
        // 加载剧情数据
        if (MonoSinglton<GameManager>.Instance.GetPlayerData().stepId == 0)
        {
            MonoSinglton<GameManager>.Instance.GetPlayerData().stepId = PlayerPrefs.GetInt("StoryStep", 1);
            PlayerPrefs.DeleteKey("StoryStep");
        }
        int curId = MonoSinglton<GameManager>.Instance.GetPlayerData().stepId;
        // Steps are 1-based: stepId 3 reads StoryDatas[2], and 0 or below falls back to the first
        // entry.
        StoryDictionary.StoryData data = StotyDictionary.StoryDatas[curId > 0 ? curId - 1 : 0];
        if (data == null)
        {
            OnDisview();
            return;
        }

        // Reward key: StoryId 2 and stepId 5 give "2_5". UI_StoryStruct builds the same key to
        // decide which titles and lines to reveal.
        string rewardStr = string.Format("{0}_{1}", StotyDictionary.StoryId, data.stepId);
        MoneyPart.SetActive(true);

        if (!MonoSinglton<GameManager>.Instance.GetPlayerData().collectStoryReward.Contains(rewardStr))
        {
            RevertStory = false;
            Reward_Get.SetActive(false);
            Reward_Coin.GetComponentInChildren<Text>(true).gameObject.SetActive(true);
            Reward_Coin.GetComponentInChildren<Text>(true).text = string.Format("+ {0}", data.rewardNum);
        }
        else
        {
            RevertStory = true;
            Reward_Coin.GetComponentInChildren<Text>(true).gameObject.SetActive(false);
            Reward_Get.SetActive(true);
        }


        Title.text = data.Title;
        storyText.text = data.StoryText;
        // Two-choice mode applies unless both options end the story; only then is the single end
        // button used.
        if (!data.SelA.storyEnd || !data.SelB.storyEnd)
        {
            btnPlayA.gameObject.SetActive(true);
            btnPlayB.gameObject.SetActive(true);
            btnEnd.gameObject.SetActive(false);
            btnPlayA.onClick.AddListener(() => {
                if (!RevertStory)
                {
                    // Both buttons are locked during the coin effect so a second click cannot
                    // claim the reward twice. The callback adds the key before Save so the claim
                    // is stored, then unlocks the buttons.
                    btnPlayA.interactable = false;
                    btnPlayB.interactable = false;
                    MonoSinglton<GameManager>.Instance.ShowCoinAddEffect(Reward_Coin.transform.position, CoinNum.transform, this.transform, () =>
                    {
                        MonoSinglton<GameManager>.Instance.GetPlayerData().collectStoryReward.Add(rewardStr);
                        MonoSinglton<GameManager>.Instance.GainCoin(data.rewardNum, "story");
                        MonoSinglton<GameManager>.Instance.Save();
                        OnSelect(data.SelA);
                        RefreshCoin();
                        btnPlayA.interactable = true;
                        btnPlayB.interactable = true;
                        Tea.onEvent("story_finish", new Dictionary<string, object>() {
                            {"if_get_reward",true},
                        });
                        return; }, false, 10);
                }
                else
                {
                    OnSelect(data.SelA);
                    Tea.onEvent("story_finish", new Dictionary<string, object>() {
                            {"if_get_reward",false},
                        });
                }
            });
            // Same flow as option A, but it follows SelB.
            btnPlayB.onClick.AddListener(() => {
                if (!RevertStory)
                {
                    btnPlayA.interactable = false;
                    btnPlayB.interactable = false;
                    MonoSinglton<GameManager>.Instance.ShowCoinAddEffect(Reward_Coin.transform.position, CoinNum.transform, this.transform, () =>
                    {
                        MonoSinglton<GameManager>.Instance.GetPlayerData().collectStoryReward.Add(rewardStr);
                        MonoSinglton<GameManager>.Instance.GainCoin(data.rewardNum, "story");
                        MonoSinglton<GameManager>.Instance.Save();
                        OnSelect(data.SelB);
                        RefreshCoin();
                        btnPlayA.interactable = true;
                        btnPlayB.interactable = true;
                        Tea.onEvent("story_finish", new Dictionary<string, object>() {
                            {"if_get_reward",true},
                        });
                        return; }, false, 10);
                }
                else
                {
                    OnSelect(data.SelB);
                    Tea.onEvent("story_finish", new Dictionary<string, object>() {
                            {"if_get_reward",false},
                        });
                }
            });
            btnPlayA.GetComponentInChildren<Text>().text = data.SelA.btnText;
            btnPlayB.GetComponentInChildren<Text>().text = data.SelB.btnText;
        }
        else
        {
            btnEnd.GetComponentInChildren<Text>().text = "剧情回溯";
            btnPlayA.gameObject.SetActive(false);
            btnPlayB.gameObject.SetActive(false);
            btnEnd.gameObject.SetActive(true);

            btnEnd.onClick.AddListener(() => {
                if (!RevertStory)
                {
                    btnEnd.interactable = false;
                    // The end path grants the reward, resets progress to step 1 and syncs the show
                    // time before closing the panel.
                    MonoSinglton<GameManager>.Instance.ShowCoinAddEffect(Reward_Coin.transform.position, CoinNum.transform, this.transform, () =>
                    {
                        btnEnd.interactable = true;
                        MonoSinglton<GameManager>.Instance.GetPlayerData().collectStoryReward.Add(rewardStr);
                        MonoSinglton<GameManager>.Instance.GainCoin(data.rewardNum, "story");
                        MonoSinglton<GameManager>.Instance.Save();
                        RefreshCoin();
                        MonoSinglton<GameManager>.Instance.GetPlayerData().stepId = 1;
                        MonoSinglton<GameManager>.Instance.SyncStoryShow();
                        MonoSinglton<UIMgr>.Instance.CloseUI(Identity, false);

                        Tea.onEvent("story_finish", new Dictionary<string, object>() {
                            {"if_get_reward",true},
                        });
                        return; }, false, 10);
                }
                else
                {
                    Tea.onEvent("story_finish", new Dictionary<string, object>() {
                            {"if_get_reward",false},
                        });
                    MonoSinglton<GameManager>.Instance.GetPlayerData().stepId = 1;
                    MonoSinglton<GameManager>.Instance.SyncStoryShow();
                    MonoSinglton<UIMgr>.Instance.CloseUI(Identity, false);
                }
                // Runs on every end-button click, right after the coin effect starts rather than
                // inside its callback.
                MonoSinglton<DailyMissionManager>.Instance.UpdateMissionCounter(DailyMissionType.WaitchStory);
            });
        }

        btnStruct.onClick.AddListener(() => {
            MonoSinglton<UIMgr>.Instance.OpenUI<UI_StoryStruct>("UI_StoryStruct");
        });
    }

    /// <summary>
    /// Replaces the choice buttons with the end button and shows the chosen outcome text. A
    /// non-ending choice stores unLockId as the next stepId at once; an ending choice leaves stepId
    /// alone until the end button sets it to 1. In two-choice mode OnView cleared btnEnd and added
    /// nothing, so this is its only handler.
    /// </summary>
    void OnSelect(StoryDictionary.SelectBody body)
    {
        MoneyPart.SetActive(false);
        if (!body.storyEnd)
            MonoSinglton<GameManager>.Instance.GetPlayerData().stepId = body.unLockId;
        btnEnd.GetComponentInChildren<Text>().text = body.storyEnd ? "回溯" : "了解";
        btnPlayA.gameObject.SetActive(false);
        btnPlayB.gameObject.SetActive(false);
        storyText.text = "";
        btnEnd.gameObject.SetActive(true);
        storyText.text = body.storyResult;
        btnEnd.onClick.AddListener(() => {
            if (body.storyEnd)
            {
                MonoSinglton<GameManager>.Instance.GetPlayerData().stepId = 1;
            }
            MonoSinglton<UIMgr>.Instance.CloseUI(Identity, false);
            MonoSinglton<GameManager>.Instance.SyncStoryShow();
            MonoSinglton<DailyMissionManager>.Instance.UpdateMissionCounter(DailyMissionType.WaitchStory);
        });
    }


    /// <summary>
    /// Resumes the battle paused in OnView and removes the choice listeners. btnStruct's handler
    /// stays until the next OnView clears it.
    /// </summary>
    public override void OnDisview()
    {
        MonoSinglton<GameManager>.Instance.ResumeBattle();
        btnPlayA.gameObject.SetActive(false);
        btnPlayB.gameObject.SetActive(false);
        btnEnd.gameObject.SetActive(false);
        btnPlayA.onClick.RemoveAllListeners();
        btnPlayB.onClick.RemoveAllListeners();
        btnEnd.onClick.RemoveAllListeners();
        MoneyPart.SetActive(false);
        base.OnDisview();
    }
}
