/*
 * Drives the challenge map screen. On start it sizes the stage buttons and map grid from the
 * canvas width. When the grid is empty, it adds one map item per configured challenge and adds
 * zero counts to the saved challengeResult list. Then it selects a map. challengeResult[map] is
 * the progress count for that map: ChooseMap reads it to draw five stage buttons and a sixth box
 * button, wire their clicks, and store the next stage in _challengeItem for BindChallenge.
 * ChallengeWin, which is also the reward box callback, raises the count, may move CurMapIndex on
 * and redraws. OnView enters challenge mode and Back returns to scene-level mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_ChallengeManager : UIBase
{
    public Image ChallengeIcon;
    public RectTransform MapGroup;
    public RectTransform ChallengeGroup;
    private ChallengeData _challenge;
    private ChallengeData.ChallengeItem _challengeItem;
    public ChalllengeMapItem mapTemplate;
    public RectTransform PointIndex;
    public Button PointTips;

    public int CurMapIndex { get; private set; }
    public Text ChallengeName;

    [HideInInspector]
    public bool hasInit;

    private void Start()
    {
        // Side of each square stage button: (canvas width − 60 − 50) / 6, where 60 is the 30+30
        // padding and 50 is the five gaps of 10 set below. A 720-wide canvas gives (720 − 110) / 6
        // ≈ 101.7.
        float size = (MonoSinglton<UIMgr>.Instance.canvasWidth - 60 - 50) / 6.0f;

        ChallengeGroup.GetComponent<HorizontalLayoutGroup>().padding = new RectOffset(30, 30, 0, 0);
        ChallengeGroup.GetComponent<HorizontalLayoutGroup>().spacing = 10;

        for (int i = 0; i < ChallengeGroup.childCount; i++)
        {
            ChallengeGroup.GetChild(i).GetComponent<RectTransform>().sizeDelta = new Vector2(size, size);
        }

        var grid = MapGroup.GetComponent<GridLayoutGroup>();
        // Horizontal gap between three grid cells: half of what is left after three cell widths
        // and 30 more units. A 720 canvas with 200-wide cells gives (720 − 600 − 30) × 0.5 = 45.
        float width = (MonoSinglton<UIMgr>.Instance.canvasWidth - 3 * grid.cellSize.x - 10 - 20) * 0.5f;
        grid.spacing = new Vector2(width, grid.spacing.y);

        // Stays 0 unless some map qualifies to move on; each qualifying map overwrites it, so the
        // last qualifying map in config order decides.
        int chooseMapIndex = 0;
        // Map items are only created when the grid has no children; otherwise chooseMapIndex stays
        // 0.
        if (MapGroup.childCount == 0)
        {
            foreach (var challenge in MonoSinglton<GameConfigMgr>.Instance.ChallengeDatas)
            {
                //Add New Map
                GameObject obj = GameObject.Instantiate<GameObject>(mapTemplate.gameObject, MapGroup);

                //Check Map MinMap
                if (challenge.mapIndex >= MonoSinglton<GameManager>.Instance.GetAdditionData().challengeResult.Count)
                {
                    // Appends zero counts to the saved challengeResult list, because the check
                    // below indexes that list by mapIndex.
                    for (int i = 0; i < challenge.mapIndex - MonoSinglton<GameManager>.Instance.GetAdditionData().challengeResult.Count + 1; i++)
                    {
                        MonoSinglton<GameManager>.Instance.GetAdditionData().challengeResult.Add(0);
                    }
                }

                //Setup Info
                obj.GetComponent<ChalllengeMapItem>().SetupMap(challenge);

                // Moves the starting selection to the next map when three things hold: this map's
                // count has reached 6, a next map exists, and the player's highest passed scene
                // level reaches that map's unlockLevel. In ChooseMap, a count of 5 shows the box
                // as ready and 6 shows it opened.
                if (MonoSinglton<GameManager>.Instance.GetAdditionData().challengeResult[challenge.mapIndex] >= 6
                    && challenge.mapIndex < MonoSinglton<GameConfigMgr>.Instance.ChallengeDatas.Count-1
                    && MonoSinglton<GameManager>.Instance.GetPlayerData().maxPassedSceneLevel>=MonoSinglton<GameConfigMgr>.Instance.ChallengeDatas[challenge.mapIndex+1].unlockLevel)
                {
                    chooseMapIndex = challenge.mapIndex + 1;
                }
            }
        }
        //Move Select Map
        ChooseMap(chooseMapIndex);
    }

    /// <summary>
    /// Hides the tip popup and puts its default text back, so a later open that sets no stage tip
    /// shows that text.
    /// </summary>
    public void ClosePop()
    {
        ChallengePop.GetComponentInChildren<Text>().text = "在挑战模式中，内力无法发挥作用，敌人会比普通关卡更强。挑战成功可以获得装备。";
        ChallengePop.SetActive(false);

    }
    public void BindChallenge()
    {
        // Closes this screen before opening the stage screen, which gets the stage item picked in
        // ChooseMap. A map whose five stages are won has no stage left to fight.
        if (MonoSinglton<GameManager>.Instance.GetAdditionData().challengeResult[CurMapIndex] >= 5)
            return;
        MonoSinglton<UIMgr>.Instance.CloseUI(Identity, false);
        // _challengeItem was set by the last ChooseMap only when the count was below 5, and the
        // guard above ensures that for CurMapIndex.
        MonoSinglton<UIMgr>.Instance.OpenUI<UI_ChallengeMode>("UI_ChallengeMode").SetupChallenge(_challengeItem);
    }

    public override void OnView()
    {
        // Runs each time the screen is shown: it enters challenge mode, clears enemies, revives
        // the player to idle with no buffs, hides the main bar and sets the map background.
        base.OnView();
        //Switch On Challenge Mode
        MonoSinglton<GameManager>.Instance.SetGameMode(GameManager.GameMode.ChallengeMode);

        //Clear Scene Style
        MonoSinglton<BattleManager>.Instance.EndBattleAndClearAllEnemy();

        //Reset Input State
        MonoSinglton<BattleManager>.Instance.playerCtl.Status.Reborn();
        MonoSinglton<BattleManager>.Instance.playerCtl.SwitchState<IdleState>();

        //Show Player Bar
        MonoSinglton<BattleManager>.Instance.playerCtl.ClearAllBuff();
        MonoSinglton<UIMgr>.Instance.OpenUI<UI_Main>("UI_Main").HideBar();

        //Set Scene Bg
        MonoSinglton<BackgroundManager>.Instance.CheckChangeChallengeBg(CurMapIndex);

        // The battle stays paused while the player browses maps.
        MonoSinglton<GameManager>.Instance.PauseBattle();

        // The first view leaves map selection to Start. Later views redraw CurMapIndex so that
        // counts earned while the screen was hidden show up.
        if (!hasInit)
            hasInit = true;
        else
            ChooseMap(CurMapIndex);
        ui_ChallengeSwap.RefreshState();
    }

    /// <summary>
    /// After a 0.5 s delay it calls ChallengeLevelUp for the current map. It then applies the same
    /// advance rule as Start: a count of 6 moves to the next map if one exists and is unlocked. The
    /// redraw happens either way.
    /// </summary>
    public void ChallengeWin()
    {
        MonoSinglton<TimerManager>.Instance.ApplyTimer(0.5f, () => {
            MonoSinglton<GameManager>.Instance.ChallengeLevelUp(CurMapIndex);
            if (MonoSinglton<GameManager>.Instance.GetAdditionData().challengeResult[CurMapIndex] >= 6 && CurMapIndex < MonoSinglton<GameConfigMgr>.Instance.ChallengeDatas.Count - 1
                && MonoSinglton<GameManager>.Instance.GetPlayerData().maxPassedSceneLevel >= MonoSinglton<GameConfigMgr>.Instance.ChallengeDatas[CurMapIndex + 1].unlockLevel)
            {
                CurMapIndex++;
            }
            ChooseMap(CurMapIndex);
        });
    }

    /// <summary>
    /// Redraws the screen for one map from its saved count. With count 2, stages 1–2 show WinBg and
    /// the Win mark, and stages 3–5 show UnLockBg and Lock. The marker and the tip button sit on
    /// stage 3, and _challengeItem becomes ChallengeItems[2].
    /// </summary>
    public void ChooseMap(int mapIndex)
    {
        // Hides any award tip left over from the previous selection.
        AwardTips.SetActive(false);

        //Set Select State
        ChalllengeMapItem[] items = MapGroup.GetComponentsInChildren<ChalllengeMapItem>();
        for (int i = 0; i < items.Length; i++)
        {
            // Grid position i is treated as map index i, so the item order must follow
            // ChallengeDatas.
            items[i].setSelect(i == mapIndex);
            items[i].CheckMap();
        }

        CurMapIndex = mapIndex;
        _challenge = MonoSinglton<GameConfigMgr>.Instance.ChallengeDatas[mapIndex];

        ChallengeIcon.sprite = _challenge.mapIcon;
        ChallengeName.text = _challenge.mapName;
        int index = MonoSinglton<GameManager>.Instance.GetAdditionData().challengeResult[mapIndex];
        for (int i = 0; i < 6; i++)
        {
            Transform trans = ChallengeGroup.GetChild(i).transform;
            // Listeners are cleared on every redraw so repeated ChooseMap calls don't stack
            // handlers.
            ChallengeGroup.GetChild(i).GetComponent<Button>().onClick.RemoveAllListeners();
            // Children 0–4 are the five stages; child 5 is the reward box.
            if (i < 5)
            {
                trans.GetComponent<Image>().sprite = i < index ? WinBg : UnLockBg;
                trans.Find("Win").gameObject.SetActive(i < index);
                trans.Find("Lock").gameObject.SetActive(i >= index);
                trans.Find("Num").gameObject.GetComponentInChildren<Text>().text = string.Format("{0}", i + 1);
            }
            else
            {
                Transform boxTrans = trans.Find("BoxImage");
                if (boxTrans != null)
                {
                    // The box sprite stays closed up to count 5 and shows open from 6.
                    boxTrans.gameObject.GetComponent<Image>().sprite = index <= 5 ? _challenge.awardConfig.boxImage : _challenge.awardConfig.boxOpenImage;
                }
            }
        }
        // The marker hides once the count reaches 6, and the tip button once all five stages are
        // won (count 5).
        PointIndex.gameObject.SetActive(index < 6);
        PointTips.gameObject.SetActive(index < 5);
        if (index >= 5)
        {
            if (index == 5)
            {
                // At count 5 the marker moves onto the box. Clicking the box reports an open_box
                // event and removes its own listener, so it fires once per redraw. It then shows
                // the reward screen with ChallengeWin as the callback.
                PointIndex.SetParent(ChallengeGroup.GetChild(5).transform);
                PointIndex.anchoredPosition3D = Vector3.zero;
                ChallengeGroup.GetChild(5).GetComponent<Button>().onClick.AddListener(() =>
                {
                    Tea.onEvent("open_box", new Dictionary<string, object>()
                    {
                        {"box_type","challengeBox" },
                        { "box_source","challenge" },
                        { "open_type","free"}
                    });
                    ChallengeGroup.GetChild(5).GetComponent<Button>().onClick.RemoveAllListeners();
                    MonoSinglton<UIMgr>.Instance.OpenUI<UI_Reward>("UI_Reward").ShowReward(
                        _challenge.awardConfig,
                        ChallengeWin);
                });
            }
        }
        else
        {
            // Counts 0–4 pick the next unbeaten stage, so ChallengeItems must have more entries
            // than the count.
            _challengeItem = _challenge.ChallengeItems[index];
            // Clicking the current stage opens its tip only if challengeTips has an entry at this
            // index.
            ChallengeGroup.GetChild(index).GetComponent<Button>().onClick.AddListener(() =>
            {
                if (_challenge.challengeTips == null || _challenge.challengeTips.Count <= index)
                    return;
                ChallengePop.SetActive(true);
                ChallengePop.GetComponentInChildren<Text>().text = _challenge.challengeTips[index];
            });
            // Before the box is ready, clicking it shows the award description for 2 s. The
            // activeInHierarchy check ignores clicks while the description is up, and CloseTips
            // hides it.
            ChallengeGroup.GetChild(5).GetComponent<Button>().onClick.AddListener(() =>
            {
                if (AwardTips.activeInHierarchy)
                    return;
                AwardTips.SetActive(true);
                AwardTips.GetComponentInChildren<Text>().text = _challenge.awardConfig.awardDesc;
                Invoke("CloseTips", 2);
            });
            //Move Label Challenge Index
            PointIndex.SetParent(ChallengeGroup.GetChild(index).transform);
            PointIndex.anchoredPosition3D = Vector3.zero;
            // The tip button is cleared and rewired on each redraw, and it is hidden when no tip
            // text exists for this stage.
            PointTips.onClick.RemoveAllListeners();
            if (_challenge.challengeTips == null || _challenge.challengeTips.Count <= index)
            {
                PointTips.gameObject.SetActive(false);
            }
            else
            {
                PointTips.gameObject.SetActive(true);
                PointTips.onClick.AddListener(() =>
                {
                    Debug.Log("点击了提示");
                    ChallengePop.SetActive(true);
                    ChallengePop.GetComponentInChildren<Text>().text = _challenge.challengeTips[index];
                });
            }
            // Moves the tip button onto the current stage and centres it there, like the marker.
            PointTips.transform.SetParent(ChallengeGroup.GetChild(index).transform);
            PointTips.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        }
        // Refreshes the sweep panel after each redraw.
        ui_ChallengeSwap.RefreshState();
    }

    void CloseTips()
    {
        AwardTips.SetActive(false);
    }

    public override void OnDisview()
    {
        // Strips every stage and box handler when the screen hides; ChooseMap wires them again on
        // the next view.
        foreach (var button in ChallengeGroup.GetComponentsInChildren<Button>())
        {
            button.onClick.RemoveAllListeners();
        }
        base.OnDisview();
    }

    /// <summary>
    /// 更新配置数据
    /// </summary>
    public void Back()
    {
        //将配置数据更新至主界面
        MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main").HideUI(false);

        // Clears the challenge enemies before the main screen is reopened.
        MonoSinglton<BattleManager>.Instance.EndBattleAndClearAllEnemy();
        var main = MonoSinglton<UIMgr>.Instance.OpenUI<UI_Main>("UI_Main");


        //角色装备信息
        MonoSinglton<BattleManager>.Instance.playerCtl.playerEquipGroup = main.ui_Equipement.GetEquipGroup();
        // Recomputes power after the scene-mode equipment group is put back on the player.
        MonoSinglton<BattleManager>.Instance.playerCtl.Status.RefreshPower();

        //恢复普通模式
        MonoSinglton<GameManager>.Instance.SetGameMode(GameManager.GameMode.SceneLevelMode);

        // Restarts the normal scene battle only after the mode has been switched back.
        MonoSinglton<GameManager>.Instance.BeginSceneLevelBattle();
        MonoSinglton<BattleManager>.Instance.playerCtl.SwitchState<IdleState>();

        //设置普通战斗场景背景
        MonoSinglton<BackgroundManager>.Instance.SetNormalBg();

        MonoSinglton<UIMgr>.Instance.CloseUI(Identity, false);
    }

    [Header("挑战扫荡")]
    public UI_ChallengeSwap ui_ChallengeSwap;


    public Sprite WinBg;
    public Sprite UnLockBg;

    public GameObject AwardTips;
    public GameObject ChallengePop;


}
