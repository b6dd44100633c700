/*
 * Parses a CSV stage table into SceneLevelData objects keyed by level id, skipping the header row
 * and blank lines. It then serves lookups by that id.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public class SceneLevelTable : CSVTable {

	private Dictionary<int, SceneLevelData> tableDic = new Dictionary<int, SceneLevelData>();

	public int maxSceneLevel {
		get {
			// Counts the loaded rows, so it equals the highest level only when the ids run from 1
			// with no gaps.
			return tableDic.Count;
		}
	}

	override public void LoadTable(string[] tableLines) {
		base.LoadTable(tableLines); // 栏位信息

		// Starts at 1 because row 0 holds the column names handled by the base loader.
		for (int i = 1; i < tableLines.Length; i++)
		{
			if (tableLines[i] == "")
			{
				continue;
			}

			string[] dataStrs = tableLines[i].Split(',');

			SceneLevelData sceneLevelData = ScriptableObject.CreateInstance<SceneLevelData>();

			sceneLevelData.LevelID = int.Parse(dataStrs[0]);
			// The spawn data is resolved through GameConfigMgr while the table loads, so it must
			// already be findable at that point.
			sceneLevelData.levelSpawnData = MonoSinglton<GameConfigMgr>.Instance.FindSpawnData(dataStrs[1]);
			sceneLevelData.isBossLevel = bool.Parse(dataStrs[2]);
			sceneLevelData.sceneLevelMulti = float.Parse(dataStrs[3], CultureInfo.InvariantCulture);
			sceneLevelData.RewardMoney = double.Parse(dataStrs[4], CultureInfo.InvariantCulture);
			sceneLevelData.DropUid = dataStrs[5];

			// A duplicate level id makes Dictionary.Add throw ArgumentException.
			tableDic.Add(sceneLevelData.LevelID, sceneLevelData);
		}
	}

	public SceneLevelData FindSceneLevelData(int level) {
		// Throws KeyNotFoundException for a level id that was not loaded.
		return tableDic[level];
	}
}
