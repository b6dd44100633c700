/// <summary>
/// Where coins came from, as given to GameManager.GainCoin.
/// </summary>
public static class CoinSourceType
{
    public const string doubleAd = "doubleAd";
    public const string schoolTask = "schoolTask";
    public const string BlockWin = "BlockWin";
}
