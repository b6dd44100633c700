/// <summary>
/// Quality grades 0 to 4; the number indexes the QualityIcon sprites.
/// </summary>
public enum QualityLevel
{
    White = 0,
    Superior = 1,
    Rare = 2,
    Epic = 3,
    Gold = 4,
}
