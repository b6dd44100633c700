/*
 * Holds one stage's setup: spawn data, boss flag, multiplier, reward amount and drop id, filled
 * from a table row or in the editor.
 */
using UnityEngine;

[CreateAssetMenu]
public class SceneLevelData : ScriptableObject {

	public int LevelID; 	// 关卡ID

	[Header("关卡刷怪数据")]
	public SpawnData levelSpawnData; // 关卡刷怪数据

	[Header("是否Boss关")]
	public bool isBossLevel; // 是否Boss关

	[Header("关卡倍率")]
	public float sceneLevelMulti; // 每关的倍率

	[Header("悟性报酬")]
	public double RewardMoney; // 该关打死Boss后的悟性报酬

	[Header("对应掉落UID")]
	public string DropUid; // 关卡对应掉落UID

}
