/*
 * States get three empty virtual hooks, Enter, Stay and Exit, each handed the FSMCore, and a
 * nested Sequence. A subclass sequence sets totalTime and adds events in InitSequence. Nothing
 * advances until PlaySequence; after that, each Tick adds the passed time and fires due events in
 * the order they were added, giving each one the object set by SetCustomData.
 */
using System;
using System.Collections.Generic;

public class FSMState
{
    public virtual void Enter(FSMCore fsm)
    {
    }

    /// <summary>
    /// Called every frame while this state is current.
    /// </summary>
    public virtual void Stay(FSMCore fsm, float timeHeap)
    {
    }

    public virtual void Exit(FSMCore fsm)
    {
    }

    /// <summary>
    /// A timeline: each event fires once when the elapsed time reaches it, and the sequence ends at
    /// totalTime or on ForceEnd. totalTime may be changed by events while it runs.
    /// </summary>
    public class Sequence
    {
        class SequenceEvent
        {
            public float time;
            public Action<object> callback;
            public bool fired;
        }

        List<SequenceEvent> events = new List<SequenceEvent>();
        object customData;
        float timer;
        bool playing;
        protected float totalTime;

        public bool isEnd { get; private set; }

        /// <summary>
        /// If totalTime is left at 0, the first Tick after play ends the sequence.
        /// </summary>
        public virtual void InitSequence()
        {
            events.Clear();
            timer = 0;
            totalTime = 0;
            playing = false;
            isEnd = false;
        }

        public void AddEvent(float time, Action<object> callback)
        {
            events.Add(new SequenceEvent { time = time, callback = callback });
        }

        public void SetCustomData(object data)
        {
            customData = data;
        }

        public void PlaySequence()
        {
            playing = true;
        }

        public void Tick(float timeHeap)
        {
            if (!playing || isEnd)
            {
                return;
            }
            timer += timeHeap;
            // Count is read on each pass, so an event that a callback adds here fires in this same
            // Tick if it is already due.
            for (int i = 0; i < events.Count; i++)
            {
                if (!events[i].fired && events[i].time <= timer)
                {
                    events[i].fired = true;
                    events[i].callback(customData);
                    if (isEnd)
                    {
                        return;
                    }
                }
            }
            // This is checked after the events so a callback can raise totalTime first; for
            // example, totalTime 0.8 and timer 0.85 end the sequence on this tick.
            if (timer >= totalTime)
            {
                isEnd = true;
            }
        }

        public void ForceEnd()
        {
            isEnd = true;
        }

        public float GetTimerCount()
        {
            return timer;
        }
    }
}
