/*
 * Runs the blocking mini-game screen. OnView clears the scene battle, switches GameManager to
 * blocking mode and hides the main UI. It then picks the day's enemy from the configured spawn
 * list and shows up to four of its skills. OnDisview switches back and restarts the scene level
 * battle. The block button moves the player into BlockState when the judged attack allows it; a
 * 0.4 second real-time cooldown, checked each frame, then gates the next press. showResult opens
 * the win screen at once, or the lose screen after one second.
 */
using Logic.Firebase;
using System;
using UnityEngine;
using UnityEngine.UI;

public class UI_BlockingMode : UIBase
{
    public Button backButton;
    public Button blockButton;
    public Button battleButton;

    public bool canClickBlock { get; set; }
    public EnemyData curEnemyData;
    public Image enemyHeadIcon;
    public RectTransform[] enemySkills;
    public int succeedRoundCount;
    /// <summary>
    /// Real time of the last block press that passed the mode and cooldown checks; CheckBlockCD
    /// measures the cooldown from it.
    /// </summary>
    private float _lastBlockTime;

    void Start()
    {
        backButton.onClick.AddListener(OnBack);
        battleButton.onClick.AddListener(BeginBlockingBattle);
        blockButton.onClick.AddListener(onBlock);
    }

    public override void OnView()
    {
        base.OnView();

        OnEnterBlockingMode();
        canClickBlock = true;
        battleButton.gameObject.SetActive(true);

        // The enemy rotates with the days since blocking opened; day 40, open day 35 and 3 spawn
        // entries give 5 % 3 = 2. Math.Abs keeps the index non-negative if the current day is
        // below the open day.
        var curIndex = Math.Abs(MonoSinglton<GameManager>.Instance.GetPlayerData().dayOfYear - MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1().blockOpenDayOfYear);
        var total = MonoSinglton<GameConfigMgr>.Instance.gameConfig.BlockingModeSpawnList.Count;
        var finalIndex = curIndex % total;
        Debug.Log($"当前格挡关卡敌人索引 = {finalIndex}");
        var spawn = MonoSinglton<GameConfigMgr>.Instance.FindSpawnData(MonoSinglton<GameConfigMgr>.Instance.gameConfig.BlockingModeSpawnList[finalIndex]);
        // Only the first entry of the chosen spawn data determines the enemy.
        curEnemyData = MonoSinglton<GameConfigMgr>.Instance.FindEnemyDataByUid(spawn.spawnList[0].EnemyIdentity);
        enemyHeadIcon.sprite = curEnemyData.HeadIcon;
        //游戏开始后，敌人技能图标刷新
        for (int i = 0; i < 4; i++)
        {
            // Four skill slots are filled in order; slots past the enemy's skill count are hidden.
            if (i < curEnemyData.enemySkillList.Count)
            {
                var skillData = MonoSinglton<GameConfigMgr>.Instance.FindSkillData(curEnemyData.enemySkillList[i].SkillIdentity);
                enemySkills[i].Find("icon").GetComponent<Image>().sprite = curEnemyData.enemySkillList[i].SkillIcon;
                enemySkills[i].Find("icon/Text").GetComponent<Text>().text = skillData.skillTypeName;
                enemySkills[i].gameObject.SetActive(true);
            }
            else
            {
                enemySkills[i].gameObject.SetActive(false);
            }
        }

        // Two rounds per enemy skill plus one; an enemy with 3 skills gives 7.
        succeedRoundCount = curEnemyData.enemySkillList.Count * 2 + 1;
    }

    public override void OnDisview()
    {
        base.OnDisview();
        OnExitBlockingMode();
    }

    private void OnEnterBlockingMode()
    {
        // The player is put into NullState and the idle animation before enemies are cleared, so
        // no battle state carries into blocking mode.
        MonoSinglton<BattleManager>.Instance.playerCtl.SwitchState<NullState>();
        MonoSinglton<BattleManager>.Instance.playerCtl.CrossFade("Idle", 0, 1);
        MonoSinglton<BattleManager>.Instance.EndBattleAndClearAllEnemy();

        //切换主界面
        MonoSinglton<GameManager>.Instance.SetGameMode(GameManager.GameMode.BlockingMode);
        var ui_Main = MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>(StringHelper.UI_Main);
        ui_Main.HideUI(true);
        ui_Main.HideBar();
    }

