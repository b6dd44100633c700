/*
 * Keeps a character's health, attack and battle power by combining base values with three global
 * multiplier pairs (equipment, acupoint, school) and per-skill-group enhancements. Each on-change
 * handler refreshes one multiplier pair, then recomputes skill health and battle power, both of
 * which read those fields. Player health and attack are further scaled by the square root of
 * doubleMultiRate. Death is reported through onDead once per life, until Reborn.
 */
using UnityEngine;

public class CStatus : MonoBehaviour
{
    public CControler controler;
    [Header("等级")]
    public int LV;

    [Header("基础生命值")]
    public double BaseHealth;
    [Header("基础攻击力")]
    public double BaseAttack;

    [Header("战斗力")]
    public double battlePower;

    [Header("当前血量")]
    public double curDisplayHealth;
    [Header("移动速度")]
    public float MoveSpeed = 1;

    //装备加成属性
    public float equip_atk_addtion = 1;
    public float equip_hp_addtion = 1;

    //经脉加成属性
    public float acupoint_atk_addtion = 1;
    public float acupoint_hp_addtion = 1;
    //门派加成属性
    public float school_atk_addtion = 1;
    public float school_hp_addtion = 1;
    /// <summary>
    /// Battle power is 5% of the sum, over equipped groups, of (attack + health) × 1.5^groupLv.
    /// Each side is scaled by the group's equipment enhancement and all three global multipliers.
    /// Example: attack 100 and health 200 at group level 2 give 300 × 2.25 = 675, adding 33.75.
    /// </summary>
    public void RefreshPower()
    {
        battlePower = 0;
        foreach (var item in controler.playerEquipGroup)
        {
            EquipGroup equipGroup = item.Value;
            SkillGroupData.SingleSkillData singleSkill = equipGroup.group.GetCurrentSingleSkill();

            float equipHpValue = controler.cEquipment.GetGroupSkillHpEnhance((SkillGroupData.GroupType)equipGroup.group.groupType, equipGroup.group.groupIndex);
            float equipAtkValue = controler.cEquipment.GetGroupSkillAtkEnhance((SkillGroupData.GroupType)equipGroup.group.groupType, equipGroup.group.groupIndex);

            double atk = singleSkill.BaseAttack * equipAtkValue * equip_atk_addtion * acupoint_atk_addtion * school_atk_addtion;
            double hp = singleSkill.BaseHealth * equipHpValue * equip_hp_addtion * acupoint_hp_addtion * school_hp_addtion;

            double currentGroupPower = (atk + hp) * System.Math.Pow(1.5, equipGroup.groupLv);
            battlePower += 0.05f * currentGroupPower;
        }
    }


    /// <summary>
    /// Returns 1 unless the controller exists, the mode is not ChallengeMode, this is the player
    /// and double-attack time remains. In that case it returns the acupoint multiplier plus the
    /// equipment double bonus. Health and attack use its square root, so a rate of 4 doubles each
    /// and quadruples their product.
    /// </summary>
    public float doubleMultiRate
    {
        get
        {
            if (controler == null)
                return 1;

            if (MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.ChallengeMode)
                return 1;

            if (controler.isPlayer && MonoSinglton<GameManager>.Instance.GetDoubleAttackRestTime() > 0)
            {
                return controler.cAcupoint.GetAtkMulti() + controler.cEquipment.GetDoubleAddtion();
            }
            else
            {
                return 1;
            }
        }
    }

    double _skillTotalHealth;
    double _totalHealth;
    double _curHealth;
    double curGroupAtk;

    double totalHealth
    {
        get
        {
            // Recomputed on every read from base plus skill health and the current multipliers, so
            // it follows multiplier changes without an explicit refresh.
            _totalHealth = (BaseHealth + _skillTotalHealth) * equip_hp_addtion * acupoint_hp_addtion * school_hp_addtion * System.Math.Sqrt(doubleMultiRate);
            return _totalHealth;
        }
        set
        {
            _totalHealth = value;
        }
    }
    double curHealth
    {
        get
        {
            return _curHealth;
        }
        set
        {
            _curHealth = value;
        }
    }

    double totalAttack;
    public void SetTotalAttack(double attack)
    {
        totalAttack = attack;
    }
    //==============public==================

    public void CalculatePlayerAtk(double groupAtk, SkillGroupData.GroupType groupType, int groupIndex)
    {
        curGroupAtk = groupAtk;
        float equipAtkEnhance = controler.cEquipment.GetGroupSkillAtkEnhance(groupType, groupIndex);
        float schoolAtkEnhance = SchoolHelper.GetGroupSkillAtkEnhance(groupType, groupIndex);
        // Player attack for the active group: group base attack × the three global multipliers ×
        // that group's equipment and school enhancements.
        double currentGroupAtk = groupAtk * equip_atk_addtion * acupoint_atk_addtion * school_atk_addtion * equipAtkEnhance * schoolAtkEnhance;
        SetTotalAttack(currentGroupAtk);
    }

    /// <summary>
    /// Health starts at 0, so this reads true until InitEnemyStatus or Reborn fills health.
    /// </summary>
    public bool isDead { get { return curHealth <= 0; } }

    public System.Action onDead;
    /// <summary>
    /// Guards onDead so it fires once per life. Reborn clears it.
    /// </summary>
    bool hasDead;

