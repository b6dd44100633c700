using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Buy levels, CSV header "BuyLevel,BuyCost,NeedMat": BuyCost is the price of a card of that level,
/// NeedMat the material to go from that buy level to the next.
/// </summary>
public class BuyConfigTable : CSVTable
{
    public class BuyConfigData
    {
        public double BuyCost;
        public int NeedMat;
    }

    private Dictionary<int, BuyConfigData> tableDic = new Dictionary<int, BuyConfigData>();

    public int MaxBuyLevel { get; private set; }

    public override void LoadTable(string[] tableLines)
    {
        base.LoadTable(tableLines);
        for (int i = 1; i < tableLines.Length; i++)
        {
            if (tableLines[i] == "")
            {
                continue;
            }
            string[] dataStrs = tableLines[i].Split(',');
            int level = int.Parse(dataStrs[0]);
            tableDic.Add(level, new BuyConfigData { BuyCost = double.Parse(dataStrs[1], CultureInfo.InvariantCulture), NeedMat = int.Parse(dataStrs[2]) });
            if (level > MaxBuyLevel)
            {
                MaxBuyLevel = level;
            }
        }
    }

    public BuyConfigData GetBuyData(int buyLevel)
    {
        if (tableDic.ContainsKey(buyLevel))
            return tableDic[buyLevel];

        return null;
    }
}
