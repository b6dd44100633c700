using UnityEngine;

/// <summary>
/// Parry stance for 0.5 s. Hits taken meanwhile are blocked by the attacker's hit calls; at the end
/// the success flag is cleared and the fighter goes idle. Entering again restarts it and clears the
/// flag, so a chained block needs a new success.
/// </summary>
public class BlockState : CAnimaState
{
    public override void Enter(FSMCore fsm)
    {
        ((CControler)fsm.customData).blockingSucceedFlag = false;
        base.Enter(fsm);
    }

    public override Sequence GetSequence(object customData)
    {
        BlockSequence sequence = new BlockSequence();
        sequence.SetCustomData(customData);
        return sequence;
    }

    public override void onSequenceEnd(FSMCore fsm)
    {
        base.onSequenceEnd(fsm);
        CControler controler = (CControler)fsm.customData;
        controler.blockingSucceedFlag = false;
        controler.SwitchState<IdleState>();
    }

    public class BlockSequence : Sequence
    {
        public override void InitSequence()
        {
            base.InitSequence();
            totalTime = 0.5f;
            AddEvent(0, PlayBlock);
        }

        void PlayBlock(object data)
        {
            CControler controler = (CControler)data;
            controler.CrossFade("Block", 0);
        }
    }
}
