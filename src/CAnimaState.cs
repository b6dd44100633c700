/*
 * FSM state that plays a Sequence. Enter builds it from the FSM's custom data through the
 * overridable GetSequence, then starts it. Stay ticks it and calls onSequenceEnd on each tick
 * while isEnd holds.
 */
using UnityEngine;

public class CAnimaState : FSMState
{
    protected Sequence sequence;

    public override void Enter(FSMCore fsm)
    {
        base.Enter(fsm);
        sequence = GetSequence(fsm.customData);
        sequence.InitSequence();
        sequence.PlaySequence();
    }

    public override void Stay(FSMCore fsm, float timeHeap)
    {
        base.Stay(fsm, timeHeap);
        sequence.Tick(timeHeap);
        if (sequence.isEnd)
            onSequenceEnd(fsm);
    }

    public virtual Sequence GetSequence(object customData)
    {
        return new Sequence();
    }

    public virtual void onSequenceEnd(FSMCore fsm)
    {
    }

    /// <summary>
    /// Needs Enter to have run first, since sequence is only assigned there.
    /// </summary>
    public void ForceEnd()
    {
        sequence.ForceEnd();
    }

    public float GetSequencePassTime()
    {
        return sequence.GetTimerCount();
    }
}
