/*
 * GetSequence builds a fresh GetUpSequence holding the custom data. Its one event at time 0 casts
 * that data to CControler and cross-fades to GetUp with zero fade, and onSequenceEnd runs the base
 * handling before switching to IdleState.
 */
using UnityEngine;

/// <summary>
/// Gets up from the ground in 0.8 s, then goes idle.
/// </summary>
public class GetUpState : CAnimaState
{
    public override Sequence GetSequence(object customData)
    {
        GetUpSequence sequence = new GetUpSequence();
        sequence.SetCustomData(customData);
        return sequence;
    }

    public override void onSequenceEnd(FSMCore fsm)
    {
        base.onSequenceEnd(fsm);
        fsm.SwitchState<IdleState>();
    }

    public class GetUpSequence : Sequence
    {
        public override void InitSequence()
        {
            base.InitSequence();
            totalTime = 0.8f;
            AddEvent(0, PlayGetUp);
        }

        void PlayGetUp(object data)
        {
            CControler controler = (CControler)data;
            controler.CrossFade("GetUp", 0);
        }
    }
}
