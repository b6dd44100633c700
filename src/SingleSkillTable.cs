/*
 * Turns a CSV table of one skill slot's star levels into SingleSkillData rows. Each row's skill is
 * resolved by id through GameConfigMgr, and an optional buff and offline bonus are parsed per row.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public class SingleSkillTable : CSVTable {

	private List<SkillGroupData.SingleSkillData> tableDatas = new List<SkillGroupData.SingleSkillData>();
	public List<SkillGroupData.SingleSkillData> GetSingelSkillDatas()
	{
		return tableDatas;
	}

	override public void LoadTable(string[] tableLines)
	{
		base.LoadTable(tableLines); // 栏位信息

        // Row 0 is the header, and every later line must be a full data row, because an empty line
        // reaches int.Parse and throws FormatException.
        for (int i = 1; i<tableLines.Length; i++)
        {
			string[] dataStrs = tableLines[i].Split(',');

			SkillGroupData.SingleSkillData singleSkillData = new SkillGroupData.SingleSkillData();

			singleSkillData.starLevel = int.Parse(dataStrs[0]);

			singleSkillData.skillData = MonoSinglton<GameConfigMgr>.Instance.FindSkillData(dataStrs[1]);

			singleSkillData.needMat = int.Parse(dataStrs[2]);

			singleSkillData.BaseHealth = double.Parse(dataStrs[3], CultureInfo.InvariantCulture);

			singleSkillData.BaseAttack = double.Parse(dataStrs[4], CultureInfo.InvariantCulture);

			BuffData buffData = new BuffData();
			string strBuffType = dataStrs[5];
			// An empty buff column gives the row CBuffType.Invaild, and the parameter column is
			// then not read.
			if(string.IsNullOrEmpty(strBuffType))
			{
				buffData.buffType = CBuffType.Invaild;
			}			
			else
			{
				buffData.buffType = (CBuffType)System.Enum.Parse(typeof(CBuffType),strBuffType);

				if(!string.IsNullOrEmpty(dataStrs[6]))
				{
					// Buff parameters share one cell separated by '#' since commas already split
					// the columns. For example, "0.5#3" gives {0.5, 3}.
					string[] strArr = dataStrs[6].Split('#');
					buffData.buffParams = new float[strArr.Length];
					for(int j=0;j<strArr.Length;j++)
					{
						buffData.buffParams[j] = float.Parse(strArr[j], CultureInfo.InvariantCulture);
					}
				}				
			}
			singleSkillData.buffData = buffData;
			// The eighth column is optional, and a shorter row gets an offline bonus of 1.
			if(dataStrs.Length > 7)
			{
				singleSkillData.offlineBonus = double.Parse(dataStrs[7], CultureInfo.InvariantCulture);
			}
			else
			{
				singleSkillData.offlineBonus = 1.0f;
			}

			tableDatas.Add(singleSkillData);
		}
	}
}
