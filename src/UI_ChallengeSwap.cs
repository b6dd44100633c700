/*
 * Panel for the idle ("swap") reward of the challenge mode. RefreshState reads
 * ChallengeSwapManager and puts the panel into one of three states. None shows the duration picker
 * and swap button, Doing shows a disabled button and a countdown, and Done shows the collect
 * button; while the feature is locked, the reward, picker and countdown are hidden. Update polls
 * only while Doing and calls RefreshState once the swap finishes. Collecting opens a popup
 * offering a normal claim or a claim doubled after a rewarded ad. Both claims end the swap, grant
 * the rewards, open UI_SwapResult and send an analytics event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_ChallengeSwap : MonoBehaviour
{
    /// <summary>
    /// Mirrors the manager's swap status so Update knows when to poll; only RefreshState changes
    /// it.
    /// </summary>
    public enum State
    {
        None,
        Doing,
        Done
    }
    public State state = State.None;

    public GameObject LockIcon;

    public RectTransform swapFunc;

    //奖励调整
    public RectTransform RewardRect;
    //时间档调整
    public RectTransform TimeSelRect;
    //按钮挂机
    public RectTransform SwapBtnRect;
    //剩余时间
    public RectTransform RestTimeRect;
    //领取收益
    public RectTransform GetBtnRect;

    public Text swapRestTimeText;

    
    [Header("时间档位选择按钮")]
    public Button[] timeSelBtns;
    public Button GetButton;
    public Button SwapButton;

    public Text IronCount;
    /// <summary>
    /// Index into timeSelBtns of the highlighted duration; it is passed to BeginSwap when a swap
    /// starts.
    /// </summary>
    public int timeSelIndex = 0;
    public void SelTimeSwitch(int index)
    {
        // The old button is reset before the index changes, so only one button stays highlighted.
        // index must be a valid position in timeSelBtns.
        timeSelBtns[timeSelIndex].image.sprite = unselSprite;
        timeSelIndex = index;
        IronCount.text = "x" + Singlton<ChallengeSwapManager>.Instance.GetDropIconCount(timeSelIndex);
        timeSelBtns[timeSelIndex].image.sprite = selSprite;
    }

    public GameObject SwapPop;
    public Button getButton;
    public Button doubleButton;
   
    void Awake()
    {
      
        for(int i = 0; i < timeSelBtns.Length; i++)
        {
            // A per-iteration copy. Without it the lambda would capture the single loop variable,
            // and every button would pass timeSelBtns.Length.
            int index = i;
            timeSelBtns[i].onClick.AddListener(() =>
            {
                SelTimeSwitch(index);
            });
        }
        SwapButton.onClick.AddListener(onSwap);
        GetButton.onClick.AddListener(onFinish);
        getButton.onClick.AddListener(onGet);
        doubleButton.onClick.AddListener(onDoubleGet);
        challengeButton.onClick.AddListener(() =>
        {
            MonoSinglton<UIMgr>.Instance.FindUI<UI_ChallengeManager>("UI_ChallengeManager").BindChallenge();
        });
    }
    public void onSwap()
    {
        Singlton<ChallengeSwapManager>.Instance.BeginSwap(timeSelIndex);
        // RefreshState then sees the swap in progress and switches to Doing.
        RefreshState();
    }
    void onFinish()
    {
        // Only shows the claim choice; the swap is ended by onGet or onDoubleGet.
        SwapPop.gameObject.SetActive(true);
    }
    public Sprite selSprite;
    public Sprite unselSprite;
    public Button challengeButton;
    public Text title;
    public void onGet()
    {
        SwapPop.gameObject.SetActive(false);
        ChallengeSwapManager.SwapResult result = Singlton<ChallengeSwapManager>.Instance.EndSwap();
        MonoSinglton<GameManager>.Instance.GainEquipMat(result.IronCount, "");
        // Blueprints are granted only when the result includes any.
        if (result.printCount > 0)
        {
            Singlton<BlueprintManager>.Instance.GainBlueprint(result.equipmentTpye, result.qualityLevel, result.printCount, false);
        }
        RefreshState();

        // Passing false tells UI_SwapResult to show the counts as they are.
        MonoSinglton<UIMgr>.Instance.OpenUI<UI_SwapResult>("UI_SwapResult").SetSwapResult(result, false);


        // Returns the challenge progress as {map, level} for the event's challage_level field, for
        // example "2-3".
        int[] currentMapIndex = getCurMapIndex();

        string eventcode = "afk_reward_get";
        Dictionary<string, object> properties = new Dictionary<string, object>();
        properties.Add("challage_level", string.Format("{0}-{1}", currentMapIndex[0], currentMapIndex[1]));
        properties.Add("afk_time", result.totalTime);
        properties.Add("if_double_reward", false);
        properties.Add("amount_afk_frozen", result.IronCount);
        properties.Add("afk_page_type", result.equipmentTpye.ToString() + "-" + result.qualityLevel);
        Tea.onEvent(eventcode, properties);

    }
    public void onDoubleGet()
    {
        // With no ad available, the popup stays open and the swap is left unchanged.
        if (!GDTAD.couldShow())
        {
            UI_Tips.ShowTips("暂无广告可播放！");
            return;
        }

        // If the ad is not completed, nothing is granted and the popup stays open.
        GDTAD.ADFinishCallBack = (bool adComplete) =>
        {
            if (adComplete)
            {
                SwapPop.gameObject.SetActive(false);
                ChallengeSwapManager.SwapResult result = Singlton<ChallengeSwapManager>.Instance.EndSwap();
                // Both the iron and the blueprints are doubled here.
                MonoSinglton<GameManager>.Instance.GainEquipMat(result.IronCount * 2, "");
                if (result.printCount > 0)
                {
                    Singlton<BlueprintManager>.Instance.GainBlueprint(result.equipmentTpye, result.qualityLevel, result.printCount * 2, false);
                }
                RefreshState();

                // Passing true makes UI_SwapResult double the displayed counts itself, matching
                // the doubled grant.
                MonoSinglton<UIMgr>.Instance.OpenUI<UI_SwapResult>("UI_SwapResult").SetSwapResult(result, true);


                int[] currentMapIndex = getCurMapIndex();

                string eventcode = "afk_reward_get";
                Dictionary<string, object> properties = new Dictionary<string, object>();
                properties.Add("challage_level", string.Format("{0}-{1}", currentMapIndex[0], currentMapIndex[1]));
                properties.Add("afk_time", result.totalTime);
                properties.Add("if_double_reward", true);
                // The event records the undoubled iron count; if_double_reward marks the doubling.
                properties.Add("amount_afk_frozen", result.IronCount);
                properties.Add("afk_page_type", result.equipmentTpye.ToString() + "-" + result.qualityLevel);
                Tea.onEvent(eventcode, properties);
            }
        };
        GDTAD.ShowReward("challenge_swap_double");
    }
    public Sprite normalSprite;
    public Sprite lockSprite;

    public void RefreshState()
    {
        //刷新标题名字
        UI_ChallengeManager ui = MonoSinglton<UIMgr>.Instance.FindUI<UI_ChallengeManager>("UI_ChallengeManager");
        // The title follows the map currently chosen in UI_ChallengeManager.
        ChallengeData data = MonoSinglton<GameConfigMgr>.Instance.ChallengeDatas[ui.CurMapIndex];
        title.text = data.mapName;
        SwapPop.SetActive(false);
        // SetLock runs first, and the branches below then override the visibility it set for the
        // unlocked case. While locked, no branch runs, so state keeps its previous value.
        SetLock(!Singlton<ChallengeSwapManager>.Instance.isUnlockSwap);
        if (Singlton<ChallengeSwapManager>.Instance.isUnlockSwap)
        {
            if (Singlton<ChallengeSwapManager>.Instance.IsInSwap())
            {
                if (Singlton<ChallengeSwapManager>.Instance.IsSwapDone())
                {
                    state = State.Done;
                    TimeSelRect.gameObject.SetActive(false);
                    SwapBtnRect.gameObject.SetActive(false);
                    SwapButton.interactable = true;
                    SwapButton.GetComponentInChildren<Text>().text = "挂机";
                    RestTimeRect.gameObject.SetActive(false);
                    GetBtnRect.gameObject.SetActive(true);
                    
                    swapRestTimeText.gameObject.SetActive(false);

                    // The picker shows the duration saved with the running swap rather than the
                    // last local choice.
                    SelTimeSwitch(MonoSinglton<GameManager>.Instance.GetAdditionData().challengeSwapDuration);
                }
                else
                {
                    state = State.Doing;
                    TimeSelRect.gameObject.SetActive(false);
                    SwapBtnRect.gameObject.SetActive(true);
                    // The button stays visible but cannot be pressed while the swap runs.
                    SwapButton.interactable = false;
                    SwapButton.GetComponentInChildren<Text>().text = "挂机中";
                    swapRestTimeText.gameObject.SetActive(true);
                    RestTimeRect.gameObject.SetActive(true);
                    GetBtnRect.gameObject.SetActive(false);

                    SelTimeSwitch(MonoSinglton<GameManager>.Instance.GetAdditionData().challengeSwapDuration);
                }
            }
            else
            {
                state = State.None;
                TimeSelRect.gameObject.SetActive(true);
                SwapBtnRect.gameObject.SetActive(true);
                SwapButton.interactable = true;
                RestTimeRect.gameObject.SetActive(false);
                GetBtnRect.gameObject.SetActive(false);

                // Re-applies the local choice so its button is highlighted and its drop count
                // shown.
                SelTimeSwitch(timeSelIndex);
                swapRestTimeText.gameObject.SetActive(false);
            }

        }
    }
    public void SetLock(bool isLock)
    {
        LockIcon.SetActive(isLock);
        RewardRect.gameObject.SetActive(!isLock);
        TimeSelRect.gameObject.SetActive(!isLock);
        swapRestTimeText.gameObject.SetActive(!isLock);
        SwapButton.image.sprite = isLock ? lockSprite : normalSprite;
        // Disabling the Button component stops presses while the image shows the lock sprite.
        SwapButton.enabled = !isLock;

    }

    // Update is called once per frame
    void Update()
    {
        if (Singlton<ChallengeSwapManager>.Instance.isUnlockSwap)
        {
            // Only a running swap is polled. Once it finishes, RefreshState moves state to Done
            // and polling stops.
            if (state == State.Doing)
            {
                if (Singlton<ChallengeSwapManager>.Instance.IsInSwap())
                {
                    if (Singlton<ChallengeSwapManager>.Instance.IsSwapDone())
                    {
                        RefreshState();
                    }
                    else
                    {

                        // A null time string shows as empty text.
                        swapRestTimeText.text = Utils.GetTimeString(Singlton<ChallengeSwapManager>.Instance.GetSwapResteTime()) ?? "";
                    }
                }
            }
        }
    }


    /// <summary>
    /// 获取当前挑战进度地图Index，和关卡Level
    /// </summary>
    /// <returns></returns>
    public int[] getCurMapIndex()
    {
        try
        {
            int curMapIndex = 0;
            int mapLevel = 0;
            // Each entry of at least 6 advances the map by one while a next map exists and
            // maxPassedSceneLevel meets that map's unlockLevel. mapLevel ends as the value of the
            // last entry. For example, results [6, 6, 3] with three maps, all unlocked, give {2,
            // 3}.
            foreach (int res in MonoSinglton<GameManager>.Instance.GetAdditionData().challengeResult)
            {
                if (res >= 6 && curMapIndex < MonoSinglton<GameConfigMgr>.Instance.ChallengeDatas.Count - 1
                    && MonoSinglton<GameManager>.Instance.GetPlayerData().maxPassedSceneLevel >= MonoSinglton<GameConfigMgr>.Instance.ChallengeDatas[curMapIndex + 1].unlockLevel)
                {
                    curMapIndex++;
                }
                mapLevel = res;
            }
            return new int[] { curMapIndex, mapLevel };
        }catch(Exception e)
        {
            // Any exception while reading the data yields {0, 0}.
            return new int[] { 0, 0 };
        }
    }
}
