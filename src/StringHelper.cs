/// <summary>
/// Screen names.
/// </summary>
public static class StringHelper
{
    /// <summary>
    /// Each value matches its constant's name and is the name passed to UIMgr, which loads the
    /// prefab of that name from Prefabs/UI.
    /// </summary>
    public const string UI_Main = "UI_Main";
    public const string UI_Story = "UI_Story";
    public const string UI_DailyMission = "UI_DailyMission";
    public const string UI_BlockingMode = "UI_BlockingMode";
    public const string UI_BlockingWin = "UI_BlockingWin";
    public const string UI_BlockingLose = "UI_BlockingLose";
    public const string UI_MakeEquipment = "UI_MakeEquipment";
}
