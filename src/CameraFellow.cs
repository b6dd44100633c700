/*
 * Eases the camera toward a target along z only, keeping its x and y. In ByPCAndEnemy mode the
 * target is the midpoint of the player and the current enemy from BattleManager, held within
 * maxTargetDistance ahead of the player. In Fellow mode it is FollowControler's root bone.
 */
using UnityEngine;

public class CameraFellow : MonoBehaviour
{
    public Vector3 targetPos;
    public float lerpSpeed = 5.0f;

    public float maxTargetDistance = 3.0f;

    public enum FollowType
    {
        ByPCAndEnemy,
        Fellow
    }

    public FollowType followType = FollowType.ByPCAndEnemy;

    public CControler FollowControler;

	void Start ()
    {
	
	}
	public void Update()
    {
        if(followType == FollowType.ByPCAndEnemy)
        {
            // Nothing moves while either the enemy or the player is missing.
            if (MonoSinglton<BattleManager>.Instance.currentTargetEnemy == null || MonoSinglton<BattleManager>.Instance.playerCtl == null) return;

            targetPos = 0.5f * (MonoSinglton<BattleManager>.Instance.currentTargetEnemy.rootBone.transform.position + MonoSinglton<BattleManager>.Instance.playerCtl.rootBone.transform.position);

            if (Mathf.Abs(targetPos.z - MonoSinglton<BattleManager>.Instance.playerCtl.transform.position.z) > maxTargetDistance)
            {
                // Example: player root z 0 and enemy z 10 give a midpoint of 5, which is beyond
                // the default 3, so the target becomes 0 + CForward.z * 3.
                var targetZ = MonoSinglton<BattleManager>.Instance.playerCtl.rootBone.transform.position.z + MonoSinglton<BattleManager>.Instance.playerCtl.CForward.z * maxTargetDistance;

                targetPos = new Vector3(targetPos.x, targetPos.y, targetZ);
            }

			if(MonoSinglton<BattleManager>.Instance.playerCtl.Status.isDead){
				targetPos = new Vector3(targetPos.x, targetPos.y, MonoSinglton<BattleManager>.Instance.playerCtl.transform.position.z);
			}

            // The Lerp factor is lerpSpeed * deltaTime. For example, 5 * 0.02 = 0.1 closes 10% of
            // the remaining gap each frame.
            transform.position = new Vector3(transform.position.x, transform.position.y, Mathf.Lerp(transform.position.z, targetPos.z, lerpSpeed * Time.deltaTime));
        }
        else if(followType == FollowType.Fellow)
        {
            targetPos = FollowControler.rootBone.position;
            transform.position = new Vector3(transform.position.x, transform.position.y, Mathf.Lerp(transform.position.z, targetPos.z, lerpSpeed * Time.deltaTime));
        }
    }
}
