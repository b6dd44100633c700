/// <summary>
/// Where iron came from, as given to GameManager.GainEquipMat.
/// </summary>
public static class EquipMatSourceType
{
    public const string schoolTask = "schoolTask";
}
