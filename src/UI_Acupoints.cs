/*
 * Runs the meridian screen: opening it pauses battle, rebuilds the hero model and picks the
 * meridian and point to show next from the player's saved progress, and closing it resumes battle.
 * Two tabs share the screen. On the meditation tab, Update refreshes the buttons and countdown
 * every frame from GameManager state. The point tab spawns a fresh map prefab for the current
 * meridian and shows the cost and bonuses of its current point. Finishing meditation (normally, or
 * doubled or sped up after a rewarded ad) and opening a point both change state through
 * GameManager and then ask UIMgr to open this screen again. curAcupointsData, curAcuUid and
 * curPointIndex are set in OnView and read later by SelectAcuPanel, GainPoint and the analytics
 * events, so OnView has to run before them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

public class UI_Acupoints : UIBase
{
    #region 属性

    /// <summary>
    /// Tab button images; SelectGainPowerPanel and SelectAcuPanel swap these two between the two
    /// tab buttons.
    /// </summary>
    public Sprite selectedSprite;
    public Sprite unselectedSprite;

    /// <summary>
    /// Read by UI_AcupointsInfo.SetPointState through its host reference for points before, at and
    /// after the current index.
    /// </summary>
    public Sprite pointLockedSprite;
    public Sprite pointUnlockedSprite;
    public Sprite curPointSprite;

    public Button BackButton;
    /// <summary>
    /// Uid of the meridian on show; OnView resets it to 1, so a player with no saved meridians sees
    /// the first one.
    /// </summary>
    int curAcuUid = 1;
    public Text AcuNameText;
    public Text AcuEffectText;
    public Text AcupowerText;
    public Button GainPowerButton;
    public Button GainAcuButton;

    public RectTransform Overlay;

    [Header("打坐面板")]
    public RectTransform GainPowerPanel;
    public Button SkipButton;
    public Button GainButton;
    public Button DoubleButton;
    public Button DoGainPowerButton;
    public Text RestTitleText;
    public Text RestTimeText;
    public Text RestCountText;
    public Text GainPowerText;

    [Header("经脉面板")]
    public RectTransform GainAcuPanel;
    public Text pointNameText;
    public Text pointAtkText;
    public Text pointHpText;
    public Text needPowerText;
    public Button gainPointButton;
    public Text unlockText;
    public Color textColor;
    public Color powerColor;
    public Text canGainText;
    public GameObject panelRed;
    public GameObject buttonRed;

    [Header("模型位置")]
    public RectTransform HeroParent;
    public RuntimeAnimatorController AnimatorController;
    #endregion

    #region 周期方法
    /// <summary>
    /// Index into curAcupointsData.acupoints of the point to open next; also sent to analytics as
    /// "uid-index".
    /// </summary>
    int curPointIndex;
    AcupointsData curAcupointsData;
    /// <summary>
    /// Map prefab instance under Overlay; SelectAcuPanel replaces it each time and
    /// SelectGainPowerPanel only hides it.
    /// </summary>
    UI_AcupointsInfo curAcuMap;

    [Header("属性总览")]
    public Button TotalButton;
    public Button CloseTotalButton;
    public RectTransform TotalPanel;
    public Text TotalText;

    private ParticleSystem inAcupoint_effect; // 打通特效
                                                                     
    [Header("打通特效")]
    public GameObject PointEffectObject; // 打通某个穴位的特效

    /// <summary>
    /// Found by child name; Awake runs before Start, so the overview handlers below can already use
    /// it.
    /// </summary>
    private void Awake()
    {
        // 获取打坐组件
        inAcupoint_effect = this.transform.Find("PowerupGlow").GetComponent<ParticleSystem>();
    }

    void Start()
    {
        BackButton.onClick.AddListener(delegate ()
        {
            MonoSinglton<UIMgr>.Instance.CloseUI(Identity);
        });
        DoGainPowerButton.onClick.AddListener(delegate
        {
            // Starts meditation only when none is running, so repeated taps do not restart it.
            if (!MonoSinglton<GameManager>.Instance.GetAdditionData().inGainAcuPower)
            {
                MonoSinglton<GameManager>.Instance.SyncGainAcuPower();
                Tea.onEvent("regulating_set_start", new Dictionary<string, object> { { "point_level", $"{curAcuUid}-{curPointIndex}" } });
            }
        });
        DoubleButton.onClick.AddListener(DoubleGain);
        GainButton.onClick.AddListener(NormalGain);
        gainPointButton.onClick.AddListener(GainPoint);
        SkipButton.onClick.AddListener(Skip);
        TotalButton.onClick.AddListener(delegate 
        {
            TotalPanel.gameObject.SetActive(true);
            TotalPanel.transform.SetAsLastSibling();
            // Totals come from the player status as fractions, e.g. acupoint_atk_addtion 0.35
            // shows as "35%"; one effect line follows for each fully opened meridian.
            string toTalStr = "总攻击力:" + (MonoSinglton<BattleManager>.Instance.playerCtl.Status.acupoint_atk_addtion * 100f).ToString("0")
                + "%\r\n";
            toTalStr += "总血量:" + (MonoSinglton<BattleManager>.Instance.playerCtl.Status.acupoint_hp_addtion * 100f).ToString("0")
                + "%\r\n";
            for (int i = 0; i < MonoSinglton<GameManager>.Instance.GetAdditionData().playerAcupoints.Count; i++)
            {
                var info = MonoSinglton<GameManager>.Instance.GetAdditionData().playerAcupoints[i];
                if (info.isAllAcuUnlock())
                {
                    toTalStr += GetAcuEffectString(MonoSinglton<GameConfigMgr>.Instance.FindAcupointsData(info.uid)) + "\r\n";
                }
            }

            TotalText.text = toTalStr;

            // The glow sits above the overview, so it is hidden while the overview is open and
            // shown again on close when the meditation tab is open.
            if(inAcupoint_effect.gameObject.activeSelf)
                inAcupoint_effect.gameObject.SetActive(false);
        });

        CloseTotalButton.onClick.AddListener(delegate 
        {
            TotalPanel.gameObject.SetActive(false);
            inAcupoint_effect.gameObject.SetActive(GainPowerPanel.gameObject.activeSelf);
        });
    }

    public override void OnView()
    {
        base.OnView();
        MonoSinglton<GameManager>.Instance.PauseBattle();

        SetUpHero();

        curAcuUid = 1;
        // Sorting by uid makes the last entry the highest meridian the player has started.
        MonoSinglton<GameManager>.Instance.GetAdditionData().playerAcupoints.Sort(delegate (PlayerAcupoint a, PlayerAcupoint b)
        {
            return a.uid < b.uid ? -1 : 1;
        });
        // Example: if the last entry is uid 3 and fully opened, uid 4 point 0 is shown when config
        // has uid 4, else uid 3 stays at its unlockIndex; if not fully opened with unlockIndex 2,
        // point 3 is next. With no entries curPointIndex keeps its earlier value.
        if (MonoSinglton<GameManager>.Instance.GetAdditionData().playerAcupoints.Count > 0)
        {
            var lastAcu = MonoSinglton<GameManager>.Instance.GetAdditionData().playerAcupoints[MonoSinglton<GameManager>.Instance.GetAdditionData().playerAcupoints.Count - 1];
            if (lastAcu.isAllAcuUnlock())
            {
                if (MonoSinglton<GameConfigMgr>.Instance.FindAcupointsData(lastAcu.uid + 1) != null)
                {
                    curAcuUid = lastAcu.uid + 1;
                    curPointIndex = 0;
                }
                else
                {
                    curAcuUid = lastAcu.uid;
                    curPointIndex = lastAcu.unlockIndex;
                }
            }
            else
            {
                curAcuUid = lastAcu.uid;
                curPointIndex = lastAcu.unlockIndex + 1;
            }
        }

        curAcupointsData = MonoSinglton<GameConfigMgr>.Instance.FindAcupointsData(curAcuUid);

        AcuNameText.text = curAcupointsData.totalName;
        AcuEffectText.text = "整条脉全打通可获得效果：" + GetAcuEffectString(curAcupointsData);

        AcupowerText.text = MonoSinglton<GameManager>.Instance.GetAdditionData().acuPower.ToString("0");

        SelectGainPowerPanel();
        // Removed before adding, since OnView runs on every view, so one tap runs each handler once.
        GainPowerButton.onClick.RemoveListener(SelectGainPowerPanel);
        GainPowerButton.onClick.AddListener(SelectGainPowerPanel);
        GainAcuButton.onClick.RemoveListener(SelectAcuPanel);
        GainAcuButton.onClick.AddListener(SelectAcuPanel);

        // Start shows only when idle; the two collect buttons show only while meditating with zero
        // time left. Update applies the same rules each frame.
        DoGainPowerButton.gameObject.SetActive(!MonoSinglton<GameManager>.Instance.GetAdditionData().inGainAcuPower);
        DoubleButton.gameObject.SetActive(MonoSinglton<GameManager>.Instance.GetAdditionData().inGainAcuPower && MonoSinglton<GameManager>.Instance.GetGainAcuRestTime() == 0);
        GainButton.gameObject.SetActive(MonoSinglton<GameManager>.Instance.GetAdditionData().inGainAcuPower && MonoSinglton<GameManager>.Instance.GetGainAcuRestTime() == 0);

        TotalPanel.gameObject.SetActive(false);
        PointEffectObject.SetActive(false);

        // Opening stays locked until maxPassedSceneLevel reaches unlockSceneLevel; the shown
        // number is unlockSceneLevel minus one, e.g. 10 shows 9.
        if (MonoSinglton<GameManager>.Instance.GetPlayerData().maxPassedSceneLevel < MonoSinglton<GameConfigMgr>.Instance.FindAcupointsData(curAcuUid).unlockSceneLevel)
        {
            unlockText.text = string.Format("通过{0}关解锁经脉", MonoSinglton<GameConfigMgr>.Instance.FindAcupointsData(curAcuUid).unlockSceneLevel - 1);
            unlockText.gameObject.SetActive(true);
            gainPointButton.interactable = false;
        }
        else
        {
            unlockText.gameObject.SetActive(false);
            gainPointButton.interactable = true;
        }

        // Runs after the level check so its text and the disabled button win when every meridian
        // is open.
        if (MonoSinglton<GameManager>.Instance.AllAcupointsUnlock())
        {
            unlockText.text = "已打通所有经脉";
            unlockText.gameObject.SetActive(true);
            gainPointButton.interactable = false;
        }

        // A negative index is clamped to 0; panelRed shows only when current power covers this
        // point's cost.
        var acupoint = curAcupointsData.acupoints[curPointIndex < 0 ? 0 : curPointIndex];
        if (MonoSinglton<GameManager>.Instance.GetAdditionData().acuPower < acupoint.needMat)
        {
            panelRed.SetActive(false);
        }
        else
        {
           panelRed.SetActive(true);
        }
    }

    /// <summary>
    /// Removes every child whose name lacks "Light" and then spawns the current skin's model.
    /// Destroy is deferred to the end of the frame, so the child indices stay valid during the
    /// loop.
    /// </summary>
    void SetUpHero()
    {
        for (int i = 0; i < HeroParent.childCount; i++)
        {
            if (!HeroParent.GetChild(i).name.Contains("Light"))
                Destroy(HeroParent.GetChild(i).gameObject);
        }

        var model = Instantiate(MonoSinglton<GameConfigMgr>.Instance.gameConfig.HeroSkinData.HeroInfos[MonoSinglton<GameManager>.Instance.GetAdditionData().curHeroSkinIndex].HeroObject, HeroParent);
        foreach (Transform t in model.GetComponentsInChildren<Transform>())
        {
            // Layer 5 is Unity's built-in UI layer, applied to the model and all its children.
            t.gameObject.layer = 5;
        }
        var animator = model.GetComponent<Animator>();
        animator.runtimeAnimatorController = AnimatorController;
    }

    /// <summary>
    /// Pairs with the PauseBattle call in OnView.
    /// </summary>
    public override void OnDisview()
    {
        base.OnDisview();
        MonoSinglton<GameManager>.Instance.ResumeBattle();
    }

    #endregion

    #region 主要方法
    public void SelectGainPowerPanel()
    {
        // The glow object is enabled whenever this tab opens but only plays while meditation is
        // running.
        inAcupoint_effect.gameObject.SetActive(true);
        if (MonoSinglton<GameManager>.Instance.GetAdditionData().inGainAcuPower && !inAcupoint_effect.isPlaying)
        {
            inAcupoint_effect.Play();
        }
        GainPowerButton.image.sprite = selectedSprite;
        GainAcuButton.image.sprite = unselectedSprite;
        AcuNameText.gameObject.SetActive(false);
        GainPowerPanel.gameObject.SetActive(true);
        GainAcuPanel.gameObject.SetActive(false);
        if (curAcuMap != null)
        {
            curAcuMap.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The old map is destroyed at once before a new one is spawned, so only one map sits under
    /// Overlay. The new map then gets its names and point states, and the open effect is moved onto
    /// the current point.
    /// </summary>
    public void SelectAcuPanel()
    {
        inAcupoint_effect.gameObject.SetActive(false);
        GainPowerButton.image.sprite = unselectedSprite;
        GainAcuButton.image.sprite = selectedSprite;
        AcuNameText.gameObject.SetActive(true);
        GainAcuPanel.gameObject.SetActive(true);
        GainPowerPanel.gameObject.SetActive(false);
        if (curAcuMap != null)
        {
            DestroyImmediate(curAcuMap.gameObject);
        }
        curAcuMap = Instantiate(curAcupointsData.acupointUI, Overlay).GetComponent<UI_AcupointsInfo>();
        curAcuMap.gameObject.SetActive(true);
        curAcuMap.InitPointsInfo(curAcupointsData, this);
        curAcuMap.SetPointState(curPointIndex);
        PointEffectObject.transform.position = curAcuMap.pointsImage[curPointIndex].transform.position;

        // Builds "#rrggbb" for the rich-text color tag, e.g. r=1, g=0.5, b=0 gives "#ff7f00".
        string textColorHex = "#" + ((int)(this.textColor.r * 255f)).ToString("x2") + ((int)(this.textColor.g * 255f)).ToString("x2") + ((int)(this.textColor.b * 255f)).ToString("x2");

        var acupoint = curAcupointsData.acupoints[curPointIndex < 0 ? 0 : curPointIndex];
        pointNameText.text = acupoint.acupName;
        // Shows the current total bonus, then this point's addition, e.g. atkAddtion 0.5 gives
        // "+50%".
        pointAtkText.text = string.Format("{0}%   <color={1}>+{2}</color>", (MonoSinglton<BattleManager>.Instance.playerCtl.Status.acupoint_atk_addtion * 100f).ToString("0"), textColorHex, acupoint.atkAddtion * 100f + "%");
        pointHpText.text = string.Format("{0}%   <color={1}>+{2}</color>", (MonoSinglton<BattleManager>.Instance.playerCtl.Status.acupoint_hp_addtion * 100f).ToString("0"), textColorHex, acupoint.hpAddtion * 100f + "%");
        needPowerText.text = MonoSinglton<GameManager>.Instance.GetAdditionData().acuPower.ToString("0") + "/" + acupoint.needMat.ToString();
        // The button's red dot shows only when the point is affordable.
        if (MonoSinglton<GameManager>.Instance.GetAdditionData().acuPower < acupoint.needMat)
        {
            canGainText.text = "真气不足";
            canGainText.gameObject.SetActive(true);
            buttonRed.SetActive(false);
        }
        else
        {
            canGainText.gameObject.SetActive(false);
            buttonRed.SetActive(true);
        }
    }

    /// <summary>
    /// Works only while the meditation tab is visible; remaining count is the daily maximum minus
    /// uses, shown as at least 0, and starting is disabled when none remain.
    /// </summary>
    private void Update()
    {
        if (GainPowerPanel.gameObject.activeSelf)
        {
            // 当前已打坐次数
            var gainAcuCounter = MonoSinglton<GameManager>.Instance.GetAdditionData().gainAcuPowerCount;

            // 每日最大打坐次数
            var dayGainAcuCount = MonoSinglton<GameConfigMgr>.Instance.gameConfig.GetDayGainAcuCount();
            var gainTimesRest = dayGainAcuCount - gainAcuCounter;
            RestCountText.text = gainTimesRest > 0 ? gainTimesRest.ToString() : "0";

            var gainAcuPowerMulti = MonoSinglton<GameConfigMgr>.Instance.gameConfig.GetGainAcuPowerMulti();
            // Previewed gain is multiplier × per-second rate × session duration, rounded, e.g. 1.5
            // × 2 × 60 = 180.
            var oncePower = MonoSinglton<GameConfigMgr>.Instance.gameConfig.GetAcuPowerPerSecond() * MonoSinglton<GameConfigMgr>.Instance.gameConfig.GainAcuOnceDuration;
            var powerCount = gainAcuPowerMulti * oncePower;
            GainPowerText.text = Math.Round(powerCount).ToString();

            DoGainPowerButton.gameObject.SetActive(!MonoSinglton<GameManager>.Instance.GetAdditionData().inGainAcuPower);
            DoGainPowerButton.interactable = gainTimesRest > 0;


            DoubleButton.gameObject.SetActive(MonoSinglton<GameManager>.Instance.GetAdditionData().inGainAcuPower && MonoSinglton<GameManager>.Instance.GetGainAcuRestTime() == 0);
            GainButton.gameObject.SetActive(MonoSinglton<GameManager>.Instance.GetAdditionData().inGainAcuPower && MonoSinglton<GameManager>.Instance.GetGainAcuRestTime() == 0);
            // The skip group shows only while meditation runs with time still remaining.
            SkipButton.transform.parent.gameObject.SetActive(MonoSinglton<GameManager>.Instance.GetAdditionData().inGainAcuPower && MonoSinglton<GameManager>.Instance.GetGainAcuRestTime() > 0);
            if (MonoSinglton<GameManager>.Instance.GetAdditionData().inGainAcuPower)
            {
                if (!inAcupoint_effect.isPlaying)
                {
                    inAcupoint_effect.Play();
                }
                RestTitleText.text = "剩余时间:";
                RestTimeText.text = Utils.GetTimeString(MonoSinglton<GameManager>.Instance.GetGainAcuRestTime());
            }
            else
            {
                RestTitleText.text = "打坐时间:";
                RestTimeText.text = Utils.GetTimeString(MonoSinglton<GameConfigMgr>.Instance.gameConfig.GetGainAcuOnceDuration());
            }
        }
    }

    /// <summary>
    /// Ends meditation without doubling before reopening the screen, so the reopened view reads the
    /// updated power, then counts the daily mission, plays the finish effect and logs analytics.
    /// </summary>
    public void NormalGain()
    {
        MonoSinglton<AudioManager>.Instance.ClcickButton();
        MonoSinglton<GameManager>.Instance.EndGainAcupower(false);
        MonoSinglton<UIMgr>.Instance.OpenUI<UI_Acupoints>(Identity);

        MonoSinglton<DailyMissionManager>.Instance.UpdateMissionCounter(DailyMissionType.GainAcupower); // 完成每日任务

        PlayFinishAcupointEffect();
        Tea.onEvent("regulating_set_finish", new Dictionary<string, object> { { "gaintype", "normal" }, { "point_level", $"{curAcuUid}-{curPointIndex}" } });
    }

    /// <summary>
    /// The reward is granted only inside the ad callback, and only for a completed ad; the callback
    /// is set before ShowReward so it is in place when the ad ends.
    /// </summary>
    void DoubleGain()
    {
        MonoSinglton<AudioManager>.Instance.ClcickButton();

        if (!GDTAD.couldShow())
        {
            UI_Tips.ShowTips("");
            return;
        }
        GDTAD.ADFinishCallBack = delegate (bool adComplete)
        {
            if (!adComplete) return;

            MonoSinglton<GameManager>.Instance.EndGainAcupower(true);
            MonoSinglton<UIMgr>.Instance.OpenUI<UI_Acupoints>(Identity);

            MonoSinglton<DailyMissionManager>.Instance.UpdateMissionCounter(DailyMissionType.GainAcupower); // 完成每日任务

            PlayFinishAcupointEffect();

            Tea.onEvent("regulating_set_finish", new Dictionary<string, object> { { "gaintype", "double" }, { "point_level", $"{curAcuUid}-{curPointIndex}" } });
        };

        GDTAD.ShowReward("acupoint_gainAcu");
    }

    /// <summary>
    /// Repeats OnView's level gate because this handler can be invoked apart from the button's
    /// state.
    /// </summary>
    public void GainPoint()
    {
        if (MonoSinglton<GameManager>.Instance.GetPlayerData().maxPassedSceneLevel < MonoSinglton<GameConfigMgr>.Instance.FindAcupointsData(curAcuUid).unlockSceneLevel)
        {
            Utils.ShowSignPopups("还未解锁经脉");
            return;
        }

        // On success the button is disabled and the effect shown; after 0.5 s the screen reopens
        // and switches to the point tab so the map shows the new progress.
        if (MonoSinglton<GameManager>.Instance.GainAcupoint(curAcuUid, curPointIndex))
        {
            MonoSinglton<DailyMissionManager>.Instance.UpdateMissionCounter(DailyMissionType.GainAcupoint); // 完成每日任务

            gainPointButton.interactable = false;
            PointEffectObject.SetActive(true);
            MonoSinglton<TimerManager>.Instance.ApplyTimer(0.5f, () => 
            {
                MonoSinglton<UIMgr>.Instance.OpenUI<UI_Acupoints>(Identity);
                SelectAcuPanel();
            }, true);
        }
        else
        {
            Utils.ShowSignPopups("真气不足，无法打通经脉");
        }
    }

    /// <summary>
    /// Maps a meridian's effect type to display text, and any other type returns an empty string.
    /// Multiplier params are parsed with the invariant culture, so "1.5" reads the same on every
    /// device locale; an unparsable param makes float.Parse throw.
    /// </summary>
    public string GetAcuEffectString(AcupointsData data)
    {
        switch (data.effectData.effectType)
        {
            case AcupointsData.EffectType.AutoDuration:
                return "自动合成持续时间翻倍";
            case AcupointsData.EffectType.D_AtkDuration:
                return "双倍攻击持续时间翻倍";
            case AcupointsData.EffectType.D_AtkMulti:
                return string.Format("双倍攻击效果加强为{0}倍", float.Parse(data.effectData.effectParams[0], CultureInfo.InvariantCulture));
            case AcupointsData.EffectType.D_BonusDuration:
                return "双倍收益持续时间翻倍";
            case AcupointsData.EffectType.D_BonusMulti:
                return string.Format("双倍收益效果加强为{0}倍", float.Parse(data.effectData.effectParams[0], CultureInfo.InvariantCulture));
            case AcupointsData.EffectType.GainAcuEnhance:
                return "打坐效果加强";
            case AcupointsData.EffectType.TreasureAddition:
                return "关卡箱子广告多获得一枚武功碎片";
        }
        return "";
    }

    /// <summary>
    /// Same ad pattern as DoubleGain; only a completed ad shortens meditation and refreshes the
    /// screen.
    /// </summary>
    public void Skip()
    {
        if (!GDTAD.couldShow())
        {
            UI_Tips.ShowTips("");
            return;
        }
        GDTAD.ADFinishCallBack = delegate (bool adComplete)
        {
            if (!adComplete) return;
            MonoSinglton<GameManager>.Instance.FasterGainAcuPower();
            MonoSinglton<UIMgr>.Instance.OpenUI<UI_Acupoints>(Identity);
        };
        GDTAD.ShowReward("acupoint_faster");
    }

    /// <summary>
    /// Stops the meditation glow and plays the activation burst. It then spawns five orbs under
    /// Overlay at local (0, 185, -100) with scale 100. Each orb gets a random tilt of 45 to 134 or
    /// -135 to -46 degrees, since the integer Random.Range excludes its maximum.
    /// </summary>
    void PlayFinishAcupointEffect()
    {
        this.transform.Find("PowerupGlow").GetComponent<ParticleSystem>().Stop();
        this.transform.Find("PowerupActivateBlue").GetComponent<ParticleSystem>().Play();

        // 爆炸小球特效
        int count = 5;
        for (int i = 0; i < count; ++i)
        {
            GameObject small_ball = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Effect/PowerOrbSmallBlue"));
            small_ball.transform.SetParent(this.transform.Find("Overlay").transform);
            small_ball.transform.localScale = new Vector3(100, 100, 100);
            small_ball.transform.localPosition = new Vector3(0, 185, -100);
            small_ball.transform.rotation = Quaternion.Euler(new Vector3(0, 0, (UnityEngine.Random.Range(0, 2) == 1 ? UnityEngine.Random.Range(45, 135) : UnityEngine.Random.Range(-135, -45))));
        }
    }

    #endregion
}