    private void OnExitBlockingMode()
    {
        //切换主界面
        MonoSinglton<GameManager>.Instance.SetGameMode(GameManager.GameMode.SceneLevelMode);
        MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>(StringHelper.UI_Main).HideUI(false);

        //通用重置
        MonoSinglton<BattleManager>.Instance.playerCtl.SwitchState<NullState>();
        MonoSinglton<BattleManager>.Instance.playerCtl.CrossFade("Idle", 0, 1);
        // Physics on the player's rigidbody is turned back on before the scene level battle begins
        // again.
        MonoSinglton<BattleManager>.Instance.playerCtl.rigi.isKinematic = false;

        MonoSinglton<BattleManager>.Instance.EndBattleAndClearAllEnemy();
        MonoSinglton<GameManager>.Instance.BeginSceneLevelBattle();

    }

    private void BeginBlockingBattle()
    {
        MonoSinglton<GameManager>.Instance.BeginBlockingBattle();
        // The battle button is hidden once the battle starts, so it cannot be started a second
        // time.
        battleButton.gameObject.SetActive(false);
    }

    void OnBack()
    {
        MonoSinglton<UIMgr>.Instance.CloseUI(this.Identity, false);
        MonoSinglton<UIMgr>.Instance.OpenUI<UI_DailyMission>(StringHelper.UI_DailyMission);
    }

    // Update is called once per frame
    void Update()
    {
        CheckBlockCD();
    }

    /// <summary>
    /// Presses are ignored outside blocking mode or during cooldown. A block is accepted only when
    /// a judged attack exists with BattleTarget false. From IdleState or ToghterMoveState it starts
    /// a block; from BlockState it chains a block only if the last one succeeded. An accepted block
    /// locks presses and updates BlockHelper's count. _lastBlockTime is stamped even when no block
    /// is accepted.
    /// </summary>
    public void onBlock()
    {
        if (MonoSinglton<GameManager>.Instance.gameMode != GameManager.GameMode.BlockingMode)
        {
            return;
        }

        if (!canClickBlock)
        {
            return;
        }
        _lastBlockTime = Time.realtimeSinceStartup;

        if (MonoSinglton<BattleManager>.Instance.curJudgeBattle != null && MonoSinglton<BattleManager>.Instance.curJudgeBattle.BattleTarget == false)
        {
            //如果是不可以进行格挡的空状态，就格挡
            if (MonoSinglton<BattleManager>.Instance.playerCtl.CurState == "IdleState" || MonoSinglton<BattleManager>.Instance.playerCtl.CurState == "ToghterMoveState")
            {
                MonoSinglton<BattleManager>.Instance.playerCtl.SwitchState<BlockState>();
                canClickBlock = false;

                BlockHelper.UpdateBlockCount();
            }
            else if (MonoSinglton<BattleManager>.Instance.playerCtl.CurState == "BlockState" && MonoSinglton<BattleManager>.Instance.playerCtl.blockingSucceedFlag)
            {
                Debug.Log("连续格挡");
                MonoSinglton<BattleManager>.Instance.playerCtl.SwitchState<BlockState>();
                canClickBlock = false;

                BlockHelper.UpdateBlockCount();
            }
        }
    }

    private void CheckBlockCD()
    {
        if (canClickBlock)
        {
            return;
        }

        // realtimeSinceStartup is used, so the 0.4 second cooldown keeps running even when the
        // game clock is scaled or paused.
        var cd = 0.4f;
        float now = Time.realtimeSinceStartup;
        if (now - _lastBlockTime >= cd)
        {
            canClickBlock = true;
            return;
        }
    }

    public void showResult(bool win)
    {
        if (win)
        {
            MonoSinglton<UIMgr>.Instance.OpenUI<UI_BlockingWin>(StringHelper.UI_BlockingWin);
        }
        else
        {
            // The lose screen opens one second later through TimerManager, while a win opens its
            // screen immediately.
            MonoSinglton<TimerManager>.Instance.ApplyTimer(1, () =>
            {
                MonoSinglton<UIMgr>.Instance.OpenUI<UI_BlockingLose>(StringHelper.UI_BlockingLose);
            }, true);
        }
    }
}
