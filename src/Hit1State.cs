/*
 * Four hit-reaction states that differ only in the hurt clip played and how fast the character
 * slides back. On entering, each picks a point hitDistance behind the character's facing, and each
 * tick eases toward it. A sequence of length 0.5 plays the clip at time 0. When it ends, a living
 * character returns to idle and a dead one moves to the death state.
 */
using UnityEngine;

public class CommonHit1State : CAnimaState
{
    /// <summary>
    /// Knockback destination fixed at Enter, so the target does not drift as the character moves.
    /// </summary>
    public Vector3 targetPos;
    
    public override Sequence GetSequence(object customData)
    {
        HitSequence sequence = new HitSequence();
        sequence.SetCustomData(customData);
        return sequence;
    }


    public override void onSequenceEnd(FSMCore fsm)
    {
        base.onSequenceEnd(fsm);
        // The FSM's custom data must be the owning CControler. Any other type throws an
        // InvalidCastException.
        CControler controler = (CControler)fsm.customData;
        // Death is checked only at sequence end, so a killing hit still plays the full hurt
        // reaction first.
        if (!controler.Status.isDead)
        {
            controler.SwitchState<IdleState>();
        }
        else
        {
            fsm.SwitchState<Hit2DieStete>();
        }
    }

    public override void Enter(FSMCore fsm)
    {
        base.Enter(fsm);
        CControler controler = (CControler)fsm.customData;
        
        // Subtracting CForward pushes the character opposite to its facing. Example: facing +z
        // with hitDistance 1 from z 5 gives a target at z 4.
        targetPos = controler.transform.position - controler.CForward * controler.hitDistance;
    }


    public override void Stay(FSMCore fsm, float timeHeap)
    {
        base.Stay(fsm, timeHeap);
        CControler controler = (CControler)fsm.customData;

        // A Lerp factor of 2 × timeHeap moves a fixed fraction of the remaining gap each tick, so
        // the approach slows and never quite lands. At a step of 0.02 that fraction is 4% per
        // tick. Steps longer than 0.5 push the factor past 1, where Lerp clamps and snaps to the
        // target.
        controler.transform.position=Vector3.Lerp(controler.transform.position, targetPos, 2*timeHeap);
    }

    public class HitSequence : Sequence
    {
        public override void InitSequence()
        {
            base.InitSequence();
            // Length of the reaction. The event below fires at its start.
            totalTime = 0.5f;
            AddEvent(0, OnHit);
        }

        void OnHit(object data)
        {
            CControler controler = (CControler)data;
            // Zero transition time, so the hurt clip cuts in immediately.
            controler.CrossFade("Hurt1", 0);
        }
    }
}
public class CommonHit2State : CAnimaState
{
    public Vector3 targetPos;

    public override Sequence GetSequence(object customData)
    {
        HitSequence sequence = new HitSequence();
        sequence.SetCustomData(customData);
        return sequence;
    }


    public override void onSequenceEnd(FSMCore fsm)
    {
        base.onSequenceEnd(fsm);
        CControler controler = (CControler)fsm.customData;
        if (!controler.Status.isDead)
        {
            controler.SwitchState<IdleState>();
        }
        else
        {
            fsm.SwitchState<Hit2DieStete>();
        }
    }

    public override void Enter(FSMCore fsm)
    {
        base.Enter(fsm);
        CControler controler = (CControler)fsm.customData;

        targetPos = controler.transform.position - controler.CForward * controler.hitDistance;
    }


    public override void Stay(FSMCore fsm, float timeHeap)
    {
        base.Stay(fsm, timeHeap);
        CControler controler = (CControler)fsm.customData;

        // Hurt2 through Hurt4 ease back with a factor of 3, faster than Hurt1: 6% of the gap per
        // tick at a step of 0.02.
        controler.transform.position = Vector3.Lerp(controler.transform.position, targetPos, 3 * timeHeap);
    }

    public class HitSequence : Sequence
    {
        public override void InitSequence()
        {
            base.InitSequence();
            totalTime = 0.5f;
            AddEvent(0, PlayHit);
        }

        void PlayHit(object data)
        {
            CControler controler = (CControler)data;
            controler.CrossFade("Hurt2", 0);
        }
    }
}
public class CommonHit3State : CAnimaState
{
    public Vector3 targetPos;

    public override Sequence GetSequence(object customData)
    {
        HitSequence sequence = new HitSequence();
        sequence.SetCustomData(customData);
        return sequence;
    }


    public override void onSequenceEnd(FSMCore fsm)
    {
        base.onSequenceEnd(fsm);
        CControler controler = (CControler)fsm.customData;
        if (!controler.Status.isDead)
        {
            controler.SwitchState<IdleState>();
        }
        else
        {
            fsm.SwitchState<Hit2DieStete>();
        }
    }

    public override void Enter(FSMCore fsm)
    {
        base.Enter(fsm);
        CControler controler = (CControler)fsm.customData;

        targetPos = controler.transform.position - controler.CForward * controler.hitDistance;
    }


    public override void Stay(FSMCore fsm, float timeHeap)
    {
        base.Stay(fsm, timeHeap);
        CControler controler = (CControler)fsm.customData;

        // Same rate of 3 as the Hurt2 state.
        controler.transform.position = Vector3.Lerp(controler.transform.position, targetPos, 3 * timeHeap);
    }

    public class HitSequence : Sequence
    {
        public override void InitSequence()
        {
            base.InitSequence();
            totalTime = 0.5f;
            AddEvent(0, PlayHit);
        }

        void PlayHit(object data)
        {
            CControler controler = (CControler)data;
            controler.CrossFade("Hurt3", 0);
        }
    }
}
public class CommonHit4State : CAnimaState
{
    public Vector3 targetPos;

    public override Sequence GetSequence(object customData)
    {
        HitSequence sequence = new HitSequence();
        sequence.SetCustomData(customData);
        return sequence;
    }


    public override void onSequenceEnd(FSMCore fsm)
    {
        base.onSequenceEnd(fsm);
        CControler controler = (CControler)fsm.customData;
        if (!controler.Status.isDead)
        {
            controler.SwitchState<IdleState>();
        }
        else
        {
            fsm.SwitchState<Hit2DieStete>();
        }
    }

    public override void Enter(FSMCore fsm)
    {
        base.Enter(fsm);
        CControler controler = (CControler)fsm.customData;

        targetPos = controler.transform.position - controler.CForward * controler.hitDistance;
    }


    public override void Stay(FSMCore fsm, float timeHeap)
    {
        base.Stay(fsm, timeHeap);
        CControler controler = (CControler)fsm.customData;

        controler.transform.position = Vector3.Lerp(controler.transform.position, targetPos, 3 * timeHeap);
    }

    public class HitSequence : Sequence
    {
        public override void InitSequence()
        {
            base.InitSequence();
            totalTime = 0.5f;
            AddEvent(0, PlayHit);
        }

        void PlayHit(object data)
        {
            CControler controler = (CControler)data;
            controler.CrossFade("Hurt4", 0);
        }
    }
}
