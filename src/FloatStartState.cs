using UnityEngine;

/// <summary>
/// Launched into the air for the rise and fall times of GetFloatParam, then on the ground: lying
/// 0.5 s more unless QuickGetup, then GetUpState, or DeadState when health ran out.
/// </summary>
public class FloatStartState : CAnimaState
{
    public override Sequence GetSequence(object customData)
    {
        FloatSequence sequence = new FloatSequence();
        sequence.SetCustomData(customData);
        return sequence;
    }

    public override void onSequenceEnd(FSMCore fsm)
    {
        base.onSequenceEnd(fsm);
        CControler controler = (CControler)fsm.customData;
        if (controler.Status.isDead)
        {
            fsm.SwitchState<DeadState>();
        }
        else
        {
            fsm.SwitchState<GetUpState>();
        }
    }

    public class FloatSequence : Sequence
    {
        public override void InitSequence()
        {
            base.InitSequence();
            totalTime = float.MaxValue;
            AddEvent(0, PlayFloat);
        }

        void PlayFloat(object data)
        {
            CControler controler = (CControler)data;
            CControler.FloatParam floatParam = controler.GetFloatParam();
            totalTime = floatParam.upTime + floatParam.downTime + (controler.QuickGetup ? 0 : 0.5f);
            controler.CrossFade("Float", 0);
        }
    }
}
