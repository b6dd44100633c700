/*
 * Runs the character forward at its move speed for controler.curRunTime, then returns to idle. The
 * run animation starts only for times above 0.1.
 */
using UnityEngine;

public class RunSatte : CAnimaState
{
    public override void Stay(FSMCore fsm, float timeHeap)
    {
        base.Stay(fsm, timeHeap);
        CControler controler = (CControler)fsm.customData;
        // Displacement is speed × elapsed time along the facing, so distance covered does not
        // depend on frame rate.
        controler.transform.position += controler.CForward * controler.Status.MoveSpeed * timeHeap;

    }

    public override Sequence GetSequence(object customData)
    {
        RunSequence sequence = new RunSequence();
        sequence.SetCustomData(customData);
        return sequence;
    }

    public override void onSequenceEnd(FSMCore fsm)
    {
        base.onSequenceEnd(fsm);

        fsm.SwitchState<IdleState>();
    }

    public class RunSequence : Sequence
    {
        public override void InitSequence()
        {
            base.InitSequence();
            totalTime = float.MaxValue;
            AddEvent(0, RunTo);
        }
        void RunTo(object data)
        {
            CControler controler = (CControler)data;
            // The maximum length set above is replaced by curRunTime when this event fires at time
            // 0.
            totalTime = controler.curRunTime;
            if (totalTime > 0.1f)
            {
                controler.animator.SetTrigger("any2run");
            }
        }
    }
}