    System.Action onStatusChanged;
    public void SetStatusChanged(System.Action listener)
    {
        // Listeners are combined, so registering the same one twice invokes it twice.
        onStatusChanged += listener;
    }

    void InvokeStatusChanged()
    {
        if (onStatusChanged != null)
            onStatusChanged();
    }
    /// <summary>
    /// Clamped between 0 and the current maximum, so a negative damage heals at most to full.
    /// Listeners are notified after the clamp.
    /// </summary>
    public void GetDamage(double damage)
    {
        curHealth -= damage;
        curHealth = Utils.Clamp(curHealth, 0, totalHealth);
        InvokeStatusChanged();
    }


    public void InvokeOnDead()
    {
        if (isDead && onDead != null && !hasDead)
        {
            onDead();
            hasDead = true;
        }
    }

    /// <summary>
    /// Enemies use base values directly, with no multipliers, then start at full health.
    /// </summary>
    public void InitEnemyStatus()
    {
        totalHealth = BaseHealth;
        totalAttack = BaseAttack;
        Reborn();
    }

    public void SetBaseHealth(int health)
    {
        BaseHealth = health;
        totalHealth = BaseHealth;

    }

    public double GetAttack()
    {
        if (!controler.isPlayer)
        {
            return totalAttack;
        }

        // Player attack is scaled by the square root of doubleMultiRate, matching the health
        // scaling.
        return System.Math.Sqrt(doubleMultiRate) * totalAttack;
    }

    public double GetCurrentHealth()
    {
        return curHealth;
    }

    public double GetHealth()
    {
        return totalHealth;
    }

    /// <summary>
    /// Adds one maximum to current health, then assigns twice the maximum. Example: a maximum of
    /// 100 and current 60 give current 160.
    /// </summary>
    public void SyncDoubleTotalHealth()
    {
        this.curHealth += totalHealth;
        this.totalHealth = 2 * totalHealth;
    }
    public void Reborn()
    {
        curHealth = totalHealth;
        hasDead = false;
    }

    public void Revover(double health)
    {
        // Unlike GetDamage, healing does not notify status listeners.
        curHealth = Utils.Clamp(curHealth + health, 0, totalHealth);
    }
    //==============public==================

    public void CalculateSkillHealth()
    {
        // Skill health stays 0 in any mode other than the two handled below.
        _skillTotalHealth = 0;
        if (MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.SceneLevelMode)
        {
            foreach (var item in controler.playerEquipGroup)
            {
                EquipGroup equipGroup = item.Value;
                float equipHpValue = controler.cEquipment.GetGroupSkillHpEnhance((SkillGroupData.GroupType)equipGroup.group.groupType, equipGroup.group.groupIndex);
                float schoolHpValue = SchoolHelper.GetGroupSkillHpEnhance((SkillGroupData.GroupType)equipGroup.group.groupType, equipGroup.group.groupIndex);
                SkillGroupData.SingleSkillData single = equipGroup.group.GetCurrentSingleSkill();
                int groupLv = equipGroup.groupLv;
                // Scene levels scale each group's base health by 1.5^groupLv and by its equipment
                // and school enhancements. The challenge branch below applies no level factor.
                _skillTotalHealth += single.BaseHealth * System.Math.Pow(1.5f, groupLv) * equipHpValue * schoolHpValue;
            }
        }
        else if (MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.ChallengeMode)
        {
            // In challenge mode the equipped skills come from the challenge UI, and each group's
            // data is looked up by its index.
            UI_ChallengeMode ui = MonoSinglton<UIMgr>.Instance.FindUI<UI_ChallengeMode>("UI_ChallengeMode");
            foreach (var item in ui.ui_Equipement.equipSkills)
            {
                SkillGroup group = MonoSinglton<GameManager>.Instance.GetSkillGroup(item.Value.groupType);
                SkillGroupData.GroupType type = item.Value.groupType;
                int index = item.Value.groupIndex;

                float equipHpValue = controler.cEquipment.GetGroupSkillHpEnhance(type, index);
                float schoolHpValue = SchoolHelper.GetGroupSkillHpEnhance(type, index);
                SkillGroupData.SingleSkillData single = group.GetSingleSkillData(index);
                _skillTotalHealth += single.BaseHealth * equipHpValue * schoolHpValue;
            }
        }
    }

    public void OnChangeSkill()
    {
        CalculateSkillHealth();
        RefreshPower();
    }

    public void onChangeEquipment(CEquipment cEquipment)
    {
        // Multipliers are stored before the recalculations because both recalculations read them.
        equip_atk_addtion = cEquipment.GetTotalAtkAddtion();
        equip_hp_addtion = cEquipment.GetTotalHpAddtion();
        CalculateSkillHealth();
        RefreshPower();
    }

    public void onGainAcupoint(CAcupoint cAcupoint)
    {
        acupoint_atk_addtion = cAcupoint.GetTotalAtkAddtion();
        acupoint_hp_addtion = cAcupoint.GetTotalHpAddtion();
        CalculateSkillHealth();
        RefreshPower();
    }

    public void onSchoolChange()
    {
        school_atk_addtion = SchoolHelper.GetTotalAtkAddtion();
        school_hp_addtion = SchoolHelper.GetTotalHpAddtion();
        CalculateSkillHealth();
        RefreshPower();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Overwrites any controller assigned in the inspector with the one on this object.
        // doubleMultiRate guards the null case until then.
        controler = GetComponent<CControler>();
    }
}
