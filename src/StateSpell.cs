/// <summary>
/// Gives each fighter's state machine its own instance of every state.
/// </summary>
public static class StateSpell
{
    /// <summary>
    /// Each call creates fresh state objects, so no two fighters' machines share a state instance
    /// or its fields.
    /// </summary>
    public static void SpellAllState(CFSM fsm)
    {
        fsm.AddState(new IdleState());
        fsm.AddState(new NullState());
        fsm.AddState(new CAttackState());
        fsm.AddState(new MoveState());
        fsm.AddState(new ToghterMoveState());
        fsm.AddState(new RunSatte());
        fsm.AddState(new CommonHit1State());
        fsm.AddState(new CommonHit2State());
        fsm.AddState(new CommonHit3State());
        fsm.AddState(new CommonHit4State());
        fsm.AddState(new BlockState());
        fsm.AddState(new DeadState());
        fsm.AddState(new Hit2DieStete());
        // FloatStartState and GetUpState are the states whose sequence ends switch to GetUpState,
        // DeadState and IdleState.
        fsm.AddState(new FloatStartState());
        fsm.AddState(new GetUpState());
        // SkillFloatState derives from SkillAttackState, yet each is added as a state of its own.
        fsm.AddState(new SkillAttackState());
        fsm.AddState(new SkillFloatState());
    }
}
