/*
 * Configures one daily sign-in reward: its kind and amount, plus Inspector-hidden fields naming
 * the skill group slot or the equipment and quality it grants.
 */
using UnityEngine;

[CreateAssetMenu]
public class SignInData : ScriptableObject {

	public enum SignInType 
	{
		Coin = 0,
		SkillMat = 1,
		Equipment = 2,
	}

	[Header("奖励类型")]
	public SignInType signInType;

	[Header("奖励数量")]
	public int rewardCount;

	[HideInInspector]
	public SkillGroupData.GroupType groupType;

	[HideInInspector]
	public int groupIndex;

	[HideInInspector]
	public string equipmentIdentity;

	[HideInInspector]
	public QualityLevel qualityLevel;

}
