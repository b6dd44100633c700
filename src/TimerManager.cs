using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One-shot delayed calls, counted in scaled time or, with ignoreTimeScale, in real time. A callback
/// that throws is logged and the others still run.
/// </summary>
public class TimerManager : MonoSinglton<TimerManager>
{
    class Timer
    {
        public float restTime;
        public Action callback;
        public bool ignoreTimeScale;
    }

    List<Timer> timers = new List<Timer>();

    public void ApplyTimer(float delay, Action callback, bool ignoreTimeScale = false, bool autoDestroy = true)
    {
        timers.Add(new Timer { restTime = delay, callback = callback, ignoreTimeScale = ignoreTimeScale });
    }

    void Update()
    {
        // Latest first: of two timers due in the same frame, the one applied last runs first.
        for (int i = timers.Count - 1; i >= 0; i--)
        {
            Timer timer = timers[i];
            timer.restTime -= timer.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            if (timer.restTime > 0)
            {
                continue;
            }
            timers.Remove(timer);
            try
            {
                if (timer.callback != null)
                {
                    timer.callback();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
    }
}
