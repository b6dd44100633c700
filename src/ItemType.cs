/// <summary>
/// Item kinds; Nothing is 0, so an unset field reads Nothing.
/// </summary>
public enum ItemType
{
    Nothing = 0,
    Skill,
    Equip,
    Gold,
    Mat,
}
