/*
 * Reads CSV text from a Resources text asset, normalizes line endings, splits it into lines and
 * passes them to a table whose LoadTable override parses them.
 */
using UnityEngine;

public class CSVTableManager : Singlton<CSVTableManager>
{
	public void LoadTable(string tablePath, CSVTable table)
	{
        string tableText = Resources.Load<TextAsset>(tablePath).text;
        LoadTableDirectly(tableText, table);
    }

   public void LoadTableDirectly(string csvText, CSVTable table)
    {
         // Carriage returns are removed first, so Windows line endings split cleanly on newline.
         csvText = csvText.Replace("\r", "");
        string[] lines = csvText.Split('\n');
        table.LoadTable(lines);
    }
}

public class CSVTable 
{

    public virtual void LoadTable(string[] tableLines)
    {

    }
  
}
