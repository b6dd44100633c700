/*
 * Exercises CFSM directly. LogState subclasses write Enter, Stay and Exit into a shared list to
 * pin down call order when switching. TimedState returns a Sequence with two timed events, which
 * shows how ticks fire them and end the sequence, with the custom data set on the machine passed
 * to each event.
 */
using System.Collections.Generic;
using Xunit;

public class StateMachineTests
{
    class LogState : FSMState
    {
        public string id;
        public List<string> log;
        public override void Enter(FSMCore fsm) { log.Add(id + ".Enter"); }
        public override void Stay(FSMCore fsm, float timeHeap) { log.Add(id + ".Stay"); }
        public override void Exit(FSMCore fsm) { log.Add(id + ".Exit"); }
    }

    /// <summary>
    /// Two distinct types, since SwitchState finds a state by its type.
    /// </summary>
    class StateA : LogState { }

    class StateB : LogState { }

    class TimedState : CAnimaState
    {
        public List<string> log = new List<string>();

        public override Sequence GetSequence(object customData)
        {
            TimedSequence sequence = new TimedSequence { log = log };
            sequence.SetCustomData(customData);
            return sequence;
        }

        public override void onSequenceEnd(FSMCore fsm) { log.Add("end"); }

        public class TimedSequence : Sequence
        {
            public List<string> log;

            public override void InitSequence()
            {
                base.InitSequence();
                // The sequence lasts one second, with events at 0.3 and 0.6 seconds.
                totalTime = 1;
                AddEvent(0.3f, data => log.Add("hit:" + data + "@" + GetTimerCount().ToString("0.0")));
                AddEvent(0.6f, data => log.Add("fx:" + data + "@" + GetTimerCount().ToString("0.0")));
            }
        }
    }

    [Fact]
    public void SwitchingExitsTheOldStateAndEntersTheNewOneAlsoForTheSameState()
    {
        List<string> log = new List<string>();
        CFSM fsm = new CFSM();
        fsm.AddState(new StateA { id = "A", log = log });
        fsm.AddState(new StateB { id = "B", log = log });

        fsm.SwitchState<StateA>();
        fsm.SwitchState(typeof(StateB));
        fsm.TickTime(0.1f);
        fsm.SwitchState<StateB>();

        // Switching to the current state B still exits and re-enters it; the tick in between calls
        // Stay only on B.
        Assert.Equal(new[] { "A.Enter", "A.Exit", "B.Enter", "B.Stay", "B.Exit", "B.Enter" }, log);
        Assert.IsType<StateB>(fsm.CurState);
    }

    [Fact]
    public void SequenceFiresEachEventOnceAtItsTimeWithTheCustomDataAndEndsAtTotalTime()
    {
        TimedState state = new TimedState();
        CFSM fsm = new CFSM();
        fsm.AddState(state);
        fsm.SetCustomData("fighter");
        fsm.SwitchState<TimedState>();

        // Nine 0.1 ticks reach 0.9: both events have fired once with "fighter" at their own times,
        // and the sequence has not ended.
        for (int i = 0; i < 9; i++)
        {
            fsm.TickTime(0.1f);
        }
        Assert.Equal(new[] { "hit:fighter@0.3", "fx:fighter@0.6" }, state.log);

        fsm.TickTime(0.1f);
        fsm.TickTime(0.1f);
        // The tenth and eleventh ticks each add one "end", so onSequenceEnd runs on every tick
        // once total time is reached.
        Assert.Equal(new[] { "hit:fighter@0.3", "fx:fighter@0.6", "end", "end" }, state.log);
    }
}
