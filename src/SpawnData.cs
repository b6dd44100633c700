/*
 * Describes one spawn setup: a distance band around the player, an id, the delay between spawns,
 * and an ordered enemy list. Each enemy can be flagged for the challenge-mode preview.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu]
public class SpawnData : ScriptableObject {

	[Header("与玩家的最小距离")]
	public float MinDistance2PC; // 最小距离

	[Header("与玩家的最大距离")]
	public float MaxDistance2PC; // 最大距离

	[Header("刷怪UID")]
	public string Identity; // 刷怪UID

	[Header("刷怪间隔时间")]
	public float SpawnHeap = 0.5f; // 刷怪间隔

	[Header("刷怪列表（按顺序依次刷怪）")]
	public List<SpawnOnce> spawnList = new List<SpawnOnce>(); // 刷怪列表

	[System.Serializable]
	public class SpawnOnce
	{
		[Header("敌人UID")]
		public string EnemyIdentity; // 要刷的敌人Identity

		[Header("挑战模式预览")]
		public bool ShowChallengePreview; // 挑战模式刷怪预览
	}
}
