/// <summary>
/// A disciple's state, with fixed integer values 0 to 2: not recruited, free, or on a mission.
/// </summary>
public enum DiscipleState
{
    Disciple_Unrecruit = 0,
    Disciple_Free = 1,
    Disciple_Mission = 2,
}
