using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds one instance of each registered state. Switching always exits the current state and enters
/// the new one, also when both are the same type.
/// </summary>
public class FSMCore
{
    Dictionary<Type, FSMState> states = new Dictionary<Type, FSMState>();

    public object customData { get; private set; }

    public FSMState CurState { get; private set; }

    public void SetCustomData(object data)
    {
        customData = data;
    }

    public void AddState(FSMState state)
    {
        states[state.GetType()] = state;
    }

    public void SwitchState<T>() where T : FSMState
    {
        SwitchState(typeof(T));
    }

    /// <summary>
    /// A null or unregistered type leaves the current state running.
    /// </summary>
    public void SwitchState(Type stateType)
    {
        FSMState state;
        if (stateType == null || !states.TryGetValue(stateType, out state))
        {
            Debug.LogError("Can't Find State " + stateType);
            return;
        }
        if (CurState != null)
        {
            CurState.Exit(this);
        }
        CurState = state;
        CurState.Enter(this);
    }

    public void TickTime(float timeHeap)
    {
        if (CurState != null)
        {
            CurState.Stay(this, timeHeap);
        }
    }
}
