/*
 * Runs the main battle screen. Start builds the storage and equipment skill panels, hooks up the
 * screen's buttons and callbacks, and starts the battle. From then on Update polls GameManager,
 * BattleManager and the config every frame to refresh texts, red dots, locks, health bars, timers
 * and guides. Start must run before Update, because Update ticks ui_Equipement and ui_Shortage,
 * which Start creates. Other code pushes feedback in through the public Show* methods. Fields
 * carry state between frames: health bar targets, the hint pulse flag, the block cooldown and the
 * new-skill-up counter. Many per-frame checks act only while UIMgr.TopUI is this screen, so a
 * popup opened over it pauses them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Umeng;
using UnityEngine;
using UnityEngine.UI;

public class UI_Main : UIBase
{
    /// <summary>
    /// Resize overwrites this with canvasWidth / 750, so the inspector value only lasts until the
    /// first OnView.
    /// </summary>
    [Header("画布宽度比")]
    public float widthRatio = 1f;
    [Header("UI合成动画时间")]
    public float mergeAnimaTime = 1f;

    public RectTransform moveItemPanel;
    public RectTransform FloatNumberTextPanel;

    public Button LvButton;
    public Button BuySkillButton;

    public Text statusText;

    public Text buyLevelText;
    public Text buyCostText;
    /// <summary>
    /// Buy level shown last. Update compares it with PlayerData.buyLevel and rewrites the level and
    /// cost texts only when they differ. It starts at 0, so the first frame refreshes them unless
    /// the saved level is also 0.
    /// </summary>
    private int curBuyLevel;

    public Text moneytext;
    public Text sceenLevelText;

    /// <summary>
    /// Screen-space offset added to each fighter's root bone position to place its bar; by default
    /// 180 units up.
    /// </summary>
    public Vector2 HealthBarOffset = new Vector2(0, 180);
    /// <summary>
    /// Each frame a fill moves HealthBarSpeed * deltaTime of its remaining gap, e.g. 2 * 0.016 is
    /// about 3.2% per frame.
    /// </summary>
    public float HealthBarSpeed = 2f;
    public Image pcHealthBar;
    public Image pcHealthBarFill;
    public Image aiHealthBar;
    public Image aiHealthBarFill;

    public HorizontalLayoutGroup equipSkillGroup;
    public GridLayoutGroup storageSkillGroup;
    public UI_Skill uiSkillTemp;
    public UI_Box uiBoxTemp;
    public UI_Equipement ui_Equipement;
    public UI_Shortage ui_Shortage;
    /// <summary>
    /// Skill names waiting for the UI_NewSkill popup. As a stack it shows the newest name first,
    /// and CheckShowNewSkill pops at most one per frame.
    /// </summary>
    private Stack<string> newSkillShowTasks = new Stack<string>();

    
    public RectTransform gameSceneOverlay;

    [Header("按钮")]
    [Header("装备按钮")]
    public Button PackButton;
    [Header("挑战按钮")]
    public Button ChallengeButton;
    [Header("挑战模式锁")]
    public GameObject ChallengeButtonLock;
    [Header("剧情按钮")]
    public Button MissionButton;
    [Header("门派按钮")]
    public Button SchoolButton;
    [Header("经脉按钮")]
    public Button AcupointsButton;
    public Button ShopButton;
    public Button SkillButton;
    public Button AutoMergeButton;
    public Button DoubleAttackButton;
    public Button DoubleBonusButton;

    [Header("技能升级箭头")]
    public GameObject skillUpArrow;

    [Header("时间显示")]
    public Text AutoMergeText;
    public Text DoubleAttackText;
    public Text DoubleBonusText;
    public GameObject StoryIntervalText;
    [Header("剧情模式可以进行提示")]
    public GameObject StoryTips;

    public UI_FadeText WinFade;
    public UI_FadeText LoseFade;
    public UI_FadeText LevelFade;
    public Button WinButton;

    public Image overlayMask;

    [Header("浮动数字模版")] public GameObject floatNumberText;
    /// <summary>
    /// Inactive float texts returned by RecyleFloatText. ShowFloatText reuses these before it
    /// instantiates a new floatNumberText.
    /// </summary>
    public Stack<GameObject> showTextPool = new Stack<GameObject>();

    [Header("浮动数字高度偏移")]
    public float FloatTextHeightOffset;
    public Color damageColor;
    public Color damageOutline;
    public Color HealColor;
    public Color HealOutline;

    public RectTransform BottomButtonLayout;
    /// <summary>
    /// Filled only when Resize scales the bottom buttons, that is when widthRatio is below 1.
    /// </summary>
    private RectTransform[] layoutRects;

    public Sprite UnlockShortageSprite;
    public Sprite lockShortageSprite;

    public UI_LevelBar uiLevelBar;
    [Header("垃圾桶")]
    public Image TrashCan;
    [Header("购买提示")]
    public Text BuyHint;
    public Text BuyEnoughHint;
    public float buyHintShowTime;

    /// <summary>
    /// Counts lost battles in ShowResult. Wins do not reset it, so every third loss since the last
    /// popup opens UI_DeathPop.
    /// </summary>
    private int DeathCount;

    [Header("新武功提示")]
    public RectTransform newSkillHint;

    [Header("空装备格子提示")]
    public RectTransform[] EmptyEquipSlotHint;

    [Header("经脉红点")]
    public GameObject AcupointRedPoint;

    [Header("战斗力上升特效")]
    public GameObject BattlePowerUpEffect;

    [Header("推荐战力")]
    public Button RefrencePowerButton;
    public GameObject RefrencePower;
    public Text RefrencePowerText;
    
    [Header("战力倍率")]
    public Text MultiRateText;

    [Header("商店红点")]
    public GameObject ShopRedpoint;

    [Header("装备红点")] 
    public GameObject PackRedPoint;

    [Header("玩家Buff图标区域")]
    public UI_BuffArea playerBuffArea;
    [Header("敌人Buff图标区域")]
    public UI_BuffArea enemyBuffArea;
    
    [Header("随机内力宝箱")]
    public RectTransform RandomMoneyRect;
    public Button RandomMoneyButton;
    public Text RandomMoneyRestTimeText;

    [Header("武功升级特效")]
    public RectTransform[] SkillLvUpEffects;

    [Header("每日任务按钮")] 
    public Button DailyMissionButton;
    public GameObject DailyMissionRedpoint;

    /// <summary>
    /// Makes Resize run once. OnView can run many times, and scaling again would multiply the
    /// button scales and positions a second time.
    /// </summary>
    private bool hasResize = false;

    /// <summary>
    /// Target fill fractions from 0 to 1 that UpdateHealthBar eases the visible fills toward.
    /// </summary>
    private float pcTargetFill;
    private float aiTargetFill;
    /// <summary>
    /// Set by ShowBar and cleared by HideBar. UpdateHealthBar moves and fills the bars only while
    /// it is true.
    /// </summary>
    private bool showBar = false;
    /// <summary>
    /// Sets the hint to fully opaque, then fades it to transparent over buyHintShowTime. DOKill
    /// stops any fade still running, so repeated taps restart the fade instead of stacking tweens.
    /// The object stays active at alpha 0 afterwards.
    /// </summary>
    public void ShowBuyHint()
    {
        BuyHint.gameObject.SetActive(true);
        BuyHint.DOKill();
        Color col = BuyHint.color;
        BuyHint.color = new Color(col.r,col.g,col.b,1f);
        BuyHint.DOColor(new Color(col.r, col.g, col.b, 0f), this.buyHintShowTime);
    }
    /// <summary>
    /// Same fade as ShowBuyHint on the second hint text. BuySkill uses it when storage is full and
    /// no auto-merge time is left.
    /// </summary>
    public void ShowBuyEnoughHint()
    {
        BuyEnoughHint.gameObject.SetActive(true);
        BuyEnoughHint.DOKill();
        Color col = BuyEnoughHint.color;
        BuyEnoughHint.color = new Color(col.r, col.g, col.b, 1f);
        BuyEnoughHint.DOColor(new Color(col.r, col.g, col.b, 0f), this.buyHintShowTime);
    }
    /// <summary>
    /// Builds the panels and hooks, then starts the battle. The order matters: ui_Shortage and
    /// ui_Equipement exist before any callback or equipment setup reads them, and equipment and
    /// status are set up before Status.Reborn.
    /// </summary>
    void Start ()
    {
        // Loads the saved acupoints into the player controller before any status setup below.
        MonoSinglton<BattleManager>.Instance.playerCtl.cAcupoint.InitCAcupoionts(MonoSinglton<GameManager>.Instance.GetAdditionData().playerAcupoints);

        // The storage panel is a plain object. It gets its layout group and this host, then is
        // filled from the saved playerSkills.
        ui_Shortage = new UI_Shortage();
        ui_Shortage.content = storageSkillGroup;
        ui_Shortage.HostUI = this;
        ui_Shortage.InitShortage(MonoSinglton<GameManager>.Instance.GetPlayerData().playerSkills);

        ui_Equipement = new UI_Equipement();
        ui_Equipement.content = equipSkillGroup;
        ui_Equipement.HostUI = this;
        ui_Equipement.InitEquip(MonoSinglton<GameManager>.Instance.GetPlayerData().equipSkills);

        HideBar();
        BuySkillButton.onClick.AddListener(BuySkill);
        MissionButton.onClick.AddListener(OpenPlot);
        AcupointsButton.onClick.AddListener(OpenAcupoint);
        PackButton.onClick.AddListener(GoPack);
        ChallengeButton.onClick.AddListener(OpenChallenge);
        SchoolButton.onClick.AddListener(OpenSchool);

        SkillButton.onClick.AddListener(()=> {
            MonoSinglton<UIMgr>.Instance.OpenUI<UI_Skills>("UI_Skills");
        });
        ShopButton.onClick.AddListener(() => {
            MonoSinglton<UIMgr>.Instance.OpenUI<UI_Treasure>("UI_Treasure");
        });
        // A reward ad restarts auto-merge only when its remaining time is under 0.5 s. While time
        // remains, a tap does nothing.
        AutoMergeButton.onClick.AddListener(() => {

            if (MonoSinglton<GameManager>.Instance.GetAutoMergeRestTime() < 0.5f)
            {
                // When no ad can be shown, a tip is displayed and nothing else changes.
                if (!GDTAD.couldShow())
                {
                    UI_Tips.ShowTips("", 0, 1.5f, false);
                    return;
                }
                // The callback is set before ShowReward, so it is in place when the ad ends. It
                // unmutes music, resumes the battle, turns auto-merge on and syncs the auto-merge
                // state.
                GDTAD.ADFinishCallBack = (bool adComplete) => {
                       MonoSinglton<SoundMgr>.Instance.SetBgmMute(false);
                       MonoSinglton<GameManager>.Instance.ResumeBattle();
                       ui_Shortage.AutoMerge(true);
                       MonoSinglton<GameManager>.Instance.SyncAutoMerge();
                 };
                GDTAD.ShowReward("AutoMerge");
            }
        });
        DoubleAttackButton.onClick.AddListener(() => {
            MonoSinglton<UIMgr>.Instance.OpenUI<UI_AdPop>("UI_AdPop").OpenPop(UI_AdPop.ADType.DOUBLEATTACK);
        });
        DoubleBonusButton.onClick.AddListener(() => {
            MonoSinglton<UIMgr>.Instance.OpenUI<UI_AdPop>("UI_AdPop").OpenPop(UI_AdPop.ADType.DOUBLEBOUNS);
        });
        RefrencePowerButton.onClick.AddListener(ShowReferencePower);
        LvButton.onClick.AddListener(() => {
            MonoSinglton<UIMgr>.Instance.OpenUI<UI_Lv>("UI_Lv");
        });


        // Index changes in each of the three skill groups go to RefreshAllGroupSkill, so both
        // panels redraw that group's skills.
        MonoSinglton<GameManager>.Instance.GetSkillGroup(SkillGroupData.GroupType.A).AddGroupIndexCB(RefreshAllGroupSkill);
        MonoSinglton<GameManager>.Instance.GetSkillGroup(SkillGroupData.GroupType.B).AddGroupIndexCB(RefreshAllGroupSkill);
        MonoSinglton<GameManager>.Instance.GetSkillGroup(SkillGroupData.GroupType.C).AddGroupIndexCB(RefreshAllGroupSkill);

        // The equipment data must be in cEquipment, and the groups taken from the newly built
        // equipment panel, before the status is computed and Reborn is called.
        MonoSinglton<BattleManager>.Instance.playerCtl.cEquipment.InitCEquipment(MonoSinglton<GameManager>.Instance.GetAdditionData().newUsedEquipments);
        MonoSinglton<BattleManager>.Instance.playerCtl.InitPlayerStatus(new List<EquipGroup>(ui_Equipement.GetEquipGroup().Values));

        MonoSinglton<BattleManager>.Instance.playerCtl.Status.Reborn();

        // With guides on, the battle starts here only when CheckGuideState returns false. Without
        // guides it always starts here.
        if (MonoSinglton<GameConfigMgr>.Instance.gameConfig.isOpenGuide)
        {
            if (!MonoSinglton<GuideManager>.Instance.CheckGuideState())
            {
                BeginBattle();
            }
        }
        else
        {
            BeginBattle();
        }

        MonoSinglton<GameManager>.Instance.CheckOfflineMoney();

        SchoolHelper.OnSchoolChange();

        RandomMoneyButton.onClick.AddListener(()=>
        {
            MonoSinglton<UIMgr>.Instance.OpenUI<UI_RandomMoney>("UI_RandomMoney");
        });

        MonoSinglton<DailyMissionManager>.Instance.CheckAllMissions();

        DailyMissionButton.onClick.AddListener(()=>
        {
            if (this.DailyMissionButton.transform.Find("lock").gameObject.activeSelf)
            {
                Utils.ShowSignPopups2(string.Format("每日任务在通过{0}关后解锁", MonoSinglton<GameConfigMgr>.Instance.gameConfig.unlockDailyMissionLevel - 1));
                return;
            }
            MonoSinglton<UIMgr>.Instance.OpenUI<UI_DailyMission>("UI_DailyMission");
        });

        // BlockMaskPanel gets a Button at runtime so taps on the mask are caught. Below level 25
        // passed, a tap shows a popup saying skills can't be trained during a strong-enemy fight.
        // The mask starts hidden; Update shows it on boss levels.
        BlockButton.onClick.AddListener(onBlock);
        BlockMaskPanel.gameObject.AddComponent<UI_DontAnimaButton>();
        BlockMaskPanel.gameObject.AddComponent<Button>().onClick.AddListener(()=>
        {
            if (MonoSinglton<GameManager>.Instance.GetPlayerData().maxPassedSceneLevel < 25)
            {
                Utils.ShowSignPopups2("与强敌战斗时无法修炼武功");
            }
        });
        BlockMaskPanel.gameObject.SetActive(false);


        // Two conditional guides around the level 20 boss. One runs after a recorded failure at 20
        // while back on level 19. The other runs on level 20 when no double-attack time is left.
        if (MonoSinglton<GameManager>.Instance.GetPlayerData().failedBossLevel == 20 && MonoSinglton<GameManager>.Instance.GetCurrentSceneLevel().LevelID == 19
            && MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1().failedAt20Level)
        {
            MonoSinglton<GuideManager>.Instance.StartConditionGuide(GuideManager.ConditionGuideState.NewBossFailedGuide);
        }

        if(MonoSinglton<GameManager>.Instance.GetCurrentSceneLevel().LevelID == 20 && MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1().failedAt20Level
            && MonoSinglton<GameManager>.Instance.GetDoubleAttackRestTime() == 0)
        {
            MonoSinglton<GuideManager>.Instance.StartConditionGuide(GuideManager.ConditionGuideState.IncaseDoubleAtkGuide);
        }

        // Starting cooldown for the new-skill-up popup; ChangeSkillUpCD adjusts it later.
        newSkillUpCD = MonoSinglton<GameConfigMgr>.Instance.gameConfig.DefaultNewSkillUpCD;
    }

    /// <summary>
    /// Access depends on the lock child set by RefreshButtonUnlock. The popup shows
    /// unlockEquipLevel - 1 as the level to clear, e.g. an unlock level of 8 shows 7.
    /// </summary>
    void GoPack()
    {
        if (this.PackButton.transform.Find("lock").gameObject.activeSelf)
        {
            Utils.ShowSignPopups2(string.Format("装备功能在通过{0}关后解锁", MonoSinglton<GameConfigMgr>.Instance.gameConfig.unlockEquipLevel - 1));
            return;
        }
        MonoSinglton<UIMgr>.Instance.OpenUI<UI_Pack>("UI_Pack");
    }

    /// <summary>
    /// Passes a group index change to both panels, the equipment panel first.
    /// </summary>
    private void RefreshAllGroupSkill(SkillGroupData.GroupType type,int index)
    {
        ui_Equipement.RefreshGroupSkill(type, index);
        ui_Shortage.RefreshGroupSkill(type, index);
    }

    /// <summary>
    /// Starts the battle that matches GameManager.gameMode. Any other mode starts nothing here.
    /// </summary>
    void BeginBattle()
    {
        if (MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.BigMonsterMode)
        {
            MonoSinglton<GameManager>.Instance.BeginShowBattle();
        }
        else if(MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.SceneLevelMode)
        {
            MonoSinglton<GameManager>.Instance.BeginSceneLevelBattle();
        }
    }


    /// <summary>
    /// Each time the view is shown, Resize is attempted (it only acts once) and button visibility
    /// and locks are recomputed from current progress.
    /// </summary>
    public override void OnView()
    {
        base.OnView();
        Resize();

        RefreshButtonUnlock();
    }

    /// <summary>
    /// Sets the skill panel spacing from the canvas width. On canvases narrower than 750, it also
    /// shrinks the bottom buttons and their x offsets by the same ratio.
    /// </summary>
    void Resize()
    {
        if (hasResize)
            return;
        hasResize = true;
        // Divides the width left after subtracting 510 and 100 into five gaps, e.g. canvasWidth
        // 750 gives (750 - 610) / 5 = 28. A canvas narrower than 610 gives negative spacing.
        float horizoneSpace = (MonoSinglton<UIMgr>.Instance.canvasWidth - 510 - 100) / 5;
        equipSkillGroup.spacing = horizoneSpace;
        storageSkillGroup.spacing = new Vector2(horizoneSpace, 15);

        // Example: width 600 gives ratio 0.8, so a button at x = 200 moves to x = 160 and is
        // scaled to 0.8. The y positions are kept.
        widthRatio = MonoSinglton<UIMgr>.Instance.canvasWidth / 750f;
        if (widthRatio < 1)
        {
            layoutRects = new RectTransform[BottomButtonLayout.childCount];
            for(int i = 0; i < BottomButtonLayout.childCount; i++)
            {
                layoutRects[i] = BottomButtonLayout.GetChild(i).GetComponent<RectTransform>();
                layoutRects[i].localScale = new Vector3(widthRatio, widthRatio, 1f);
                Vector2 anchored = layoutRects[i].anchoredPosition;
                layoutRects[i].anchoredPosition = new Vector2(anchored.x * widthRatio, anchored.y);
            }
        }
    }

    public override void OnDisview()
    {
        base.OnDisview();
    }

    /// <summary>
    /// Fades the mask to opaque in 0.3 s, waits 3 s on TimerManager, fades back to transparent in
    /// 0.3 s, and only then calls CB. SetUpdate(true) keeps both fades running when Time.timeScale
    /// is 0. CB is invoked directly, so it must not be null.
    /// </summary>
    public void ShowOverlay(System.Action CB)
    {
        overlayMask.DOColor(new Color(overlayMask.color.r, overlayMask.color.g,overlayMask.color.b, 1f), 0.3f).SetUpdate(true).SetLoops(1, LoopType.Yoyo);
        MonoSinglton<TimerManager>.Instance.ApplyTimer(3f, () =>
        {
            overlayMask.DOColor(new Color(overlayMask.color.r, overlayMask.color.g, overlayMask.color.b, 0f), 0.3f).SetUpdate(true).SetLoops(1, LoopType.Yoyo).OnComplete(() =>
            {
                CB();
            });
        }, true);
    }


    /// <summary>
    /// Snaps the enemy bar to full with no easing and shows it, for a new target.
    /// </summary>
    public void ResetEnemyHealthBar()
    {
        aiTargetFill = 1f;
        aiHealthBarFill.fillAmount = 1f;
        aiHealthBar.gameObject.SetActive(true);
    }

    /// <summary>
    /// Snaps both bars to full and puts the player's bar at its screen position at once, so the
    /// first frame does not lerp from an old spot.
    /// </summary>
    public void ShowBar()
    {
        pcTargetFill = 1f;
        pcHealthBarFill.fillAmount = 1f;
        aiTargetFill = 1f;
        aiHealthBarFill.fillAmount = 1f;

        pcHealthBar.rectTransform.anchoredPosition = Utils.GetRootboneScreenPosition(MonoSinglton<BattleManager>.Instance.playerCtl) + HealthBarOffset;


        pcHealthBar.gameObject.SetActive(true);
        aiHealthBar.gameObject.SetActive(true);

        showBar = true;
    }

    public void HideBar()
    {
        pcHealthBar.gameObject.SetActive(false);
        aiHealthBar.gameObject.SetActive(false);
        showBar = false;
    }

    /// <summary>
    /// Real time of the previous Update. It starts at 0, so the first frame's elapsed time equals
    /// the time since startup.
    /// </summary>
    private float _lastUpdateTime;
    /// <summary>
    /// Collects real time for the half-second text refresh in UpdateTimeText.
    /// </summary>
    private float _updateTimeTimer;
    private bool inBuyCD;
    [Header("Top UI")]
    public RectTransform FreamUpRect;
    [Header("Bottom UI")]
    public RectTransform StatusBgRect;

    /// <summary>
    /// Per-frame poll of game state. Elapsed time comes from realtimeSinceStartup rather than
    /// deltaTime, so the panel ticks and timer texts keep going when Time.timeScale is 0.
    /// </summary>
    void Update () {
        sceenLevelText.text = string.Format("第{0}关", MonoSinglton<GameManager>.Instance.GetPlayerData().currentSceneLevel);
        UpdateStatus();
        UpdateHealthBar();
        // In ShowMode the money text is not updated here.
        if (!MonoSinglton<GameConfigMgr>.Instance.gameConfig.ShowMode)
        {
            moneytext.text = Utils.GetNumberString(MonoSinglton<GameManager>.Instance.GetPlayerData().GetMoney(), "0.00");
        }

        // The level text and cost lookup run only when the buy level changes.
        if (curBuyLevel != MonoSinglton<GameManager>.Instance.GetPlayerData().buyLevel)
        {
            curBuyLevel = MonoSinglton<GameManager>.Instance.GetPlayerData().buyLevel;
            buyLevelText.text = string.Format("内力：{0}级", MonoSinglton<GameManager>.Instance.GetPlayerData().buyLevel);

            BuyConfigTable.BuyConfigData buyData = MonoSinglton<GameConfigMgr>.Instance.FindBuyData(curBuyLevel);
            this.buyCostText.text = Utils.GetNumberString(buyData.BuyCost, "0");
        }

        float heap = Time.realtimeSinceStartup - _lastUpdateTime;
        _lastUpdateTime = Time.realtimeSinceStartup;

        ui_Equipement.Update(heap);
        ui_Shortage.Update(heap);
        UpdateTimeText(heap);

        skillUpArrow.SetActive(MonoSinglton<GameManager>.Instance.GetPlayerData().haveItemLevelUp);

        AcupointRedPoint.SetActive(CheckAcupointRed());

        CheckNewSkillHint();

        CheckEffect();

        CheckShowNewSkill();

        CheckTrashCanGuide();

        if (MonoSinglton<GameManager>.Instance.ShowEQGuide)
        {
            MonoSinglton<GuideManager>.Instance.StartConditionGuide(GuideManager.ConditionGuideState.OpenBlueprintGuide);
        }

        // The challenge lock shows when progress is below unlockChallengeLevel or when no group
        // battle is running. OpenChallenge checks the same two conditions.
        ChallengeButtonLock.SetActive((MonoSinglton<GameManager>.Instance.GetPlayerData().maxPassedSceneLevel < MonoSinglton<GameConfigMgr>.Instance.gameConfig.unlockChallengeLevel) || !MonoSinglton<BattleManager>.Instance.isUnderGroupBattle);

        ShopRedpoint.SetActive(CheckTreasureRed());

        CheckShowReborn();

        CheckReferencePower();


        PackRedPoint.SetActive((MonoSinglton<GameManager>.Instance.GetPlayerData().maxPassedSceneLevel >= MonoSinglton<GameConfigMgr>.Instance.gameConfig.unlockEquipLevel)
            && MonoSinglton<GameManager>.Instance.GetAdditionData().showSkinRed);

        // CheckSystemOpenGuide sets this flag. The guide waits here until the lock is gone and no
        // other UI covers this screen, then fires once.
        if (showChallengeOpenGuide)
        {
            if (!ChallengeButtonLock.activeSelf && MonoSinglton<UIMgr>.Instance.TopUI is UI_Main)
            {
                showChallengeOpenGuide = false;
                MonoSinglton<GuideManager>.Instance.StartConditionGuide(GuideManager.ConditionGuideState.OpenChallengeGuide);
            }
        }

        if (MonoSinglton<GameManager>.Instance.hasRandomMoney)
        {
            this.RandomMoneyRect.gameObject.SetActive(true);
            this.RandomMoneyRestTimeText.text = Utils.GetTimeString(MonoSinglton<GameManager>.Instance.GetRandomMoneyRestTime());
        }
        else
        {
            this.RandomMoneyRect.gameObject.SetActive(false);
        }

        CheckLvUpBox();

        DailyMissionRedpoint.SetActive(MonoSinglton<GameManager>.Instance.GetPlayerData().maxPassedSceneLevel >=
                                       MonoSinglton<GameConfigMgr>.Instance.gameConfig.unlockDailyMissionLevel &&
                                       MonoSinglton<DailyMissionManager>.Instance.hasFinishedMission);

        // On boss levels, while the mask is inactive, it is recomputed each frame. It shows in
        // scene-level mode when double-attack time is left and blocking is unlocked. Once shown,
        // it stays until a non-boss level hides it. The block button follows the unlock level and
        // the double-attack time, and its appearance requests the blocking guide.
        if (MonoSinglton<GameManager>.Instance.GetCurrentSceneLevel().isBossLevel)
        {
            if (!BlockMaskPanel.gameObject.activeSelf)
            {
                BlockMaskPanel.gameObject.SetActive(MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.SceneLevelMode && MonoSinglton<GameManager>.Instance.GetDoubleAttackRestTime() > 0 && !(MonoSinglton<GameManager>.Instance.GetPlayerData().maxPassedSceneLevel < MonoSinglton<GameConfigMgr>.Instance.gameConfig.BlockingFunctionUnlockLevel));
                BlockButton.gameObject.SetActive(MonoSinglton<GameManager>.Instance.GetPlayerData().maxPassedSceneLevel >= MonoSinglton<GameConfigMgr>.Instance.gameConfig.BlockingFunctionUnlockLevel && MonoSinglton<GameManager>.Instance.GetDoubleAttackRestTime() > 0);
                if (BlockButton.gameObject.activeSelf)
                    MonoSinglton<GuideManager>.Instance.StartConditionGuide(GuideManager.ConditionGuideState.BlockingGuide);
            }
        }
        else
        {
            BlockMaskPanel.gameObject.SetActive(false);
        }

        // Must run every frame so the 0.4 s block cooldown can end.
        CheckBlockCD();
    }


    /// <summary>
    /// Queues a skill name for the popup and skips names already waiting. An empty stack takes the
    /// name directly.
    /// </summary>
    public void AddNewSkillShow(string showSkill)
    {
        if(newSkillShowTasks.Count > 0)
        {
            if (!newSkillShowTasks.Contains(showSkill))
            {
                newSkillShowTasks.Push(showSkill);
                Debug.Log("Push New Skill = " + showSkill);
            }
        }
        else
        {
            newSkillShowTasks.Push(showSkill);
        }
    }

    /// <summary>
    /// Shows at most one popup per frame, and only while this screen is on top.
    /// </summary>
    private void CheckShowNewSkill()
    {
        if (MonoSinglton<UIMgr>.Instance.TopUI is UI_Main)
        {
            if (newSkillShowTasks.Count > 0)
            {
                string skill = newSkillShowTasks.Pop();
                var ui = MonoSinglton<UIMgr>.Instance.OpenUI<UI_NewSkill>("UI_NewSkill");
                ui.SetNewSkill(skill);
            }
        }
    }

    /// <summary>
    /// Refreshes the countdown texts every 0.5 s of real time. Subtracting 0.5 keeps the remainder:
    /// frames of 0.3 and 0.3 reach 0.6, refresh, and leave 0.1. A long frame still refreshes only
    /// once and leaves a larger remainder.
    /// </summary>
    private void UpdateTimeText(float heap)
    {
        _updateTimeTimer += heap;
        if(_updateTimeTimer >= 0.5f)
        {
            _updateTimeTimer -= 0.5f;
            float autoMergeRestTime = MonoSinglton<GameManager>.Instance.GetAutoMergeRestTime();
            this.AutoMergeText.text = Utils.GetTimeString(autoMergeRestTime);

            float doubleAttackRestTime = MonoSinglton<GameManager>.Instance.GetDoubleAttackRestTime();
            this.DoubleAttackText.text = Utils.GetTimeString(doubleAttackRestTime);

            float doubleBonusRestTime = MonoSinglton<GameManager>.Instance.GetDoubleBonusRestTime();
            this.DoubleBonusText.text = Utils.GetTimeString(doubleBonusRestTime);

            // The story wait is compared by absolute value, so anything within 0.5 of zero counts
            // as ready. The interval text shows while waiting or when today's count is used up.
            // The tips badge shows when ready, the count is above 0 and the plot is unlocked.
            float storyRestTime = MonoSinglton<GameManager>.Instance.GetStoryShowRestTime();
            this.StoryIntervalText.SetActive(Math.Abs(storyRestTime) > 0.5f || MonoSinglton<GameManager>.Instance.GetPlayerData().storyShowCount == 0);
            this.StoryTips.SetActive(Math.Abs(storyRestTime) < 0.5f && MonoSinglton<GameManager>.Instance.GetPlayerData().storyShowCount > 0 && MonoSinglton<GameManager>.Instance.GetPlayerData().maxPassedSceneLevel >= MonoSinglton<GameConfigMgr>.Instance.gameConfig.unlockPlotLevel);

            if (this.StoryTips.activeInHierarchy)
            {
                this.StoryTips.GetComponentInChildren<Text>().text = string.Format("{0}", MonoSinglton<GameManager>.Instance.GetPlayerData().storyShowCount);
            }

            if (this.StoryIntervalText.activeInHierarchy)
            {
                // A count of 0 shows the daily-limit text instead of a countdown.
                this.StoryIntervalText.GetComponentInChildren<Text>().text = MonoSinglton<GameManager>.Instance.GetPlayerData().storyShowCount == 0 ? "今日已达上限" : Utils.GetTimeString(storyRestTime);
            }
        }
    }

    /// <summary>
    /// With no target enemy, only the enemy bar is hidden and nothing else updates. Otherwise each
    /// living fighter's bar moves halfway to its root-bone screen position each frame, and its
    /// target fill becomes current / max health. A dead fighter's bar is hidden.
    /// </summary>
    private void UpdateHealthBar()
    {
        if (MonoSinglton<BattleManager>.Instance.currentTargetEnemy == null)
        {
            aiHealthBar.gameObject.SetActive(false);
            return;
        }
        CStatus playerStatus = MonoSinglton<BattleManager>.Instance.playerCtl.Status;
        CStatus enemyStatus = MonoSinglton<BattleManager>.Instance.currentTargetEnemy.Status;

        if (showBar)
        {
            if (!playerStatus.isDead)
            {
                pcHealthBar.rectTransform.anchoredPosition = Vector2.Lerp(pcHealthBar.rectTransform.anchoredPosition, Utils.GetRootboneScreenPosition(MonoSinglton<BattleManager>.Instance.playerCtl) + HealthBarOffset, 0.5f);
                // Adding 0.001 keeps the division finite when max health is 0, and Clamp01 caps
                // overheal. For example, 450 / 1000.001 is about 0.45.
                pcTargetFill = (float)Utils.Clamp01(playerStatus.GetCurrentHealth() / (playerStatus.GetHealth() + 0.001));
            }
            else
            {
                pcHealthBar.gameObject.SetActive(false);
            }

            if (!enemyStatus.isDead)
            {
                aiHealthBar.rectTransform.anchoredPosition = Vector2.Lerp(aiHealthBar.rectTransform.anchoredPosition, Utils.GetRootboneScreenPosition(MonoSinglton<BattleManager>.Instance.currentTargetEnemy) + HealthBarOffset, 0.5f);
                aiTargetFill = (float)Utils.Clamp01(enemyStatus.GetCurrentHealth() / (enemyStatus.GetHealth() +0.001));
            }
            else
            {
                aiHealthBar.gameObject.SetActive(false);
            }

            // The fills ease with deltaTime, so unlike the timer texts they freeze when timeScale
            // is 0.
            aiHealthBarFill.fillAmount = Mathf.Lerp(aiHealthBarFill.fillAmount, aiTargetFill, HealthBarSpeed * Time.deltaTime);
            pcHealthBarFill.fillAmount = Mathf.Lerp(pcHealthBarFill.fillAmount, pcTargetFill, HealthBarSpeed * Time.deltaTime);
        }
    }

    /// <summary>
    /// Handles the buy button, with two paths: upgrading when storage is full, or buying into the
    /// first empty slot.
    /// </summary>
    private void BuySkill()
    {
        // Full storage has three outcomes. With auto-merge time left and no merge pending or
        // animating, the lowest-level skill is bought up one level. With a merge pending, the tap
        // does nothing. Without auto-merge time, the second hint shows.
        if (ui_Shortage.isFull)
        {
            if (MonoSinglton<GameManager>.Instance.GetAutoMergeRestTime() > 0f)
            {
                if (ui_Shortage.autoMergeTasks.Count == 0 && !MonoSinglton<GameManager>.Instance.inAutoMergingAnima)
                {
                    // The strict < keeps the first slot on ties. For example, levels 3, 2, 2, 4
                    // pick index 1 (level 2) and charge FindBuyData(2).BuyCost.
                    int minLevel = int.MaxValue;
                    int minIndex = 0;
                    UI_Skill minSkill = null;
                    for (int i = 0; i < ui_Shortage.SlotCount; i++)
                    {
                        UI_Skill skill = ui_Shortage.shortageSkills[i];
                        if (skill.Level < minLevel)
                        {
                            minSkill = skill;
                            minLevel = skill.Level;
                            minIndex = i;
                        }
                    }
                    double cost = MonoSinglton<GameConfigMgr>.Instance.FindBuyData(minLevel).BuyCost;
                    if (MonoSinglton<GameManager>.Instance.CostMoney(cost))
                    {
                        // Auto-merge is paused while the slot is swapped: the old skill is
                        // destroyed and a skill of the same group at level + 1 is inserted.
                        // Auto-merge resumes after the show animation. newSkillUpCounter counts
                        // these upgrades for CheckNewSkillUp.
                        ui_Shortage.AutoMerge(false);
                        ui_Shortage.RemoveFromShortage(minIndex);
                        SkillGroupData.GroupType groupType = minSkill.groupType;
                        minSkill.DestoryUISkill();
                        ui_Shortage.AddToShortage(minIndex, MonoSinglton<GameManager>.Instance.GetSkillGroup(groupType), minLevel + 1);
                        ui_Shortage.shortageSkills[minIndex].PlayShowAnima(() =>
                        {
                            ui_Shortage.AutoMerge(true);
                        });
                        newSkillUpCounter++;
                        return;
                    }
                    // Reached when CostMoney refuses the charge.
                    ShowBuyHint();
                    return;
                }
            }
            else
            {
                ShowBuyEnoughHint();
            }
            return;
        }
        // Not full: the first empty slot gets a new skill (-1 means no slot). In ShowMode a level
        // 1 group A skill is added and saved here; otherwise GameManager.BuySkill decides. The
        // slot may stay empty, so the animation plays only if it is now filled.
        int slotIndex = ui_Shortage.GetFirstEmptySlot();
        if (slotIndex != -1)
        {
            inBuyCD = true;

            if (MonoSinglton<GameConfigMgr>.Instance.gameConfig.ShowMode)
            {
                ui_Shortage.AddToShortage(slotIndex, MonoSinglton<GameManager>.Instance.GetSkillGroup(SkillGroupData.GroupType.A), 1);
                MonoSinglton<GameManager>.Instance.SaveShortageData(ui_Shortage.ToSaveData());
            }
            else
            {
                MonoSinglton<GameManager>.Instance.BuySkill(slotIndex);
            }
            if (!ui_Shortage.isSlotEmpty(slotIndex))
            {
                ui_Shortage.shortageSkills[slotIndex].PlayShowAnima(null);
            }
        }
    }

    /// <summary>
    /// Reports the battle end and plays the win or lose fade. At the end of the fade it advances (a
    /// win with nextLevel) or replays the level (a loss). After every third loss since the last
    /// popup, UI_DeathPop opens 1 s later and the count restarts, e.g. loss, win, loss, loss opens
    /// it.
    /// </summary>
    public void ShowResult(bool win, bool nextLevel = true, bool clickBoss = false)
    {
        Tea.SendBattleEnd(win, clickBoss);
        if (win)
        {
            if (nextLevel)
            {
                WinFade.ShowAndAutoHide(0.5f, 1f, MonoSinglton<BattleManager>.Instance.ChangeNextLevel);
            }
            else
            {
                WinFade.ShowAndAutoHide(0.5f, 1f, null);
            }
            // The level name is read when ShowResult runs, not after the callback given to the
            // fade.
            GA.FinishLevel("level_" + MonoSinglton<GameManager>.Instance.GetPlayerData().currentSceneLevel);
        }
        else
        {
            DeathCount++;
            LoseFade.ShowAndAutoHide(0.5f, 1f, MonoSinglton<BattleManager>.Instance.RebattleLastLevel);
            GA.FailLevel("level_" + MonoSinglton<GameManager>.Instance.GetPlayerData().currentSceneLevel);
        }
        GDTAD.sendCounter(win,nextLevel);
        if (DeathCount < 3)
        {
            return;
        }
        DeathCount = 0;
        MonoSinglton<TimerManager>.Instance.ApplyTimer(1f, () =>
        {
            MonoSinglton<UIMgr>.Instance.OpenUI<UI_DeathPop>("UI_DeathPop");
        }, true);
    }

    /// <summary>
    /// Toggles the level bar, top area and bottom area together; true hides them.
    /// </summary>
    public void HideUI(bool isHide)
    {
        uiLevelBar.gameObject.SetActive(!isHide);
        FreamUpRect.gameObject.SetActive(!isHide);
        StatusBgRect.gameObject.SetActive(!isHide);
    }

    /// <summary>
    /// Runs only while this screen is on top (otherwise it hides the power-up effect) and in
    /// scene-level mode. It shows the multiplier badge when doubleMultiRate is above 1. It restarts
    /// the power-up effect whenever battlePower rises, and eases the shown power toward it.
    /// </summary>
    private void UpdateStatus()
    {
        if (!(MonoSinglton<UIMgr>.Instance.TopUI is UI_Main))
        {
            if (BattlePowerUpEffect.activeSelf)
            {
                BattlePowerUpEffect.SetActive(false);
            }
            return;
        }

        if (MonoSinglton<GameManager>.Instance.gameMode != GameManager.GameMode.SceneLevelMode)
            return;

        if (MonoSinglton<BattleManager>.Instance.playerCtl.Status.doubleMultiRate > 1)
        {
            this.MultiRateText.transform.parent.gameObject.SetActive(true);
            this.MultiRateText.text = "X" + MonoSinglton<BattleManager>.Instance.playerCtl.Status.doubleMultiRate.ToString();
        }
        else
        {
            this.MultiRateText.transform.parent.gameObject.SetActive(false);
        }

        targetDisplayPower = MonoSinglton<BattleManager>.Instance.playerCtl.Status.battlePower;

        if (targetDisplayPower > _lastTargePower)
        {
            // Turning the effect off and then on restarts it, even if it was already playing.
            BattlePowerUpEffect.SetActive(false);
            BattlePowerUpEffect.SetActive(MonoSinglton<UIMgr>.Instance.TopUI is UI_Main);
        }
        _lastTargePower = targetDisplayPower;


        // Each frame covers 20% of the gap. Easing stops within 0.001% of the target, e.g. a
        // target of 1,000,000 gives a tolerance of 10. Once settled, the effect is hidden.
        if (Math.Abs(curDisplayPower - targetDisplayPower) > (0.00001 * targetDisplayPower))
        {
            curDisplayPower = Utils.Lerp(curDisplayPower, targetDisplayPower, 0.2f);
            // Above 10000, FormatNumber returns a short number and sets a unit index. After the
            // decrement, index 0 selects moneyUnit[0], and -1 means no unit.
            if (MonoSinglton<BattleManager>.Instance.playerCtl.Status.battlePower > 10000)
            {
                int index = 0;
                var num = Utils.FormatNumber(curDisplayPower, ref index);
                index--;
                var unit = index >= 0 ? MonoSinglton<GameConfigMgr>.Instance.gameConfig.moneyUnit[index] : "";

                statusText.text = "战斗力：" + Utils.RoundNumberString(num) + unit;
            }
            else
            {
                statusText.text = "战斗力：" + Utils.GetNumberString(curDisplayPower, "0");
            }
        }
        else
        {
            if (BattlePowerUpEffect.activeSelf)
            {
                BattlePowerUpEffect.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Last frame's battlePower, used to detect a rise. It starts at 0, so the first positive value
    /// counts as a rise.
    /// </summary>
    private double _lastTargePower;
    public double targetDisplayPower;
    public double curDisplayPower;

    /// <summary>
    /// Builds the damage string and sends it to ShowFloatText in the damage colours.
    /// </summary>
    public void ShowDamage(double damage, CControler controler, bool isCritical, bool isBlocking = false)
    {
        string damageText;
        if (damage > 10000)
        {
            damageText = Utils.GetNumberString(damage, "0.00");
        }
        else
        {
            damageText = Utils.GetNumberString(damage, "0");
        }
        // Any ".00" is removed, so whole values lose their decimals. Then come the minus sign, the
        // crit prefix and, when blocked, a " -25%" suffix.
        damageText = damageText.Replace(".00", "");
        damageText = "-" + damageText;
        damageText = (isCritical ? "暴击" : "") + damageText;
        damageText = isBlocking ? damageText + " -25%" : damageText;
        // Crits use the effect font size and a 0.7 s rise instead of 0.5 s.
        ShowFloatText(damageText, controler, damageColor, damageOutline, isCritical ? MonoSinglton<GameConfigMgr>.Instance.gameConfig.FloatEffectFontSize : MonoSinglton<GameConfigMgr>.Instance.gameConfig.FloatNormalFontSize, isCritical, isCritical ? 0.7f : 0.5f, isBlocking);
    }

    /// <summary>
    /// Same number format as ShowDamage with a plus sign, the heal colours, the default font size
    /// and no crit.
    /// </summary>
    public void ShowHeal(double heal, CControler controler)
    {
        string healText;
        if (heal > 10000)
        {
            healText = Utils.GetNumberString(heal, "0.00");
        }
        else
        {
            healText = Utils.GetNumberString(heal, "0");
        }
        healText = "+" + healText.Replace(".00", "");
        ShowFloatText(healText, controler, HealColor, HealOutline, duration: 0.5f);
    }

    /// <summary>
    /// Null controllers are ignored. A text is taken from the pool or instantiated under
    /// FloatNumberTextPanel, then styled and placed above the controller's root bone. It rises 100
    /// local units over duration, then is deactivated and returned to the pool.
    /// </summary>
    public void ShowFloatText(string text, CControler controler, Color textColor, Color outLineColor, int fontSize = 25, bool isCritical = false, float duration = 0.5f, bool isBlocking = false)
    {
        if (controler == null)
            return;
        Text floatText = null;
        if (showTextPool.Count > 0)
        {
            floatText = showTextPool.Pop().GetComponent<Text>();
        }
        else
        {
            floatText = Instantiate(floatNumberText, FloatNumberTextPanel).GetComponent<Text>();
        }
        floatText.fontSize = fontSize;
        floatText.color = textColor;
        floatText.GetComponent<Outline>().effectColor = outLineColor;
        floatText.text = text;

        Vector2 ContrllerScreenPos = Utils.GetRootboneScreenPosition(controler);

        floatText.rectTransform.anchoredPosition = ContrllerScreenPos + Vector2.up * FloatTextHeightOffset;

        // The target is taken from the position just set, so the rise is measured from the spawn
        // point.
        floatText.transform.DOLocalMove(floatText.rectTransform.localPosition + Vector3.up * 100f, duration).OnComplete(() =>
        {
            RecyleFloatText(floatText);
        });
        floatText.gameObject.SetActive(true);

        // The first blocked hit also starts the blocking-success guide.
        if (isBlocking && !MonoSinglton<GuideManager>.Instance.isFinishConditionGuide(GuideManager.ConditionGuideState.BlockingSucceedGuide))
        {
            MonoSinglton<GuideManager>.Instance.StartConditionGuide(GuideManager.ConditionGuideState.BlockingSucceedGuide);
        }

        // Set on every use, because pooled texts keep the flag from their last use.
        if (isCritical)
        {
            floatText.GetComponent<ReboundEffect>().isCriticalStrike = true;
        }
        else
        {
            floatText.GetComponent<ReboundEffect>().isCriticalStrike = false;
        }
    }

    private void RecyleFloatText(Text obj)
    {
        obj.gameObject.SetActive(false);
        showTextPool.Push(obj.gameObject);
    }

    /// <summary>
    /// Shows the level banner and calls onFinish when the fade ends.
    /// </summary>
    public void ShowLevelFade(int levelId, Action onFinish)
    {
        LevelFade.SetText(string.Format("第{0}关", levelId));
        LevelFade.ShowAndAutoHide(0.5f, 1f, onFinish);
    }

    /// <summary>
    /// Applies only with guides on and in scene-level mode; otherwise buttons keep their current
    /// state. Visibility follows maxPassedSceneLevel: skills and auto-merge after 10, shop after
    /// 13, trash can after 3, double buttons from 19.
    /// </summary>
    public void RefreshButtonUnlock()
    {
        if (!MonoSinglton<GameConfigMgr>.Instance.gameConfig.isOpenGuide)
            return;
        if (MonoSinglton<GameManager>.Instance.gameMode != GameManager.GameMode.SceneLevelMode)
            return;
        int levelId = MonoSinglton<GameManager>.Instance.GetPlayerData().maxPassedSceneLevel;
        SkillButton.gameObject.SetActive(levelId > 10);
        ShopButton.gameObject.SetActive(levelId > 13);
        AutoMergeButton.gameObject.SetActive(levelId > 10);
        bool doubleButtonShow;
        // Examples: 18 hides the double buttons; 19, 20 and anything above 20 show them.
        if(levelId <= 20)
        {
            doubleButtonShow = levelId >= 19;
        }
        else
        {
            doubleButtonShow = true;
        }
        DoubleAttackButton.gameObject.SetActive(doubleButtonShow);
        DoubleBonusButton.gameObject.SetActive(doubleButtonShow);
        // Buying is disabled up to level 3. After that, once blocking is unlocked, a boss level
        // allows buying only when no double-attack time remains. Every other case allows it.
        if (levelId <= 3)
        {
            BuySkillButton.interactable = false;
        }
        else
        {
            BuySkillButton.interactable = MonoSinglton<GameManager>.Instance.GetPlayerData().maxPassedSceneLevel >= MonoSinglton<GameConfigMgr>.Instance.gameConfig.BlockingFunctionUnlockLevel ? (MonoSinglton<GameManager>.Instance.GetCurrentSceneLevel().isBossLevel ? MonoSinglton<GameManager>.Instance.GetDoubleAttackRestTime() == 0 : true) : true;
        }
        TrashCan.gameObject.SetActive(levelId > 3);

        GameConfig gameConfig = MonoSinglton<GameConfigMgr>.Instance.gameConfig;

        // Each feature has a show level for its button and an unlock level for its lock child. The
        // open handlers read the lock child to choose between a popup and opening the feature.
        MissionButton.transform.Find("lock").gameObject.SetActive(levelId < gameConfig.unlockPlotLevel);

        AcupointsButton.gameObject.SetActive(levelId >= gameConfig.showAcupointLevel);
        AcupointsButton.transform.Find("lock").gameObject.SetActive(levelId < gameConfig.unlockAcupointLevel);

        PackButton.gameObject.SetActive(levelId >= gameConfig.showEquipLevel);
        PackButton.transform.Find("lock").gameObject.SetActive(levelId < gameConfig.unlockEquipLevel);

        ChallengeButton.gameObject.SetActive(levelId >= gameConfig.showChallengeLevel);
        ChallengeButton.transform.Find("lock").gameObject.SetActive(levelId < gameConfig.unlockChallengeLevel);

        SchoolButton.gameObject.SetActive(levelId >= gameConfig.showSchoolLevel);
        SchoolButton.transform.Find("lock").gameObject.SetActive(levelId < gameConfig.unlockSchoolLevel);

        DailyMissionButton.gameObject.SetActive(levelId >= gameConfig.showDailyMissionLevel);
        DailyMissionButton.transform.Find("lock").gameObject.SetActive(levelId < gameConfig.unlockDailyMissionLevel);

        CheckSystemOpenGuide();
    }

    /// <summary>
    /// Raises every storage and equipped skill below curBuyLevel up to it. It rebuilds the panels'
    /// string lists and reloads both panels. The parameter hides the field of the same name.
    /// </summary>
    public void SyncAllSkillLevel(int curBuyLevel)
    {
        // Ten storage entries: "Null" for an empty slot, "Group,Level" otherwise. For example, a
        // level 2 group A skill with curBuyLevel 4 becomes "A,4". Slot keys must stay below 10.
        List<string> slist = new List<string>() { "Null", "Null", "Null", "Null", "Null", "Null", "Null", "Null", "Null", "Null", };
        foreach (KeyValuePair<int, UI_Skill> skill in ui_Shortage.shortageSkills)
        {
            if (skill.Value.Level < curBuyLevel)
            {
                slist[skill.Key] = skill.Value.groupType.ToString() + "," + curBuyLevel;
            }
            else
            {
                slist[skill.Key] = skill.Value.groupType.ToString() + "," + skill.Value.Level;
            }
        }

        ui_Shortage.LoadList(slist);

        // Five equipment entries, built the same way; keys must stay below 5.
        List<string> eqList = new List<string>() { "Null", "Null", "Null", "Null", "Null" };
        foreach (KeyValuePair<int, UI_Skill> skill in ui_Equipement.equipSkills)
        {
            if(skill.Value.Level < curBuyLevel)
            {
                eqList[skill.Key] = skill.Value.groupType.ToString() + "," + curBuyLevel;
            }
            else
            {
                eqList[skill.Key] = skill.Value.groupType.ToString() + "," + skill.Value.Level;
            }
        }

        ui_Equipement.LoadList(eqList);
        // If auto-merge is running, it is paused for the reload and resumed 1 s later.
        if (MonoSinglton<GameManager>.Instance.GetAutoMergeRestTime() > 0f)
        {
            ui_Shortage.AutoMerge(false);
            MonoSinglton<TimerManager>.Instance.ApplyTimer(1f, () =>
            {
                ui_Shortage.AutoMerge(true);
            }, true);
        }
    }

    /// <summary>
    /// Polled every frame. The show and hide methods return early when already in that state, so
    /// only changes take effect.
    /// </summary>
    public void CheckNewSkillHint()
    {
        if (MonoSinglton<GameManager>.Instance.GetPlayerData().newSkillHint.Count > 0)
        {
            ShowNewSkillHint();
        }
        else
        {
            HideNewSkillHint();
        }
    }

    /// <summary>
    /// Controls the pulse loop; clearing it stops NewSkillHintAnima from scheduling again.
    /// </summary>
    private bool isShowSkillHintAnima = false;
    public void ShowNewSkillHint()
    {
        if(isShowSkillHintAnima == true)
        {
            return;
        }
        newSkillHint.gameObject.SetActive(true);
        isShowSkillHintAnima = true;
        NewSkillHintAnima();
    }

    /// <summary>
    /// Each cycle waits 1 s, then stretches and restores the scale over 0.3 s and calls itself on
    /// completion. The flag is checked before and after the wait, so HideNewSkillHint stops the
    /// loop even mid-wait.
    /// </summary>
    private void NewSkillHintAnima()
    {
        if (isShowSkillHintAnima)
        {
            MonoSinglton<TimerManager>.Instance.ApplyTimer(1f, () =>
            {
                if (isShowSkillHintAnima)
                {
                    newSkillHint.DOKill();
                    Sequence sq = DOTween.Sequence();
                    sq.Append(newSkillHint.DOScale(new Vector3(1.5f, 1f, 1f), 0.1f));
                    sq.Append(newSkillHint.DOScale(new Vector3(1f, 1.5f, 1f), 0.1f));
                    sq.Append(newSkillHint.DOScale(Vector3.one, 0.1f));
                    sq.SetUpdate(true).OnComplete(NewSkillHintAnima);
                }
            }, true);
        }
    }

    public void HideNewSkillHint()
    {
        if (isShowSkillHintAnima == false)
        {
            return;
        }
        newSkillHint.gameObject.SetActive(false);
        isShowSkillHintAnima = false;
        newSkillHint.DOKill();
    }

    /// <summary>
    /// Indexed by (int)GroupType; index 0 also serves empty slots.
    /// </summary>
    [Header("使用中技能特效")]
    public RectTransform[] UsingSlotEffects;
    /// <summary>
    /// Slot indexes at or above SlotCount are ignored. The effect moves onto the slot at z = -10
    /// and is toggled off and on to restart. It stays until HideEquipEffect runs, or until
    /// CheckEffect sees another UI on top.
    /// </summary>
    public void SetCurrentUseEquip(int slotIndex)
    {
        UI_Skill skill = null;
        if(slotIndex >= ui_Equipement.SlotCount)
        {
            return;
        }
        if (ui_Equipement.equipSkills.ContainsKey(slotIndex))
        {
            skill = ui_Equipement.equipSkills[slotIndex];
        }
        if(skill == null)
        {
            RectTransform slot = ui_Equipement.equipSlots[slotIndex];
            this.UsingSlotEffects[0].transform.position = new Vector3(slot.position.x, slot.position.y, -10f);
            this.UsingSlotEffects[0].gameObject.SetActive(false);
            this.UsingSlotEffects[0].gameObject.SetActive(true);
        }
        else
        {
            int effectIndex = (int)skill.groupType;
            RectTransform slot = ui_Equipement.equipSlots[slotIndex];
            this.UsingSlotEffects[effectIndex].transform.position = new Vector3(slot.position.x, slot.position.y, -10f);
            this.UsingSlotEffects[effectIndex].gameObject.SetActive(false);
            this.UsingSlotEffects[effectIndex].gameObject.SetActive(true);
        }
        playingEquipEffect = true;
    }

    public void HideEquipEffect()
    {
        foreach(RectTransform tr in this.UsingSlotEffects)
        {
            tr.gameObject.SetActive(false);
        }
        playingEquipEffect = false;
    }

    private bool playingEquipEffect = false;
    private void CheckEffect()
    {
        if (playingEquipEffect)
        {
            if(!(MonoSinglton<UIMgr>.Instance.TopUI is UI_Main))
            {
                HideEquipEffect();
            }
        }
    }

    /// <summary>
    /// Seconds the storage has stayed full, used by the trash-can guide.
    /// </summary>
    private float _shortageFullTimer = 0;
    /// <summary>
    /// Set by CheckSystemOpenGuide and used up in Update.
    /// </summary>
    private bool showChallengeOpenGuide;

    private void OpenSchool()
    {
        if (this.SchoolButton.transform.Find("lock").gameObject.activeSelf)
        {
            Utils.ShowSignPopups2(string.Format("门派功能在通过{0}关后解锁", MonoSinglton<GameConfigMgr>.Instance.gameConfig.unlockSchoolLevel - 1));
            return;
        }
        MonoSinglton<UIMgr>.Instance.OpenUI<UI_SchoolMain>("UI_SchoolMain");
    }
    private void OpenAcupoint()
    {
        if (this.AcupointsButton.transform.Find("lock").gameObject.activeSelf)
        {
            Utils.ShowSignPopups2(string.Format("经脉功能在通过{0}关后解锁", MonoSinglton<GameConfigMgr>.Instance.gameConfig.unlockAcupointLevel - 1));
            return;
        }
        MonoSinglton<UIMgr>.Instance.OpenUI<UI_Acupoints>("UI_Acupoints");
    }
    /// <summary>
    /// When locked, it shows a popup. With stories left today and the wait under 0.5 s, the story
    /// opens; with time still to wait, an ad popup offers a reset. With no stories left, nothing
    /// opens.
    /// </summary>
    private void OpenPlot()
    {
        if (this.MissionButton.transform.Find("lock").gameObject.activeSelf)
        {
            Utils.ShowSignPopups2(string.Format("剧情功能在通过{0}关后解锁", MonoSinglton<GameConfigMgr>.Instance.gameConfig.unlockPlotLevel - 1));
            return;
        }
        if (MonoSinglton<GameManager>.Instance.GetPlayerData().storyShowCount > 0)
        {
            if (MonoSinglton<GameManager>.Instance.GetStoryShowRestTime() < 0.5f)
            {
                MonoSinglton<UIMgr>.Instance.OpenUI<UI_Story>("UI_Story");
            }
            else
            {
                MonoSinglton<UIMgr>.Instance.OpenUI<UI_AdPop>("UI_AdPop").OpenPop(UI_AdPop.ADType.RESETSTORY);
            }
        }
    }
    /// <summary>
    /// Once unlocked, the challenge opens only during a group battle. Below the unlock level, the
    /// lock child decides.
    /// </summary>
    private void OpenChallenge()
    {
        if (MonoSinglton<GameManager>.Instance.GetPlayerData().maxPassedSceneLevel >= MonoSinglton<GameConfigMgr>.Instance.gameConfig.unlockChallengeLevel)
        {
            if (!MonoSinglton<BattleManager>.Instance.isUnderGroupBattle)
            {
                Utils.ShowSignPopups2("现在不能进入挑战模式");
                return;
            }
        }
        else
        {
            if (this.ChallengeButton.transform.Find("lock").gameObject.activeSelf)
            {
                Utils.ShowSignPopups2(string.Format("挑战功能在通过{0}关后解锁", MonoSinglton<GameConfigMgr>.Instance.gameConfig.unlockChallengeLevel - 1));
                return;
            }
        }
        MonoSinglton<UIMgr>.Instance.OpenUI<UI_ChallengeManager>("UI_ChallengeManager");
    }

    /// <summary>
    /// Works only after level 23 and while the trash-can guide is unfinished. Storage full for 3 s
    /// of frames starts the guide, unless another guide is running. Any frame with free storage
    /// resets the timer.
    /// </summary>
    private void CheckTrashCanGuide()
    {
        if (MonoSinglton<GameManager>.Instance.GetPlayerData().maxPassedSceneLevel <= 23)
            return;
        if (MonoSinglton<GuideManager>.Instance.isFinishConditionGuide(GuideManager.ConditionGuideState.TrashCanGuide))
            return;
        if (ui_Shortage.isFull)
        {
            _shortageFullTimer += Time.deltaTime;
            if (_shortageFullTimer >= 3 && !MonoSinglton<GuideManager>.Instance.inGuide)
            {
                MonoSinglton<GuideManager>.Instance.StartConditionGuide(GuideManager.ConditionGuideState.TrashCanGuide);
            }
        }
        else
        {
            _shortageFullTimer = 0;
        }

    }

    /// <summary>
    /// Called from RefreshButtonUnlock. The acupoint guide starts once unlocked, and the challenge
    /// guide is handed to Update through the flag. The school guide starts only when progress
    /// equals its unlock level exactly. The double-attack guide starts on level 20 with no
    /// double-attack time.
    /// </summary>
    private void CheckSystemOpenGuide()
    {
        int maxPassedSceneLevel = MonoSinglton<GameManager>.Instance.GetPlayerData().maxPassedSceneLevel;
        var gameConfig = MonoSinglton<GameConfigMgr>.Instance.gameConfig;
        if (!MonoSinglton<GuideManager>.Instance.isFinishConditionGuide(GuideManager.ConditionGuideState.OpenAcupointGuide) && maxPassedSceneLevel >= gameConfig.unlockAcupointLevel)
        {
            MonoSinglton<GuideManager>.Instance.StartConditionGuide(GuideManager.ConditionGuideState.OpenAcupointGuide);
        }
        if (!MonoSinglton<GuideManager>.Instance.isFinishConditionGuide(GuideManager.ConditionGuideState.OpenChallengeGuide) && maxPassedSceneLevel >= gameConfig.unlockChallengeLevel)
        {
            showChallengeOpenGuide = true;
        }
        if (!MonoSinglton<GuideManager>.Instance.isFinishConditionGuide(GuideManager.ConditionGuideState.OpenSchoolGuide) && maxPassedSceneLevel == gameConfig.unlockSchoolLevel)
        {
            MonoSinglton<GuideManager>.Instance.StartConditionGuide(GuideManager.ConditionGuideState.OpenSchoolGuide);
        }
        if (MonoSinglton<GameManager>.Instance.GetCurrentSceneLevel().LevelID == 20 && MonoSinglton<GameManager>.Instance.GetDoubleAttackRestTime() == 0)
        {
            MonoSinglton<GuideManager>.Instance.StartConditionGuide(GuideManager.ConditionGuideState.IncaseDoubleAtkGuide);
        }
    }

    /// <summary>
    /// Ignored while already visible. The image and text start transparent, fade in over 0.5 s,
    /// hold, then fade out over 0.5 s after a 3.5 s delay. The image fade's completion hides the
    /// panel. CheckReferencePower fills the text while the panel is visible.
    /// </summary>
    public void ShowReferencePower()
    {
        if (RefrencePower.activeSelf)
            return;
        RefrencePower.transform.DOKill();
        RefrencePower.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
        Color textCol = RefrencePower.transform.GetComponentInChildren<Text>().color;
        RefrencePower.transform.GetComponentInChildren<Text>().color = new Color(textCol.r, textCol.g, textCol.b, 0f);
        RefrencePower.GetComponent<Image>().DOColor(Color.white, 0.5f).SetUpdate(true);
        RefrencePower.GetComponent<Image>().DOColor(new Color(1f, 1f, 1f, 0f), 0.5f).SetDelay(3.5f).SetUpdate(true).OnComplete(()=> { RefrencePower.SetActive(false); });

        RefrencePower.transform.GetComponentInChildren<Text>().DOColor(new Color(textCol.r, textCol.g, textCol.b, 1f), 0.5f).SetUpdate(true);
        RefrencePower.transform.GetComponentInChildren<Text>().DOColor(new Color(textCol.r, textCol.g, textCol.b, 0f), 0.5f).SetDelay(3.5f).SetUpdate(true);
        RefrencePower.gameObject.SetActive(true);
    }

    [Header("商店宝箱红点")]
    public TreasureData coinTreasure;
    public TreasureData freeBoxTreasure;
    public TreasureData maxBoxTreasure;

    /// <summary>
    /// The shop red dot shows when the coin or free box has ad uses left and its interval has
    /// passed. The max box needs only uses left, with no time check. Each lookup indexes PlayerData
    /// by boxId.
    /// </summary>
    private bool CheckTreasureRed()
    {
        int coinBoxADCount = MonoSinglton<GameManager>.Instance.GetPlayerData().BoxAdCount[coinTreasure.boxId];
        string coinBoxADTime = MonoSinglton<GameManager>.Instance.GetPlayerData().ADIntervalTime[coinTreasure.boxId];
        if (coinTreasure.adCount - coinBoxADCount > 0
            && this.getResetTime(this.coinTreasure, coinBoxADTime) < 0.5f)
        {
            return true;
        }

        int freeBoxADCount = MonoSinglton<GameManager>.Instance.GetPlayerData().BoxAdCount[freeBoxTreasure.boxId];
        string freeBoxADTime = MonoSinglton<GameManager>.Instance.GetPlayerData().ADIntervalTime[freeBoxTreasure.boxId];
        if (freeBoxTreasure.adCount - freeBoxADCount > 0 
            && this.getResetTime(this.freeBoxTreasure,freeBoxADTime) < 0.5f)
        {
            return true;
        }

        int maxBoxADCount = MonoSinglton<GameManager>.Instance.GetPlayerData().BoxAdCount[maxBoxTreasure.boxId];
        if (maxBoxADCount < maxBoxTreasure.adCount)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// time holds a DateTime.ToBinary value as text. The result is the seconds left of the
    /// interval, clamped to 0..intervalTime. For example, with interval 300: 120 s elapsed gives
    /// 180, 400 s gives 0, and a future last time gives 300.
    /// </summary>
    private float getResetTime(TreasureData treasure,string time)
    {
        DateTime nowTime = UnbiasedTime.Instance.Now();
        DateTime lastTime = DateTime.FromBinary(Int64.Parse(time));

        return Mathf.Clamp(treasure.intervalTime - (float)(nowTime - lastTime).TotalSeconds, 0, treasure.intervalTime);
    }

    /// <summary>
    /// CheckShowReborn opens UI_Reborn once this screen is on top, then clears the flag.
    /// </summary>
    public bool showReborn = false;

    private void CheckShowReborn()
    {
        if(!(MonoSinglton<UIMgr>.Instance.TopUI is UI_Main))
        {
            return;
        }
        if (showReborn)
        {
            showReborn = false;
            MonoSinglton<UIMgr>.Instance.OpenUI<UI_Reborn>("UI_Reborn");
        }
    }

    /// <summary>
    /// False before acupoints unlock. True when gaining is idle with daily count left, or when
    /// gaining has finished. Also true when stored power covers the next unlock: the last set's
    /// next acupoint, or acupoint 0 of set 1 when there are no sets.
    /// </summary>
    private bool CheckAcupointRed()
    {
        if (MonoSinglton<GameManager>.Instance.GetPlayerData().maxPassedSceneLevel < MonoSinglton<GameConfigMgr>.Instance.gameConfig.unlockAcupointLevel)
            return false;
        var data = MonoSinglton<GameManager>.Instance.GetAdditionData();
        if (!data.inGainAcuPower)
        {
            if (data.gainAcuPowerCount < MonoSinglton<GameConfigMgr>.Instance.gameConfig.DaylyGainAcuCount)
            {
                return true;
            }
        }
        else
        {
            if (MonoSinglton<GameManager>.Instance.GetGainAcuRestTime() <= 0)
            {
                return true;
            }
        }

        if (data.playerAcupoints.Count > 0)
        {
            var acuppoint = data.playerAcupoints[data.playerAcupoints.Count - 1];
            if (!acuppoint.isAllAcuUnlock())
            {
                if(data.acuPower >= acuppoint.GetAcupoint(acuppoint.unlockIndex).needMat)
                return true;
            }
        }
        else
        {
            if(data.acuPower >= MonoSinglton<GameConfigMgr>.Instance.FindAcupointsData(1).acupoints[0].needMat)
            return true;
        }

        return false;
    }

    /// <summary>
    /// Last level id whose reference power was computed; the text is rebuilt only when the id
    /// changes.
    /// </summary>
    int cachedReferenceLevelId = 0;
    /// <summary>
    /// Acts only while the panel is visible. The target is the next multiple of 5 after the current
    /// level, e.g. 12 gives 15 and 15 gives 20. Once the level is above MaxSceneLevel - 5, the
    /// target is MaxSceneLevel.
    /// </summary>
    private void CheckReferencePower()
    {
        if (RefrencePower.activeSelf)
        {
            int id = MonoSinglton<GameConfigMgr>.Instance.MaxSceneLevel;
            if (MonoSinglton<GameManager>.Instance.GetCurrentSceneLevel().LevelID <= MonoSinglton<GameConfigMgr>.Instance.MaxSceneLevel - 5)
            {
                id = (MonoSinglton<GameManager>.Instance.GetCurrentSceneLevel().LevelID / 5 + 1) * 5;
            }
            if(cachedReferenceLevelId == id)
            {
                return;
            }
            cachedReferenceLevelId = id;
            SceneLevelData sceneData = MonoSinglton<GameConfigMgr>.Instance.FindSecenLevelData(cachedReferenceLevelId);
            // A non-boss target logs an error and leaves the text as it was. The id is already
            // cached, so that id is not tried again.
            if (!sceneData.isBossLevel)
            {
                Debug.LogError("推荐战力关卡不是Boss关卡!");
                return;
            }
            EnemyData enemyData = MonoSinglton<GameConfigMgr>.Instance.FindEnemyDataByUid(sceneData.levelSpawnData.spawnList[0].EnemyIdentity);
            // The first spawned enemy's average SkillRate scales refrencePowerRate *
            // 1.5^sceneLevelMulti. For example, rate 100, multi 4 and average 1.2 give 100 *
            // 5.0625 * 1.2 = 607.5.
            float totalSkillPara = 1;
            float skillParaSum = 0;
            foreach (var item in enemyData.enemySkillList)
            {
                skillParaSum += item.SkillRate;
            }
            totalSkillPara = skillParaSum / enemyData.enemySkillList.Count;
            Debug.Log("推荐战力平均技能系数 = " + totalSkillPara + "，总系数 = " + skillParaSum + ",技能个数 = " + enemyData.enemySkillList.Count);
            double refrenceNumber = MonoSinglton<GameConfigMgr>.Instance.gameConfig.refrencePowerRate * Math.Pow(1.5, MonoSinglton<GameConfigMgr>.Instance.FindSecenLevelData(id).sceneLevelMulti);
            refrenceNumber *= totalSkillPara;

            if (refrenceNumber > 10000)
            {
                int index = 0;
                var num = Utils.FormatNumber(refrenceNumber, ref index);
                index--;
                var unit = index >= 0 ? MonoSinglton<GameConfigMgr>.Instance.gameConfig.moneyUnit[index] : "";
                RefrencePowerText.text = string.Format("下个强敌推荐战力：{0}", Utils.RoundNumberString(num) + unit);
            }
            else
            {
                RefrencePowerText.text = string.Format("下个强敌推荐战力：{0}", Utils.GetNumberString(refrenceNumber, "0"));
            }
        }
    }

    [Header("等级宝箱")]
    public RectTransform LvBoxRect;
    public Button LvBoxButon;
    public Text LvBoxText;
    public GameObject lvBoxEffect;
    public GameObject lvBoxIcon;
    

    /// <summary>
    /// Acts only when the box is hidden and hasRandomLvUp is set. It picks a random filled
    /// equipment slot (slot 0 if none is filled) and places the box above it by half the slot
    /// height plus 32. The button then bobs 10 units up and down without end. The listener is
    /// replaced each time, and on click it checks that the slot still holds a skill.
    /// </summary>
    public void ShowLvUpBox()
    {
        if (this.LvBoxRect.gameObject.activeSelf)
            return;
        if (MonoSinglton<GameManager>.Instance.hasRandomLvUp)
        {
            List<int> filledSlotList = new List<int>();
            for (int i = 0; i < ui_Equipement.SlotCount; i++)
            {
                if (!ui_Equipement.isSlotEmpty(i))
                {
                    filledSlotList.Add(i);
                }
            }
            int slotIndex = 0;
            if (filledSlotList.Count > 0)
            {
                slotIndex = filledSlotList[UnityEngine.Random.Range(0, filledSlotList.Count)];
            }
            var targetRect = ui_Equipement.equipSlots[slotIndex];
            LvBoxRect.position = targetRect.position;
            LvBoxRect.anchoredPosition += new Vector2(0f, targetRect.sizeDelta.y / 2f + 32f);
            this.LvBoxRect.gameObject.SetActive(true);
            LvBoxButon.image.rectTransform.DOKill();
            LvBoxButon.image.rectTransform.anchoredPosition = Vector2.zero;
            LvBoxButon.image.rectTransform.anchoredPosition += new Vector2(0, -10f);
            Vector2 targetPos = LvBoxButon.image.rectTransform.anchoredPosition + new Vector2(0, 10f);
            LvBoxButon.image.rectTransform.DOAnchorPos(targetPos, 0.4f).SetLoops(-1, LoopType.Yoyo).SetUpdate(true);
            LvBoxButon.onClick.RemoveAllListeners();
            LvBoxButon.onClick.AddListener(() =>
            {
                if (this.ui_Equipement.isSlotEmpty(slotIndex))
                {
                    Utils.ShowSignPopups2("格子中需要有武功才能升级");
                    return;
                }
                MonoSinglton<UIMgr>.Instance.OpenUI<UI_RandomLvUp>("UI_RandomLvUp").SetSkill(slotIndex, this.ui_Equipement.equipSkills[slotIndex]);
            });
        }
    }

    /// <summary>
    /// While the box is shown, updates its countdown and hides it when hasRandomLvUp clears. After
    /// that it returns early until ShowLvUpBox runs again. The effect and icon hide while another
    /// UI is on top.
    /// </summary>
    private void CheckLvUpBox()
    {
        if (!this.LvBoxRect.gameObject.activeSelf)
            return;
        this.LvBoxText.text = Utils.GetTimeString(MonoSinglton<GameManager>.Instance.GetRandomLvRestTime());
        this.LvBoxRect.gameObject.SetActive(MonoSinglton<GameManager>.Instance.hasRandomLvUp);
        this.lvBoxEffect.gameObject.SetActive(MonoSinglton<GameManager>.Instance.hasRandomLvUp && MonoSinglton<UIMgr>.Instance.TopUI is UI_Main);
        this.lvBoxIcon.gameObject.SetActive(MonoSinglton<GameManager>.Instance.hasRandomLvUp && MonoSinglton<UIMgr>.Instance.TopUI is UI_Main);
        
    }

    /// <summary>
    /// Picks the effect by group, puts it on the slot, moves it 10 toward the camera in z, and
    /// restarts it by toggling.
    /// </summary>
    public void ShowLvUpEffect(int slotIndex, SkillGroupData.GroupType groupType)
    {
        RectTransform effectRect = this.SkillLvUpEffects[(int)groupType];
        effectRect.position = this.ui_Equipement.equipSlots[slotIndex].position;
        effectRect.anchoredPosition3D = effectRect.anchoredPosition3D + new Vector3(0, 0, -10);
        effectRect.gameObject.SetActive(false);
        effectRect.gameObject.SetActive(true);
    }

    [Header("防反面板")]
    public RectTransform BlockMaskPanel;
    [Header("防反按钮")]
    public Button BlockButton;

    /// <summary>
    /// Cleared when a block starts; CheckBlockCD sets it again 0.4 s after the last tap.
    /// </summary>
    public bool canClickBlock { get; set; }
    private float _lastBlockTime;
    /// <summary>
    /// Acts only in scene-level mode, on boss levels, outside the cooldown. The tap time is
    /// recorded first. With a judge battle whose BattleTarget is false, the player enters
    /// BlockState from IdleState or ToghterMoveState. The player can also block again from
    /// BlockState after a successful block. Each block counts once and starts the cooldown; other
    /// states leave canClickBlock true.
    /// </summary>
    public void onBlock()
    {
        if (MonoSinglton<GameManager>.Instance.gameMode != GameManager.GameMode.SceneLevelMode)
            return;
        if (!MonoSinglton<GameManager>.Instance.GetCurrentSceneLevel().isBossLevel)
            return;
        if (!canClickBlock)
            return;
        _lastBlockTime = Time.realtimeSinceStartup;
        if (MonoSinglton<BattleManager>.Instance.curJudgeBattle != null && MonoSinglton<BattleManager>.Instance.curJudgeBattle.BattleTarget == false)
        {
            if(MonoSinglton<BattleManager>.Instance.playerCtl.CurState == "IdleState" || MonoSinglton<BattleManager>.Instance.playerCtl.CurState == "ToghterMoveState")
            {
                MonoSinglton<BattleManager>.Instance.playerCtl.SwitchState<BlockState>();
                canClickBlock = false;
                BlockHelper.UpdateBlockCount();
            }
            else if (MonoSinglton<BattleManager>.Instance.playerCtl.CurState == "BlockState" && MonoSinglton<BattleManager>.Instance.playerCtl.blockingSucceedFlag == true)
            {
                Debug.Log("连续格挡");
                MonoSinglton<BattleManager>.Instance.playerCtl.SwitchState<BlockState>();
                canClickBlock = false;
                BlockHelper.UpdateBlockCount();
            }
        }
    }

    /// <summary>
    /// Nothing to do while canClickBlock is true. Otherwise it allows blocking again 0.4 s of real
    /// time after _lastBlockTime.
    /// </summary>
    void CheckBlockCD()
    {
        if (canClickBlock)
            return;

        if(Time.realtimeSinceStartup - _lastBlockTime >= 0.4f)
        {
            canClickBlock = true;
        }
    }

    /// <summary>
    /// newSkillUpCD is the number of seconds required since newSkillUpShowTime. newSkillUpCounter
    /// counts the upgrades made in BuySkill since the last reset.
    /// </summary>
    public float newSkillUpCD;
    public float newSkillUpShowTime;
    public int newSkillUpCounter;
    public bool isFirstShowNewSkillUp = false;
    /// <summary>
    /// Opens UI_NewSkillLvUp only when all three hold: progress has reached NewSkillUpUnlockLevel,
    /// at least newSkillUpCD real seconds have passed since the last reset, and the counter has
    /// reached NewSkillUpShowCount. It resets nothing itself.
    /// </summary>
    public void CheckNewSkillUp(int slotIndex,UI_Skill ui_skill)
    {
        if (MonoSinglton<GameManager>.Instance.GetPlayerData().maxPassedSceneLevel < MonoSinglton<GameConfigMgr>.Instance.gameConfig.NewSkillUpUnlockLevel)
            return;
        float intervalTime = Time.realtimeSinceStartup - newSkillUpShowTime;
        if (intervalTime < newSkillUpCD)
            return;
        if (newSkillUpCounter >= MonoSinglton<GameConfigMgr>.Instance.gameConfig.NewSkillUpShowCount)
        {
            var ui = MonoSinglton<UIMgr>.Instance.OpenUI<UI_NewSkillLvUp>("UI_NewSkillLvUp");
            ui.SetSkill(slotIndex, ui_skill);
            ui.NotifyCDAndCount(intervalTime, newSkillUpCounter);
            Tea.onEvent("insight_appear", null);
        }
    }

    /// <summary>
    /// Restarts both the upgrade count and the cooldown clock.
    /// </summary>
    public void ResetNewSkillUp()
    {
        newSkillUpCounter = 0;
        newSkillUpShowTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Moves in 5 s steps. Increases have no cap; decreases stop at MinNewSkillUpCD. For example,
    /// CD 20 with a minimum of 18 drops to 18 and then stays there.
    /// </summary>
    public void ChangeSkillUpCD(bool increase)
    {
        if (increase)
        {
            newSkillUpCD += 5f;
        }
        else
        {
            newSkillUpCD = Mathf.Max(newSkillUpCD - 5, MonoSinglton<GameConfigMgr>.Instance.gameConfig.MinNewSkillUpCD);
        }
    }
}
