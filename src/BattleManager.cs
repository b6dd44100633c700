/*
 * Runs turn-based duels between the player controller and a stream of spawned enemies. BeginBattle
 * resets state, loads spawn data, sets the player's equipment for the game mode and calls
 * RealBeginBattle. RealBeginBattle either spawns a boss at once or arms the timed minion spawner
 * that Update polls. While a group battle is on, Update spawns minions, picks a target and watches
 * both fighters' states, so JudgeBattle runs one attack each time an exchange ends. Hits go
 * through DamageOther and FixedDamageOther, and deaths reach OnCharacterDead, which spawns the
 * next enemy or shows a result and moves on a level. CheckBattleDown restarts the scene-level
 * battle when the fight stalls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BattleManager : MonoSinglton<BattleManager>
{
    /// <summary>
    /// 游戏控制器
    /// </summary>
    [Header("玩家控制器")]
    public CControler playerCtl;

    /// <summary>
    /// 当前目标敌人
    /// </summary>
    [Header("当前玩家的敌人")]
    public CControler currentTargetEnemy;

    /// <summary>
    /// 敌人的模版
    /// </summary>
    [Header("敌人模版")]
    public GameObject enemyTemp;

    /// <summary>
    /// 当前死亡的敌人列表
    /// </summary>
    [Header("当前死亡敌人列表")]
    public List<CControler> deadEnemyCtls = new List<CControler>();

    /// <summary>
    /// 玩家的敌人列表
    /// </summary>
    [Header("玩家的敌人列表")]
    public List<CControler> playerEnemyCtls = new List<CControler>();

    /// <summary>
    /// 切换敌人的频率
    /// </summary>
    [Header("切换敌人检测频率")]
    public float CheckTargetHeap = 0.2f;

    /// <summary>
    /// 战斗回合延迟时间
    /// </summary>
    [Header("战斗回合延迟")]
    public float BattleRoundDelay = 0.2f;

    /// <summary>
    /// 同屏最大敌人数量
    /// </summary>
    [Header("同屏最大敌人数")]
    public float EnemyMaxCountInScreen = 2f;

    /// <summary>
    /// Boss拍字时间
    /// </summary>
    [Header("Boss拍字特效时间")]
    public float BossCharEffectTime = 1f;

    /// <summary>
    /// Only used when the game config's ShowMode is on. Each non-boss enemy then faces opposite to
    /// the previous one, and this holds the previous facing. Because it starts at Left, the first
    /// such enemy faces Right.
    /// </summary>
    private CControler.Toward lastToward = CControler.Toward.Left;
    /// <summary>
    /// Set in JudgeBattle to the group type's text followed by the skill index used for the
    /// player's attack. OnCharacterDead compares it with "00" to decide whether to set up qianghua
    /// after a kill.
    /// </summary>
    public string curPlayerGroupID = "";

    /// <summary>
    /// Set true by BeginBattle, ContinueCurSceneLevel and the CheckBattleDown watchdog. Cleared by
    /// ResetBattle, by a loss in OnBattleEnd and by the immediate boss switch in OnCharacterDead.
    /// GenerateNewEnemy and BeginBattleRound refuse to run while it is false, and Update only polls
    /// spawning, targeting and rounds while it is true.
    /// </summary>
    private bool _isUnderGroupBattle = false;

    /// <summary>
    /// 是否在组战斗，读取敌人独立组
    /// </summary>
    public bool isUnderGroupBattle
    {
        get => _isUnderGroupBattle;
        private set => _isUnderGroupBattle = value;
    }

    /// <summary>
    /// True while a duel against currentTargetEnemy is running. BeginBattleRound sets it, and
    /// OnBattleEnd, ResetBattle and the CheckBattleDown idle watchdog clear it. DamageOther,
    /// FixedDamageOther and JudgeBattle do nothing while it is false. CheckTargetEnemy only
    /// retargets while it is false.
    /// </summary>
    private bool _isUnderSingleBattle = false;

    /// <summary>
    /// 是否只在单只狗战斗
    /// </summary>
    public bool isUnderSingleBattle
    {
        get => _isUnderSingleBattle;
        private set => _isUnderSingleBattle = value;
    }

    /// <summary>
    /// 设置立即挑战BOSS，中断当前战斗，重置BOSS数据，跳转到下一关
    /// </summary>
    public void SetImmChallengeBoss()
    {
        // Outside a group battle there is no fight to interrupt, so it goes straight to the next
        // level. Otherwise it only raises a flag, which OnCharacterDead consumes on the next enemy
        // death.
        if (!isUnderGroupBattle)
        {
            ChangeNextLevel();
            return;
        }

        _ImmChallengeBoss = true;
    }

    /// <summary>
    /// Loads the hero model for the skin index stored in the player's additional data, taken from
    /// the configured hero skins, and tags playerCtl as the Player type.
    /// </summary>
    private void Start()
    {
        playerCtl.LoadModel(MonoSinglton<GameConfigMgr>.Instance.gameConfig.HeroSkinData.HeroInfos[MonoSinglton<GameManager>.Instance.GetAdditionData().curHeroSkinIndex].HeroObject);
        playerCtl.SetCType(CControler.CType.Player);
        lastUpdate = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// 重新加载英雄模型
    /// </summary>
    public void ReloadHeroModel()
    {
        // Destroys the current model's GameObject, if one is loaded, before loading the model for
        // the current skin index. The model lookup is the same one Start uses.
        if (playerCtl.CharModel != null)
        {
            GameObject.Destroy(playerCtl.CharModel.gameObject);
        }

        playerCtl.LoadModel(MonoSinglton<GameConfigMgr>.Instance.gameConfig.HeroSkinData.HeroInfos[MonoSinglton<GameManager>.Instance.GetAdditionData().curHeroSkinIndex].HeroObject);
    }

    /// <summary>
    /// 获取对方的角色控制器
    /// </summary>
    /// <param name="isPlayer">是玩家还是敌人</param>
    /// <returns>对方控制器</returns>
    public Vector3 GetOtherPosition(bool isPlayer)
    {
        // A true isPlayer means the caller is the player, so the answer is the current target's
        // position. That case expects currentTargetEnemy to be set.
        if (isPlayer)
        {
            return currentTargetEnemy.transform.position;
        }
        else
        {
            return playerCtl.transform.position;
        }
    }

    /// <summary>
    /// 获取对方的角色控制器
    /// </summary>
    /// <param name="isPlayer">是玩家还是敌人</param>
    /// <returns>对方控制器</returns>
    public CControler GetOther(bool isPlayer)
    {
        // The player side gets currentTargetEnemy, which is null between targets. DamageOther and
        // FixedDamageOther test for that before applying a hit.
        if (isPlayer)
        {
            return currentTargetEnemy;
        }
        else
        {
            return playerCtl;
        }
    }

    /// <summary>
    /// 命中对方
    /// </summary>
    /// <param name="controler">命中设置方</param>
    public void DamageOther(CControler controler, double damage, bool isBlocking = false)
    {
        // Applies only during a duel. The raw damage goes through the attacker's
        // CalculateRealDamage, using the defender's buffer and the criticalRate rolled by
        // JudgeBattle for this attack.
        if (isUnderSingleBattle)
        {
            CControler Enemy = GetOther(controler.isPlayer);

            if (Enemy != null)
            {
                damage = controler.cBuffer.CalculateRealDamage(damage, Enemy.cBuffer, criticalRate);
                // isBlocking only matters in BlockingMode, where a blocked hit is set to 0 after
                // the damage calculation. In other modes the flag is ignored.
                if (MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.BlockingMode && isBlocking)
                {
                    damage = 0;
                }
                Enemy.OnDagame(damage);
                // Positive damage shows a damage number, using isAtkCritical from the same
                // JudgeBattle turn. Anything else, such as a blocked hit, shows the fixed float
                // text in yellow on black, at the configured float font size.
                if (damage > 0)
                {
                    MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main").ShowDamage(damage, Enemy, isAtkCritical, isBlocking);
                }
                else
                {
                    MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main").ShowFloatText("格挡成功", Enemy, Color.yellow, Color.black, MonoSinglton<GameConfigMgr>.Instance.gameConfig.FloatEffectFontSize);
                }

                // Life steal is computed from the final damage, after blocking. The factor is 1
                // without equipment, otherwise the equipment's heal addition. For example,
                // CalculateBlood returning 20 with a factor of 1.5 heals 30, shown as "+30.00"
                // next to the xixue name.
                float healFactor = controler.cEquipment == null ? 1 : controler.cEquipment.GetHealAddtion();
                double heal = controler.cBuffer.CalculateBlood(damage) * healFactor;
                if (heal > 0)
                {
                    BuffHelper.ShowBuffText(BuffHelper.GetBuffName(CBuffType.xixue) + "+" + Utils.GetNumberString(heal, "0.00"), CBuffType.xixue, controler);
                    BuffHelper.ShowHealEffect(controler);
                    Recover(controler, heal);
                }
            }
            // After the hit, a 0.15 second timer shows one buff text on the defender. It shows
            // tiebi if the defender's tiebiRate is positive, otherwise pofang if the attacker's
            // pofangRate is positive, and never both.
            if (Enemy.cBuffer.tiebiRate > 0)
            {
                MonoSinglton<TimerManager>.Instance.ApplyTimer(0.15f, () =>
                {
                    BuffHelper.ShowBuffText(CBuffType.tiebi, Utils.GetBuffTypeFilter(CBuffType.tiebi), Enemy);
                });
            }
            else if (controler.cBuffer.pofangRate > 0)
            {
                MonoSinglton<TimerManager>.Instance.ApplyTimer(0.15f, () =>
                {
                    BuffHelper.ShowBuffText(CBuffType.pofang, Utils.GetBuffTypeFilter(CBuffType.pofang), Enemy);
                });
            }
        }
    }

    /// <summary>
    /// 恢复
    /// </summary>
    /// <param name="controler"></param>
    /// <param name="heal"></param>
    public void Recover(CControler controler, double heal)
    {
        // A heal of zero or less is ignored. A positive heal is passed to the controller's
        // Status.Revover.
        UI_Main mainUi = MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main");
        if (heal > 0)
        {
            controler.Status.Revover(heal);
        }
    }

    /// <summary>
    /// 固定伤害命中对方
    /// </summary>
    /// <param name="controler">命中设置方</param>
    public void FixedDamageOther(CControler controler, double damage, bool canDeath = true)
    {
        // Fixed damage skips CalculateRealDamage, crits and blocking, and the whole call does
        // nothing in BlockingMode. The float text always uses the du buff style.
        if (isUnderSingleBattle)
        {
            if (MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.BlockingMode)
            {
                return;
            }

            CControler Enemy = GetOther(controler.isPlayer);

            if (Enemy != null)
            {
                // With canDeath false, the hit is capped so the target keeps 1 health. For
                // example, at 50 health, 80 damage deals 49. A hit of exactly 50 also deals 49,
                // because the test is strictly greater-than.
                if (canDeath)
                {
                    Enemy.OnDagame(damage);
                }
                else
                {
                    double cur = Enemy.Status.GetCurrentHealth();
                    if (cur > damage)
                    {
                        Enemy.OnDagame(damage);
                    }
                    else
                    {
                        Enemy.OnDagame(cur - 1);
                    }
                }
                // The text shows the requested damage, not the capped amount actually dealt.
                BuffHelper.ShowBuffText(BuffHelper.GetBuffName(CBuffType.du) + "-" + Utils.GetNumberString(damage, "0.00"), CBuffType.du, Enemy);
            }
        }
    }

    /// <summary>
    /// 重设自己的位置和动画
    /// </summary>
    private void ResetPlayer()
    {
        // Restores full opacity, clears the animate motion and crossfades the player back to Idle,
        // ready for a new round.
        playerCtl.SetAlpha(1);
        playerCtl.SetAnimateMotion("");
        playerCtl.CrossFade("Idle", 0, 1);
    }

    /// <summary>
    /// 改变挑战极限武功
    /// </summary>
    public void ChangeChallengeSkill()
    {
        // Reads the equipment chosen in the challenge UI into playerCtl.playerEquipGroup, then
        // recomputes the player's power. BeginBattle reads the equipment from the same source in
        // ChallengeMode.
        UI_ChallengeEquipment equip = MonoSinglton<UIMgr>.Instance.FindUI<UI_ChallengeMode>("UI_ChallengeMode").ui_Equipement;
        playerCtl.playerEquipGroup = equip.GetEquipGroup();
        playerCtl.DoRefreshStatusPower();
    }

    /// <summary>
    /// 生成新的敌人
    /// </summary>
    public CControler GenerateNewEnemy(EnemyData enemyData)
    {
        // Returns null outside a group battle or when the data has no model. Every spawner in this
        // class adds the result to playerEnemyCtls only when it is not null.
        if (!isUnderGroupBattle) return null;
        if (enemyData.EnemyModel == null)
        {
            Debug.LogError("不能创建没有模型的敌人，uid = " + enemyData.Identity);
            return null;
        }

        // Bosses always face Left. Other enemies get a random facing when the config's ShowMode is
        // off, because Random.Range(0, 2) on ints yields 0 or 1, which is cast to Toward. When
        // ShowMode is on, they alternate through lastToward.
        CControler.Toward enemyToward = CControler.Toward.Left;
        if (enemyData.enemyType != EnemyData.EnemyType.Boss)
        {
            if (!MonoSinglton<GameConfigMgr>.Instance.gameConfig.ShowMode)
            {
                enemyToward = (CControler.Toward)UnityEngine.Random.Range(0, 2);
            }
            else
            {
                if (lastToward == CControler.Toward.Left)
                {
                    enemyToward = CControler.Toward.Right;
                }
                else
                {
                    enemyToward = CControler.Toward.Left;
                }

                lastToward = enemyToward;
            }
        }

        // The clone of enemyTemp is parented under the object named "GameScene" and activated, and
        // its CControler then receives the model from the enemy data.
        GameObject enemyObject = GameObject.Instantiate(enemyTemp, GameObject.Find("GameScene").transform);
        enemyObject.SetActive(true);
        CControler enemy = enemyObject.GetComponent<CControler>();
        enemy.LoadModel(enemyData.EnemyModel);

        // An optional gear prefab is attached to the bone named by gearFollowBone, found under the
        // loaded model, at the configured local offset.
        if (enemyData.gearData != null && enemyData.gearData.gearObj != null)
        {
            Transform followBone = enemy.CharModel.Find(enemyData.gearData.gearFollowBone);
            GameObject gearObj = GameObject.Instantiate(enemyData.gearData.gearObj, followBone);
            gearObj.transform.localPosition = enemyData.gearData.localPositionOffset;
        }
        // The GameObject name becomes the enemy identity. OnCharacterDead later looks the enemy
        // data up by controler.name, so that lookup depends on this name.
        enemyObject.name = enemyData.Identity;
        enemy.SetToward(enemyToward);
        // The enemy starts MaxSpawnDistance behind the player along its own forward, then runs
        // forward by the gap between the two spawn distances. For example, Max 10 and Min 3 place
        // it 10 units back and ask it to run 7.
        enemyObject.transform.position = playerCtl.transform.position - MonoSinglton<SpawnManager>.Instance.MaxSpawnDistance * enemy.CForward;
        enemy.RunForwardDistance(MonoSinglton<SpawnManager>.Instance.MaxSpawnDistance - MonoSinglton<SpawnManager>.Instance.MinSpawnDistance);
        enemy.SetAlpha(1);
        InitEnemyData(enemy, enemyData);
        return enemy;
    }

    /// <summary>
    /// 初始化英雄有属性
    /// </summary>
    /// <param name="enemy">目标英雄</param>
    public void InitEnemyData(CControler enemy, EnemyData enemyData)
    {
        // Normal enemies become the Snotlings type and bosses the Boss type; any other enemy type
        // keeps the template's type. Attack and health are then both scaled by 1.5 to the power n.
        // In ChallengeMode n is the challenge UI's attackPower, otherwise it is the current scene
        // level's sceneLevelMulti. For example, n = 4 gives about 5.06, so attack 100 becomes
        // 506.25.
        if (enemyData.enemyType == EnemyData.EnemyType.Normal)
        {
            enemy.SetCType(CControler.CType.Snotlings);
        }
        else if (enemyData.enemyType == EnemyData.EnemyType.Boss)
        {
            enemy.SetCType(CControler.CType.Boss);
        }

        double powerFactor = 1;
        if (MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.ChallengeMode)
        {
            powerFactor = Math.Pow(1.5, MonoSinglton<UIMgr>.Instance.FindUI<UI_ChallengeMode>("UI_ChallengeMode").attackPower);
        }
        else
        {
            powerFactor = Math.Pow(1.5, MonoSinglton<GameManager>.Instance.GetCurrentSceneLevel().sceneLevelMulti);
        }
        enemy.Status.BaseAttack = enemyData.Attack * powerFactor;
        enemy.Status.BaseHealth = enemyData.Health * powerFactor;
        enemy.InitEnemyStatus(enemyData.enemySkillList);

        // An enemy created while the battle is paused is paused at once, matching the enemies
        // PauseBattle already froze. ResumeBattle later resumes it through playerEnemyCtls.
        if (isPauseBattle)
        {
            enemy.Pause();
        }
    }

    /// <summary>
    /// 获取对方的控制器
    /// </summary>
    /// <param name="ctl"></param>
    /// <returns></returns>
    public CControler GetCurEnemy(CControler ctl) {
        // Same result as GetOther, keyed on a controller's isPlayer flag instead of a bool.
        if (!ctl.isPlayer)
        {
            return playerCtl;
        }
        else
        {
            return currentTargetEnemy;
        }
    }

    /// <summary>
    /// 移除玩家的敌人
    /// </summary>
    /// <param name="curEnemy"></param>
    public void RemovePlayerEnemy(CControler curEnemy)
    {
        // A null argument is skipped. List.Remove drops only the first matching entry and does
        // nothing if the enemy is not listed.
        if (curEnemy != null)
        {
            playerEnemyCtls.Remove(curEnemy);
        }
    }

    /// <summary>
    /// 跳转敌人目标
    /// </summary>
    public void SwitchEnemy()
    {
        // The player is put in NullState before a target is chosen. With the config's ShowMode
        // off, the nearest live, non-null enemy wins. With it on, the first listed enemy is taken
        // without a death check.
        playerCtl.SwitchState<NullState>();

        if (playerEnemyCtls.Count > 0)
        {
            CControler newEnemy = null;
            if (!MonoSinglton<GameConfigMgr>.Instance.gameConfig.ShowMode)
            {
                // dis starts at float.MaxValue so the first live enemy always replaces it. If
                // every enemy is dead or null, newEnemy stays null.
                float dis = float.MaxValue;
                foreach (CControler enemy in playerEnemyCtls)
                {
                    if (enemy != null && !enemy.Status.isDead)
                    {
                        float newDis = Vector3.Distance(enemy.transform.position, playerCtl.transform.position);
                        if (newDis < dis)
                        {
                            dis = newDis;
                            newEnemy = enemy;
                        }
                    }
                }
            }
            else
            {
                newEnemy = playerEnemyCtls[0];
            }
            currentTargetEnemy = newEnemy;
            // With no target, the player stays in NullState and no round is scheduled.
            // CheckTargetEnemy calls back here on its next tick while no duel is running.
            if (currentTargetEnemy == null) return;
            UI_Main mainUi = MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main");
            // After BattleRoundDelay, BeginBattleRound runs before JudgeBattle because it sets
            // isUnderSingleBattle, which JudgeBattle requires. For a boss shown with the char
            // effect, that flag is set only in a later delayed callback, which calls JudgeBattle
            // itself. This call then returns early if the flag is still false.
            MonoSinglton<TimerManager>.Instance.ApplyTimer(BattleRoundDelay, () =>
            {
                BeginBattleRound();
                JudgeBattle();
            }, true);
        }
    }

    /// <summary>
    /// 生成一只小怪
    /// </summary>
    private void SpawnSnotlings()
    {
        // Spawns whatever enemy SpawnManager reports as current and lists it as a live enemy.
        // CheckSpawnSnotlings counts the attempt whether or not GenerateNewEnemy returned an
        // enemy.
        if (!isUnderGroupBattle) return;

        EnemyData enemyData = MonoSinglton<GameConfigMgr>.Instance.FindEnemyDataByUid(MonoSinglton<SpawnManager>.Instance.GetCurrentEnemyUID());
        CControler enemy = GenerateNewEnemy(enemyData);
        if (enemy != null) playerEnemyCtls.Add(enemy);
    }

    /// <summary>
    /// 检测是否生成小怪
    /// </summary>
    private void CheckSpawnSnotlings()
    {
        // Spawns when at least SpawnHeap seconds of real time have passed since the last spawn and
        // fewer than EnemyMaxCountInScreen enemies are listed. Real time is used, so
        // Time.timeScale has no effect. For example, with NeedSpwanSnotlingsCount at 3, three
        // eligible calls spawn. The fourth eligible call turns the spawner off and zeroes the
        // counter.
        if (!isCheckSpawnSnotlings) return;

        if (Time.realtimeSinceStartup - _lastSpawnTime >= MonoSinglton<SpawnManager>.Instance.SpawnHeap && playerEnemyCtls.Count < EnemyMaxCountInScreen)
        {
            if (spwanSnotlingsCounter < NeedSpwanSnotlingsCount)
            {
                SpawnSnotlings();
                spwanSnotlingsCounter++;
                _lastSpawnTime = Time.realtimeSinceStartup;
            }
            else
            {
                isCheckSpawnSnotlings = false;
                spwanSnotlingsCounter = 0;
            }
        }
    }

    /// <summary>
    /// 生成一只Boss
    /// </summary>
    private void SpawnBoss()
    {
        // Unlike SpawnSnotlings and SpawnBossNext, this has no isUnderGroupBattle check of its
        // own, though GenerateNewEnemy applies it. It spawns whatever SpawnManager reports as
        // current.
        EnemyData enemyData = MonoSinglton<GameConfigMgr>.Instance.FindEnemyDataByUid(MonoSinglton<SpawnManager>.Instance.GetCurrentEnemyUID());
        CControler enemy = GenerateNewEnemy(enemyData);
        if (enemy != null) playerEnemyCtls.Add(enemy);
    }

    /// <summary>
    /// 生成下一只Boss
    /// </summary>
    private void SpawnBossNext()
    {
        if (!isUnderGroupBattle) return;

        EnemyData enemyData = MonoSinglton<GameConfigMgr>.Instance.FindEnemyDataByUid(MonoSinglton<SpawnManager>.Instance.GetCurrentEnemyUID());
        CControler enemy = GenerateNewEnemy(enemyData);
        if (enemy != null) playerEnemyCtls.Add(enemy);
    }

    /// <summary>
    /// 结束战斗，清空所有英雄
    /// </summary>
    public void EndBattleAndClearAllEnemy()
    {
        // Public entry that runs the full ResetBattle.
        ResetBattle();
    }

    /// <summary>
    /// 清空所有战斗
    /// </summary>
    private void ResetBattle()
    {
        // Destroys every live and dead enemy immediately, clears both lists and the target, then
        // clears all battle flags and spawner counters. nextAttackFlag, curBattleRoundCount and
        // canReborn are left unchanged.
        foreach (CControler enemy in playerEnemyCtls)
        {
            // Live enemies are destroyed with no null check, while dead ones are checked first.
            // The spawners add no null entry to playerEnemyCtls.
            GameObject.DestroyImmediate(enemy.gameObject);
        }
        playerEnemyCtls.Clear();

        foreach (CControler enemy in deadEnemyCtls)
        {
            if (enemy != null)
            {
                GameObject.DestroyImmediate(enemy.gameObject);
            }
        }
        deadEnemyCtls.Clear();

        if (currentTargetEnemy != null)
        {
            if (currentTargetEnemy != null)
            {
                GameObject.DestroyImmediate(currentTargetEnemy);
            }
            currentTargetEnemy = null;
        }

        // With the spawner disarmed and both flags false, Update does no spawning, targeting or
        // round checks until BeginBattle or a watchdog rearms them.
        isUnderGroupBattle = false;
        isUnderSingleBattle = false;
        isCheckSpawnSnotlings = false;
        NeedSpwanSnotlingsCount = 0;
        spwanSnotlingsCounter = 0;
    }

    /// <summary>
    /// 开始战斗
    /// </summary>
    /// <param name="spawnDataUid">生成数据UID</param>
    public void BeginBattle(string spawnDataUid)
    {
        // The order is needed. ResetBattle clears the old fight first, and LoadSpawnData must come
        // before RealBeginBattle reads SnotlingsCount and OnlyContainBoss. The group flag must be
        // true before spawning, or GenerateNewEnemy returns null.
        ResetBattle();
        MonoSinglton<SpawnManager>.Instance.LoadSpawnData(spawnDataUid);
        isUnderGroupBattle = true;
        if (MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.ChallengeMode)
        {
            UI_ChallengeEquipment equip = MonoSinglton<UIMgr>.Instance.FindUI<UI_ChallengeMode>("UI_ChallengeMode").ui_Equipement;
            playerCtl.playerEquipGroup = equip.GetEquipGroup();
        }
        else if (MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.BlockingMode)
        {
            // BlockingMode gets a fixed loadout: slots 0 to 4, each EquipGroup(1, skillGroup). All
            // five share one SkillGroup instance, whose star level list is {1}.
            Dictionary<int, EquipGroup> equipdata = new Dictionary<int, EquipGroup>();
            SkillGroup skillGroup = new SkillGroup();
            skillGroup.skillStarLevel = new List<int> { 1 };
            equipdata.Add(0, new EquipGroup(1, skillGroup));
            equipdata.Add(1, new EquipGroup(1, skillGroup));
            equipdata.Add(2, new EquipGroup(1, skillGroup));
            equipdata.Add(3, new EquipGroup(1, skillGroup));
            equipdata.Add(4, new EquipGroup(1, skillGroup));

            playerCtl.playerEquipGroup = equipdata;
        }
        else
        {
            UI_Equipement equip = MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main").ui_Equipement;
            playerCtl.playerEquipGroup = equip.GetEquipGroup();
        }
        // Only after playerEquipGroup is set are the round skill reset, all buffs cleared, status
        // built from a copy of the equip groups' values, and the player fully revived with Reborn.
        playerCtl.ResetRoundSkill();
        playerCtl.ClearAllBuff();
        playerCtl.InitPlayerStatus(new List<EquipGroup>(playerCtl.playerEquipGroup.Values));
        playerCtl.Status.Reborn();

        UI_Main mainUi = MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main");
        mainUi.ShowBar();
        mainUi.enemyBuffArea.ClearAllBuffIcon();

        RealBeginBattle();
    }

    /// <summary>
    /// 真正的开始一场战斗，延时一定时间
    /// </summary>
    private void RealBeginBattle()
    {
        // The judge data object is created once and reused. Setting ctlAtkCharacter to the enemy
        // with no combo flag means JudgeBattle's alternation gives the player the first attack.
        // StopAllCoroutines stops coroutines on this behaviour only.
        if (curJudgeBattle == null)
        {
            curJudgeBattle = new BattleJudgeData();
        }
        nextAttackFlag = 0;
        ctlAtkCharacter = CTL_ENEMY;
        StopAllCoroutines();
            // The switch is on GameManager's gameMode, which is separate from the config ShowMode
            // flag read in GenerateNewEnemy and SwitchEnemy. ShowMode arms the minion spawner,
            // BlockingMode spawns its single enemy at once, and SceneLevelMode depends on whether
            // the level is a boss level.
            if (MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.ShowMode)
            {
                isCheckSpawnSnotlings = true;
                NeedSpwanSnotlingsCount = MonoSinglton<SpawnManager>.Instance.SnotlingsCount;
            }
            else if (MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.BlockingMode)
            {
                SpawnBoss();
            }
            else if (MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.SceneLevelMode)
            {
                SceneLevelData sceneLevelData = MonoSinglton<GameManager>.Instance.GetCurrentSceneLevel();
                Debug.Log("当前关卡 = " + sceneLevelData.LevelID);
                if (sceneLevelData.isBossLevel)
                {
                    // canReborn is true only for boss scene levels. OnBattleEnd spends it on one
                    // revive offer.
                    canReborn = true;
                    SpawnBoss();
                }
                else
                {
                    canReborn = false;
                    isCheckSpawnSnotlings = true;
                    spwanSnotlingsCounter = 0;
                    NeedSpwanSnotlingsCount = MonoSinglton<SpawnManager>.Instance.SnotlingsCount;
                }
            }
            else if (MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.ChallengeMode)
            {
                // In ChallengeMode, boss-only spawn data spawns immediately. Otherwise minions
                // come from the timed spawner, and OnCharacterDead brings on the boss after them
                // when the data is mixed.
                if (MonoSinglton<SpawnManager>.Instance.OnlyContainBoss())
                {
                    SpawnBossNext();
                }
                else
                {
                    spwanSnotlingsCounter = 0;
                    isCheckSpawnSnotlings = true;
                    NeedSpwanSnotlingsCount = MonoSinglton<SpawnManager>.Instance.SnotlingsCount;
                }
                Debug.Log("real begin challenge battle ");
            }
    }

    /// <summary>
    /// 当前战斗回合数
    /// </summary>
    public int curBattleRoundCount
    {
        // Counts attacks in the current duel. BeginBattleRound zeroes it and JudgeBattle
        // increments it. It keys the used-buff bookkeeping and sets the BlockingMode win
        // threshold.
        get;
        private set;
    }

    /// <summary>
    /// 开始战斗回合
    /// </summary>
    private void BeginBattleRound(bool showCharEffect = true)
    {
        // Clears the player's tiebi buff, resets the player's look and turns the player to face
        // opposite the target. ctlAtkCharacter is set to the enemy so the next JudgeBattle gives
        // the player the turn. With showCharEffect false, as on revive, a boss round starts at
        // once and the caller must call JudgeBattle.
        if (!isUnderGroupBattle) return;

        playerCtl.ClearSpecialBuff(CBuffType.tiebi);
        if (currentTargetEnemy != null)
        {
            ResetPlayer();
            playerCtl.SetToward(CControler.OppositeToward(currentTargetEnemy.toward));
            ctlAtkCharacter = CTL_ENEMY;
            if (currentTargetEnemy.cType == CControler.CType.Boss)
            {
                if (showCharEffect)
                {
                    // The boss char effect shows at offset (0, 100) for BossCharEffectTime
                    // seconds. The duel starts when the effect ends, so no attack happens before
                    // the effect is over.
                    Utils.ShowCharEffect("TestCharEffect", BossCharEffectTime, new Vector2(0, 100));
                    MonoSinglton<TimerManager>.Instance.ApplyTimer(BossCharEffectTime, () =>
                    {
                        MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main").ResetEnemyHealthBar();

                        battleRoundTimer = 0;
                        curBattleRoundCount = 0;
                        isUnderSingleBattle = true;
                        JudgeBattle();
                    }, true);
                }
                else
                {
                    battleRoundTimer = 0;
                    curBattleRoundCount = 0;
                    isUnderSingleBattle = true;
                }
            }
            else
            {
                MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main").ResetEnemyHealthBar();

                battleRoundTimer = 0;
                curBattleRoundCount = 0;
                isUnderSingleBattle = true;
            }
        }
    }

    /// <summary>
    /// 战斗回合状态判定
    /// </summary>
    public void CheckBattleRound()
    {
        // Polled every frame to find the end of an exchange. isAttacking is set when both fighters
        // are in ToghterMoveState, or by CtlAttack for an in-range attack. Once both are back in
        // IdleState, it is cleared and the next attack is judged.
        if (isUnderSingleBattle)
        {
            // Nothing is judged once either side is dead; CheckDeath and OnCharacterDead handle
            // that.
            if (currentTargetEnemy.Status.isDead || playerCtl.Status.isDead)
            {
                return;
            }

            if (currentTargetEnemy.CurState == "ToghterMoveState" && playerCtl.CurState == "ToghterMoveState")
            {
                isAttacking = true;
            }
            else if (isAttacking)
            {
                if (currentTargetEnemy.CurState == "IdleState" && playerCtl.CurState == "IdleState")
                {
                    isAttacking = false;
                    JudgeBattle();
                }
            }
        }
    }

    /// <summary>
    /// 当前攻击暴击状态
    /// </summary>
    public bool isAtkCritical
    {
        // Rolled per attack in JudgeBattle and read by DamageOther to show the hit as critical.
        get;
        private set;
    }

    /// <summary>
    /// 当前战斗判定数据
    /// </summary>
    public BattleJudgeData curJudgeBattle { get; private set; }

    /// <summary>
    /// 战斗判定
    /// </summary>
    public void JudgeBattle()
    {
        // Resets the crit state, then clears the previous attack's used buffs on both sides. Each
        // side is keyed by its curAttackUid and the current round count.
        if (currentTargetEnemy == null) return;

        if (currentTargetEnemy.Status.isDead || playerCtl.Status.isDead)
        {
            return;
        }

        if (!isUnderSingleBattle) return;

        //clear
        isAtkCritical = false;
        criticalRate = 1.0f;

        playerCtl.ClearUsedBuff(playerCtl.curAttackUid, curBattleRoundCount);
        currentTargetEnemy.ClearUsedBuff(currentTargetEnemy.curAttackUid, curBattleRoundCount);

        // A player with no equipment groups never attacks; the enemy attacks every turn. This
        // branch increments the round count itself and returns, so the shared increment and the
        // BlockingMode check at the end are skipped.
        if (playerCtl.playerEquipGroup.Count <= 0)
        {
            EnemyData.EnemySkill skill = currentTargetEnemy.GetCurEnemySkill();
            SkillData skillData = MonoSinglton<GameConfigMgr>.Instance.FindSkillData(skill.SkillIdentity);
            if (skillData != null)
            {
                // Enemy attack is BaseAttack times the skill rate, for example 500 × 1.2 = 600. It
                // is stored as the total attack the skill uses.
                double singleAtkValue = currentTargetEnemy.Status.BaseAttack * skill.SkillRate;
                currentTargetEnemy.Status.SetTotalAttack(singleAtkValue);
                CtlAttack(currentTargetEnemy, skillData);
                curBattleRoundCount++;

                isAtkCritical = currentTargetEnemy.cBuffer.RandomIsCritical();
                criticalRate = isAtkCritical ? 1.5f : 1.0f;
                // If the damage after crit would reach the player's current health, the skill name
                // is shown as a char effect over the enemy before the hit lands.
                if (currentTargetEnemy.cBuffer.CalculateRealDamage(singleAtkValue, playerCtl.cBuffer, criticalRate) >= playerCtl.Status.GetCurrentHealth())
                {
                    currentTargetEnemy.ShowCharEffect(skillData.skillName, 1.4f, new Vector2(-20, 100), "MagicChargeYellow,0,1,0", 0.5f);
                }
            }
            else
            {
                Debug.LogError("找不到武功数据，UID = " + skill.SkillIdentity);
            }
            return;
        }
        else
        {
            // Flag 1 forces a player turn and flag 2 an enemy turn, and both clear the flag.
            // Otherwise turns alternate. For example, a player attack that rolls a combo sets 1,
            // so the next call gives the player another turn.
            if (nextAttackFlag == 1)
            {
                ctlAtkCharacter = CTL_PLAYER;
                nextAttackFlag = 0;
            }
            else if (nextAttackFlag == 2)
            {
                ctlAtkCharacter = CTL_ENEMY;
                nextAttackFlag = 0;
            }
            else if (ctlAtkCharacter == CTL_PLAYER)
            {
                ctlAtkCharacter = CTL_ENEMY;
            }
            else
            {
                ctlAtkCharacter = CTL_PLAYER;
            }

            if (ctlAtkCharacter == CTL_PLAYER)
            {
                // The current round skill is highlighted in the main UI, or in the challenge UI in
                // ChallengeMode.
                EquipGroup equipGroup = playerCtl.GetCurEquipGroup();
                if (MonoSinglton<GameManager>.Instance.gameMode != GameManager.GameMode.ChallengeMode)
                {
                    MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main").SetCurrentUseEquip(playerCtl.currentRoundSkill);
                }
                else
                {
                    MonoSinglton<UIMgr>.Instance.FindUI<UI_ChallengeMode>("UI_ChallengeMode").SetCurrentUseEquip(playerCtl.currentRoundSkill);
                }
                // A turn with no equipment group is spent without an attack: the round count rises
                // and JudgeBattle recurses. Since ctlAtkCharacter is now the player, the recursion
                // hands the turn to the enemy.
                if (equipGroup == null)
                {
                    curBattleRoundCount++;
                    JudgeBattle();
                    return;
                }

                // ChallengeMode uses the base attack of the chosen challenge skill index. Other
                // modes use the current skill's base attack times 1.5 to the power groupLv, so
                // base 40 at groupLv 2 gives 90.
                double skillValue = 0;
                int index = 0;
                if (MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.ChallengeMode)
                {
                    skillValue = equipGroup.group.GetSingleSkillData(playerCtl.getCurChallengeSkillGroupIndex()).BaseAttack;
                    playerCtl.Status.CalculatePlayerAtk(skillValue, (SkillGroupData.GroupType)equipGroup.group.groupType, playerCtl.getCurChallengeSkillGroupIndex());
                    index = playerCtl.getCurChallengeSkillGroupIndex();
                }
                else
                {
                    skillValue = equipGroup.group.GetCurrentSingleSkill().BaseAttack * Math.Pow(1.5, equipGroup.groupLv);
                    playerCtl.Status.CalculatePlayerAtk(skillValue, (SkillGroupData.GroupType)equipGroup.group.groupType, equipGroup.group.groupIndex);
                    index = equipGroup.group.groupIndex;
                }
                curPlayerGroupID = equipGroup.group.groupType.ToString() + index;

                List<BuffData> buffData = new List<BuffData>();
                // Buffs are gathered from the star level down to 1, keeping the first buff of each
                // type. For example, at level 3 with types A, B, A at levels 3, 2, 1, the level 3
                // A and the level 2 B are kept.
                int level = equipGroup.group.GetStarLevel(index);
                List<CBuffType> allBuffType = new List<CBuffType>();
                for (int j = level; j > 0; j--)
                {
                    BuffData single = equipGroup.group.GetSingleSkillData(index, j).buffData;    // 获取技能等级内的所有buff，通过小元素判断，实现叠加buff
                    if (!allBuffType.Contains(single.buffType))
                    {
                        buffData.Add(single);
                        allBuffType.Add(single.buffType);
                    }
                }

                // The target's CheckDuDamage runs before the player's buffs for this attack are
                // recorded and set up.
                currentTargetEnemy.cBuffer.CheckDuDamage();
                playerCtl.AddUsedBuff(buffData, playerCtl.curAttackUid, curBattleRoundCount);
                // The mask passed to SetUpUsedBuff is Int32.MaxValue minus the filter value for
                // du, qianghua and paidu. The enemy side below also subtracts shixue.
                int restBuff = Int32.MaxValue - Utils.GetBuffTypeFilter(CBuffType.du, CBuffType.qianghua, CBuffType.paidu);
                playerCtl.SetUpUsedBuff(playerCtl.curAttackUid, curBattleRoundCount, restBuff);
                SkillData skillData = equipGroup.group.GetSkillData(index);
                isAtkCritical = playerCtl.cBuffer.RandomIsCritical();
                // A player crit multiplies by 1.5 plus the equipment's crit damage bonus, so a
                // bonus of 0.3 gives 1.8. Enemy crits always use 1.5.
                criticalRate = isAtkCritical ? 1.5f + playerCtl.cEquipment.GetCriticalDmgEnhance() : 1.0f;
                if (playerCtl.cBuffer.CalculateRealDamage(playerCtl.Status.GetAttack(), currentTargetEnemy.cBuffer, criticalRate) >= currentTargetEnemy.Status.GetCurrentHealth())
                {
                    playerCtl.ShowCharEffect(skillData.skillName, 1.4f, new Vector2(-20, 100), "MagicChargeYellow,0,1,0", 0.5f);
                }
                CtlAttack(playerCtl, skillData);
                // The combo roll only sets the flag when it succeeds; a failed roll keeps the
                // current value.
                nextAttackFlag = playerCtl.cBuffer.RandomIsNextAttack() ? 1 : nextAttackFlag;
                if (nextAttackFlag == 1)
                {
                    BuffHelper.ShowBuffText(CBuffType.lianji, Utils.GetBuffTypeFilter(CBuffType.lianji), playerCtl);
                }
            }
            else if (ctlAtkCharacter == CTL_ENEMY)
            {
                EnemyData.EnemySkill skill = currentTargetEnemy.GetCurEnemySkill();
                playerCtl.cBuffer.CheckDuDamage();
                // The enemy's single skill buff is recorded under its attack uid and the current
                // round count.
                currentTargetEnemy.AddUsedBuff(new List<BuffData> { skill .buffData }, currentTargetEnemy.curAttackUid, curBattleRoundCount);
                int restBuff = Int32.MaxValue - Utils.GetBuffTypeFilter(CBuffType.du, CBuffType.qianghua, CBuffType.paidu, CBuffType.shixue);
                currentTargetEnemy.SetUpUsedBuff(currentTargetEnemy.curAttackUid, curBattleRoundCount, restBuff);

                SkillData skillData = MonoSinglton<GameConfigMgr>.Instance.FindSkillData(skill.SkillIdentity);
                if (skillData != null)
                {
                    double singleAtkValue = currentTargetEnemy.Status.BaseAttack * skill.SkillRate;
                    currentTargetEnemy.Status.SetTotalAttack(singleAtkValue);
                    CtlAttack(currentTargetEnemy, skillData);

                    isAtkCritical = currentTargetEnemy.cBuffer.RandomIsCritical();
                    criticalRate = isAtkCritical ? 1.5f : 1.0f;
                    if (currentTargetEnemy.cBuffer.CalculateRealDamage(singleAtkValue, playerCtl.cBuffer, criticalRate) >= playerCtl.Status.GetCurrentHealth())
                    {
                        currentTargetEnemy.ShowCharEffect(skillData.skillName, 1.4f, new Vector2(-20, 100), "MagicChargeYellow,0,1,0", 0.5f);
                    }
                    nextAttackFlag = currentTargetEnemy.cBuffer.RandomIsNextAttack() ? 2 : nextAttackFlag;
                    if (nextAttackFlag == 2)
                    {
                        BuffHelper.ShowBuffText(CBuffType.lianji, Utils.GetBuffTypeFilter(CBuffType.lianji), currentTargetEnemy);
                    }
                }
                else
                {
                    Debug.LogError("找不到武功数据，UID = " + skill.SkillIdentity);
                }
            }
        }
        // In BlockingMode the win comes when the round count reaches the UI's succeedRoundCount.
        // That result is shown on the UI directly, not through ShowResult, so no block result is
        // sent here.
        curBattleRoundCount++;
        if (MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.BlockingMode)
        {
            UI_BlockingMode ui = MonoSinglton<UIMgr>.Instance.FindUI<UI_BlockingMode>("UI_BlockingMode");
            if (curBattleRoundCount >= ui.succeedRoundCount)
            {
                ui.showResult(true);
            }
        }
    }

    /// <summary>
    /// 控制器攻击
    /// </summary>
    /// <param name="attacker">攻击者</param>
    /// <param name="skillData">技能数据</param>
    private void CtlAttack(CControler attacker, SkillData skillData)
    {
        // Marks the exchange as running, equips the skill, records its distance and whether the
        // attacker is the player, then turns both fighters toward each other. If they are farther
        // apart than the skill's attackDistance, both enter ToghterMoveState. For example, a gap
        // of 5 with distance 2 moves them together; otherwise the attacker enters the skill's
        // state directly.
        isAttacking = true;
        attacker.EqupeSkill(skillData);
        curJudgeBattle.BattleDistance = skillData.attackDistance;
        curJudgeBattle.BattleTarget = attacker.isPlayer;

        SetControlerToward();

        if (CharacterDiantance > curJudgeBattle.BattleDistance)
        {
            attacker.SwitchState<ToghterMoveState>();
            GetOther(attacker.isPlayer).SwitchState<ToghterMoveState>();
        }
        else
        {
            attacker.SwitchState(skillData.stateName);
        }
    }

    /// <summary>
    /// 检测死亡
    /// </summary>
    public void CheckDeath()
    {
        // The player's death is checked first, and the enemy's only if the player is alive, so
        // each call raises at most one death event.
        if (playerCtl.Status.isDead)
        {
            playerCtl.Status.InvokeOnDead();
        }
        else
        {
            if (currentTargetEnemy != null)
            {
                if (currentTargetEnemy.Status.isDead)
                {
                    currentTargetEnemy.Status.InvokeOnDead();
                }
            }
        }
    }

    /// <summary>
    /// 当角色死亡时
    /// </summary>
    /// <param name="controler"></param>
    public void OnCharacterDead(CControler controler)
    {
        // For an enemy, the controller moves from the live list to the dead list, and the player's
        // du, pofang and shuairuo buffs are cleared. The group ID check, kill heal and OnBattleEnd
        // follow, before any spawn or result decision.
        if (!controler.isPlayer)
        {
            RemovePlayerEnemy(controler);
            deadEnemyCtls.Add(controler);

            playerCtl.ClearSpecialBuff(CBuffType.du);       // 清除中的毒
            playerCtl.ClearSpecialBuff(CBuffType.pofang);   // 清除破防buff
            playerCtl.ClearSpecialBuff(CBuffType.shuairuo);   // 清除衰弱buff
            // qianghua is set up only when curPlayerGroupID is "00". It is keyed to the player's
            // current attack uid and round count.
            if (curPlayerGroupID == "00")
            {
                playerCtl.SetUpUsedBuff(playerCtl.curAttackUid, curBattleRoundCount, Utils.GetBuffTypeFilter(CBuffType.qianghua));        // 持续一回合
            }

            // The kill heal is CalculateKillHeal on the dead enemy's status times the equipment
            // heal addition. It is applied and shown only when positive.
            float healFactor =  playerCtl.cEquipment.GetHealAddtion();
            double KillHeal = playerCtl.cBuffer.CalculateKillHeal(controler.Status) * healFactor;
            if (KillHeal > 0)
            {
                Recover(playerCtl, KillHeal);
                BuffHelper.ShowHealEffect(playerCtl);
                BuffHelper.ShowBuffText(BuffHelper.GetBuffName(CBuffType.shixue) + "+" + Utils.GetNumberString(KillHeal, "0.00"), CBuffType.shixue, playerCtl);
            }

            // OnBattleEnd clears the duel flag and pays the reward. The enemy data is found by the
            // GameObject name that GenerateNewEnemy set to the identity.
            OnBattleEnd(true, MonoSinglton<GameConfigMgr>.Instance.FindEnemyDataByUid(controler.name));
            MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main").ShowLvUpBox();
            // A pending immediate boss switch ends the group battle, sends the remaining enemies
            // running forward 3 units and shows a win with clickBoss true. It returns before any
            // minion or boss spawn logic.
            if (_ImmChallengeBoss)
            {
                _ImmChallengeBoss = false;

                isUnderGroupBattle = false;
                isUnderSingleBattle = false;
                isCheckSpawnSnotlings = false;

                foreach (CControler ctrl in playerEnemyCtls)
                {
                    ctrl.RunForward(3f);
                }
                ShowResult(true, true, true);
                Debug.Log("Change To Boss Level!");
                return;
            }

            // SpawnManager counts the minion kill. When all minions are dead: ShowMode spawns the
            // next enemy; ChallengeMode spawns the boss for mixed data or shows a win for
            // minion-only data; SceneLevelMode shows a win.
            if (controler.cType == CControler.CType.Snotlings)
            {
                MonoSinglton<SpawnManager>.Instance.KillSnotling();

                if (MonoSinglton<SpawnManager>.Instance.isKillAllSnotling())
                {
                    if (MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.ShowMode)
                    {
                        EnemyDieEffect(controler.gameObject, false);
                        SpawnBossNext();
                    }
                    else if (MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.ChallengeMode)
                    {
                        if (MonoSinglton<SpawnManager>.Instance.isEnemyMixed())
                        {
                            SpawnBossNext();
                        }
                        else if (MonoSinglton<SpawnManager>.Instance.OnlyContainSnotlings())
                        {
                            ShowResult(true);
                        }
                    }
                    else if (MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.SceneLevelMode)
                    {
                        EnemyDieEffect(controler.gameObject, false);
                        ShowResult(true);
                    }
                }
                else
                {
                    if (MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.SceneLevelMode)
                    {
                        EnemyDieEffect(controler.gameObject, false);
                    }
                }
            }
            else
            {
                // Any other type, such as a boss, shows a win without nextLevel in SceneLevelMode;
                // OnBattleEnd's reward callback handles the level change. In ChallengeMode,
                // boss-only data wins when the spawn list has ended and otherwise spawns the next
                // boss. Mixed data wins at once.
                if (MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.SceneLevelMode)
                {
                    ShowResult(true, false);
                    EnemyDieEffect(controler.gameObject, true);
                }
                else if (MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.ChallengeMode)
                {
                    if (MonoSinglton<SpawnManager>.Instance.OnlyContainBoss())
                    {
                        if (MonoSinglton<SpawnManager>.Instance.isCurSpawnEnd())
                        {
                            ShowResult(true);
                        }
                        else
                        {
                            SpawnBossNext();
                        }
                    }
                    else if (MonoSinglton<SpawnManager>.Instance.isEnemyMixed())
                    {
                        ShowResult(true);
                    }
                }
            }
        }
        else
        {
            OnBattleEnd(false, MonoSinglton<GameConfigMgr>.Instance.FindEnemyDataByUid(controler.name));
        }
    }

    /// <summary>
    /// 敌人死亡特效
    /// </summary>
    /// <param name="enemyGo">敌人游戏对象</param>
    private void EnemyDieEffect(GameObject enemyGo, bool isBoss)
    {
        // Bosses get 5 orbs, others 3. Each orb maps the enemy's world position to a screen point
        // through the main camera. That point is then mapped to a local point in the "UI" rect
        // through "UICamera".
        int count;
        if (isBoss)
        {
            count = 5;
        }
        else
        {
            count = 3;
        }

        for(int i = 0; i < count; i++)
        {
            Vector3 screenPosition = Camera.main.WorldToScreenPoint(enemyGo.transform.position);
            Vector2 localPostion;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(GameObject.Find("UI").GetComponent<RectTransform>(), screenPosition, GameObject.Find("UICamera").GetComponent<Camera>(), out localPostion);
            GameObject effect = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Effect/PowerOrbSmallYellow"));
            effect.transform.SetParent(GameObject.Find("DieEffect").transform);   // 影响
            effect.transform.localScale = new Vector3(100f, 100f, 100f);
            effect.transform.localPosition = localPostion;
            // Each orb gets a random Z rotation in either [45, 135) or [-135, -45); integer
            // Random.Range excludes its upper bound.
            effect.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, UnityEngine.Random.Range(0, 2) == 1 ? UnityEngine.Random.Range(45, 135) : UnityEngine.Random.Range(-135, -45)));
        }
    }

    /// <summary>
    /// 显示结果
    /// </summary>
    /// <param name="win"></param>
    /// <param name="nextLevel"></param>
    /// <param name="clickBoss"></param>
    private void ShowResult(bool win, bool nextLevel = true, bool clickBoss = false)
    {
        // Show and SceneLevel modes pass nextLevel and clickBoss to the main UI. The challenge and
        // blocking UIs take only win. BlockHelper.sendBlockResult is called with the mode after
        // every result.
        GameManager.GameMode gamemode = MonoSinglton<GameManager>.Instance.gameMode;
        switch (gamemode)
        {
            case GameManager.GameMode.ShowMode:
            case GameManager.GameMode.SceneLevelMode:
                MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main").ShowResult(win, nextLevel, clickBoss);
                break;
            case GameManager.GameMode.ChallengeMode:
                MonoSinglton<UIMgr>.Instance.FindUI<UI_ChallengeMode>("UI_ChallengeMode").showResult(win);
                break;
            case GameManager.GameMode.BlockingMode:
                MonoSinglton<UIMgr>.Instance.FindUI<UI_BlockingMode>("UI_BlockingMode").showResult(win);
                break;
        }
        BlockHelper.sendBlockResult(gamemode);
    }

    /// <summary>
    /// 结束战斗
    /// </summary>
    /// <param name="win">胜利还是失败</param>
    /// <param name="enemyData">敌人数据</param>
    private void OnBattleEnd(bool win, EnemyData enemyData)
    {
        // On a win, the money factor is the double-bonus multiplier while bonus time remains (else
        // 1) plus the equipment money addition. For example, 2 + 0.5 pays 2.5 times the current
        // scene level's RewardMoney.
        isUnderSingleBattle = false;
        UI_Main mainUi = MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main");
        if (win)
        {
            SceneLevelData sceneData = MonoSinglton<GameManager>.Instance.GetCurrentSceneLevel();
            float moneyFactor = (MonoSinglton<GameManager>.Instance.GetDoubleBonusRestTime() > 0 ? playerCtl.cAcupoint.GetBonusMulti() : 1) + playerCtl.cEquipment.GetMoneyAddtion();
            MonoSinglton<GameManager>.Instance.GainMoney(moneyFactor * sceneData.RewardMoney);
            if (MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.SceneLevelMode && sceneData.isBossLevel)
            {
                // Winning a boss scene level opens the reward UI for the level's drop config and
                // records an event. Only after the reward closes does the next level start and the
                // background check for the following level run.
                UI_Reward uirwd = MonoSinglton<UIMgr>.Instance.OpenUI<UI_Reward>("UI_Reward");
                AwardConfig cfg = MonoSinglton<GameConfigMgr>.Instance.FindAwardConfig(sceneData.DropUid);
                Tea.onEvent("open_box", new Dictionary<string, object> { { "box_type", "bossBox" }, { "box_source", "stage" }, { "open_type", "free" } });
                uirwd.ShowReward(cfg, () => {
                    ChangeNextLevel();
                    MonoSinglton<BackgroundManager>.Instance.CheckNomalChangeBg(MonoSinglton<GameManager>.Instance.GetPlayerData().currentSceneLevel + 1);
                });
            }
        }
        else
        {
            // A loss stops the group battle and cancels any pending immediate boss switch. In
            // SceneLevelMode, a first failure at level ID 20 sets and saves a flag. A boss level
            // with an ID above 25 and canReborn still set gets one delayed revive offer instead of
            // the failure flow. Other boss levels record failedBossLevel.
            isUnderGroupBattle = false;
            _ImmChallengeBoss = false;
            if (MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.SceneLevelMode)
            {
                bool execute = true;
                SceneLevelData sceneData = MonoSinglton<GameManager>.Instance.GetCurrentSceneLevel();
                if (sceneData.LevelID == 20 && !MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1().failedAt20Level)
                {
                    MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1().failedAt20Level = true;
                    Singlton<SaveDataMgr>.Instance.SavePlayerData(MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1());
                }
                if (sceneData.isBossLevel)
                {
                    if (sceneData.LevelID > 25 && canReborn)
                    {
                        Debug.Log("Boss关卡复活!");
                        canReborn = false;

                        execute = false;
                        MonoSinglton<TimerManager>.Instance.ApplyTimer(1f, () =>
                        {
                            MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main").showReborn = true;
                        }, true);
                    }
                    else
                    {
                        MonoSinglton<GameManager>.Instance.GetPlayerData().failedBossLevel = sceneData.LevelID;
                    }
                }
                if (execute)
                {
                    SceneBatttleFailed();
                }
            }
            else if (MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.ChallengeMode)
            {
                ShowResult(false);
            }
            else if (MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.BlockingMode)
            {
                ShowResult(false);
            }
        }
    }

    /// <summary>
    /// 复活战斗
    /// </summary>
    public void ContinueCurSceneLevel()
    {
        // Revives the player and plays GetUpState. After 1 second plus BattleRoundDelay, it
        // restarts the group battle and begins a round without the boss effect. It restores the
        // round count that BeginBattleRound zeroed, so buff bookkeeping keys continue, then judges
        // the next attack.
        Tea.AddBattleData("if_resurgence", true);   // 标记为复活，提交给数数
        playerCtl.Status.Reborn();
        playerCtl.SwitchState<GetUpState>();
        MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main").ShowBar();
        MonoSinglton<TimerManager>.Instance.ApplyTimer(1f + BattleRoundDelay, () =>
        {
            isUnderGroupBattle = true;
            int bak = curBattleRoundCount;
            BeginBattleRound(false);
            curBattleRoundCount = bak;
            JudgeBattle();
        }, true);
    }

    /// <summary>
    /// Shows the loss, then schedules each remaining enemy to run forward 3 units after 0.5
    /// seconds. Each lambda captures its own foreach variable.
    /// </summary>
    public void SceneBatttleFailed()
	{
        ShowResult(false);
        foreach (CControler restEnemy in playerEnemyCtls)
        {
            MonoSinglton<TimerManager>.Instance.ApplyTimer(0.5f, () => { restEnemy.RunForward(3f); }, true);
        }
    }
    /// <summary>
    /// 重置最近的关卡
    /// </summary>
    public void RebattleLastLevel()
    {
        // Revives the player. Two seconds later it steps back one scene level, starts that battle
        // and saves.
        playerCtl.Status.Reborn();
        playerCtl.SwitchState<GetUpState>();

        MonoSinglton<TimerManager>.Instance.ApplyTimer(2f, () =>
        {
            MonoSinglton<GameManager>.Instance.LastSceneLevel();
            MonoSinglton<GameManager>.Instance.BeginSceneLevelBattle();
            MonoSinglton<GameManager>.Instance.Save();
        }, true);
    }

    /// <summary>
    /// 换下一关
    /// </summary>
    public void ChangeNextLevel()
    {
        // After 0.2 seconds it clears the fight, advances and saves the level. It starts the next
        // battle only when CheckGuideState returns false.
        MonoSinglton<TimerManager>.Instance.ApplyTimer(0.2f, () =>
        {
            ResetBattle();
            MonoSinglton<GameManager>.Instance.NextSceneLevel();
            MonoSinglton<GameManager>.Instance.Save();

            if (!MonoSinglton<GuideManager>.Instance.CheckGuideState())
            {
                MonoSinglton<GameManager>.Instance.BeginSceneLevelBattle();
            }
        }, true);
    }

    /// <summary>
    /// 设置方向
    /// </summary>
    private void SetControlerToward()
    {
        // Only Z positions are compared: the fighter with the larger Z faces Left and the other
        // faces Right. At equal Z, the player faces Right.
        if (currentTargetEnemy == null) return;
        if (playerCtl.transform.position.z > currentTargetEnemy.transform.position.z)
        {
            playerCtl.SetToward(CControler.Toward.Left);
            currentTargetEnemy.SetToward(CControler.Toward.Right);
        }
        else
        {
            currentTargetEnemy.SetToward(CControler.Toward.Left);
            playerCtl.SetToward(CControler.Toward.Right);
        }
    }

    /// <summary>
    /// 角色之间的距离
    /// </summary>
    public float CharacterDiantance
    {
        get
        {
            // Distance is measured along Z only. With no target it is 0, which CtlAttack treats as
            // within range.
            if (currentTargetEnemy != null)
            {
                return Mathf.Abs(playerCtl.transform.position.z - currentTargetEnemy.transform.position.z);
            }
            return 0;
        }
    }

    /// <summary>
    /// 检查敌人
    /// </summary>
    private void CheckTargetEnemy()
    {
        // Frame time accumulates and a check runs each time it passes CheckTargetHeap. The
        // threshold is subtracted so the remainder carries: 0.25 with a 0.2 heap checks once and
        // keeps 0.05.
        try
        {
            _checkTargetTimer += Time.deltaTime;
            if (_checkTargetTimer >= CheckTargetHeap)
            {
                _checkTargetTimer -= CheckTargetHeap;

                if (!isUnderSingleBattle)
                {
                    if (currentTargetEnemy == null || currentTargetEnemy.Status.isDead)
                    {
                        SwitchEnemy();
                    }
                }
            }
        }
        catch (Exception e)
        {
            // Any exception clears the target and is logged, so the next tick sees a null target
            // and calls SwitchEnemy again.
            currentTargetEnemy = null;
            Debug.LogError(e.Message + "\r\n" + e.StackTrace);
        }
    }

    /// <summary>
    /// 是否是暂停战斗
    /// </summary>
    public bool isPauseBattle { get; private set; }

    /// <summary>
    /// 暂停战斗
    /// </summary>
    public void PauseBattle()
    {
        // Repeated calls do nothing. Only the player and live listed enemies are paused; enemies
        // spawned later are paused by InitEnemyData.
        if (isPauseBattle) return;
        isPauseBattle = true;

        playerCtl.Pause();
        foreach (CControler enemy in playerEnemyCtls)
        {
            enemy.Pause();
        }
    }

    /// <summary>
    /// 恢复战斗
    /// </summary>
    public void ResumeBattle()
    {
        // Has no guard: it resumes the player and every listed enemy even if the battle was not
        // paused.
        isPauseBattle = false;

        playerCtl.Resume();
        foreach (CControler enemy in playerEnemyCtls)
        {
            enemy.Resume();
        }
    }

    /// <summary>
    /// 重击相关参数
    /// </summary>
    public float criticalRate { get; private set; } = 1.0f;

    /// <summary>
    /// 是否在BOSS关换下一关（指当前战斗外）
    /// </summary>
    private bool _ImmChallengeBoss = false;

    /// <summary>
    /// 是否刷新小怪
    /// </summary>
    private bool isCheckSpawnSnotlings = false;

    /// <summary>
    /// 需要刷新小怪的数量
    /// </summary>
    private int NeedSpwanSnotlingsCount;

    /// <summary>
    /// 刷新小怪的计数器
    /// </summary>
    private int spwanSnotlingsCounter;

    /// <summary>
    /// 上一次刷新小怪的时间
    /// </summary>
    private float _lastSpawnTime = 0;

    /// <summary>
    /// 战斗回合计时
    /// </summary>
    [HideInInspector]
    public float battleRoundTimer = 0f;

    /// <summary>
    /// 下一次攻击标志
    /// 0-没有已有回合内启动下一轮
    /// 1-玩家连击
    /// 2-敌人连击
    /// </summary>
    private int nextAttackFlag = 0;

    /// <summary>
    /// 当前获取攻击权的角色
    /// </summary>
    private int ctlAtkCharacter = 0;
    /// <summary>
    /// ctlAtkCharacter holds one of these two values; RealBeginBattle and BeginBattleRound set it
    /// to CTL_ENEMY so the first toggle gives the player the turn.
    /// </summary>
    private const int CTL_PLAYER = 0;
    private const int CTL_ENEMY = 1;

    /// <summary>
    /// 是否正在攻击
    /// </summary>
    private bool isAttacking = false;

    /// <summary>
    /// 是否能复活（Boss关需求）
    /// </summary>
    private bool canReborn = false;

    /// <summary>
    /// 战斗判定
    /// </summary>
    public class BattleJudgeData
    {
        /// <summary>
        /// CtlAttack writes the skill's attack distance here and compares the fighters' gap against
        /// it. BattleTarget is true when the attacker is the player.
        /// </summary>
        public float BattleDistance;
        public bool BattleTarget;
    }

    /// <summary>
    /// Time accumulated toward the next CheckTargetEnemy check, in seconds.
    /// </summary>
    private float _checkTargetTimer;
    /// <summary>
    /// Written in Start and at the top of every Update.
    /// </summary>
    float lastUpdate = 0f;
    /// <summary>
    /// 不断更新战斗
    /// </summary>
    private void Update()
    {
        // During a group battle the order is spawn, retarget, then round check. The stall watchdog
        // runs every frame regardless.
        lastUpdate = Time.realtimeSinceStartup;
        if (isUnderGroupBattle)
        {
            CheckSpawnSnotlings();
            CheckTargetEnemy();
            CheckBattleRound();
        }
        CheckBattleDown(Time.deltaTime);
    }

    /// <summary>
    /// Seconds accumulated by the three CheckBattleDown watchdogs: no target, player idle with
    /// enemies listed, and out of group battle.
    /// </summary>
    float battleDownTime;
    float checkEnemyDownTime;
    float checkOutBattleTime;
    /// <summary>
    /// Runs only while the main UI is on top, the battle isn't paused and GDTAD.playing is false.
    /// Early returns leave the timers as they are, so they resume rather than restart.
    /// </summary>
    void CheckBattleDown(float heap)
    {
        if (!(MonoSinglton<UIMgr>.Instance.TopUI is UI_Main)) return;
        if (isPauseBattle) return;//除了买东西都要跳过！
        if (GDTAD.playing) return;

        if (isUnderGroupBattle || isUnderSingleBattle)
        {
            // Ten seconds in battle with no target clears the fight and starts the scene-level
            // battle again.
            if (currentTargetEnemy == null)
            {
                battleDownTime += heap;
                if (battleDownTime >= 10)
                {
                    battleDownTime = 0;
                    playerCtl.SwitchState<NullState>();
                    ResetBattle();
                    MonoSinglton<GameManager>.Instance.BeginSceneLevelBattle();
                }
            }
            else
            {
                battleDownTime = 0;
            }
        }

        if (playerEnemyCtls.Count > 0)
        {
            // With enemies listed and the player in NullState or IdleState for 5 seconds, this
            // forces group battle on, ends the duel and retargets. This covers, for example, a
            // death after which no new round began.
            if (playerCtl.CurState == "NullState" || playerCtl.CurState == "IdleState")
            {
                checkEnemyDownTime += heap;
                if (checkEnemyDownTime >= 5)
                {
                    checkEnemyDownTime = 0;
                    isUnderGroupBattle = true;
                    isUnderSingleBattle = false;
                    SwitchEnemy();
                }
            }
            else
            {
                checkEnemyDownTime = 0;
            }
        }
        else
        {
            checkEnemyDownTime = 0;
        }

        // Ten seconds outside a group battle also clears the fight and starts the scene-level
        // battle again.
        if (!isUnderGroupBattle)
        {
            checkOutBattleTime += heap;
            if (checkOutBattleTime > 10f)
            {
                checkOutBattleTime = 0;
                playerCtl.SwitchState<NullState>();
                ResetBattle();
                MonoSinglton<GameManager>.Instance.BeginSceneLevelBattle();
            }
        }
        else
        {
            checkOutBattleTime = 0;
        }
    }

}
