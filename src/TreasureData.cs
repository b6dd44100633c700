/*
 * Configures one treasure box: its display text and icon, and how it is claimed (by ad, by gem
 * cost or a combination). It also sets the cost and reward amounts, the interval, the daily ad
 * limit, whether it pays out ingots, and its sound.
 */
using UnityEngine;

[CreateAssetMenu]
public class TreasureData : ScriptableObject {

	public enum AwardType
	{
		WATCHAD  = 0,
		COSTGEM = 1,
		WATCHTHENCOST = 2,
		WATCHTHENINVITE = 3,
	}

	[Header("宝箱Id")]
	public int boxId;

	[Header("宝箱Title")]
	public string title;

	[Header("宝箱描述")]
	public string desc;

	[Header("宝箱链接")]
	public Sprite iconPath;

	[Header("宝箱模式")]
	public AwardType awardMethod;

	[Header("花费数量")]
	public int costCount;

	[Header("奖励数量")]
	public int awardCount;

	[Header("间隔时间")]
	public float intervalTime;

	[Header("单日可看次数")]
	public int adCount;

	[Header("是不是元宝广告")]
	public bool earnGem = false;

	[Header("音效名称")]
	public string soundName;
}
