/*
 * Two final animation states for a fighter. DeadState switches to "Dead" at once, and Hit2DieStete
 * cross-fades into "Hit2Die" over 0.1. Each builds its own sequence, which gets the controller as
 * custom data and plays its clip at time 0.
 */
using UnityEngine;

/// <summary>
/// Lying dead. The state never ends by itself.
/// </summary>
public class DeadState : CAnimaState
{
    public override Sequence GetSequence(object customData)
    {
        DeadSequence sequence = new DeadSequence();
        // The custom data is the controller that PlayDead casts back from.
        sequence.SetCustomData(customData);
        return sequence;
    }

    public class DeadSequence : Sequence
    {
        public override void InitSequence()
        {
            base.InitSequence();
            // float.MaxValue as the length keeps the sequence from reaching its end, so
            // onSequenceEnd never runs.
            totalTime = float.MaxValue;
            AddEvent(0, PlayDead);
        }

        void PlayDead(object data)
        {
            CControler controler = (CControler)data;
            // A zero cross-fade time switches to the clip at once.
            controler.CrossFade("Dead", 0);
        }
    }
}

/// <summary>
/// Falls from a hit or from idle into death, and stays dead.
/// </summary>
public class Hit2DieStete : CAnimaState
{
    public override Sequence GetSequence(object customData)
    {
        DieSequence sequence = new DieSequence();
        sequence.SetCustomData(customData);
        return sequence;
    }

    public class DieSequence : Sequence
    {
        public override void InitSequence()
        {
            base.InitSequence();
            // Same endless length as DeadSequence, so the fighter stays on the last pose of the
            // clip.
            totalTime = float.MaxValue;
            AddEvent(0, PlayDie);
        }

        void PlayDie(object data)
        {
            CControler controler = (CControler)data;
            // The 0.1 blend eases out of the hit or idle pose instead of snapping.
            controler.CrossFade("Hit2Die", 0.1f);
        }
    }
}
