/*
 * Drives one fighter in a battle. It loads a model, tracks facing, and steps through equipped
 * skill groups or enemy skills each round. It keeps per-type buff entries and pushes them into
 * CBuffer and BuffHelper, lerps movement, and handles pause and freeze. It also holds the
 * animation-event handlers that act on the opponent returned by BattleManager.GetOther(isPlayer).
 * Awake caches CStatus, CEquipment, CAcupoint and the Rigidbody and builds the FSM. Update then
 * ticks the FSM and movement unless paused or frozen, and copies the current state's name into
 * CurState. Many handlers compare that string against "BlockState" to choose between a blocked and
 * a landed hit.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Awake reads CStatus and subscribes to its onDead event, so the component must always be present.
/// </summary>
[RequireComponent(typeof(CStatus))]
public class CControler : MonoBehaviour
{
    [Header("角色模型")]
    public Transform CharModel;
    public Toward toward = Toward.Right;
    #region  模型加载
    /// <summary>
    /// Loads a prefab from Resources by path and hands it to the GameObject overload; if nothing
    /// loads, that overload does nothing and the previous model references stay in place.
    /// </summary>
    public void LoadModel(string modelPath)
    {
        LoadModel(Resources.Load<GameObject>(modelPath));
    }
    public void LoadModel(GameObject temp)
    {
        if (temp != null)
        {
            // The model is instantiated as a child, so it inherits the localScale.z mirroring that
            // SetToward applies to this transform.
            CharModel = GameObject.Instantiate(temp, this.transform).transform;
            this.CharModel.localPosition = Vector3.zero;
            animator = CharModel.GetComponent<Animator>();
            smr = CharModel.GetComponentInChildren<SkinnedMeshRenderer>();
            // The first child of the model is taken as the root bone; SetAnimateMotion and
            // following effects read it, so model prefabs need their root bone as child 0.
            rootBone = CharModel.GetChild(0);
        }
    }
    #endregion
    #region 朝向
    public static Toward OppositeToward(Toward tw)
    {
        return tw == Toward.Right ? Toward.Left : Toward.Right;
    }
    public Vector3 CForward
    {
        get
        {
            // Facing is along the z axis: Left maps to -z and Right to +z, matching the sign
            // SetToward writes into localScale.z.
            return toward == Toward.Left ? Vector3.back : Vector3.forward;
        }
    }
    #endregion
    #region  武功序列
    /// <summary>
    /// Shared round cursor for both paths: GetCurEquipGroup advances it before reading, while
    /// GetCurEnemySkill reads it and then advances.
    /// </summary>
    public int currentRoundSkill = 0;
    [Header("武功序列")]
    public Dictionary<int, EquipGroup> playerEquipGroup = new Dictionary<int, EquipGroup>();
    public List<EnemyData.EnemySkill> enemySkills = new List<EnemyData.EnemySkill>();
    public void ResetRoundSkill()
    {
        // Setting -1 makes the next GetCurEquipGroup call increment to slot 0.
        currentRoundSkill = -1;
    }
    public void InitPlayerStatus(List<EquipGroup> eqs)
    {
        // Recomputes skill health and then power on CStatus, in that order.
        Status.CalculateSkillHealth();
        Status.RefreshPower();
    }
    public void DoRefreshStatusPower()
    {
        Status.OnChangeSkill();
    }
    public bool GetSkillUsed(string identity)
    {
        return false;
    }
    public void AddSkill(int slot, UI_Skill ui_Skill)
    {
        // The new group combines the UI skill's level with the skill group GameManager returns for
        // its groupType.
        var skillGroup = MonoSinglton<GameManager>.Instance.GetSkillGroup(ui_Skill.groupType);
        EquipGroup equipGroup = new EquipGroup(ui_Skill.Level, skillGroup);
        // An occupied slot keeps its existing group and the new one is discarded, but
        // Status.OnChangeSkill still runs either way.
        if (!playerEquipGroup.ContainsKey(slot))
        {
            playerEquipGroup.Add(slot, equipGroup);
        }
        Status.OnChangeSkill();
    }
    public void RemoveSkill(int slot)
    {
        // Status is notified only when a slot was actually removed.
        if (playerEquipGroup.ContainsKey(slot))
        {
            playerEquipGroup.Remove(slot);
            Status.OnChangeSkill();
        }
    }
    public EquipGroup GetCurEquipGroup()
    {
        // The wrap limit is the slot count of the main UI's equipment panel, so UI_Main must be
        // loaded when this runs.
        var max = MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main").ui_Equipement.SlotCount;
        // Wraps before incrementing. Example with SlotCount 3: cursor 2 becomes -1 and then 0;
        // cursor 0 becomes 1. An empty slot returns null rather than skipping ahead.
        if (currentRoundSkill >= max-1)
        {
            currentRoundSkill=-1;
        }
        currentRoundSkill++;
        if (playerEquipGroup.ContainsKey(currentRoundSkill))
        {
            return playerEquipGroup[currentRoundSkill];
        }
        return null;
    }

    public int getCurChallengeSkillGroupIndex()
    {
        // Outside challenge mode, meaning the top UI is not UI_ChallengeMode, the group index is
        // always 0.
        if (!(MonoSinglton<UIMgr>.Instance.TopUI is UI_ChallengeMode))
        {
            return 0;
        }
        int[] indexs = MonoSinglton<UIMgr>.Instance.FindUI<UI_ChallengeMode>("UI_ChallengeMode").skillIndexForGroup;
        // The round cursor indexes the challenge UI's skillIndexForGroup array; cursors at or past
        // its length fall back to 0.
        if (currentRoundSkill >= indexs.Length)
        {
            return 0;
        }
        else
        {
            return indexs[currentRoundSkill];
        }
    }
    public void InitEnemyStatus(List<EnemyData.EnemySkill> enemySkills)
    {
        // The caller's list is stored by reference rather than copied, and CStatus then
        // initialises enemy stats.
        this.enemySkills = enemySkills;
        Status.InitEnemyStatus();
    }
    public EnemyData.EnemySkill GetCurEnemySkill()
    {
        // Cycles through the list by modulo. Example with 3 skills: cursor 4 gives index 1, and
        // the cursor becomes 5. An empty list makes the % throw DivideByZeroException.
        var index = currentRoundSkill % enemySkills.Count;
        currentRoundSkill++;
        return enemySkills[index];
    }
    #endregion
    #region 武功
    public SkillData curSkill { get; private set; }

    public int curAttackUid { get; private set; }

    /// <summary>
    /// 装备武功
    /// </summary>
    /// <param name="skillData"></param>
    public void EqupeSkill(SkillData skillData)
    {
        // Equipping restarts the step sequence at 0 and bumps curAttackUid, the counter that
        // attack-based buff windows in UsedBuff are measured against.
        this.curSkill = skillData;
        curSkillStep = 0;
        curAttackUid += 1;
    }
    #region BUFF 处理
    /// <summary>
    /// One active buff record, giving the window in which it applies: in attack uids, in rounds, or
    /// Time, which ClearUsedBuff never expires.
    /// </summary>
    public class UsedBuff
    {
        public enum EffectType
        {
            Time,
            AttackUid,
            Round,
        }
        public EffectType effectType;
        public BuffData buffData;
        //出招计数出发
        public int starAttackUid;
        public int endAttackUid;
        //回合计数触发(一方两个计数)
        public int startRound;
        public int endRound;
        public UsedBuff(BuffData buffData, int curAttackUid, int round, CControler controler)/*output StartAttackIndex*/
        {
            // Round-based types start on the next round and end after buffParams[1] rounds plus
            // the equipment's enhancement. Example: round 4, param 2, enhance 1 gives start 5 and
            // end 4+2+1+1 = 8. The (int) cast truncates fractional params.
            if (buffData.buffType == CBuffType.tiebi || buffData.buffType == CBuffType.pofang || buffData.buffType == CBuffType.shuairuo)
            {
                startRound = round + 1;//对手回合开始
                int enhanceRound = controler.cEquipment != null ? controler.cEquipment.GetBuffRoundEnhance(buffData.buffType) : 0;
                endRound = round + (int)buffData.buffParams[1] + 1 + enhanceRound;
                effectType = EffectType.Round;
            }
            else if (buffData.buffType == CBuffType.xuli)
            {
                starAttackUid = curAttackUid + 1;//施展武功后第1招开始
                // The enhancement is halved with integer division. Example: uid 10, enhance 3
                // gives start 11 and end 10+2+1 = 13; with no CEquipment the end is 12.
                endAttackUid = curAttackUid + 2 + (controler.cEquipment == null ? 0 : controler.cEquipment.GetBuffRoundEnhance(CBuffType.xuli) / 2);//施展武功后第2招结束
                effectType = EffectType.AttackUid;
            }
            else if (buffData.buffType == CBuffType.qianghua)
            {
                starAttackUid = curAttackUid + 1;//施展武功后第1招开始
                // Example: uid 10 and buffParams[1] = 3 give a window from 11 to 14.
                endAttackUid = curAttackUid + 1 + (int)buffData.buffParams[1];
                effectType = EffectType.AttackUid;
            }
            else if (buffData.buffType == CBuffType.du)
            {
                // Time buffs set no start or end, so SetUpUsedBuff applies them on every matching
                // call until they are replaced, cleared by type, or cleared all at once.
                effectType = EffectType.Time;
            }
            else
            {
                // Any other type applies from the current uid and expires once uid reaches the
                // next one.
                starAttackUid = curAttackUid;
                endAttackUid = curAttackUid + 1;
                effectType = EffectType.AttackUid;
            }
            this.buffData = buffData;
        }
    }
    //使用的所有BUFF
    Dictionary<CBuffType, UsedBuff> usedBuffList = new Dictionary<CBuffType, UsedBuff>();
    /// <summary>
    /// 添加武功BUFF
    /// </summary>
    /// <param name="buffDatas"></param>
    public void AddUsedBuff(List<BuffData> buffDatas, int attackUid, int round)
    {
        // Keeps one entry per buff type: adding a type that already exists overwrites it, which
        // restarts its window. Entries of type empty are skipped.
        foreach (var item in buffDatas)
        {
            if (item.buffType != CBuffType.empty)
            {
                UsedBuff usedBuff = new UsedBuff(item, attackUid, round, this);
                if (!usedBuffList.ContainsKey(item.buffType))
                {
                    usedBuffList.Add(item.buffType, usedBuff);
                }
                else
                {
                    usedBuffList[item.buffType] = usedBuff;
                }
            }
        }
    }
    /// <summary>
    /// 触发武功BUFF
    /// </summary>
    /// <param name="attackUid"></param>
    /// <param name="round"></param>
    /// <param name="filter"></param>
    public void SetUpUsedBuff(int attackUid, int round, int filter = int.MaxValue)
    {
        // Finds the first paidu or qiangqusan entry in dictionary order; breaking out before
        // ClearSpecialBuff runs avoids modifying the dictionary while it is being enumerated.
        UsedBuff paiDuBuff = null;
        foreach (var buffKVP in usedBuffList)
        {
            var usedBuff = buffKVP.Value;
            if (usedBuff.buffData.buffType == CBuffType.paidu || usedBuff.buffData.buffType == CBuffType.qiangqusan)
            {
                paiDuBuff = usedBuff;
                break;
            }
        }
        if (paiDuBuff != null)
        {
            // The purge effect is shown only when the opponent holds a shuairuo, pofang or du
            // entry, but the buff below is applied regardless.
            var rivalC = MonoSinglton<BattleManager>.Instance.GetOther(isPlayer);
            //排毒特效提示
            if (rivalC.ContainSpecialBuff(CBuffType.shuairuo) || rivalC.ContainSpecialBuff(CBuffType.pofang) || rivalC.ContainSpecialBuff(CBuffType.du))
            {
                BuffHelper.ShowPaiDuEffect(this);
            }
            // The entry is consumed: RealAddBuff passes it to CBuffer, and ClearSpecialBuff then
            // removes the entry and calls CBuffer.RemoveBuff, so the second loop never re-applies
            // it.
            RealAddBuff(paiDuBuff.buffData);
            //排毒作用结束后消除。
            //服用后持续两回合以上的“破防”“衰弱”效果皆清除。自己身上的毒也会减轻或消失
            this.ClearSpecialBuff(paiDuBuff.buffData.buffType);
        }
        // Only start bounds are checked here. AttackUid entries fire once attackUid reaches their
        // start, Round entries once round reaches theirs, and Time entries always fire, all gated
        // by the filter. End bounds are left to ClearUsedBuff, and an active buff is re-sent to
        // CBuffer on every call.
        foreach (var buffKVP in usedBuffList)
        {
            var usedBuff = buffKVP.Value;
            if (usedBuff.effectType == UsedBuff.EffectType.AttackUid)
            {
                if (attackUid >= usedBuff.starAttackUid && Utils.ContainBuffType(usedBuff.buffData.buffType, filter))
                {
                    RealAddBuff(usedBuff.buffData);
                }
            }
            else if (usedBuff.effectType == UsedBuff.EffectType.Round)
            {
                if (round >= usedBuff.startRound && Utils.ContainBuffType(usedBuff.buffData.buffType, filter))
                {
                    RealAddBuff(usedBuff.buffData);
                }
            }
            else
            {
                if (Utils.ContainBuffType(usedBuff.buffData.buffType, filter))
                {
                    RealAddBuff(usedBuff.buffData);
                }
            }
        }
    }
    public void ClearAllBuff()
    {
        // Drops every entry and clears CBuffer, all icons and the xuli effect in bulk, rather than
        // calling ReadRemoveBuff for each type.
        usedBuffList.Clear();
        cBuffer.ClearAllBuff();
        BuffHelper.ClearAllBuffIcon(this);
        BuffHelper.HideXuliEffect(this);
    }
    public bool ContainSpecialBuff(CBuffType cBuffType)
    {
        // Checks only the entry table, not CBuffer, so a buff counts as soon as AddUsedBuff
        // records it, even before its start.
        if (usedBuffList.ContainsKey(cBuffType))
        {
            return true;
        }
        return false;
    }
    public void ClearSpecialBuff(CBuffType cBuffType)
    {
        if (usedBuffList.ContainsKey(cBuffType))
        {
            usedBuffList.Remove(cBuffType);
            ReadRemoveBuff(cBuffType);
        }
    }
    /// <summary>
    /// 清除特定武功BUFF
    /// </summary>
    /// <param name="attackUid"></param>
    /// <param name="round"></param>
    public void ClearUsedBuff(int attackUid, int round)
    {
        // Expired types are collected first and removed afterwards, because removing from the
        // dictionary while enumerating its values would throw.
        List<CBuffType> clearBuffs = new List<CBuffType>();
        foreach (var buff in usedBuffList.Values)
        {
            if (buff.effectType == UsedBuff.EffectType.AttackUid)
            {
                // Example: a xuli entry with start 11 and end 12 is removed the first time this
                // runs with attackUid 12 or higher.
                if (attackUid >= buff.endAttackUid)
                {
                    clearBuffs.Add(buff.buffData.buffType);
                }
            }
            else if (buff.effectType == UsedBuff.EffectType.Round)
            {
                // Example: an entry with start 5 and end 8 is removed once round reaches 8. Time
                // entries match neither branch and are never collected.
                if (round >= buff.endRound)
                {
                    clearBuffs.Add(buff.buffData.buffType);
                }
            }
        }
        foreach (var buffType in clearBuffs)
        {
            ReadRemoveBuff(buffType);
            usedBuffList.Remove(buffType);
        }
    }
    #endregion
    public CBuffer cBuffer
    {
        get
        {
            // Fetched through GetComponent on every access rather than cached; when the component
            // is missing, adding and removing buffs silently do nothing.
            return this.transform.GetComponent<CBuffer>();
        }
    }
    void RealAddBuff(BuffData buffData)
    {
        if (cBuffer != null)
        {
            // The display priority passed to ShowBuffText is int.MaxValue minus the filter Utils
            // builds from the listed types.
            var lowPriority = int.MaxValue - Utils.GetBuffTypeFilter(CBuffType.du, CBuffType.baoji, CBuffType.xixue, CBuffType.huifu, CBuffType.lianji, CBuffType.shixue, CBuffType.tiebi, CBuffType.pofang);
            // shuairuo shows its text over the opponent; every other type shows it over this
            // fighter.
            if (buffData.buffType == CBuffType.shuairuo)//BUFF生效显示判定文字
            {
                BuffHelper.ShowBuffText(buffData.buffType, lowPriority, MonoSinglton<BattleManager>.Instance.GetOther(isPlayer));
            }
            else
            {
                BuffHelper.ShowBuffText(buffData.buffType, lowPriority, this);
            }
            // The effect goes to CBuffer with the buff's parameter array, and the icon is added
            // afterwards.
            cBuffer.AddBuff(buffData.buffType, buffData.buffParams);
            BuffHelper.AddBuffIcon(buffData.buffType, this);
        }
    }
    void ReadRemoveBuff(CBuffType buffType)
    {
        if (cBuffer != null)
        {
            cBuffer.RemoveBuff(buffType);
            BuffHelper.RemoveBuffIcon(buffType, this);
            // xuli also has a visual effect that has to be hidden along with its icon.
            if (buffType == CBuffType.xuli)
            {
                BuffHelper.HideXuliEffect(this);
            }
        }
    }
    #endregion
    #region 角色类型
    public CType cType { get; private set; }
    /// <summary>
    /// Only CType.Player counts as the player; every GetOther(isPlayer) call relies on this to pick
    /// the opposing fighter.
    /// </summary>
    public bool isPlayer { get { return cType == CType.Player; } }
    public void SetCType(CType cType)
    {
        this.cType = cType;
    }
    public enum CType
    {
        None,
        Player,
        Snotlings,
        Boss,
        Shower,
        Max
    }
    #endregion
    CFSM characterFSM;
    public Rigidbody rigi;
    #region FSM
    void SpellFSM()
    {
        // Built in Awake with this controller as custom data, and every state is registered
        // through StateSpell, so the FSM exists before the first Update.
        characterFSM = new CFSM();
        characterFSM.SetCustomData(this);
        StateSpell.SpellAllState(characterFSM);
    }
    public void ForceStateEnd()
    {
        // The current state is cast with as, so ForceEnd needs it to derive from CAnimaState.
        if (characterFSM.CurState != null)
        {
            (characterFSM.CurState as CAnimaState).ForceEnd();
        }
    }
    #endregion
    #region Status
    /// <summary>
    /// 角色状态
    /// </summary>
    CStatus cStatus;
    public CStatus Status { get { return cStatus; } }
    public void CrossFade(string animaName, float fade, float speed = 1)
    {
        //中断的动作，每次进时取得不同的速度
        if (isPause)
        {
            rawAnimaSpeed = speed;
        }
        else
        {
            animator.speed = speed;
        }
        // Crossfades on layer 0, starting the target state at normalized time 0.
        animator.CrossFade(animaName, fade, 0, 0);
    }
    #endregion
    #region Animator
    public Animator animator = null;
    public void SetAnimateMotion(string CrossAnima = "")
    {
        // Snaps the object's z to the root bone's world z and then switches animation instantly,
        // carrying any bone displacement from the previous clip onto the object.
        transform.position = new Vector3(transform.position.x, transform.position.y, rootBone.position.z);
        animator.CrossFade(CrossAnima, 0);
    }
    #endregion
    #region  移动
    public bool isMoving { get; private set; }
    public Transform rootBone;
    Vector3 originalPos;
    Vector3 moveTargetPos;
    float moveTime = 0;
    float moveTimer = 0;
    public void MoveTo(Vector3 postion, float time = 0.01f)
    {
        // Calls made during a move are ignored, so a new target takes effect only after arrival or
        // StopMove.
        if (isMoving)
        {
            return;
        }
        if (postion != moveTargetPos)
        {
            moveTargetPos = postion;
        }
        isMoving = true;
        moveTimer = 0;
        moveTime = time;
        // The start point is captured here so DoMove can lerp from a fixed origin.
        originalPos = transform.position;
    }
    public void StopMove()
    {
        isMoving = false;
        moveTimer = 0;
    }
    void DoMove()
    {
        // Freeze and pause both suspend movement without losing progress, because moveTimer stops
        // accumulating.
        if (isFreeze || isPause)
        {
            return;
        }
        if (isMoving)
        {
            moveTimer += Time.deltaTime;
            if (moveTimer <= moveTime)
            {
                // Example: with moveTime 0.5, after 0.25 s t = 0.5 and the fighter is halfway;
                // once the timer passes moveTime, it snaps to the target and the move ends.
                transform.position = Vector3.Lerp(originalPos, moveTargetPos, moveTimer / moveTime);
            }
            else
            {
                isMoving = false;
                transform.position = moveTargetPos;
            }
        }
    }
    #endregion
    #region 外观
    public SkinnedMeshRenderer smr;
    public void SetAlpha(float alpha)
    {
    }
    #endregion
    #region 不倒翁
    /// <summary>
    /// Set on the opponent by OtherFlow and OtherFly.
    /// </summary>
    public bool QuickGetup { get; private set; }
    #endregion
    #region 角色移动状态
    /// <summary>
    /// 切换状态
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public void SwitchState<T>() where T : FSMState
    {
        characterFSM.SwitchState<T>();
    }
    public void SwitchState(string stateName)
    {
        // The state name must resolve through Type.GetType, which finds a plain class name only in
        // the calling assembly or mscorlib.
        characterFSM.SwitchState(System.Type.GetType(stateName));
    }
    #endregion
    public SkillData FindSkillData(string identity)
    {
        return MonoSinglton<GameConfigMgr>.Instance.FindSkillData(identity);
    }
    #region 死亡处理
    /// <summary>
    /// 受到伤害
    /// </summary>
    /// <param name="damage"></param>
    public void OnDagame(double damage)
    {
        cStatus.GetDamage(damage);
    }
    /// <summary>
    /// 死亡
    /// </summary>
    public void OnDead()
    {
        // Runs when CStatus raises onDead, subscribed in Awake. BattleManager is told immediately,
        // and the death state is entered 0.2 s later through TimerManager.
        MonoSinglton<TimerManager>.Instance.ApplyTimer(0.2f, ForceEnterDead);
        MonoSinglton<BattleManager>.Instance.OnCharacterDead(this);
    }
    /// <summary>
    /// 强制进入杰毙状态
    /// </summary>
    void ForceEnterDead()
    {
        // Matches the CurState text that Update copies from the state's ToString; in any state not
        // listed here, such as attacking or floating, nothing switches.
        if (CurState == "IdleState"
            || CurState == "ToghterMoveState"
            || CurState == "MoveState"
            || CurState == "RunSatte"
            || CurState == "BlockState")
        {
            SwitchState<DeadState>();
        }
    }
    #endregion
    #region 时间暂停
    float _lastFreezeTime;
    float curFreezeTime;
    public bool isFreeze { get; private set; }
    public void FreezeTime(float freezeTime)
    {
        // A freeze during a freeze adds time without resetting the start. Example: 0.25 s then
        // another 0.25 s unfreezes 0.5 s of real time after the first call.
        if (isFreeze)
        {
            curFreezeTime += freezeTime;
            return;
        }
        isFreeze = true;
        FreezePosition = transform.position;
        rigiVel = rigi.velocity;
        // timeScale is global, so every object slows to 0.3 while this fighter is frozen; the
        // duration uses realtimeSinceStartup, so the slowdown does not stretch it.
        Time.timeScale = 0.3f;
        curFreezeTime = freezeTime;
        _lastFreezeTime = Time.realtimeSinceStartup;
    }
    public void FreeTime()
    {
        // Animator speed is restored to 1, not to rawAnimaSpeed. The constraints are reset to the
        // default mask below, and the velocity saved at freeze is restored.
        animator.speed = 1;
        isFreeze = false;
        rigi.constraints = rigidbodyConstraints;
        rigi.velocity = rigiVel;
        Time.timeScale = 1;
    }
    /// <summary>
    /// The constraint set applied when a freeze ends: rotation and x position locked.
    /// </summary>
    RigidbodyConstraints rigidbodyConstraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX;
    Vector3 FreezePosition;
    Vector3 rigiVel;
    void FreezeMove()
    {
        if (isFreeze)
        {
            // Runs in LateUpdate, after Update and animation, so the position is pinned each frame
            // while frozen and the body is fully locked.
            transform.position = FreezePosition;
            rigi.constraints = RigidbodyConstraints.FreezeAll;
        }
    }
    #endregion
    #region 出招相关
    /// <summary>
    /// Holds the animator speed that Resume restores, and any speed requested while paused.
    /// </summary>
    float rawAnimaSpeed = 1.0f;
    private int curSkillStep = 0;
    #region 暂停
    bool isPause = false;
    public void Pause()
    {
        isPause = true;
        rawAnimaSpeed = animator.speed;
        animator.speed = 0;
    }
    public void Resume()
    {
        isPause = false;
        animator.speed = rawAnimaSpeed;
    }
    #endregion
    #region  被击
    FloatParam curFloatParam = new FloatParam();
    /// <summary>
    /// Rise and fall durations computed by Selflow for the float states to read through
    /// GetFloatParam.
    /// </summary>
    public class FloatParam
    {
        public float upTime;
        public float downTime;
    }
    #endregion
    public void SetToward(Toward toward)
    {
        if (this.toward != toward)
        {
            this.toward = toward;
            // Only the z scale sign changes, mirroring the model to match CForward; z is written
            // as exactly 1 or -1.
            transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, toward == Toward.Right ? 1f : -1);
        }
    }
    public enum Toward
    {
        Right,
        Left
    }
    #endregion
    public CEquipment cEquipment { get; private set; }
    public CAcupoint cAcupoint { get; private set; }
    private void Awake()
    {
        // CStatus is cached and its death event hooked before the FSM is built, so OnDead is wired
        // even if a state kills the fighter early.
        cStatus = GetComponent<CStatus>();
        cStatus.onDead += OnDead;
        cEquipment = GetComponent<CEquipment>();
        cAcupoint = GetComponent<CAcupoint>();
        rigi = GetComponent<Rigidbody>();
        SpellFSM();
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // While paused nothing advances, including the freeze countdown. While frozen the FSM and
        // movement stop, and FreeTime runs once the real elapsed time reaches curFreezeTime.
        if (!isPause)
        {
            if (!isFreeze)
            {
                characterFSM.TickTime(Time.deltaTime);
                DoMove();
            }
            else
            {
                if (Time.realtimeSinceStartup - _lastFreezeTime >= curFreezeTime)
                {
                    FreeTime();
                }
            }
        }
        // CurState is refreshed even while paused or frozen, so block checks always see the latest
        // state.
        if (characterFSM.CurState != null)
        {
            CurState = characterFSM.CurState.ToString();
        }
        else
        {
            CurState = "Null";
        }
    }
    public string CurState = "";

    private void LateUpdate()
    {
        FreezeMove();
    }
    public void OtherFlow(Vector3 flow_init_speed, bool quickGetup)
    {
        // Launches the opponent: it receives the quick-getup flag and then Selflow's physics
        // launch.
        CControler other = MonoSinglton<BattleManager>.Instance.GetOther(isPlayer);
        if (other == null)
        {
            return;
        }
        other.QuickGetup = quickGetup;
        other.Selflow(flow_init_speed);
    }
    public FloatParam GetFloatParam()
    {
        return curFloatParam;
    }
    /// <summary>
    /// Launches this fighter upward. ForceMode.VelocityChange takes effect on the next physics
    /// step, so the current y velocity plus the added y gives the launch speed v1. Example: with v1
    /// = 9.81 and g = 9.81, upTime = 1 and h = 9.81 - 4.905 = 4.905, so downTime = sqrt(2 * 4.905
    /// / 9.81) = 1.
    /// </summary>
    void Selflow(Vector3 flow_init_Speed)
    {
        // The body is made non-kinematic so the velocity change and gravity take effect.
        rigi.isKinematic = false;
        rigi.AddForce(flow_init_Speed, ForceMode.VelocityChange);
        var v1 = Mathf.Abs(rigi.velocity.y + flow_init_Speed.y);
        var g = Mathf.Abs(Physics.gravity.y);
        curFloatParam.upTime = v1 / g;
        var h = v1 * curFloatParam.upTime - 0.5f * g * curFloatParam.upTime * curFloatParam.upTime;
        curFloatParam.downTime = Mathf.Sqrt(2 * h / g);
        characterFSM.SwitchState<FloatStartState>();
    }
    /// <summary>
    /// The same launch and timing math as the overload above, but the state is switched by name.
    /// </summary>
    void Selflow(Vector3 flow_init_Speed, string stateName)
    {
        Debug.Log(flow_init_Speed);
        rigi.isKinematic = false;
        rigi.AddForce(flow_init_Speed, ForceMode.VelocityChange);
        var v1 = Mathf.Abs(rigi.velocity.y + flow_init_Speed.y);
        var g = Mathf.Abs(Physics.gravity.y);
        curFloatParam.upTime = v1 / g;
        var h = v1 * curFloatParam.upTime - 0.5f * g * curFloatParam.upTime * curFloatParam.upTime;
        curFloatParam.downTime = Mathf.Sqrt(2 * h / g);
        SwitchState(stateName);
    }
    public float GetMove2OtherTime()
    {
        if (curSkill != null)
        {
            var another = MonoSinglton<BattleManager>.Instance.GetOther(isPlayer);
            if (another == null)
            {
                return 0;
            }
            // The target is the opponent's position pushed out along the opponent's forward by the
            // skill's attack distance, and time is distance over speed. Example: 6 units at
            // MoveSpeed 3 gives 2 s.
            return Vector3.Distance(another.transform.position + another.CForward * curSkill.attackDistance, transform.position) / Status.MoveSpeed;
        }
        else
        {
            return 0;
        }
    }
    public void PlayEffect(string effectID, float showTime, Transform host, Vector3 offset, bool canRevert)
    {
        // The effect is mirrored only when canRevert is set and this fighter faces left.
        MonoSinglton<EffectManager>.Instance.ShowEffect(effectID, host, offset, showTime, canRevert ? toward == Toward.Left : false);
    }
    public void DoCameraShake()
    {
        if (cType == CType.Shower)
        {
            return;
        }
        CameraShake.Shake();
    }
    public void TestAnimaEnevt(int param)
    {
        Debug.Log(param + "  +> Anima Time at = " + Time.realtimeSinceStartup);
    }
    public void TriggerAnima(string animaState, float speed = 1f)
    {
        // Speed handling follows CrossFade: deferred to rawAnimaSpeed while paused, applied
        // directly otherwise.
        animator.SetTrigger(animaState);

        if (isPause)
        {
            rawAnimaSpeed = speed;
        }
        else
        {
            animator.speed = speed;
        }
    }
    #region Skill Event
    #region 飘
    public void OtherFloat(string height_distance, bool quickGetup = true)
    {
        if (cType == CType.Shower)
        {
            return;
        }
        // Expects "height,distance", parsed with invariant culture so a decimal point works in any
        // locale.
        string[] data = height_distance.Split(',');
        Vector3 floatSpeed = Utils.GetFloatSpeed(float.Parse(data[0], CultureInfo.InvariantCulture), float.Parse(data[1], CultureInfo.InvariantCulture), CForward);
        var cControler = MonoSinglton<BattleManager>.Instance.GetOther(isPlayer);
        if (cControler.CurState == "BlockState")
        {
            // A blocking opponent is not launched; it slides back by the distance over distance /
            // floatSpeed.y seconds, and the block succeeds.
            cControler.MoveTo(cControler.transform.position + CForward * float.Parse(data[1], CultureInfo.InvariantCulture), float.Parse(data[1], CultureInfo.InvariantCulture) / floatSpeed.y);
            OnBlockingSucceed();
        }
        else
        {
            OtherFlow(floatSpeed, quickGetup);
        }
    }
    #endregion
    #region 被击退
    public float hitDistance { get; private set; }
    public void OtherHit(string hitState, float hitDistance = 0)
    {
        if (cType == CType.Shower)
        {
            return;
        }
        var cControler = MonoSinglton<BattleManager>.Instance.GetOther(isPlayer);
        if (cControler == null)
        {
            return;
        }
        if (cControler.CurState == "BlockState")
        {
            //格挡成功
            cControler.MoveTo(cControler.transform.position + CForward * hitDistance, 0.5f);
            OnBlockingSucceed();
        }
        else
        {
            // hitDistance is stored on the opponent before the switch so the named hit state can
            // read it.
            cControler.hitDistance = hitDistance;
            cControler.SwitchState(hitState);
        }
    }
    #endregion
    #region 武功触发伤害
    public void DoDamageToOther(bool checkDeath = true)
    {
        if (cType == CType.Shower)
        {
            return;
        }
        float multiple = 1f;
        var other = MonoSinglton<BattleManager>.Instance.GetOther(isPlayer);
        if (other != null && other.CurState == "BlockState")
        {
            // A blocking opponent takes three quarters of the damage, and the blocked flag passed
            // to DamageOther is true.
            multiple = 0.75f;
        }
        // Each hit deals attack split across the skill's damage steps. Example: attack 100 with 4
        // steps gives 25, or 18.75 against a block.
        MonoSinglton<BattleManager>.Instance.DamageOther(this, multiple * Status.GetAttack()/curSkill.DamageStepCount, multiple < 1f);
        if (checkDeath)
        {
            MonoSinglton<BattleManager>.Instance.CheckDeath();
        }
    }

    public void CheckDeath()
    {
        if (cType == CType.Shower)
        {
            return;
        }
        MonoSinglton<BattleManager>.Instance.CheckDeath();
    }
    #endregion
    #region 角色移动
    public float MoveToOther()
    {
        if (cType == CType.Shower)
        {
            return 0;
        }
        if (curSkill != null)
        {
            var another = MonoSinglton<BattleManager>.Instance.GetOther(isPlayer);
            if (another == null)
            {
                return 0;
            }
            // The target is offset by the current step's attack distance from the opponent's
            // forward, and y is forced to a fixed height.
            Vector3 moveToPos = another.transform.position + another.CForward * GetCurSkillAtkDistance();
            moveToPos.y = -22.06f;
            var time = Vector3.Distance(moveToPos, transform.position) / Status.MoveSpeed;
            // Returns the travel time so the caller can wait for arrival.
            this.MoveTo(moveToPos, time);
            return time;
        }
        else
        {
            return 0;
        }
    }
    #endregion
    #region 冻结武功
    public void FreezeSelf(float time)
    {
        if (cType == CType.Shower)
        {
            return;
        }
        // Stops every coroutine on this component and halts the animator; FreeTime later restores
        // animator speed 1.
        this.StopAllCoroutines();
        animator.speed = 0;
        this.FreezeTime(time);
    }
    public void FreezeOther(float time)
    {
        if (cType == CType.Shower)
        {
            return;
        }
        var cControler = MonoSinglton<BattleManager>.Instance.GetOther(isPlayer);
        if (cControler == null)
        {
            return;
        }
        cControler.FreezeSelf(time);
    }
    #endregion
    #region 武功特效
    public void OtherEffect(string effectID_effectOffset, bool canRevert = true, float showTime = 1f, bool follow = false)
    {
        if (cType == CType.Shower)
        {
            return;
        }
        var cControler = MonoSinglton<BattleManager>.Instance.GetOther(isPlayer);
        if (cControler == null)
        {
            return;
        }
        // Expects "id,x,y,z" with invariant-culture numbers.
        string[] data = effectID_effectOffset.Split(',');
        string effectID = data[0];
        Vector3 effectOffset = new Vector3(float.Parse(data[1], CultureInfo.InvariantCulture), float.Parse(data[2], CultureInfo.InvariantCulture), float.Parse(data[3], CultureInfo.InvariantCulture));

        if (follow)
        {
            // When following, the effect is attached to the opponent's root bone with the raw
            // offset.
            this.PlayEffect(effectID, showTime, cControler.rootBone, effectOffset, canRevert);
        }
        else
        {
            //应该算上角色的模型尺寸
            Vector3 charModelScale = cControler.CharModel.localScale;
            // Otherwise the offset is scaled by the opponent's model scale, and z also by the sign
            // of its localScale.z so it mirrors with facing. Example: scale (2,2,2), offset
            // (1,0.5,1), facing left gives (2,1,-2) added to its position.
            Vector3 effectLocalOffset = cControler.transform.position + new Vector3(charModelScale.x * effectOffset.x, charModelScale.y * effectOffset.y, cControler.transform.localScale.z * charModelScale.z * effectOffset.z);
            this.PlayEffect(effectID, showTime, null, effectLocalOffset, canRevert);
        }
    }
    public void SelfEffect(string effectID_effectOffset, bool canRevert = true, float showTime = 1f, bool follow = false)
    {
        string[] data = effectID_effectOffset.Split(',');
        string effectID = data[0];
        Vector3 effectOffset = new Vector3(float.Parse(data[1], CultureInfo.InvariantCulture), float.Parse(data[2], CultureInfo.InvariantCulture), float.Parse(data[3], CultureInfo.InvariantCulture));
        if (follow)
        {
            this.PlayEffect(effectID, showTime, rootBone, effectOffset, canRevert);
        }
        else
        {
            //应该算上角色的模型尺寸
            Vector3 charModelScale = CharModel.localScale;
            // Same placement as OtherEffect, but relative to this fighter's own model and facing.
            Vector3 effectLocalOffset = this.transform.position + new Vector3(charModelScale.x * effectOffset.x, charModelScale.y * effectOffset.y, this.transform.localScale.z * charModelScale.z * effectOffset.z);
            this.PlayEffect(effectID, showTime, null, effectLocalOffset, canRevert);
        }
    }
    #endregion
    #region  播放音效
    public void PlaySound(params string[] soundName)
    {
        if (cType == CType.Shower)
        {
            return;
        }
        var other = MonoSinglton<BattleManager>.Instance.GetOther(isPlayer);
        // Hit sounds are dropped against a blocking opponent; OnBlockingSucceed plays the block
        // sound instead.
        if (other.CurState == "BlockState")
        {
            return;
        }
        // One name is picked at random; Random.Range with int bounds excludes the upper value, so
        // every index is valid for a non-empty list.
        int index = Random.Range(0, soundName.Length);
        MonoSinglton<SoundMgr>.Instance.PlaySound(soundName[index]);
    }
    #endregion
    #region 飞行
    public float FlyTime { get; private set; }
    public void OtherFly(string flyState, float distance, float time, bool quickGetup = true)
    {
        if (cType == CType.Shower)
        {
            return;
        }
        var cControler = MonoSinglton<BattleManager>.Instance.GetOther(isPlayer);
        if (cControler == null)
        {
            return;
        }
        if (cControler.CurState == "BlockState")
        {
            //格挡成功
            Vector3 pos = this.transform.position + CForward * distance;
            cControler.MoveTo(pos, time);
            OnBlockingSucceed();
            return;
        }
        else
        {
            cControler.QuickGetup = quickGetup;
            // The opponent is lifted 0.5 and made kinematic with zero velocity, so MoveTo below
            // drives its whole path.
            cControler.transform.position += Vector3.up * 0.5f;
            cControler.rigi.isKinematic = true;
            cControler.rigi.velocity = Vector3.zero;
            // FlyTime is set before the state switch so the fly state can read it on entry.
            cControler.FlyTime = time;
            cControler.SwitchState(flyState);
        }
        Vector3 flyTargetPos=this.transform.position + CForward * distance;
        cControler.MoveTo(flyTargetPos, time);
    }
    #endregion
    #region  前移
    public float curRunTime { get; private set; }
    public void RunForward(float runTime)
    {
        // The run duration is stored for RunSatte to read after the switch.
        curRunTime = runTime;
        SwitchState<RunSatte>();
    }
    public void RunForwardDistance(float distance)
    {
        // Example: 6 units at MoveSpeed 3 gives a 2 s run.
        float runTime = distance / Status.MoveSpeed;
        RunForward(runTime);
    }
    #endregion
    #region  謦气特效
    /// <summary>
    /// string   =   PlayerCharEffect  or  ext_...
    /// </summary>
    /// <param name="chEfName"></param>
    /// <param name="showTime"></param>
    /// <param name="offset"></param>
    public void ShowCharEffect(string chEfName, float showTime, Vector2 offset, string charge_efid_offset, float charge_ef_time = 1.0f, bool charge_ef_canRevert = false)
    {
        if (MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.BlockingMode)
        {
            return;
        }
        if (cType == CType.Shower)
        {
            return;
        }
        if (!isPlayer)
        {
            // Non-player fighters mirror the horizontal offset.
            offset = new Vector2(-offset.x, offset.y);
        }
        // The charge effect plays on self, unattached, only when Utils reports that the character
        // effect was shown.
        if (Utils.ShowSkillCharEffect(chEfName, showTime, offset))
        {
            SelfEffect(charge_efid_offset, charge_ef_canRevert, charge_ef_time);
        }
    }
    #endregion
    #endregion
    #region 出招步骤
    public void NextSkillStep()
    {
        // Reset to 0 by EqupeSkill; each getter below reads the step it points at.
        this.curSkillStep++;
    }
    public string GetCurSkillAnimation()
    {
        // Multi-step skills read the current step's entry; past the last step the getters return
        // "", float.MaxValue and "" respectively. Example: 2 steps at step 2 gives "".
        if (curSkill.isMultiStepSkill)
        {
            if (curSkill.skillStepList.Count > curSkillStep)
            {
                return curSkill.skillStepList[curSkillStep].animation;
            }
        }
        else
        {
            return curSkill.animation;
        }
        return "";
    }
    public float GetCurSkillAtkDistance()
    {
        if (curSkill.isMultiStepSkill)
        {
            if (curSkill.skillStepList.Count > curSkillStep)
            {
                return curSkill.skillStepList[curSkillStep].attackDistance;
            }
        }
        else
        {
            return curSkill.attackDistance;
        }
        return float.MaxValue;
    }
    public string GetCurSkillStateName()
    {
        if (curSkill.isMultiStepSkill)
        {
            if (curSkill.skillStepList.Count > curSkillStep)
            {
                return curSkill.skillStepList[curSkillStep].stateName;
            }
        }
        else
        {
            return curSkill.stateName;
        }
        return "";
    }
    #endregion

    public GameObject EffectC4;
    public GameObject EffectC1;

    #region  格挡功能
    /// <summary>
    /// 格挡成功特效
    /// </summary>
    public void OnBlockingSucceed()
    {
        // Called on the fighter whose attack was blocked. Both fighters freeze for 0.25 s, and
        // each FreezeTime also sets the global timeScale.
        FreezeSelf(0.25f);
        FreezeOther(0.25f);
        MonoSinglton<SoundMgr>.Instance.PlaySound("blocking");
        // other is the blocker: its flag is raised and the UI's block button is re-enabled.
        var other = MonoSinglton<BattleManager>.Instance.GetOther(isPlayer);
        //本次播放完成后变为false
        other.blockingSucceedFlag = true;
        MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main").canClickBlock = true;
        // The z offset sign follows the blocker's facing, and follow attaches the effect to the
        // blocker's root bone.
        if (other.toward == CControler.Toward.Right)
        {
            //向右移
            OtherEffect("Blocking,2,0.25,1", false, showTime: 1f, follow: true);
        }
        else
        {
            //向左移
            OtherEffect("Blocking,2,0.25,-1", false, showTime: 1f, follow: true);
        }
        MonoSinglton<BlockEffectHelper>.Instance.Show(other.transform);
        // The block-success count is updated after the effects are shown.
        BlockHelper.UpdateBlockSucceedCount();
    }
    /// <summary>
    /// 格挡成功标志
    /// </summary>
    [Header("格挡成功标志")]
    public bool blockingSucceedFlag;
    #endregion
}
