/*
 * Tests TimerManager by stepping the engine loop by hand, checking the delay, a single firing,
 * ignoring the time scale, and a callback that throws. Dispose resets the time scale, destroys the
 * manager's object, and steps one frame so the destroy takes effect before the next test.
 */
using System;
using UnityEngine;
using Xunit;

public class TimerTests : IDisposable
{
    TimerManager timers = TimerManager.Instance;

    public void Dispose()
    {
        Time.timeScale = 1;
        UnityEngine.Object.Destroy(timers.gameObject);
        EngineLoop.Step(0.01f);
    }

    [Fact]
    public void TimerFiresOnceAfterItsDelayAndNotBefore()
    {
        int calls = 0;
        timers.ApplyTimer(0.45f, () => calls++);

        // After four steps of 0.1, 0.4 seconds have passed, which is still short of 0.45.
        EngineLoop.RunFor(0.4f, 0.1f);
        Assert.Equal(0, calls);
        EngineLoop.Step(0.1f);
        Assert.Equal(1, calls);
        EngineLoop.RunFor(1f, 0.1f);
        Assert.Equal(1, calls);
    }

    [Fact]
    public void IgnoreTimeScaleCountsRealTimeWhileScaledTimersSlowDown()
    {
        bool real = false, scaled = false;
        Time.timeScale = 0.3f;
        timers.ApplyTimer(1f, () => real = true, true);
        timers.ApplyTimer(1f, () => scaled = true);

        // In 1.2 real seconds, scaled time reaches only 0.36. So only the timer that ignores the
        // time scale passes its 1-second delay.
        EngineLoop.RunFor(1.2f, 0.1f);

        Assert.True(real);
        Assert.False(scaled);
    }

    [Fact]
    public void ThrowingCallbackDoesNotStopAnotherTimer()
    {
        int calls = 0;
        timers.ApplyTimer(0.1f, () => { throw new InvalidOperationException("test"); });
        timers.ApplyTimer(0.1f, () => calls++);

        // Both timers are due on this same step, so the second must still fire after the first
        // throws.
        EngineLoop.Step(0.1f);

        Assert.Equal(1, calls);
    }
}
