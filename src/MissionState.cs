/// <summary>
/// State of a school mission: ready to dispatch, or under way.
/// </summary>
public enum MissionState
{
    Mission_Complete = 0,
    Mission_Doing = 1,
}
