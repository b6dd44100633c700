/*
 * Two approach states. ToghterMoveState walks toward the opponent every tick until the judged
 * battle distance is reached; then only the side named as battle target enters its skill state.
 * MoveState takes its sequence length from MoveToOther's return value and switches to the skill
 * state when that time ends.
 */
using UnityEngine;

public class ToghterMoveState : CAnimaState
{

    public override void Enter(FSMCore fsm)
    {
        base.Enter(fsm);
    }

    public override void Stay(FSMCore fsm, float timeHeap)
    {
        base.Stay(fsm, timeHeap);
        CControler controler = (CControler)fsm.customData;
        CControler other = MonoSinglton<BattleManager>.Instance.GetOther(controler.isPlayer);

        // Faces Left when at or beyond the opponent on z, else Right, recomputed every tick.
        if (controler.transform.position.z >= other.transform.position.z)
        {
            controler.SetToward(CControler.Toward.Left);
        }
        else
        {
            controler.SetToward(CControler.Toward.Right);
        }


        // Keeps walking while the characters are farther apart than the judged battle distance.
        if (MonoSinglton<BattleManager>.Instance.CharacterDiantance > MonoSinglton<BattleManager>.Instance.curJudgeBattle.BattleDistance)
        {
            controler.transform.position += controler.Status.MoveSpeed * controler.CForward * timeHeap;
        }
        else
        {
            // Inside range, only the side matching BattleTarget switches to its skill state. The
            // other side keeps walking.
            if (MonoSinglton<BattleManager>.Instance.curJudgeBattle.BattleTarget == controler.isPlayer)
            {
                //X->Stay
                controler.SwitchState(controler.GetCurSkillStateName());
            }
            else
            {
                controler.transform.position += controler.Status.MoveSpeed * controler.CForward * timeHeap;
            }
        }

    }

    public override Sequence GetSequence(object customData)
    {
        MoveSequence sequence = new MoveSequence();
        sequence.SetCustomData(customData);
        return sequence;
    }

    public class MoveSequence : Sequence
    {
        public override void InitSequence()
        {
            base.InitSequence();
            // Maximum length, so the state lasts until Stay switches away.
            totalTime = float.MaxValue;
            AddEvent(0, MoveAnima);
        }
        void MoveAnima(object data)
        {
            CControler controler = (CControler)data;
            controler.animator.SetTrigger("any2run");
        }
    }
}
public class MoveState : CAnimaState
{
    public override Sequence GetSequence(object customData)
    {
        MoveSequence sequence = new MoveSequence();
        sequence.SetCustomData(customData);
        return sequence;
    }

    public override void onSequenceEnd(FSMCore fsm)
    {
        base.onSequenceEnd(fsm);
        CControler controler = (CControler)fsm.customData;
        //Move->Stay
        controler.SwitchState(controler.GetCurSkillStateName());
    }

    public class MoveSequence : Sequence
    {
        public override void InitSequence()
        {
            base.InitSequence();
            totalTime = float.MaxValue;
            AddEvent(0, MoveTo);
        }

        void MoveTo(object data)
        {
            CControler controler = (CControler)data;
            // The maximum length set above becomes MoveToOther's return value. Results of 0.1 or
            // less skip the run animation.
            totalTime = controler.MoveToOther();
            if (totalTime > 0.1f)
            {
                controler.animator.SetTrigger("any2run");
            }

        }
    }
}
