/*
 * Provides a state that never ends, plus the idle state, which watches for death and keeps
 * non-player characters facing the player.
 */
using UnityEngine;

public class NullState : CAnimaState
{
    public override Sequence GetSequence(object customData)
    {
        NullSequence sequence = new NullSequence();
        sequence.SetCustomData(customData);
        return sequence;
    }
    public class NullSequence : Sequence
    {
        public override void InitSequence()
        {
            base.InitSequence();
            // With no events and a maximum length, this sequence effectively never finishes.
            totalTime = float.MaxValue;
        }
    }
}
public class IdleState : CAnimaState
{
    bool enterDeath;
    public override void Stay(FSMCore fsm, float timeHeap)
    {
        base.Stay(fsm, timeHeap);
        CControler controler = (CControler)fsm.customData;
        // enterDeath ensures the two-second delayed switch to the death state is scheduled only
        // once.
        if (controler.Status.isDead&&!enterDeath)
        {
            enterDeath = true;
            MonoSinglton<TimerManager>.Instance.ApplyTimer(2, () =>
            {
                // Unity's null check also catches a controller destroyed during the delay.
                if(controler!=null)
                    controler.SwitchState<Hit2DieStete>();
            });
        }

        if (!controler.isPlayer&&controler.cType!= CControler.CType.Shower)
        {
            // When the player's z is below this character's, it faces Right, otherwise Left.
            // Shower types keep their facing.
            if(MonoSinglton<BattleManager>.Instance.playerCtl.transform.position.z - controler.transform.position.z < 0)
            {
                controler.SetToward(CControler.Toward.Right);
            }
            else
            {
                controler.SetToward(CControler.Toward.Left);
            }
        }
    }

    public override Sequence GetSequence(object customData)
    {
        IdelSequence sequence = new IdelSequence();
        sequence.SetCustomData(customData);
        return sequence;
    }

    /// <summary>
    /// Empty override, so the end of the one-second idle sequence causes no transition.
    /// </summary>
    public override void onSequenceEnd(FSMCore fsm)
    {

    }

    public class IdelSequence : Sequence
    {
        public override void InitSequence()
        {
            base.InitSequence();
            totalTime = 1;
            AddEvent(0, PlayIdle);
        }

        void PlayIdle(object data)
        {
            CControler controler = (CControler)data;
            controler.TriggerAnima("any2idle");
        }
    }
}
