using UnityEngine;

/// <summary>
/// A skill played without animation clips: the calls the clip events would make are made on a
/// timeline. Hits come at 0.3 s and then every 0.25 s, the state ends 0.4 s after the last one. A
/// single-step skill hits DamageStepCount times, each step of a multi-step skill once, so each hit
/// deals its share of the attack. After the last step the fighter goes idle, between steps it moves
/// on with MoveState.
/// </summary>
public class SkillAttackState : CAttackState
{
    const float FIRST_HIT_TIME = 0.3f;
    const float HIT_INTERVAL = 0.25f;
    const float RECOVER_TIME = 0.4f;
    const float HIT_DISTANCE = 0.5f;

    public override Sequence GetSequence(object customData)
    {
        SkillSequence sequence = new SkillSequence(this);
        sequence.SetCustomData(customData);
        return sequence;
    }

    public override void onSequenceEnd(FSMCore fsm)
    {
        base.onSequenceEnd(fsm);
        CControler controler = (CControler)fsm.customData;
        controler.NextSkillStep();
        if (controler.curSkill != null && controler.curSkill.isMultiStepSkill && controler.GetCurSkillStateName() != "")
        {
            controler.SwitchState<MoveState>();
        }
        else
        {
            controler.SwitchState<IdleState>();
        }
    }

    /// <summary>
    /// The reaction of the opponent to one hit.
    /// </summary>
    protected virtual void OtherReact(CControler controler, int hitIndex, bool lastHit)
    {
        controler.OtherHit("CommonHit" + (hitIndex % 4 + 1) + "State", HIT_DISTANCE);
    }

    /// <summary>
    /// Hits on an opponent that is gone or already dead are skipped.
    /// </summary>
    void Hit(CControler controler, int hitIndex, bool lastHit)
    {
        if (controler.cType != CControler.CType.Shower)
        {
            CControler other = MonoSinglton<BattleManager>.Instance.GetOther(controler.isPlayer);
            if (other == null || other.Status.isDead)
            {
                return;
            }
        }
        OtherReact(controler, hitIndex, lastHit);
        controler.OtherEffect("HitEffect,0,1,0", true, 0.5f, true);
        controler.PlaySound("hit");
        if (lastHit)
        {
            controler.DoCameraShake();
        }
        controler.DoDamageToOther();
    }

    static int GetHitCount(SkillData skill)
    {
        if (skill == null || skill.isMultiStepSkill)
        {
            return 1;
        }
        return System.Math.Max(1, skill.DamageStepCount);
    }

    public class SkillSequence : Sequence
    {
        SkillAttackState state;

        public SkillSequence(SkillAttackState state)
        {
            this.state = state;
        }

        public override void InitSequence()
        {
            base.InitSequence();
            totalTime = float.MaxValue;
            AddEvent(0, BeginSkill);
        }

        void BeginSkill(object data)
        {
            CControler controler = (CControler)data;
            int hitCount = GetHitCount(controler.curSkill);
            for (int i = 0; i < hitCount; i++)
            {
                int hitIndex = i;
                AddEvent(FIRST_HIT_TIME + i * HIT_INTERVAL, d => state.Hit((CControler)d, hitIndex, hitIndex == hitCount - 1));
            }
            totalTime = FIRST_HIT_TIME + (hitCount - 1) * HIT_INTERVAL + RECOVER_TIME;
            if (controler.curSkill != null && controler.GetCurSkillAnimation() != "")
            {
                controler.CrossFade(controler.GetCurSkillAnimation(), 0.1f);
            }
        }
    }
}

/// <summary>
/// Like SkillAttackState, but the last hit launches the opponent (FloatStartState).
/// </summary>
public class SkillFloatState : SkillAttackState
{
    protected override void OtherReact(CControler controler, int hitIndex, bool lastHit)
    {
        if (lastHit)
        {
            controler.OtherFloat("1.5,1");
        }
        else
        {
            base.OtherReact(controler, hitIndex, lastHit);
        }
    }
}
