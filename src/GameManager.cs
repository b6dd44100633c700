/*
 * Holds the player's three save objects, gives the rest of the game methods to change them, and
 * keeps timed features and battle pausing in step with the UI. PlayerSaveData and AdditionSaveData
 * are written together by Save, which most mutators call. FixSaveDataPart1 is written on its own.
 * Awake must run Load before Start or Update read playerSaveData. In ShowMode, Test builds player
 * data in memory and Save and Load do nothing. Timed features store UnbiasedTime instants as
 * DateTime.ToBinary strings and work out remaining seconds when asked. Each frame Update handles
 * pausing, the offline-earnings popup, the two random events and a once-a-second offline timestamp
 * save.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using Umeng;
using SortType = GameManager.AdditionSaveData.SortTypeEnum;


/// <summary>
/// 游戏整体管理
/// </summary>
public class GameManager : MonoSinglton<GameManager>
{


    public SkillPreview skillPreview_1;
    public SkillPreview skillPreview_2;

    //BGM状态
    public BGMState bgmState = BGMState.Invaild;
    //游戏模式
    public GameMode gameMode { get; private set; }
    //游戏数据
    private PlayerSaveData playerSaveData = null;
    //存档数据2
    public AdditionSaveData additionSaveData = null;
    //存档数据3
    FixSaveDataPart1 fixSaveDataPart1 = null;

    public bool inAutoMergingAnima = false;

    /// <summary>
    /// 设置游戏模式
    /// </summary>
    /// <param name="mode"></param>
    public void SetGameMode(GameMode mode)
    {
        Debug.Log("Set Game Mode = " + mode);
        // gameMode gates the Begin*Battle methods, and each one refuses to start unless the mode
        // matches, so set the mode before calling them.
        gameMode = mode;
    }
    /// <summary>
    /// 获取存档数据
    /// </summary>
    /// <returns></returns>
    public PlayerSaveData GetPlayerData()
    {
        // Returns the live save object, not a copy, so a caller's edits persist the next time any
        // method calls Save.
        return playerSaveData;
    }
    /// <summary>
    /// 获取额外数据
    /// </summary>
    /// <returns></returns>
    public AdditionSaveData GetAdditionData()
    {
        return additionSaveData;
    }
    /// <summary>
    /// 获取存档数据3
    /// </summary>
    /// <returns></returns>
    public FixSaveDataPart1 GetFixSaveDataPart1()
    {
        return fixSaveDataPart1;
    }
    /// <summary>
    /// 获得装备
    /// </summary>
    /// <param name="equip">装备</param>
    public void GainEquipment(PlayerEquipment equip, bool isSuit = false)
    {
        // Suit pieces go straight onto the player's CEquipment and are neither pooled nor saved
        // here. Every other piece is appended to newShortageEquipments as its save string.
        if (isSuit)
        {
            //套装
            MonoSinglton<BattleManager>.Instance.playerCtl.GetComponent<CEquipment>().GainEquipment(equip);
            return;
        }
        //装备池
        additionSaveData.newShortageEquipments.Add(equip.ToSaveString());
        //装备总数量>=10,则解锁出售
        if (additionSaveData.newUsedEquipments.Count + additionSaveData.newShortageEquipments.Count >= 10)
        {
            additionSaveData.hasUnLockDestroy = true;
        }
        Save();
    }
    /// <summary>
    /// 失去装备
    /// </summary>
    /// <param name="equip"></param>
    public void RemoveEquipment(PlayerEquipment equip, bool isSuit = false)
    {
        if (isSuit)
        {
            // 套装
            MonoSinglton<BattleManager>.Instance.playerCtl.GetComponent<CEquipment>().LoseEquipment(equip);
            return;
        }
        // Matching is by save string, so with duplicates only the first equal entry is removed. An
        // absent piece gives -1 and returns without saving.
        int index = additionSaveData.newShortageEquipments.IndexOf(equip.ToSaveString());
        if (index < 0 || index >= additionSaveData.newShortageEquipments.Count)
        {
            return;
        }
        additionSaveData.newShortageEquipments.RemoveAt(index);
        Save();
    }
    /// <summary>
    /// 刷新装备
    /// </summary>
    /// <param name="playerEquipments">待刷新为的装备集合</param>
    public void RefreshEquipment(List<PlayerEquipment> playerEquipments)
    {
    }
    /// <summary>
    /// 广告展示次数加一
    /// </summary>
    public void NotifyAdShow()
    {
        // The counter is saved before the skin check runs, so an exception in CheckSkillRed cannot
        // lose the new count. The exception is logged and swallowed.
        additionSaveData.watchAdCount++;
        Save();

        try
        {
            CheckSkillRed();
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }
    }

    #region 掉落装备材料
    /// <summary>
    /// 获取玩家装备材料数量
    /// </summary>
    /// <returns></returns>
    public int getEquipMat()
    {
        return additionSaveData.equipMat;
    }
    /// <summary>
    /// 增加装备材料数量
    /// </summary>
    /// <param name="equipMat"></param>
    public void GainEquipMat(int equipMat, string method = "")
    {
        // The amount is not checked for sign. The balance is saved first and then reported to
        // Tea.getCoins under the "frozen" key with the caller's method tag.
        additionSaveData.equipMat += equipMat;
        Save();

        Tea.getCoins("frozen", method, equipMat, null);
    }
    /// <summary>
    /// 消耗装备材料货币
    /// </summary>
    /// <param name="equipMat"></param>
    /// <returns></returns>
    public bool CostEquipMat(int equipMat, string method = "")
    {
        // An equal amount is allowed and leaves 0. On failure nothing is changed, reported or
        // saved.
        if (additionSaveData.equipMat < equipMat)
        {
            //减少失败
            return false;
        }
        //减少成功
        additionSaveData.equipMat -= equipMat;

        // Unlike GainEquipMat, the spend is reported before Save runs.
        Tea.costCoins("frozen", method, equipMat, null);

        Save();
        return true;
    }
    #endregion

    #region 挑战模式奖励

    public void ChallengeLevelUp(int curMapIndex)
    {
        // challengeResult is indexed by map, and the List indexer throws for an index not yet
        // present. The default list is empty.
        additionSaveData.challengeResult[curMapIndex]++;
        Save();

        // Sends the map index and its new count after saving.
        GDTAD.sendChallengeWin(curMapIndex, additionSaveData.challengeResult[curMapIndex]);
    }

    #endregion


    /// <summary>
    /// 切换排序类型
    /// </summary>
    public void ChangeSortType()
    {
        // Flips between the only two SortTypeEnum values.
        additionSaveData.SortType = additionSaveData.SortType == SortType.SortByEquip ? SortType.SortByName : SortType.SortByEquip;
        Save();
    }

    public void RefreshFreeEquip()
    {
        // Rebuilds the free-treasure list from scratch, adding one PlayerEquipment at count 1 for
        // each TreasureInfo in the config asset.
        FreeTreasureData Treasuredata = Resources.Load<FreeTreasureData>("Config/Treasure/Treasure_Free");


        GetAdditionData().treasureFreeEquip.Clear();

        foreach (var TreasureInfo in Treasuredata.TreasureInfos)
        {
            PlayerEquipment playerEquipment;
            //如果是特定 装备
            if (TreasureInfo.mustInEquipment == true)
            {
                playerEquipment = new PlayerEquipment(TreasureInfo.equipIdentity, TreasureInfo.QualityLevel, 1);
            }
            else
            {
                if (!TreasureInfo.mustInType)
                {
                    // Random.Range with ints excludes the upper bound, so the type is 0 to 3. The
                    // draw is stored on the loaded TreasureInfo itself, not on a local copy.
                    TreasureInfo.EquipmentType = (EquipmentData.EquipmentTpye)UnityEngine.Random.Range(0, 4);
                }
                List<EquipmentData> equipmentDatas = MonoSinglton<GameConfigMgr>.Instance.FindEquipmentByType(TreasureInfo.EquipmentType);
                // Picks a uniform index from 0 to Count-1 among equipment of that type. An empty
                // list would make the indexer throw.
                int index = UnityEngine.Random.Range(0, equipmentDatas.Count);
                playerEquipment = new PlayerEquipment(equipmentDatas[index].Identity, TreasureInfo.QualityLevel, 1);
            }
            GetAdditionData().treasureFreeEquip.Add(playerEquipment.ToSaveString());
        }
        Save();

        // FindUI only finds an existing window, so a closed treasure UI is not opened, only
        // refreshed when present.
        UI_Treasure ui_Treasure = MonoSinglton<UIMgr>.Instance.FindUI<UI_Treasure>("UI_Treasure");
        if (ui_Treasure != null)
        {
            ui_Treasure.OnFreeChanged();
        }
    }
    //判断能否挑战此boss关卡
    public bool canChallengeBoss(int LevelID)
    {
        // Only the single level in failedBossLevel is blocked. The default of -1 blocks nothing.
        if (LevelID == playerSaveData.failedBossLevel)
        {
            return false;
        }
        return true;
    }
    public void SetChallengeBoss()
    {
        // Clears the block so NextSceneLevel may advance onto the failed boss level again.
        playerSaveData.failedBossLevel = -1;
        Save();
    }

    #region 武功相关
    /// <summary>
    /// 获取武功组
    /// </summary>
    /// <param name="groupType"></param>
    /// <returns></returns>
    public SkillGroup GetSkillGroup(SkillGroupData.GroupType groupType)
    {
        // Linear search comparing the stored int with the enum cast. Returns null when the player
        // has no group of that type; default data holds A, B and C.
        foreach (var item in GetPlayerData().playerSkillGroups)
        {
            if (item.groupType == (int)groupType)
            {
                return item;
            }
        }
        return null;
    }
    /// <summary>
    /// 保存武功组装备数据
    /// </summary>
    /// <param name="equipSkill"></param>
    public void SaveEquipmentData(List<string> equipSkill)
    {
        // Stores the caller's list reference itself, so later changes to that list also change the
        // save data.
        playerSaveData.equipSkills = equipSkill;
        Save();
    }
    /// <summary>
    /// 保存武功组缓存区数据
    /// </summary>
    /// <param name="shortageSkill"></param>
    public void SaveShortageData(List<string> shortageSkill)
    {
        playerSaveData.playerSkills = shortageSkill;
        Save();
    }

    #endregion

    #region  货币相关

    //显示用金钱
    public double displayMoney { get; private set; }
    //显示金钱单位
    public int moneyUnit { get; private set; }
    /// <summary>
    /// 获得金钱
    /// </summary>
    /// <param name="money"></param>
    public void GainMoney(double money)
    {
        // onMoneyChanged refreshes displayMoney and moneyUnit before the save, so the UI never
        // shows stale units.
        playerSaveData.AddMoney(money);
        onMoneyChanged();
        Save();
    }
    /// <summary>
    /// 花费金钱
    /// </summary>
    /// <param name="money"></param>
    /// <returns></returns>
    public bool CostMoney(double money)
    {
        // An exact balance is enough. On failure nothing changes and nothing is saved.
        if (playerSaveData.GetMoney() >= money)
        {
            playerSaveData.SubMoney(money);
            onMoneyChanged();
            Save();
            return true;
        }
        return false;
    }
    /// <summary>
    /// 获得银点
    /// </summary>
    /// <param name="coin"></param>
    public void GainCoin(double coin, string method = "")
    {
        playerSaveData.AddCoin(coin);

        // The cast truncates for reporting only: a gain of 2.7 is stored in full but reported as
        // 2. Coins have no display refresh like money.
        Tea.getCoins("gold", method, (int)coin, null);
        Save();


    }
    /// <summary>
    /// 花费银点
    /// </summary>
    /// <param name="coin"></param>
    /// <returns></returns>
    public bool CostCoin(double coin, string method = "")
    {
        if (playerSaveData.GetCoin() >= coin)
        {
            playerSaveData.SubCoin(coin);

            //消费银元
            Tea.costCoins("gold", method, (int)coin, null);

            Save();

            return true;
        }
        return false;
    }

    private void onMoneyChanged()
    {
        // onMoneyChange counts one unit per division by 10000. moneyUnit is one less, so money
        // under 10000 gives -1, and 123456789 gives about 1.2346 with moneyUnit 1.
        int unit = 0;
        displayMoney = playerSaveData.onMoneyChange(playerSaveData.GetMoney(), ref unit);
        moneyUnit = unit - 1;
    }


    #endregion

    #region 自动合成相关
    //获得剩余自动合成时间（s）
    public float GetAutoMergeRestTime()
    {
        // A timestamp of "0" decodes to tick 0, far in the past, so an auto-merge that was never
        // synced reports 0 seconds left.
        var now = UnbiasedTime.Instance.Now();

        var last = DateTime.FromBinary(long.Parse(playerSaveData.lastAutoMergeTime));

        // The window is the config duration scaled by the acupoint multiplier. For example, 60 s
        // times 1.5 gives 90 s.
        float clock = MonoSinglton<GameConfigMgr>.Instance.gameConfig.autoMergeDuration * MonoSinglton<BattleManager>.Instance.playerCtl.cAcupoint.GetAutoDurationMulti();

        // With the 90 s window, a sync 30 s ago leaves 60. Elapsed time past the window clamps to
        // 0, and a timestamp later than now clamps to the full window.
        return Mathf.Clamp(clock - (float)(now - last).TotalSeconds, 0, clock);
    }
    /// <summary>
    /// 同步自动合成时间
    /// </summary>
    public void SyncAutoMerge()
    {
        // Restarts a full window from the current unbiased time.
        playerSaveData.lastAutoMergeTime = UnbiasedTime.Instance.Now().ToBinary().ToString();
        Save();
    }

    #endregion

    #region 双倍伤害相关
    //获得双倍伤害剩余时间
    public float GetDoubleAttackRestTime()
    {
        // Takes the larger of the duration cached at sync time and the current config, so a later
        // config change cannot shorten a running boost. For example, a cache of 300 and a config
        // of 240 give 300.
        int duration = Math.Max(playerSaveData.cacheDoubleAttackDuration, MonoSinglton<GameConfigMgr>.Instance.gameConfig.doubleAttackDuration);

        // The multiplier is applied and truncated to whole seconds: 300 times 1.5 gives 450.
        duration = (int)(duration * MonoSinglton<BattleManager>.Instance.playerCtl.cAcupoint.GetAtkDurationMulti());
        var now = UnbiasedTime.Instance.Now();

        var last = DateTime.FromBinary(long.Parse(playerSaveData.lastDoubleAttackTime));

        return Mathf.Clamp((float)(duration - (now - last).TotalSeconds), 0, (float)duration);
    }
    /// <summary>
    /// 同步双倍伤害倒计时
    /// </summary>
    public void SyncDoubleAttack()
    {
        playerSaveData.lastDoubleAttackTime = UnbiasedTime.Instance.Now().ToBinary().ToString();
        // The cached duration is what GetDoubleAttackRestTime compares with the config. ResetBox
        // zeroes it once less than a second is left.
        playerSaveData.cacheDoubleAttackDuration = MonoSinglton<GameConfigMgr>.Instance.gameConfig.doubleAttackDuration;
        Save();

        // The player's status is synced after the save, so its health recalculation sees the new
        // timestamp.
        MonoSinglton<BattleManager>.Instance.playerCtl.Status.SyncDoubleTotalHealth();
    }

    #endregion

    #region 双倍金钱相关
    //获得双倍金钱剩余时间
    public float GetDoubleBonusRestTime()
    {
        // Same rule as the double-attack timer, but with the bonus cache, the money config
        // duration and the bonus multiplier.
        int duration = Math.Max(playerSaveData.cacheDoubleBonusDuration, MonoSinglton<GameConfigMgr>.Instance.gameConfig.doubleMoneyDuration);

        duration = (int)(duration * MonoSinglton<BattleManager>.Instance.playerCtl.cAcupoint.GetBonusDurationMulti());

        var now = UnbiasedTime.Instance.Now();

        var last = DateTime.FromBinary(long.Parse(playerSaveData.lastDoubleBonusTime));

        return Mathf.Clamp((float)(duration - (now - last).TotalSeconds), 0, (float)duration);
    }
    /// <summary>
    /// 同步双倍金钱倒计时
    /// </summary>  
    public void SyncDoubleBonus()
    {
        playerSaveData.lastDoubleBonusTime = UnbiasedTime.Instance.Now().ToBinary().ToString();
        // Cached for the same reason as the double-attack duration, and cleared by ResetBox the
        // same way.
        playerSaveData.cacheDoubleBonusDuration = MonoSinglton<GameConfigMgr>.Instance.gameConfig.doubleMoneyDuration;
        Save();
    }

    #endregion

    #region 剧情关卡相关

    /// <summary>
    /// 同步剧情关卡弹出
    /// </summary>
    public void SyncStoryShow()
    {
        // The count drops first. The timestamp is refreshed only while uses remain, so the call
        // that reaches 0 leaves the previous cooldown in place. From the default of 8, the eighth
        // call is that one.
        playerSaveData.storyShowCount--;
        if (playerSaveData.storyShowCount > 0)
        {
            playerSaveData.lastStoryShowTime = UnbiasedTime.Instance.Now().ToBinary().ToString();
        }
        Save();
    }
    //获取剧情关卡弹出剩余时间
    public float GetStoryShowRestTime()
    {
        var now = UnbiasedTime.Instance.Now();

        var last = DateTime.FromBinary(long.Parse(playerSaveData.lastStoryShowTime));

        // The interval minus the elapsed seconds, kept between 0 and the full interval.
        return Mathf.Clamp(MonoSinglton<GameConfigMgr>.Instance.gameConfig.storyShowIntervalTime - (float)(now - last).TotalSeconds, 0,
            MonoSinglton<GameConfigMgr>.Instance.gameConfig.storyShowIntervalTime);
    }
    /// <summary>
    /// 同步主界面辅助种类广告数量
    /// </summary>
    /// <param name="adType"></param>
    public void SyncMainAdCount(UI_AdPop.ADType adType)
    {
        // ADType values not listed here change no counter but still save. ResetBox with newDay set
        // zeroes all three counters.
        switch (adType)
        {
            case UI_AdPop.ADType.DOUBLEATTACK:
                playerSaveData.doubleAttackAdCount++;
                break;
            case UI_AdPop.ADType.DOUBLEBOUNS:
                playerSaveData.doubleBonusAdCount++;
                break;
            case UI_AdPop.ADType.RESETSTORY:
                playerSaveData.storyAdCount++;
                break;
        }
        Save();
    }
    /// <summary>
    /// 获取主界面辅助种类广告数量
    /// </summary>
    /// <param name="adType"></param>
    /// <returns></returns>
    public int GetMainAdCount(UI_AdPop.ADType adType)
    {
        switch (adType)
        {
            case UI_AdPop.ADType.DOUBLEATTACK:
                return playerSaveData.doubleAttackAdCount;
            case UI_AdPop.ADType.DOUBLEBOUNS:
                return playerSaveData.doubleBonusAdCount;
            case UI_AdPop.ADType.RESETSTORY:
                return playerSaveData.storyAdCount;
        }
        // Any ADType without a counter reads as 0.
        return 0;
    }

    #endregion

    #region 经验相关
    /// <summary>
    /// 获得经验
    /// </summary>
    /// <param name="exp"></param>
    public void GainExp(int exp)
    {
        // exp is a running total across levels, not per level. Once at max level, gains are
        // dropped. Levelling happens only through LevelUp.
        if (isMaxLevel())
        {
            return;
        }
        playerSaveData.exp += exp;
        Save();
    }
    /// <summary>
    /// 获得当前经验
    /// </summary>
    /// <returns></returns>
    public float GetCurExp()
    {
        return playerSaveData.GetCurExp();
    }
    /// <summary>
    /// 获得升级经验
    /// </summary>
    /// <returns></returns>
    public float GetCurUpExp()
    {
        return playerSaveData.GetCurUpExp();
    }
    /// <summary>
    /// 玩家满级了
    /// </summary>
    /// <returns></returns>
    public bool isMaxLevel()
    {
        // The last valid index is Count - 1, so with 10 level entries the player is at max from
        // level 9.
        if (playerSaveData.level >= MonoSinglton<GameConfigMgr>.Instance.gameConfig.levelInfos.Count - 1)
        {
            return true;
        }
        return false;
    }
    //是否可以升级
    public bool GetCanLvUp()
    {
        if (isMaxLevel())
        {
            return false;
        }
        // canLvUp compares total exp with the cumulative threshold that onLevelUp computed.
        return playerSaveData.canLvUp;
    }
    //升级
    public void LevelUp()
    {
        if (isMaxLevel())
        {
            return;
        }
        // exp is not reduced, because onLevelUp recomputes cumulative thresholds for the new level
        // from the same total.
        playerSaveData.level++;
        playerSaveData.onLevelUp();
        Save();

    }
    #endregion

    #region 关卡相关
    /// <summary>
    /// 获取当前关卡配置
    /// </summary>
    /// <returns></returns>
    public SceneLevelData GetCurrentSceneLevel()
    {
        // Looks up the config row for the saved current level.
        return MonoSinglton<GameConfigMgr>.Instance.FindSecenLevelData(playerSaveData.currentSceneLevel);
    }
    /// <summary>
    /// 开始展示模式
    /// </summary>
    public void BeginShowBattle()
    {
        // Assigns the mode directly, bypassing SetGameMode's log. BigMonsterMode shares ShowMode's
        // value, so checks against either name match.
        gameMode = GameMode.ShowMode;
        BeginBattle("TestSpawnData");
    }
    /// <summary>
    /// 开始挑战模式
    /// </summary>
    public void BeginChallengeBattle(string spawnId)
    {
        if (gameMode != GameMode.ChallengeMode)
        {
            Debug.LogError("Can't begin Challenge Battle Cause GameMode is Not ChallengeMode!");
            return;
        }
        // The order matters: enemies are cleared and the player is idled before resuming.
        // ResumeBattle only acts when paused and a battle screen is on top. BeginBattle then
        // refuses if BattleManager still reports a battle.
        MonoSinglton<BattleManager>.Instance.EndBattleAndClearAllEnemy();
        MonoSinglton<BattleManager>.Instance.playerCtl.SwitchState<IdleState>();
        ResumeBattle();
        BeginBattle(spawnId);
    }
    /// <summary>
    /// 前往上一关
    /// </summary>
    public void LastSceneLevel()
    {
        // The level cannot go below 1, and cannot step back onto a boss level. The change is not
        // saved here; the next Save writes it.
        if (playerSaveData.currentSceneLevel > 1 && !MonoSinglton<GameConfigMgr>.Instance.FindSecenLevelData(playerSaveData.currentSceneLevel - 1).isBossLevel)
        {
            playerSaveData.currentSceneLevel--;
            // RightScoll is called as named on the level bar after the level decreases.
            MonoSinglton<UIMgr>.Instance.OpenUI<UI_Main>("UI_Main").uiLevelBar.RightScoll();
        }
    }
    /// <summary>
    /// 前往下一关
    /// </summary>
    public void NextSceneLevel()
    {
        // Advances only below MaxSceneLevel. A boss level ahead is skipped over only when it is
        // the recorded failedBossLevel, in which case the method returns.
        if (playerSaveData.currentSceneLevel < MonoSinglton<GameConfigMgr>.Instance.MaxSceneLevel)
        {
            // Only boss levels are checked against failedBossLevel.
            if (MonoSinglton<GameConfigMgr>.Instance.FindSecenLevelData(playerSaveData.currentSceneLevel + 1).isBossLevel)
            {
                if (!canChallengeBoss(playerSaveData.currentSceneLevel + 1))
                {
                    return;
                }
            }
            // UI_Main is opened, or brought up, before the level changes, so the bar and buttons
            // below act on it.
            var uiMain = MonoSinglton<UIMgr>.Instance.OpenUI<UI_Main>("UI_Main");

            bool needRefreshButton = true;
            playerSaveData.currentSceneLevel++;
            // Everything in this block happens only the first time a level is reached, not when
            // returning to one already passed.
            if (playerSaveData.maxPassedSceneLevel < playerSaveData.currentSceneLevel)
            {
                playerSaveData.maxPassedSceneLevel = playerSaveData.currentSceneLevel;

                MonoSinglton<DailyMissionManager>.Instance.UpdateMissionCounter(DailyMissionType.PassLevel);

                // Each new maximum past the unlock level rewrites the open day to today. That
                // makes BeginBlockingBattle's day delta 0, so its rotation restarts at the first
                // spawn.
                if (playerSaveData.maxPassedSceneLevel > MonoSinglton<GameConfigMgr>.Instance.gameConfig.BlockingModeUnlockLevel)
                {
                    fixSaveDataPart1.blockOpenDayOfYear = playerSaveData.dayOfYear;
                    // Save does not write FixSaveDataPart1, so it is saved directly here.
                    Singlton<SaveDataMgr>.Instance.SavePlayerData(fixSaveDataPart1);
                }

                // Fires at levels 51, 101, 151 and so on, never at 1.
                if (playerSaveData.maxPassedSceneLevel > 1 && playerSaveData.maxPassedSceneLevel % 50 == 1)
                {
                    UI_Caricature ui_Caricature = MonoSinglton<UIMgr>.Instance.OpenUI<UI_Caricature>("UI_Caricature");
                    ui_Caricature.showMap = true;
                    // Level 51 gives (51-1)/50 = 1 and level 101 gives 2. With three parts, level
                    // 151 gives 3 % 3 = 0 and wraps around.
                    int index = (playerSaveData.maxPassedSceneLevel - 1) / 50;
                    index = index % MonoSinglton<GameConfigMgr>.Instance.gameConfig.CaricatureParts.Count;
                    ui_Caricature.SetCaricature(index);
                    // The button refresh is skipped on the step where the caricature opens.
                    needRefreshButton = false;
                }
            }
            uiMain.uiLevelBar.LeftScroll();
            if (needRefreshButton)
            {
                uiMain.RefreshButtonUnlock();
            }
            // The slot count from GetEquipmentSlotCount stops changing once the maximum reaches
            // 17, so refreshes are only needed below 18.
            if (playerSaveData.maxPassedSceneLevel < 18)
            {       
                uiMain.ui_Equipement.RefreshEquipSlotCount();
            }
        }

    }
    /// <summary>
    /// 开始关卡模式
    /// </summary>
    public void BeginSceneLevelBattle()
    {
        // Unlike challenge mode, a wrong mode is logged as information, not as an error.
        if (gameMode != GameMode.SceneLevelMode)
        {
            Debug.Log("Can't begin Scene Level Battle Cause GameMode is Not SceneLevelMode!");
            return;
        }
        var sceneLevel = MonoSinglton<GameConfigMgr>.Instance.FindSecenLevelData(playerSaveData.currentSceneLevel);

        //关卡事件埋点
        Umeng.GA.StartLevel(string.Format("level_{0}", playerSaveData.currentSceneLevel));
        // Starts the ThinkingAnalytics timer for the "gt_end_play" event alongside the Umeng level
        // start.
        ThinkingAnalytics.ThinkingAnalyticsAPI.TimeEvent("gt_end_play", "");

        // The BGM is switched only on a change of state, so consecutive normal levels keep the
        // track playing. The initial Invaild state makes the first level always start music.
        if (sceneLevel.isBossLevel)
        {
            if (bgmState != BGMState.Boss)
            {
                MonoSinglton<SoundMgr>.Instance.PlayBGM(MonoSinglton<GameConfigMgr>.Instance.gameConfig.BossLevelBgm);
                bgmState = BGMState.Boss;
            }
        }
        else
        {
            if (bgmState != BGMState.Normal)
            {
                MonoSinglton<SoundMgr>.Instance.PlayBGM(MonoSinglton<GameConfigMgr>.Instance.gameConfig.NormalLevelBgm);
                bgmState = BGMState.Normal;
            }
        }
        // The battle starts only when the level fade finishes.
        MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main").ShowLevelFade(sceneLevel.LevelID, () =>
             {
                 // The mode is checked again because it may have changed while the fade played.
                 if (gameMode == GameMode.SceneLevelMode)
                 {
                     MonoSinglton<BattleManager>.Instance.EndBattleAndClearAllEnemy();
                     BeginBattle(sceneLevel.levelSpawnData.Identity);
                 }
             });
    }


    #endregion

    #region 连续作战模式
    //开始连续作战战斗
    public void BeginBlockingBattle()
    {
        if (gameMode != GameMode.BlockingMode)
        {
            return;
        }
        // dayDelta % count picks the day's spawn. With an open day of 100, today 103 and 7 spawns,
        // index 3 is used. An empty list would divide by zero.
        int count = MonoSinglton<GameConfigMgr>.Instance.gameConfig.BlockingModeSpawnList.Count;
        int currentDayOfYear = MonoSinglton<GameManager>.Instance.GetPlayerData().dayOfYear;
        int openDayOfYear = MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1().blockOpenDayOfYear;
        // The day index depends on dayOfYear only, so dayDelta can go negative when the year
        // turns; Abs keeps the index non-negative, as the preview does.
        int dayDelta = Math.Abs(currentDayOfYear - openDayOfYear);
        // The spawn id comes from config by rotation, not from the current scene level.
        string spawnUid = MonoSinglton<GameConfigMgr>.Instance.gameConfig.BlockingModeSpawnList[dayDelta % count];
        BeginBattle(spawnUid);
    }



    #endregion
    private void BeginBattle(string spawnUid)
    {
        // Refuses to start while either battle flag is set, logging both flags instead.
        if (MonoSinglton<BattleManager>.Instance.isUnderGroupBattle || MonoSinglton<BattleManager>.Instance.isUnderSingleBattle)
        {
            Debug.LogError("isUnderGroup = " + MonoSinglton<BattleManager>.Instance.isUnderGroupBattle + ",isUnderSingle = " + MonoSinglton<BattleManager>.Instance.isUnderSingleBattle);
            return;
        }
        MonoSinglton<BattleManager>.Instance.BeginBattle(spawnUid);
    }


    private void Test()
    {
        // Builds default player data in memory without SaveDataMgr. Only the ShowMode path in
        // Awake calls this.
        playerSaveData = new PlayerSaveData().GetDefault<PlayerSaveData>();
        // Fills the first three "Null" storage slots in order.
        AddPlayerSkill("A,1");
        AddPlayerSkill("B,1");
        AddPlayerSkill("C,1");
        playerSaveData.maxSkillLevel = MonoSinglton<GameConfigMgr>.Instance.gameConfig.minMergeLv - 1;
    }

    /// <summary>
    /// Puts the skill in the first "Null" slot of playerSkills and returns false when none is free.
    /// Default data has 10 slots. Nothing is saved here.
    /// </summary>
    public bool AddPlayerSkill(string SkillIdentity)
    {
        for (int i = 0; i < playerSaveData.playerSkills.Count; i++)
        {
            if (playerSaveData.playerSkills[i] == "Null")
            {
                playerSaveData.playerSkills[i] = SkillIdentity;
                return true;
            }
        }
        return false;
    }


    public void onGainSkill(string identity)
    {

    }

    /// <summary>
    /// 存档
    /// </summary>
    public void Save()
    {
        // Does nothing in ShowMode, where no save data was loaded.
        if (MonoSinglton<GameConfigMgr>.Instance.gameConfig.ShowMode)
        {
            return;
        }
        // SetCanSave(false) blocks all writes until it is set to true again.
        if (!CanSave)
        {
            return;
        }

        // The private balances are copied into the public string fields that onLoadData parses
        // back.
        playerSaveData.saveMoney = playerSaveData.GetMoney().ToString();

        playerSaveData.saveCoin = playerSaveData.GetCoin().ToString();

        Singlton<SaveDataMgr>.Instance.SavePlayerData(playerSaveData);
        // Only these two objects are written. FixSaveDataPart1 changes must be saved separately.
        Singlton<SaveDataMgr>.Instance.SavePlayerData(additionSaveData);
    }

    /// <summary>
    /// 取档
    /// </summary>
    public void Load()
    {
        if (MonoSinglton<GameConfigMgr>.Instance.gameConfig.ShowMode)
        {
            return;
        }
        // onLoadData must run before onMoneyChanged: it parses the money strings, rebuilds the
        // purchase lookup and sets the exp thresholds.
        playerSaveData = Singlton<SaveDataMgr>.Instance.LoadPlayerData<PlayerSaveData>();
        playerSaveData.onLoadData();
        onMoneyChanged();

        // Both extra save objects are loaded only on this non-ShowMode path.
        additionSaveData = Singlton<SaveDataMgr>.Instance.LoadPlayerData<AdditionSaveData>();

        fixSaveDataPart1 = Singlton<SaveDataMgr>.Instance.LoadPlayerData<FixSaveDataPart1>();
    }
    #region 离线收益计算
    /// <summary>
    /// 计算并显示离线收益
    /// </summary>
    /// <returns></returns>
    public double CalculateOfflineMoney()
    {
        // An empty timestamp means no offline time was ever recorded, so there are no earnings.
        if (string.IsNullOrEmpty(playerSaveData.lastOfflineTime))
        {
            return 0;
        }
        // Offline earnings unlock only after level 23 has been passed.
        if (playerSaveData.maxPassedSceneLevel < 23)
        {
            return 0;
        }
        var last = DateTime.FromBinary(long.Parse(playerSaveData.lastOfflineTime));
        // Seconds since the last recorded offline timestamp, on the unbiased clock.
        ulong gapTime = (ulong)(UnbiasedTime.Instance.Now() - last).TotalSeconds;

        // The gap is capped before the minimum check, so a very long absence still pays the
        // maximum.
        if (gapTime > MonoSinglton<GameConfigMgr>.Instance.gameConfig.offlineMaxTime)
        {
            gapTime = MonoSinglton<GameConfigMgr>.Instance.gameConfig.offlineMaxTime;
        }

        // Gaps shorter than the minimum pay nothing at all, not a pro-rated amount.
        if (gapTime < MonoSinglton<GameConfigMgr>.Instance.gameConfig.offlineMinTime)
        {
            return 0;
        }
        Debug.Log("Check offline Time = " + last.ToLongTimeString());
        Debug.Log("Check Now = " + UnbiasedTime.Instance.Now());
        // The rate is buyLevel times the ratio. A buyLevel of 10, a ratio of 0.5 and 3600 s give
        // 18000.
        double oneSecondMoney = playerSaveData.buyLevel;
        oneSecondMoney = MonoSinglton<GameConfigMgr>.Instance.gameConfig.OfflineMoneyRatio * oneSecondMoney;
        Debug.Log("每秒离线收益 = " + oneSecondMoney);
        Debug.Log("离线总时间 = " + gapTime);
        return oneSecondMoney * gapTime;
    }
    #endregion

    public enum BuySkillResult
    {
        Succeed,
        LackMoney,
        Failed
    }
    /// <summary>
    /// 购买武功
    /// </summary>
    /// <param name="slot">第几个槽位</param>
    /// <returns></returns>
    public BuySkillResult BuySkill(int slot)
    {
        // UI_Main must already exist, since FindUI does not open it.
        var uiMain = MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main");

        // The level is captured before spending, so the skill is created at the level that was
        // paid for.
        int BuyLevel = playerSaveData.buyLevel;

        // The price comes from the buy row for the current buyLevel.
        double cost = MonoSinglton<GameConfigMgr>.Instance.FindBuyData(playerSaveData.buyLevel).BuyCost;

        // CostMoney subtracts, refreshes the display and saves on success. On failure the buy hint
        // is shown and no skill is added.
        if (!CostMoney(cost))
        {
            uiMain.ShowBuyHint();
            Debug.Log($"无法否买武功,缺少金钱,所需金钱：{cost},当前金钱：{playerSaveData.GetMoney()}。");
            return BuySkillResult.LackMoney;
        }
        // The group is drawn from 0 to maxSkillGroupLevel-1 and cast to GroupType. Levels up to 5
        // give 1 choice, 6 to 13 give 2, and 14 and up give 3 only when group C's slot 0 is
        // unlocked.
        int maxSkillGroupLevel = 1;
        int maxPassedLevel = GetPlayerData().maxPassedSceneLevel;
        if (maxPassedLevel > 5 && maxPassedLevel < 14)
        {
            maxSkillGroupLevel = 2;
        }
        else if (maxPassedLevel >= 14)
        {
            if (GetSkillGroup(SkillGroupData.GroupType.C).isGroupUnlock(0))
            {
                maxSkillGroupLevel = 3;
            }
            else
            {
                maxSkillGroupLevel = 2;
            }
        }
        // The skill goes into the requested storage slot at the captured buy level.
        uiMain.ui_Shortage.AddToShortage(slot, GetSkillGroup((SkillGroupData.GroupType)UnityEngine.Random.Range(0, maxSkillGroupLevel)), BuyLevel);
        return BuySkillResult.Succeed;
    }
    /// <summary>
    /// 增加等级购买物品数量
    /// </summary>
    /// <param name="matCount"></param>
    public void GainBuyLevelMat(int matCount)
    {
        //更新本地存储的buyLevel
        playerSaveData.buyMat += matCount;
        //获取购买所需数量
        if (playerSaveData.buyLevel < MonoSinglton<GameConfigMgr>.Instance.MaxBuyLevel)
        {
            // The row for the current buyLevel supplies NeedMat for the next level. Nothing is
            // saved in this method.
            BuyConfigTable.BuyConfigData nextBuyData = MonoSinglton<GameConfigMgr>.Instance.FindBuyData(playerSaveData.buyLevel);
            if (playerSaveData.buyMat >= nextBuyData.NeedMat)
            {
                // The flag is only raised here. SyncHaveItemLevelUp recomputes it after a level
                // up.
                playerSaveData.haveItemLevelUp = true;
            }
        }
    }
    /// <summary>
    /// 等级购买
    /// </summary>
    /// <returns>是否升级成功</returns>
    public bool BuyLevelUp()
    {
        // No upgrade past MaxBuyLevel.
        if (playerSaveData.buyLevel >= MonoSinglton<GameConfigMgr>.Instance.MaxBuyLevel)
        {
            return false;
        }
        BuyConfigTable.BuyConfigData nextBuyData = MonoSinglton<GameConfigMgr>.Instance.FindBuyData(playerSaveData.buyLevel);
        // Leftover materials carry over. With 70 held and 50 needed, 20 remain and buyLevel rises
        // by one.
        if (playerSaveData.buyMat >= nextBuyData.NeedMat)
        {
            //材料减少
            playerSaveData.buyMat -= nextBuyData.NeedMat;
            playerSaveData.buyLevel++;
            Save();
            // Recomputes the level-up flag, which also saves again.
            SyncHaveItemLevelUp();
            // Every owned skill is brought to the new buy level on the main UI.
            MonoSinglton<UIMgr>.Instance.OpenUI<UI_Main>("UI_Main").SyncAllSkillLevel(playerSaveData.buyLevel);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 增加储备同级购买物品数量
    /// </summary>
    /// <param name="matCount"></param>
    public void GianShortageLvMat(int matCount)
    {
        // Adds storage materials without a level check or a save.
        playerSaveData.shortageMat += matCount;

    }

    /// <summary>
    /// 储备同级购买
    /// </summary>
    /// <returns>是否升级成功</returns>
    public bool ShortageLevelUp()
    {
        // Capped at 5. Default data starts at 5, so from defaults this returns false. The new
        // level is not saved here.
        if (playerSaveData.shortageLevel < 5)
        {
            playerSaveData.shortageLevel++;
            MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main").ui_Shortage.SyncShortageCount();
            return true;
        }
        return false;
    }
    /// <summary>
    /// 暂停战斗
    /// </summary>
    public void PauseBattle()
    {
        // Pausing has no top-UI condition, unlike resuming.
        MonoSinglton<BattleManager>.Instance.PauseBattle();
    }
    /// <summary>
    /// 继续战斗
    /// </summary>
    public void ResumeBattle()
    {
        // Nothing happens unless BattleManager is paused.
        if (!MonoSinglton<BattleManager>.Instance.isPauseBattle)
        {
            return;
        }
        // Battle resumes only under one of the three battle screens, so popups on top keep it
        // paused.
        if (MonoSinglton<UIMgr>.Instance.TopUI is UI_Main || MonoSinglton<UIMgr>.Instance.TopUI is UI_ChallengeMode || MonoSinglton<UIMgr>.Instance.TopUI is UI_BlockingMode)
        {
            MonoSinglton<BattleManager>.Instance.ResumeBattle();
        }
    }
    //检测是否应该恢复战斗
    private void CheckResumeBattle()
    {
        // Same top-UI test as ResumeBattle, which checks it again.
        if (MonoSinglton<UIMgr>.Instance.TopUI is UI_Main || MonoSinglton<UIMgr>.Instance.TopUI is UI_ChallengeMode || MonoSinglton<UIMgr>.Instance.TopUI is UI_BlockingMode)
        {
            ResumeBattle();
        }
    }
    //检测特效是否要停止
    private void CheckIsHaveEnemyDieEffect()
    {
        // Runs every frame while UI_Main is not on top and stops each particle system under the
        // "DieEffect" object.
        if (!(MonoSinglton<UIMgr>.Instance.TopUI is UI_Main))
        {
            for (int i = 0; i < GameObject.Find("DieEffect").transform.childCount; i++)
            {
                GameObject.Find("DieEffect").transform.GetChild(i).GetComponent<ParticleSystem>().Stop();
            }
        }
    }

    /// <summary>
    /// Set by SetGainOfflineMoney.
    /// </summary>
    public bool isShowOffline { get; private set; } = false;

    float _lastUpdateTime = 0;
    public void CheckOfflineMoney()
    {
        // If the offline popup is already showing, it is only raised to the front and no new
        // amount is computed.
        var offline = MonoSinglton<UIMgr>.Instance.FindUI<UI_OffLine>("UI_OffLine");
        if (offline != null && offline.gameObject.activeSelf)
        {
            offline.transform.SetAsLastSibling();
            return;
        }

        // Computing the amount also enables the per-second timestamp save and marks this session's
        // earnings as settled for the pause and quit handlers.
        offlineMoney = CalculateOfflineMoney();
        Debug.Log("离线收益 = " + offlineMoney);
        canUpdateOfflineHeap = true;
        hasCalculateOffline = true;
        // Amounts over 100 wait for CheckOpenOffline to show the popup. Smaller amounts only set
        // isShowOffline. Neither branch adds the money here.
        if (offlineMoney > 100)
        {
            openOffline = true;
        }
        else
        {
            SetGainOfflineMoney();
        }
    }

    /// <summary>
    /// The last computed offline amount, handed to the popup.
    /// </summary>
    double offlineMoney = 0;
    /// <summary>
    /// Until true, pause and quit keep the previous session's offline timestamp.
    /// </summary>
    bool hasCalculateOffline = false;
    /// <summary>
    /// A pending request to show the offline popup.
    /// </summary>
    bool openOffline = false;
    private void CheckOpenOffline()
    {
        // Polled every frame from Update.
        if (!openOffline)
        {
            return;
        }
        // Waits until UI_Main is on top so the popup does not appear over another screen. The flag
        // is cleared so it opens only once.
        if (MonoSinglton<UIMgr>.Instance.TopUI is UI_Main)
        {
            openOffline = false;
            MonoSinglton<UIMgr>.Instance.OpenUI<UI_OffLine>("UI_OffLine").SetMoney(offlineMoney);
        }
    }

    public void SetGainOfflineMoney()
    {
        // Only marks the state. No money is granted here.
        isShowOffline = true;

    }
    public override void Awake()
    {
        // DebugConsole is started from config before anything else is set up.
        base.Awake();
        if (MonoSinglton<GameConfigMgr>.Instance.gameConfig.isOpenDebugConsole)
        {
            DebugConsole.StartDebugConsole(MonoSinglton<GameConfigMgr>.Instance.gameConfig.onlyShowError);
        }
        // -1 is Unity's SleepTimeout.NeverSleep, which keeps the screen on.
        Screen.sleepTimeout = -1;
        Application.targetFrameRate = 60;
        Debug.Log("init target frame rate = " + Application.targetFrameRate);
        DontDestroyOnLoad(gameObject);
        // ShowMode skips loading and uses Test data, so the two extra save objects are not created
        // on that path.
        if (MonoSinglton<GameConfigMgr>.Instance.gameConfig.ShowMode)
        {
            SetGameMode(GameMode.ShowMode);
            Test();
        }
        else
        {
            SetGameMode(GameMode.SceneLevelMode);

            // Loading must come before the daily reward manager is created and before the mute
            // flags are read below.
            Load();

            //实例化每日奖励管理器
            var mgr = MonoSinglton<DayRewardManager>.Instance;

            // Audio mute states are applied from the loaded FixSaveDataPart1.
            MonoSinglton<SoundMgr>.Instance.SetBgmMute(fixSaveDataPart1.BgmMute);
            MonoSinglton<SoundMgr>.Instance.SetSountMute(fixSaveDataPart1.SoundMute);
        }
    }

    private void Start()
    {
        // opLoaded 0 means the opening has not been played, so it is shown instead of the main UI.
        if (playerSaveData != null && playerSaveData.opLoaded == 0)
        {
            //未播放过序章，需要播放
            MonoSinglton<UIMgr>.Instance.OpenUI<UI_OP>("UI_OP");
        }
        else
        {
            MonoSinglton<UIMgr>.Instance.OpenUI<UI_Main>("UI_Main");
        }
    }

    private void Update()
    {
        // Real time since startup ignores timeScale, so the offline timer keeps counting while
        // battle is paused. _lastUpdateTime starts at 0, so the first delta is the whole startup
        // time.
        float delta = Time.realtimeSinceStartup - _lastUpdateTime;
        _lastUpdateTime = Time.realtimeSinceStartup;

        // The popup check runs before pausing, so the popup can open on the same frame.
        CheckOpenOffline();

        // Pausing is reapplied every frame while GDTAD.playing is true. Otherwise a resume is
        // attempted each frame.
        if (GDTAD.playing)
        {
            PauseBattle();
        }
        else
        {
            CheckResumeBattle();
        }

        // Stops death effects whenever another UI covers the main screen.
        CheckIsHaveEnemyDieEffect();

        // Both random event timers advance on scaled deltaTime, not on the real-time delta above.
        CheckRandomMoney();
        CheckRandomLvUp();

        // Accumulates real time toward the next offline timestamp save.
        Android_UpdateOfflineTime(delta);
    }

    /// <summary>
    /// Turned on after offline earnings are computed and off when the app pauses.
    /// </summary>
    bool _canUpdateOfflineHeap;
    /// <summary>
    /// 能否更新离线时间
    /// </summary>
    bool canUpdateOfflineHeap
    {
        get
        {
            return _canUpdateOfflineHeap;
        }
        set
        {
            _canUpdateOfflineHeap = value;
            System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
        }
    }

    /// <summary>
    /// Seconds accumulated since the last timestamp save.
    /// </summary>
    float updateOfflineHeap = 0;
    private void Android_UpdateOfflineTime(float heap)
    {
        if (!canUpdateOfflineHeap)
        {
            return;
        }
        // Frames of 0.6 s and 0.6 s reach 1.2, which triggers a save and resets to 0, dropping the
        // 0.2 s remainder.
        updateOfflineHeap += heap;
        // Writes a timestamp about once per second so a killed app still leaves a recent offline
        // time.
        if (updateOfflineHeap >= 1)
        {
            updateOfflineHeap = 0;
            SaveOfflineTime();
        }
    }

    private void SaveOfflineTime()
    {
        // The timestamp is written through the full Save, so it also persists every other pending
        // change.
        var now = UnbiasedTime.Instance.Now();
        playerSaveData.lastOfflineTime = now.ToBinary().ToString();
        Save();
    }

    private void OnApplicationPause(bool pause)
    {
        // On pause the last timestamp is written and the timer stops. On resume, earnings are
        // computed half a second later from the gap.
        if (pause)
        {
            //暂停
            if (!hasCalculateOffline)
            {
                // While this session's earnings are still uncomputed, the older timestamp is kept
                // so that absence is not lost.
                return;
            }
            // Stopped first so Update cannot overwrite the pause timestamp.
            canUpdateOfflineHeap = false;
            SaveOfflineTime();

        }
        else
        {
            //恢复
            MonoSinglton<TimerManager>.Instance.ApplyTimer(0.5f, () =>
            {
                CheckOfflineMoney();
            });
        }
    }

    private void OnApplicationQuit()
    {
        // As on pause, the previous session's timestamp is kept until its earnings are worked out;
        // the rest is saved either way.
        if (hasCalculateOffline)
        {
            SaveOfflineTime();
        }
        else
        {
            Save();
        }
    }

    public void GainBox(UI_Box.BoxType boxType)
    {
        // The main UI must exist, because its storage bar receives the box.
        var shortageSkill = MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main").ui_Shortage;
        // A full storage bar silently drops the box.
        if (!shortageSkill.isFull)
        {
            shortageSkill.AddBoxToShortage(shortageSkill.GetFirstEmptySlot(), boxType);
        }
    }

    public void ResetBox(bool newDay = false)
    {

        // A new day zeroes the three main-screen ad counters.
        if (newDay)
        {
            playerSaveData.doubleAttackAdCount = 0;
            playerSaveData.doubleBonusAdCount = 0;
            playerSaveData.storyAdCount = 0;
        }

        // Less than a second left counts as expired. The cache is cleared so the next boost uses
        // the config duration alone.
        if (GetDoubleAttackRestTime() < 1)
        {
            playerSaveData.cacheDoubleAttackDuration = 0;
        }
        if (GetDoubleBonusRestTime() < 1)
        {
            playerSaveData.cacheDoubleBonusDuration = 0;
        }

        // Index i addresses ADIntervalTime and BoxAdCount, which default to four entries each, in
        // step with TreasureDatas.
        for (int i = 0; i < MonoSinglton<GameConfigMgr>.Instance.gameConfig.TreasureDatas.Count; i++)
        {
            TreasureData treasureData = MonoSinglton<GameConfigMgr>.Instance.gameConfig.TreasureDatas[i];
            switch (treasureData.awardMethod)
            {
                // Watch-ad treasures clear their cooldown stamp once the interval has passed. On a
                // new day, both the stamp and the count reset.
                case TreasureData.AwardType.WATCHAD:

                    // On a normal refresh, the ad count is left as it is.
                    if (!newDay)
                    {
                        {
                            // A stamp of "0" decodes to the far past, so it always counts as
                            // elapsed.
                            var last = DateTime.FromBinary(long.Parse(playerSaveData.ADIntervalTime[i]));

                            // Elapsed seconds are compared with the treasure's own interval.
                            if ((float)(UnbiasedTime.Instance.Now() - last).TotalSeconds >= treasureData.intervalTime)
                            {
                                playerSaveData.ADIntervalTime[i] = "0";


                            }

                        }
                    }
                    else
                    {
                        {
                            //0广告次数重置
                            playerSaveData.ADIntervalTime[i] = "0";
                            // Only a new day resets this treasure's ad count.
                            playerSaveData.BoxAdCount[i] = 0;
                        }
                    }
                    break;
                // This case ignores newDay. Once the interval has passed, the first run grants
                // adCount and stamps now. Each later elapsed run with the flag set clears the
                // stamp and the count.
                case TreasureData.AwardType.WATCHTHENCOST:
                    {
                        {
                            // A "0" stamp always counts as elapsed, so with the flag already set,
                            // each call clears again.
                            var last = DateTime.FromBinary(long.Parse(playerSaveData.ADIntervalTime[i]));

                            if ((float)(UnbiasedTime.Instance.Now() - last).TotalSeconds >= treasureData.intervalTime)
                            {
                                // hasLoadWatchThenCostAD is only ever set to true here.
                                if (!playerSaveData.hasLoadWatchThenCostAD)
                                {
                                    playerSaveData.hasLoadWatchThenCostAD = true;
                                    playerSaveData.BoxAdCount[i] = treasureData.adCount;

                                    playerSaveData.ADIntervalTime[i] = UnbiasedTime.Instance.Now().ToBinary().ToString();
                                }
                                else
                                {
                                    // With the flag set, the stamp and count are cleared.
                                    playerSaveData.ADIntervalTime[i] = "0";
                                    playerSaveData.BoxAdCount[i] = 0;
                                }
                            }
                        }
                    }

                    break;
                // Invite treasures need no reset.
                case TreasureData.AwardType.WATCHTHENINVITE:
                    break;

            }
        }
    }


    /// <summary>
    /// 同步GameManager相关升级按钮
    /// </summary>
    public void SyncHaveItemLevelUp()
    {
        // The buy-level check comes first. Enough materials for the next buy level set the flag at
        // once.
        var buyData = MonoSinglton<GameConfigMgr>.Instance.FindBuyData(playerSaveData.buyLevel);
        if (buyData != null && playerSaveData.buyMat >= buyData.NeedMat)
        {
            playerSaveData.haveItemLevelUp = true;
            Save();
            return;
        }
        // Checks slots 0 to 3 of groups A, B and C, stopping at the first slot that can level up.
        for (int i = 0; i < 4; i++)
        {
            //A
            if (GetSkillGroup(SkillGroupData.GroupType.A).canLevelUp(i))
            {
                playerSaveData.haveItemLevelUp = true;
                Save();
                return;
            }
            if (GetSkillGroup(SkillGroupData.GroupType.B).canLevelUp(i))
            {
                playerSaveData.haveItemLevelUp = true;
                Save();
                return;
            }
            if (GetSkillGroup(SkillGroupData.GroupType.C).canLevelUp(i))
            {
                playerSaveData.haveItemLevelUp = true;
                Save();
                return;
            }
        }
        // No upgrade is available anywhere, so the flag is cleared and saved.
        playerSaveData.haveItemLevelUp = false;
        Save();
    }
    /// <summary>
    /// 设置当前是否可以进行存储操作
    /// </summary>
    /// <param name="canSave"></param>
    public void SetCanSave(bool canSave)
    {
        // When disabling, a final save happens while CanSave is still true. Reversing the order
        // would lose it.
        if (!canSave)
        {
            Save();
        }

        // Enabling does not save.
        CanSave = canSave;
    }

    /// <summary>
    /// Defaults to true, so saving works until SetCanSave(false) is called.
    /// </summary>
    public bool CanSave { get; private set; } = true;

    #region 引导逻辑管理
    /// <summary>
    /// 设置对应引导状态
    /// </summary>
    /// <param name="guideState"></param>
    public void SetCurGuideState(GuideManager.GuideState guideState)
    {
        // The guide state is stored as its int value.
        GetPlayerData().curGuideState = (int)guideState;
        Save();
    }
    /// <summary>
    /// 获取当前引导状态
    /// </summary>
    /// <returns></returns>
    public GuideManager.GuideState GetCurGuideState()
    {
        return (GuideManager.GuideState)GetPlayerData().curGuideState;
    }
    /// <summary>
    /// 获取记忆槽数量
    /// </summary>
    /// <returns></returns>
    public int GetEquipmentSlotCount()
    {
        // Slots by maximum passed level: below 3 gives 1, 3 to 6 gives 2, 7 to 11 gives 3, 12 to
        // 16 gives 4, and 17 or more gives 5. Level 10, for example, gives 3.
        int curLevel = GetPlayerData().maxPassedSceneLevel;
        Debug.Log("max level = " + curLevel);
        if (curLevel < 3)
        {
            return 1;
        }
        else if (curLevel < 7)
        {
            return 2;
        }
        else if (curLevel < 12)
        {
            return 3;
        }
        else if (curLevel < 17)
        {
            return 4;
        }
        else
        {
            return 5;
        }
    }

    public bool ShowEQGuide { get; set; } = false;
    /// <summary>
    /// 检查记忆引导是否打开
    /// </summary>
    public void CheckEquipmentGuide()
    {
        // Raises the flag only when the guide is unfinished and the unlock level has been reached.
        // It is never cleared here.
        if (!MonoSinglton<GuideManager>.Instance.isFinishConditionGuide(GuideManager.ConditionGuideState.OpenEquipmentGuide) &&
            GetPlayerData().maxPassedSceneLevel >= MonoSinglton<GameConfigMgr>.Instance.gameConfig.unlockEquipLevel)
        {
            ShowEQGuide = true;
        }
    }
    /// <summary>
    /// 检查绝学引导是否打开
    /// </summary>
    public void CheckBlueprintGuide()
    {
        Debug.Log("CheckBlueprintGuide");
        // Tests the blueprint guide's completion against unlockEquipLevel and raises ShowEQGuide.
        if (!MonoSinglton<GuideManager>.Instance.isFinishConditionGuide(GuideManager.ConditionGuideState.OpenBlueprintGuide) && GetPlayerData().maxPassedSceneLevel >= MonoSinglton<GameConfigMgr>.Instance.gameConfig.unlockEquipLevel)
        {
            ShowEQGuide = true;
        }
    }
    #endregion
    /// <summary>
    /// 金币特效播放
    /// </summary>
    public void ShowCoinAddEffect(Vector3 pStartPos, Transform target, Transform parent, Action coinAdd = null, bool isMoney = false, int effectNum = 10)
    {
        // The camera and canvas are found by object name on every call.
        Camera UICamera = GameObject.Find("UICamera").GetComponent<Camera>();
        Canvas canvas = GameObject.Find("UI").GetComponent<Canvas>();
        if (UICamera == null || canvas == null)
        {
            return;
        }

        // The canvas size is used to map screen pixels to anchored units centred on the screen.
        Vector2 scaleFactor = canvas.GetComponent<RectTransform>().sizeDelta;
        Vector2 startPos = UICamera.WorldToScreenPoint(pStartPos);
        // With a 1080x1920 screen and a 720x1280 canvas, screen point (1080, 960) maps to (360,
        // 0). Screen.width / 2 uses integer division.
        Vector2 uiStartPos = new Vector2((startPos.x - Screen.width / 2) * (scaleFactor.x / Screen.width),
                                    (startPos.y - Screen.height / 2) * (scaleFactor.y / Screen.height));


        Vector3 uiPos = UICamera.WorldToScreenPoint(target.position);
        Vector2 uiEndPos = new Vector2((uiPos.x - Screen.width / 2) * (scaleFactor.x / Screen.width),
                                    (uiPos.y - Screen.height / 2) * (scaleFactor.y / Screen.height));

        // isMoney picks the money prefab, otherwise the coin prefab.
        string resourceName = isMoney ? "Prefabs/UI/UIEffect/MoneyEffect" : "Prefabs/UI/UIEffect/CoinEffect";

        // All particles share one sequence, so the completion callback waits for the slowest one.
        Sequence seq = DOTween.Sequence();
        for (int i = 0; i < effectNum; i++)
        {
            GameObject go = Instantiate(Resources.Load(resourceName)) as GameObject;
            go.transform.SetParent(parent, false);

            RectTransform goRect = go.GetComponent<RectTransform>();
            goRect.anchoredPosition = uiStartPos;
            // Each particle first bursts for 0.4 to 0.6 s to a random point within 20% of the
            // canvas width of the start.
            float durTime = UnityEngine.Random.Range(0.4f, 0.6f);
            // Inserted at time 0, so all bursts play together.
            seq.Insert(0, goRect.DOAnchorPos(uiStartPos + UnityEngine.Random.insideUnitCircle * (scaleFactor.x * 0.2f), durTime).SetUpdate(true).SetEase(Ease.InCubic));
            // Inserted at the particle's own burst end, so its flight to the target (0.8 to 1.2 s)
            // follows the burst. Each particle is destroyed when it arrives.
            seq.Insert(durTime, goRect.DOAnchorPos(uiEndPos, UnityEngine.Random.Range(0.8f, 1.2f)).OnComplete(() =>
            {
                Destroy(go);
            }).SetUpdate(true).SetEase(Ease.OutCubic));
        }
        // Independent update lets the effect run while timeScale is 0 or slowed.
        seq.SetUpdate(true);
        // Appended after the longest particle, so coinAdd fires only once all particles have
        // landed.
        seq.AppendCallback(() =>
        {
            coinAdd?.Invoke();
        });
        // Tying the sequence to the target lets DOTween kill it together with that transform.
        seq.SetTarget(target);
        seq.PlayForward();
    }

    /// <summary>
    /// 材料动画播放
    /// </summary>
    /// <param name="pStartPos"></param>
    /// <param name="target"></param>
    /// <param name="parent"></param>
    /// <param name="coinAdd"></param>
    /// <param name="effectNum"></param>
    public void ShowSteelAddEffect(Vector3 pStartPos, Transform target, Transform parent, Action coinAdd = null, int effectNum = 10)
    {
        // Same two-stage flight as ShowCoinAddEffect, but with the steel prefab.
        Camera UICamera = GameObject.Find("UICamera").GetComponent<Camera>();
        Canvas canvas = GameObject.Find("UI").GetComponent<Canvas>();
        if (UICamera == null || canvas == null)
        {
            return;
        }

        Vector2 scaleFactor = canvas.GetComponent<RectTransform>().sizeDelta;


        Vector3 uiPos = UICamera.WorldToScreenPoint(target.position);
        Vector2 uiEndPos = new Vector2((uiPos.x - Screen.width / 2) * (scaleFactor.x / Screen.width),
                                    (uiPos.y - Screen.height / 2) * (scaleFactor.y / Screen.height));

        string resourceName = "Prefabs/UI/UIEffect/SteelEffect";

        Sequence seq = DOTween.Sequence();
        for (int i = 0; i < effectNum; i++)
        {
            GameObject go = Instantiate(Resources.Load(resourceName)) as GameObject;
            go.transform.SetParent(parent, false);

            RectTransform goRect = go.GetComponent<RectTransform>();
            // Particles start at the parent's anchored origin, not at a converted start point.
            goRect.anchoredPosition = Vector2.zero;
            float durTime = UnityEngine.Random.Range(0.4f, 0.6f);
            seq.Insert(0, goRect.DOAnchorPos(UnityEngine.Random.insideUnitCircle * (scaleFactor.x * 0.2f), durTime).SetUpdate(true).SetEase(Ease.InCubic));
            seq.Insert(durTime, goRect.DOAnchorPos(uiEndPos, UnityEngine.Random.Range(0.8f, 1.2f)).OnComplete(() =>
            {
                Destroy(go);
            }).SetUpdate(true).SetEase(Ease.OutCubic));
        }
        seq.SetUpdate(true);
        seq.AppendCallback(() =>
        {
            coinAdd?.Invoke();
        });
        seq.SetTarget(target);
        seq.PlayForward();
    }
    /// <summary>
    /// 秘笈激活动画播放
    /// </summary>
    public void ShowActiveEffect(Vector3 pStartPos, Transform target, Transform parent, Action coinAdd = null, int effectNum = 10)
    {
        // Same two-stage flight as ShowCoinAddEffect from the converted start point, using the
        // active-effect prefab.
        Camera UICamera = GameObject.Find("UICamera").GetComponent<Camera>();
        Canvas canvas = GameObject.Find("UI").GetComponent<Canvas>();
        if (UICamera == null || canvas == null)
        {
            return;
        }

        Vector2 scaleFactor = canvas.GetComponent<RectTransform>().sizeDelta;
        Vector2 startPos = UICamera.WorldToScreenPoint(pStartPos);
        Vector2 uiStartPos = new Vector2((startPos.x - Screen.width / 2) * (scaleFactor.x / Screen.width),
                                    (startPos.y - Screen.height / 2) * (scaleFactor.y / Screen.height));


        Vector3 uiPos = UICamera.WorldToScreenPoint(target.position);
        Vector2 uiEndPos = new Vector2((uiPos.x - Screen.width / 2) * (scaleFactor.x / Screen.width),
                                    (uiPos.y - Screen.height / 2) * (scaleFactor.y / Screen.height));

        string resourceName = "Prefabs/UI/UIEffect/ActiveEffect";

        Sequence seq = DOTween.Sequence();
        for (int i = 0; i < effectNum; i++)
        {
            GameObject go = Instantiate(Resources.Load(resourceName)) as GameObject;
            go.transform.SetParent(parent, false);

            RectTransform goRect = go.GetComponent<RectTransform>();
            goRect.anchoredPosition = uiStartPos;
            float durTime = UnityEngine.Random.Range(0.4f, 0.6f);
            seq.Insert(0, goRect.DOAnchorPos(uiStartPos + UnityEngine.Random.insideUnitCircle * (scaleFactor.x * 0.2f), durTime).SetUpdate(true).SetEase(Ease.InCubic));
            seq.Insert(durTime, goRect.DOAnchorPos(uiEndPos, UnityEngine.Random.Range(0.8f, 1.2f)).OnComplete(() =>
            {
                Destroy(go);
            }).SetUpdate(true).SetEase(Ease.OutCubic));
        }
        seq.SetUpdate(true);
        seq.AppendCallback(() =>
        {
            coinAdd?.Invoke();
        });
        seq.SetTarget(target);
        seq.PlayForward();
    }

    /// <summary>
    /// 是否武功新获得
    /// </summary>
    public bool isNewSkill(SkillGroupData.GroupType groupType, int groupIndex)
    {
        // The key is the enum name, "#", then the index; group B slot 3 gives "B#3".
        string key = groupType + "#" + groupIndex;
        return playerSaveData.newSkillHint.Contains(key);
    }
    /// <summary>
    /// 当前武功不再是最新的了
    /// </summary>
    public void RemoveNewSkill(SkillGroupData.GroupType groupType, int groupIndex)
    {
        string key = groupType + "#" + groupIndex;
        // Removes the first matching key and saves even when none matched.
        playerSaveData.newSkillHint.Remove(key);
        Save();
    }
    /// <summary>
    /// 获取当前装备记忆
    /// </summary>
    /// <param name="equipmentTpye"></param>
    /// <returns></returns>
    public PlayerEquipment GetCurEquipment(EquipmentData.EquipmentTpye equipmentTpye)
    {
        // Equipment state lives on the player's CEquipment, not in the save objects held here.
        return MonoSinglton<BattleManager>.Instance.playerCtl.cEquipment.GetPlayerEquipment(equipmentTpye);
    }
    /// <summary>
    /// 使用记忆
    /// </summary>
    /// <param name="playerEquipment"></param>
    /// <returns></returns>
    public bool UseEquipment(PlayerEquipment playerEquipment)
    {
        return MonoSinglton<BattleManager>.Instance.playerCtl.cEquipment.GainEquipment(playerEquipment);
    }
    /// <summary>
    /// 移除记忆
    /// </summary>
    /// <param name="playerEquipment"></param>
    public void UnuseEquipment(PlayerEquipment playerEquipment)
    {
        MonoSinglton<BattleManager>.Instance.playerCtl.cEquipment.LoseEquipment(playerEquipment);
    }


    #region 内力
    /// <summary>
    /// 同步玩家获得内力能力
    /// </summary>
    /// <returns>能否获得</returns>
    public bool SyncGainAcuPower()
    {
        // The daily cap comes from config.
        int count = MonoSinglton<GameConfigMgr>.Instance.gameConfig.GetDayGainAcuCount();
        // Starts a gathering session: stamp now, count it and mark it active. At the cap it
        // returns false and nothing changes; the count is not reset here.
        if (additionSaveData.gainAcuPowerCount < count)
        {
            additionSaveData.gainAcuPowerTime = UnbiasedTime.Instance.Now().ToBinary().ToString();
            ++additionSaveData.gainAcuPowerCount;
            additionSaveData.inGainAcuPower = true;
            Save();
            return true;
        }
        return false;
    }
    /// <summary>
    /// 增加获得内力的时间，加速
    /// </summary>
    public void FasterGainAcuPower()
    {
        // Each speed-up shortens the current session by GainAcuFasterTime. EndGainAcupower resets
        // the count.
        ++additionSaveData.gainAcuFasterCount;
        Save();
    }


    /// <summary>
    /// 获取内力获取剩余秒数
    /// </summary>
    /// <returns></returns>
    public float GetGainAcuRestTime()
    {
        // With no session active there is no time left.
        if (!additionSaveData.inGainAcuPower)
        {
            return 0;
        }
        var last = DateTime.FromBinary(long.Parse(additionSaveData.gainAcuPowerTime));
        float spendTime = (float)(UnbiasedTime.Instance.Now() - last).TotalSeconds;
        // A 3600 s duration with 2 speed-ups of 600 s gives 2400. After 1000 s, 1400 s remain.
        float duration = MonoSinglton<GameConfigMgr>.Instance.gameConfig.GetGainAcuOnceDuration() - additionSaveData.gainAcuFasterCount * MonoSinglton<GameConfigMgr>.Instance.gameConfig.GainAcuFasterTime;

        if (spendTime >= duration)
        {
            return 0;
        }
        return duration - spendTime;
    }
    /// <summary>
    /// 内力获取结束
    /// </summary>
    /// <returns>获得内力数量</returns>
    public double EndGainAcupower(bool isDouble)
    {
        if (additionSaveData.inGainAcuPower)
        {
            //reset状态
            additionSaveData.inGainAcuPower = false;
            //reset经脉加速计数
            additionSaveData.gainAcuFasterCount = 0;

            // The amount uses the config's GainAcuOnceDuration field, so speed-ups do not reduce
            // it. With a multiplier of 1, 0.5 per second and 3600 s, that is 1800, or 3600 when
            // doubled.
            double gain = (isDouble ? 2 : 1) * MonoSinglton<GameConfigMgr>.Instance.gameConfig.GetGainAcuPowerMulti() * MonoSinglton<GameConfigMgr>.Instance.gameConfig.GetAcuPowerPerSecond() * MonoSinglton<GameConfigMgr>.Instance.gameConfig.GainAcuOnceDuration;
            // Math.Round defaults to rounding halves to even, so 2.5 becomes 2.
            gain = Math.Round(gain);
            //内力数量增加
            additionSaveData.acuPower += gain;
            Save();
            return gain;
        }
        return 0;
    }
    /// <summary>
    /// 获得经脉点
    /// </summary>
    /// <param name="acuId"></param>
    /// <param name="pointIndex"></param>
    /// <returns></returns>
    public bool GainAcupoint(int acuId, int pointIndex)
    {
        CAcupoint cAcupoint = MonoSinglton<BattleManager>.Instance.playerCtl.cAcupoint;

        // Points must be lit in order. Any other index is logged and refused.
        int nextIndex = cAcupoint.GetAcuNextPointIndex(acuId);
        if (nextIndex != pointIndex)
        {
            Debug.LogError("next unlockIndex = " + nextIndex);
            Debug.LogError("pointIndex = " + pointIndex);
            return false;
        }
        // The cost comes from the config for that point.
        double need = MonoSinglton<GameConfigMgr>.Instance.FindAcupointsData(acuId).acupoints[pointIndex].needMat;
        if (additionSaveData.acuPower >= need)
        {
            additionSaveData.acuPower -= need;

            // 点亮经脉
            cAcupoint.GainAcupoint(acuId, pointIndex);

            // 保存经脉
            additionSaveData.playerAcupoints = cAcupoint.ToSaveData();

            // The lit state is copied into additionSaveData before saving, so it persists with the
            // spent power.
            Save();

            // 广告埋点
            GDTAD.sendAcupointCounter(acuId, pointIndex);
            // Reports the lit point through GDTAD after the save.
            return true;
        }
        return false;
    }
    // 寻找玩家激活的经脉数据
    public PlayerAcupoint FindPlayerAcupoint(int uid)
    {
        // Linear search by uid. Returns null when that meridian has no saved entry.
        foreach (var item in additionSaveData.playerAcupoints)
        {
            if (item.uid == uid)
            {
                return item;
            }
        }
        return null;
    }

    #endregion

    /// <summary>
    /// 获得经脉对秘笈掉落的影响
    /// </summary>
    /// <returns></returns>
    public int GetAcuTreasureAddition()
    {
        return MonoSinglton<BattleManager>.Instance.playerCtl.cAcupoint.GetTreasureAddition();
    }
    /// <summary>
    /// 所有经脉是否都解锁完
    /// </summary>
    /// <returns></returns>
    public bool AllAcupointsUnlock()
    {
        // True only when the entry with the highest uid has reached the highest index.
        foreach (var item in additionSaveData.playerAcupoints)
        {
            if (item.uid == MonoSinglton<GameConfigMgr>.Instance.MaxAcupointUid && item.unlockIndex == MonoSinglton<GameConfigMgr>.Instance.MaxAcupointIndex)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 获取当前双倍伤害持续时间倍率
    /// </summary>
    /// <returns></returns>
    public float GetAtkDurationMulti()
    {
        return MonoSinglton<BattleManager>.Instance.playerCtl.cAcupoint.GetAtkDurationMulti();
    }
    /// <summary>
    /// 获取当前双倍金钱持续时间倍率
    /// </summary>
    /// <returns></returns>
    public float GetBonusDurationMulti()
    {
        return MonoSinglton<BattleManager>.Instance.playerCtl.cAcupoint.GetBonusDurationMulti();
    }
    /// <summary>
    /// 武功红点
    /// </summary>
    public void CheckSkillRed()
    {

        // The skin table comes from config.
        HeroSkinData.HeroInfo[] heroInfos = MonoSinglton<GameConfigMgr>.Instance.gameConfig.HeroSkinData.HeroInfos;
        HeroSkinData.HeroInfo nextHeroInfo = null;

        GameManager.AdditionSaveData additionSaveData = MonoSinglton<GameManager>.Instance.GetAdditionData();
        // unlockSkinIndex points at the last unlocked skin, so the next one is index + 1. At the
        // final index there is none.
        if (additionSaveData.unlockSkinIndex < heroInfos.Length - 1)
        {
            nextHeroInfo = heroInfos[additionSaveData.unlockSkinIndex + 1];
        }
        //未找到下一件广告数量
        if (nextHeroInfo == null)
        {
            return;
        }
        // Unlocks at most one skin per call even if the ad count covers several. NotifyAdShow
        // calls this after every ad.
        if (additionSaveData.watchAdCount >= nextHeroInfo.unLockAdCount)
        {
            additionSaveData.unlockSkinIndex++;
            additionSaveData.showSkinRed = true;
            MonoSinglton<GameManager>.Instance.Save();
        }

    }

    #region 随机金钱
    /// <summary>
    /// 能否触发随机金钱事件
    /// </summary>
    public bool hasRandomMoney { get; private set; } = false;
    /// <summary>
    /// A negative value means the wait has not been drawn yet. The first eligible frame draws it.
    /// </summary>
    private float randomMoneyGenHeap = -1;
    /// <summary>
    /// 检测随机金钱
    /// </summary>
    public void CheckRandomMoney()
    {
        // Nothing runs until the configured level has been passed.
        if (playerSaveData.maxPassedSceneLevel < MonoSinglton<GameConfigMgr>.Instance.gameConfig.RandomMoneyOpenLevel)
        {
            return;
        }
        if (!hasRandomMoney)
        {
            // Random.Range with floats includes both bounds.
            if (randomMoneyGenHeap < 0)
            {
                randomMoneyGenHeap = UnityEngine.Random.Range(MonoSinglton<GameConfigMgr>.Instance.gameConfig.RandomMoneyMinTime, MonoSinglton<GameConfigMgr>.Instance.gameConfig.RandomMoneyMaxTime);
            }
            // Counts scaled time. With a draw of 90 s, the event appears once 90 s of game time
            // have accumulated.
            randomMoneyGenTimer += Time.deltaTime;
            if (randomMoneyGenTimer >= randomMoneyGenHeap)
            {
                randomMoneyGenTimer = 0;
                hasRandomMoney = true;
                Tea.onEvent("medicine_appear");
            }
        }
        else
        {
            // While shown, the event expires after RandomMoneyDuration and a new wait is drawn.
            randomMoneyShowTimer += Time.deltaTime;
            if (randomMoneyShowTimer >= MonoSinglton<GameConfigMgr>.Instance.gameConfig.RandomMoneyDuration)
            {
                randomMoneyShowTimer = 0;
                hasRandomMoney = false;
                // The wait timer was reset when the event appeared, so the next cycle starts from
                // 0.
                randomMoneyGenHeap = UnityEngine.Random.Range(MonoSinglton<GameConfigMgr>.Instance.gameConfig.RandomMoneyMinTime, MonoSinglton<GameConfigMgr>.Instance.gameConfig.RandomMoneyMaxTime);
            }
        }
    }
    /// <summary>
    /// Time accumulated toward the drawn wait.
    /// </summary>
    float randomMoneyGenTimer = 0;
    float randomMoneyShowTimer = 0;
    /// <summary>
    /// 获取剩余过期时间(s)
    /// </summary>
    public float GetRandomMoneyRestTime()
    {
        // Kept at 0 once the display time runs past the duration.
        float rest = MonoSinglton<GameConfigMgr>.Instance.gameConfig.RandomMoneyDuration - randomMoneyShowTimer;
        if (rest >= 0) return rest;
        return 0;
    }
    /// <summary>
    /// 重置随机金钱的状态和时间
    /// </summary>
    public void ResetRandomMoney()
    {
        // Call after the event is used: hides it, zeroes both timers and draws a fresh wait.
        hasRandomMoney = false;
        randomMoneyShowTimer = 0;
        randomMoneyGenTimer = 0;
        randomMoneyGenHeap = UnityEngine.Random.Range(MonoSinglton<GameConfigMgr>.Instance.gameConfig.RandomMoneyMinTime, MonoSinglton<GameConfigMgr>.Instance.gameConfig.RandomMoneyMaxTime);
    }
    public void TestGenRandomMoney()
    {
        // Shows the event at once. The show timer is not reset, so any time already counted still
        // applies.
        randomMoneyGenHeap = UnityEngine.Random.Range(MonoSinglton<GameConfigMgr>.Instance.gameConfig.RandomMoneyMinTime, MonoSinglton<GameConfigMgr>.Instance.gameConfig.RandomMoneyMaxTime);
        hasRandomMoney = true;
    }
    #endregion
    #region 随机升级

    /// <summary>
    /// 能否触发随机升级事件
    /// </summary>
    public bool hasRandomLvUp { get; private set; } = false;
    /// <summary>
    /// Same meaning as randomMoneyGenHeap, for the random level-up event.
    /// </summary>
    private float randomLvUpGenHeap = -1;
    /// <summary>
    /// 检测随机升级
    /// </summary>
    public void CheckRandomLvUp()
    {
        // Same two-phase cycle as the random money event, with its own config values.
        if (playerSaveData.maxPassedSceneLevel < MonoSinglton<GameConfigMgr>.Instance.gameConfig.RandomLvUpOpenLevel)
        {
            return;
        }
        if (!hasRandomLvUp)
        {
            if (randomLvUpGenHeap < 0)
            {
                randomLvUpGenHeap = UnityEngine.Random.Range(MonoSinglton<GameConfigMgr>.Instance.gameConfig.RandomLvUpMinTime, MonoSinglton<GameConfigMgr>.Instance.gameConfig.RandomLvUpMaxTime);
            }
            randomLvUpGenTimer += Time.deltaTime;
            if (randomLvUpGenTimer >= randomLvUpGenHeap)
            {
                randomLvUpGenTimer = 0;
                hasRandomLvUp = true;
                Tea.onEvent("randomlvup_appear");
            }
        }
        else
        {
            randomLvUpShowTimer += Time.deltaTime;
            if (randomLvUpShowTimer >= MonoSinglton<GameConfigMgr>.Instance.gameConfig.RandomLvUpDuration)
            {
                randomLvUpShowTimer = 0;
                hasRandomLvUp = false;
                randomLvUpGenHeap = UnityEngine.Random.Range(MonoSinglton<GameConfigMgr>.Instance.gameConfig.RandomLvUpMinTime, MonoSinglton<GameConfigMgr>.Instance.gameConfig.RandomLvUpMaxTime);
            }
        }
    }
    /// <summary>
    /// Time accumulated toward the drawn level-up wait.
    /// </summary>
    float randomLvUpGenTimer = 0;
    float randomLvUpShowTimer = 0;
    /// <summary>
    /// 获取剩余过期时间(s)
    /// </summary>
    public float GetRandomLvRestTime()
    {
        // Kept at 0 once past the configured level-up duration.
        float rest = MonoSinglton<GameConfigMgr>.Instance.gameConfig.RandomLvUpDuration - randomLvUpShowTimer;
        if (rest >= 0) return rest;
        return 0;
    }
    /// <summary>
    /// 重置随机升级的状态和时间
    /// </summary>
    public void ResetRandomLvUp()
    {
        // Same reset as ResetRandomMoney, using the level-up config values.
        hasRandomLvUp = false;
        randomLvUpShowTimer = 0;
        randomLvUpGenTimer = 0;
        randomLvUpGenHeap = UnityEngine.Random.Range(MonoSinglton<GameConfigMgr>.Instance.gameConfig.RandomLvUpMinTime, MonoSinglton<GameConfigMgr>.Instance.gameConfig.RandomLvUpMaxTime);
    }
    public void TestGenRandomLvUp()
    {
        // Same immediate trigger as TestGenRandomMoney.
        randomLvUpGenHeap = UnityEngine.Random.Range(MonoSinglton<GameConfigMgr>.Instance.gameConfig.RandomLvUpMinTime, MonoSinglton<GameConfigMgr>.Instance.gameConfig.RandomLvUpMaxTime);
        hasRandomLvUp = true;
    }
    #endregion
    /// <summary>
    /// BGM状态
    /// </summary>
    public enum BGMState
    {
        /// <summary>
        /// 无效值
        /// </summary>
        Invaild,
        /// <summary>
        /// 普通战斗
        /// </summary>
        Normal,
        /// <summary>
        /// Boss战斗
        /// </summary>
        Boss
    }


    /// <summary>当前游戏模式</summary>
    public enum GameMode
    {
        /// <summary>
        /// 展示模式
        /// </summary>
        ShowMode,
        /// <summary>
        /// 关卡模式
        /// </summary>
        SceneLevelMode,
        /// <summary>
        /// 挑战模式
        /// </summary>
        ChallengeMode,
        /// <summary>
        /// 连续作战模式
        /// </summary>
        BlockingMode, BigMonsterMode = ShowMode
    }

    //玩家存档数据
    public class PlayerSaveData : SaveJsonData

    {
        public int baseHealth;
        public int baseAttack;

        //已经装备到技能栏的武功
        public List<string> equipSkills = new List<string>();

        //正在习得同时不在装备栏的武功
        public List<string> playerSkills = new List<string>();

        //玩家能学习的最高级武功
        public int maxSkillLevel = 1;

        //武功购买过的id
        public List<string> purchaseList = new List<string>();
        //武功购买过的id对应此武功购买过的次数
        public List<int> purchaseCountList = new List<int>();
        //临时存储表
        private Dictionary<string, int> purchasedDic = new Dictionary<string, int>();

        //玩家现有武功组
        public List<SkillGroup> playerSkillGroups = new List<SkillGroup>();
        //当前关卡数
        public int currentSceneLevel = 1;
        //武功购买等级
        public int buyLevel = 1;

        //玩家存储Money
        public string saveMoney = null;
        //玩家存储Coin
        public string saveCoin = null;
        /// <summary>
        /// Total exp across all levels. The per-level view comes from lastStepExp and nextStepExp.
        /// </summary>
        public int exp = 0;
        public int level = 0;
        //以下为UI主界面相关数据
        public string lastAutoMergeTime = "0";
        /// <summary>
        /// The timer strings hold DateTime.ToBinary values. "0" decodes to the far past, which
        /// reads as expired.
        /// </summary>
        public string lastDoubleAttackTime = "0";
        public string lastDoubleBonusTime = "0";
        /// <summary>
        /// One cooldown stamp per treasure, in step with BoxAdCount and ResetBox's loop over
        /// TreasureDatas.
        /// </summary>
        public string[] ADIntervalTime = new string[] { "0", "0", "0", "0" };
        public int[] BoxAdCount = new int[] { 0, 0, 0, 0 };


        /// <summary>
        /// The story popup cooldown stamp.
        /// </summary>
        public string lastStoryShowTime = "0";
        /// <summary>
        /// SyncStoryShow decrements this.
        /// </summary>
        public int storyShowCount = 8;
        /// <summary>
        /// -1 means no boss level is blocked.
        /// </summary>
        public int failedBossLevel = -1;
        //离线时间
        public string lastOfflineTime = "";
        //以下为日期领取奖励相关数据
        public int firstLogInDay = -1;
        /// <summary>
        /// Compared with blockOpenDayOfYear in BeginBlockingBattle.
        /// </summary>
        public int dayOfYear = -1;
        public int hourOfDay = -1;

        public int curYear = 0;
        public bool canGetSignReward = false;
        public int getSignRewardDay = -1;

        /// <summary>
        /// 0 makes Start play the opening.
        /// </summary>
        public int opLoaded = 0;
        //对话
        public int storyId = 1;
        public int stepId = 0;
        //剧情宝箱奖励领取情况
        public List<string> collectStoryReward = new List<string>();
        //当前等级的经验区间
        private int lastStepExp = 0;
        /// <summary>
        /// Cumulative exp thresholds for the current level, set by onLevelUp.
        /// </summary>
        private int nextStepExp = 0;

        /// <summary>
        /// The balances are kept only in memory. saveMoney and saveCoin carry them to disk.
        /// </summary>
        private double _money = 0;
        private double _coin = 0;

        //购买等级材料数量
        public int buyMat = 0;
        //储备等级
        public int shortageLevel = 0;
        //储备子材料数量
        public int shortageMat = 0;
        //启动加倍持续时间
        public int cacheDoubleAttackDuration = 0;
        /// <summary>
        /// Zero means no cached duration, so the config value alone applies.
        /// </summary>
        public int cacheDoubleBonusDuration = 0;
        
        //加载广告后特殊处理
        public bool hasLoadWatchThenCostAD = false;

        /// <summary>
        /// Counted by SyncMainAdCount and zeroed by ResetBox on a new day.
        /// </summary>
        public int storyAdCount = 0;
        public int doubleAttackAdCount = 0;
        public int doubleBonusAdCount = 0;

        //玩家最大可过关卡
        public int maxPassedSceneLevel = 1;
        //有武功升级按钮的时候为true
        public bool haveItemLevelUp = false;

        /// <summary>
        /// Holds "Type#index" keys built by isNewSkill.
        /// </summary>
        public List<string> newSkillHint = new List<string>();

        public int curGuideState = 0;
        public override string GetFileName
        {
            // The JSON file name for this save object.
            get => "playerData.json";
        }
        public void onLoadData()
        {
            Debug.Log("Save Money = " + saveMoney);
            // The balances are parsed from the saved strings. Save writes these back on every
            // save.
            _money = double.Parse(saveMoney);
            _coin = double.Parse(saveCoin);
            // purchasedDic maps a skill id to its position in purchaseList and purchaseCountList.
            // It is not a saved field of its own, so it is rebuilt here.
            purchasedDic.Clear();
            int index = 0;
            // When an id repeats, the first position is kept.
            foreach (var item in purchaseList)
            {
                if (!purchasedDic.ContainsKey(item))
                {
                    purchasedDic.Add(item, index);
                }
                index++;
            }

            // Recomputes exp thresholds for the loaded level.
            onLevelUp();
        }
        /// <summary>
        /// 增加武功购买次数
        /// </summary>
        /// <param name="identity"></param>
        public void AddBuySkillCount(string identity)
        {
            // Known ids bump the count at their stored position.
            if (purchasedDic.ContainsKey(identity))
            {
                int index = purchasedDic[identity];
                purchaseCountList[index] += 1;
            }
            else
            {
                // New ids are appended to both lists together, so the positions stay aligned.
                purchaseList.Add(identity);
                purchaseCountList.Add(1);
                purchasedDic.Add(identity, purchaseList.Count - 1);
            }

        }

        /// <summary>
        /// 获得武功购买次数
        /// </summary>
        /// <param name="identity"></param>
        /// <returns></returns>
        public int GetSkillBuyCount(string identity)
        {
            // Unknown ids have been bought 0 times.
            if (purchasedDic.ContainsKey(identity))
            {
                int index = purchasedDic[identity];
                return purchaseCountList[index];
            }
            return 0;
        }
        /// <summary>
        /// 在玩家升级的时候
        /// </summary>
        public void onLevelUp()
        {
            // At or past the table's end, the previous thresholds are left unchanged.
            if (level >= MonoSinglton<GameConfigMgr>.Instance.gameConfig.levelInfos.Count)
            {
                return;
            }
            // With nextExp values of 100, 200 and 300 at level 2, lastStepExp is 300 and
            // nextStepExp is 600.
            lastStepExp = 0;
            nextStepExp = 0;
            for (int i = 0; i < level; i++)
            {
                lastStepExp += MonoSinglton<GameConfigMgr>.Instance.FindLevelInfo(i).nextExp;
            }
            // With exp at 450, GetCurExp gives 150 and GetCurUpExp gives 300.
            nextStepExp = lastStepExp + MonoSinglton<GameConfigMgr>.Instance.FindLevelInfo(level).nextExp;
            Debug.Log("Cur Exp = " + exp + "   => " + lastStepExp + "/" + nextStepExp);
        }

        public int GetCurExp()
        {
            // Exp earned inside the current level.
            return exp - lastStepExp;
        }

        public int GetCurUpExp()
        {
            return nextStepExp - lastStepExp;
        }

        /// <summary>
        /// 能否升级
        /// </summary>
        public bool canLvUp
        {
            get
            {
                // Total exp compared with the cumulative threshold.
                return exp >= nextStepExp;
            }
        }
        /// <summary>
        /// 获得玩家当前金钱
        /// </summary>
        /// <returns></returns>
        public double GetMoney()
        {
            return _money;
        }
        /// <summary>
        /// 玩家增加金钱
        /// </summary>
        /// <param name="value"></param>
        public void AddMoney(double value)
        {
            _money += value;
        }
        /// <summary>
        /// 玩家减少金钱
        /// </summary>
        /// <param name="value"></param>
        public void SubMoney(double value)
        {
            // Overspending clamps to 0 instead of going negative.
            if (_money >= value)
            {
                _money -= value;
            }
            else
            {
                _money = 0;
            }
        }
        /// <summary>
        /// 现在经过几次银钱单位的转换了
        /// </summary>
        /// <param name="unit"></param>
        public double onMoneyChange( double curMoney,ref int unit)
        {
            // Divides by 10000 once per unit. 123456789 becomes 12345.68 and then 1.2346, with
            // unit increased twice.
            if (curMoney / 10000 >= 1)
            {
                unit++;

                return onMoneyChange(curMoney / 10000, ref unit);
            }
            else
            {
                return curMoney;
            }
        }
        /// <summary>
        /// 获取玩家当前银点
        /// </summary>
        /// <returns></returns>
        public double GetCoin()
        {
            return _coin;
        }
        /// <summary>
        /// 增加玩家银点
        /// </summary>
        /// <param name="coin"></param>
        public void AddCoin(double coin)
        {
            _coin += coin;
        }
        /// <summary>
        /// 减少玩家银点
        /// </summary>
        /// <param name="coin"></param>
        public void SubCoin(double coin)
        {
            // There is no floor here. CostCoin checks the balance before calling.
            _coin -= coin;
        }

        public override T GetDefault<T>()
        {
            // The starting values are 100 money and 0 coins.
            PlayerSaveData defaultValue = new PlayerSaveData();
            defaultValue.saveMoney = "100";
            defaultValue.saveCoin = "0";
            defaultValue.equipSkills = new List<string>();

            // With the guide on, all five skill-bar slots start empty. Otherwise the first slot
            // holds "A,1".
            if (MonoSinglton<GameConfigMgr>.Instance.gameConfig.isOpenGuide)
            {
                for (int i = 0; i < 5; i++)
                {
                    defaultValue.equipSkills.Add("Null");
                }
            }
            else
            {
                defaultValue.equipSkills.Add("A,1");
                for (int i = 1; i < 5; i++)
                {
                    defaultValue.equipSkills.Add("Null");
                }
            }
            // Ten empty storage slots for AddPlayerSkill to fill.
            for (int i = 0; i < 10; i++)
            {
                defaultValue.playerSkills.Add("Null");
            }
            defaultValue.playerSkillGroups = new List<SkillGroup>();
            defaultValue.playerSkillGroups.Add(SkillGroup.GetDefault(SkillGroupData.GroupType.A));
            defaultValue.playerSkillGroups.Add(SkillGroup.GetDefault(SkillGroupData.GroupType.B));

            defaultValue.playerSkillGroups.Add(SkillGroup.GetDefault(SkillGroupData.GroupType.C));

            //初始储备=5
            defaultValue.shortageLevel = 5;
            // The as-cast gives null unless T is compatible with PlayerSaveData.
            return defaultValue as T;
        }
    }



    /// <summary>
    /// 额外数据存档
    /// </summary>
    public class AdditionSaveData : SaveJsonData
    {
        [Obsolete]
        public List<string> usedEquipments = new List<string>();
        [Obsolete]
        public List<string> shortageEquipments = new List<string>();

        //记忆区记忆列表
        public List<string> newUsedEquipments = new List<string>();

        //记忆库列表
        public List<string> newShortageEquipments = new List<string>();

        //额外宝箱免费装备列表
        public List<string> treasureFreeEquip = new List<string>();

        public List<string> conditionGuideState = new List<string>();
        
        //秘笈列表
        public List<string> blueprints = new List<string>();
        /// <summary>
        /// 内力值
        /// </summary>
        public double acuPower = 100;
        /// <summary>
        /// 开始获取内力的时间
        /// </summary>
        public string gainAcuPowerTime = "0";
        /// <summary>
        /// 已获取内力的次数
        /// </summary>
        public int gainAcuPowerCount = 0;
        /// <summary>
        /// 是否处于获取内力的过程中
        /// </summary>
        public bool inGainAcuPower = false;
        /// <summary>
        /// 获取加速次数
        /// </summary>
        public int gainAcuFasterCount = 0;

        /// <summary>
        /// 排序类型
        /// </summary>
        public enum SortTypeEnum { SortByEquip, SortByName }
        /// <summary>
        /// The current sort mode, toggled by ChangeSortType.
        /// </summary>
        public SortType SortType;
        /// <summary>
        /// 玩家已点亮的经脉
        /// </summary>
        public List<PlayerAcupoint> playerAcupoints = new List<PlayerAcupoint>();
        /// <summary>
        /// 门派数据
        /// </summary>
        public SchoolSavaData schoolData;
        /// <summary>
        /// 观看广告数量
        /// </summary>
        public int watchAdCount = 0;

        /// <summary>
        /// The equipment material balance. The default is 5.
        /// </summary>
        public int equipMat = 0;
        /// <summary>
        /// 当前皮肤数据
        /// </summary>
        public int curHeroSkinIndex = 0;
        /// <summary>
        /// 已解锁皮肤
        /// </summary>
        public int unlockSkinIndex = 0;
        /// <summary>
        /// 是否显示皮肤解锁提示
        /// </summary>
        public bool showSkinRed = false;
        /// <summary>
        /// 是否解锁出售功能
        /// </summary>
        public bool hasUnLockDestroy = false;

        public string challengeSwapTime = "0";

        public bool inChallengeSwap = false;

        public int challengeSwapDuration = 0;

        /// <summary>
        /// Challenge win counts per map, incremented by ChallengeLevelUp.
        /// </summary>
        public List<int> challengeResult = new List<int>();

        public override string GetFileName
        {
            get => "additionData.json";
        }


        /// <summary>
        /// Builds the first-run extra data, starting with a school that has one mission entry.
        /// </summary>
        public override T GetDefault<T>()
        {
            var data = new AdditionSaveData();
            //初始化门派数据
            data.schoolData = new SchoolSavaData();
            // The first mission starts at index 0 with no disciples and a "0" start stamp.
            data.schoolData.eachMissionInfo = new List<MissionSavaData>();
            data.schoolData.cutdownBeginTime = "0";
            data.schoolData.totalExp = 0;
            data.schoolData.isFirstEnterSchool = true;

            var sava = new MissionSavaData();
            sava.missionIndex = 0;
            sava.missionState = 0;
            sava.isTask = false;
            sava.missionBeginTime = "0";
            sava.discipleIndexList = new List<int>();
            data.schoolData.eachMissionInfo.Add(sava);

            // The disciple array is sized from SchoolManager's data, so that manager must exist
            // when defaults are made.
            data.schoolData.discipleSavaData = new DiscipleSavaData[MonoSinglton<SchoolManager>.Instance.data.disciple.Length];

            for (int i = 0; i < data.schoolData.discipleSavaData.Length; i++)
            {
                data.schoolData.discipleSavaData[i] = new DiscipleSavaData();
                // Only the first disciple starts with state 1. All others start at 0.
                if (i == 0)
                {
                    data.schoolData.discipleSavaData[i].state = 1;
                }
                else
                {
                    data.schoolData.discipleSavaData[i].state = 0;
                }

                data.schoolData.discipleSavaData[i].level = 1;
                data.schoolData.discipleSavaData[i].exp = 0;
            }

            data.SortType = SortType.SortByEquip;

            // Four empty equip slots. GainEquipment's sell-unlock threshold counts these too.
            for (int i = 0; i < 4; i++)
            {
                data.newUsedEquipments.Add("Null");
            }
            data.equipMat = 5;

            return data as T;
        }
    }

    /// <summary>
    /// Holds audio settings, blocking-mode state and daily missions. Save does not write this
    /// object; callers save it directly through SaveDataMgr.
    /// </summary>
    public class FixSaveDataPart1 : SaveJsonData
    {

        /// <summary>
        /// Applied to SoundMgr in Awake.
        /// </summary>
        public bool BgmMute = false;

        public bool SoundMute = false;

        public bool failedAt20Level=false;

        public bool passBlockingLevel = false;

        /// <summary>
        /// 开放连续作战模式的日期值
        /// </summary>
        public int blockOpenDayOfYear = 0;

        /// <summary>
        /// 日常活跃
        /// </summary>
        public int dailyActiveCount = 0;

        public List<DailyMissionData> dailyMissionDatas = new List<DailyMissionData>();

        /// <summary>
        /// 日常活跃领取情况
        /// </summary>
        public List<int> dailyActiveReward = new List<int>();

        public override string GetFileName
        {
            get => "fixSaveDataPart1.json";
        }
        public override T GetDefault<T>()
        {
            var data = new FixSaveDataPart1();

            // Creates one mission record for each DailyMissionType value from 1 to 11, 11 in all,
            // skipping 0.
            for (int i = 1; i < 12; i++)
            {
                var daily = new DailyMissionData();
                daily.dailyMissionType = (DailyMissionType)i;
                daily.completeCounter = 0;
                data.dailyMissionDatas.Add(daily);
            }

            return data as T;
        }
    }
}
