/*
 * Builds a preview character from the default model, has the preview camera follow it, and replays
 * a chosen skill on it. ShowSkill starts the skill's state, and FixedUpdate restarts it whenever
 * the character returns to IdleState.
 */
using UnityEngine;
public class SkillPreview : MonoBehaviour
{
    public Transform rootBone; //表示角色
    public CameraFellow previewCamera;
    public Transform previewChar;
    public float CameraSpeed = 2f;
    private CControler shower;
    private SkillData curSkilldata;
    // Start is called before the first frame update

    void Start()
    {
        shower = previewChar.gameObject.AddComponent<CControler>(); //添加角色控制器

        //产生角色
        shower.Status.SetBaseHealth(10);
        shower.LoadModel(MonoSinglton<GameConfigMgr>.Instance.gameConfig.PlayerDefaultModel);

        rootBone = shower.rootBone;
        shower.Status.SetBaseHealth(1);
        shower.Status.InitEnemyStatus();
        shower.SetCType(CControler.CType.Shower);
        previewCamera.FollowControler = shower;
        // Starts hidden; deactivating the GameObject also stops FixedUpdate until it is shown.
        SetActive(false);
    }

    public void SetActive(bool active)
    {
        
        gameObject.SetActive(active);
    }

    public void SetCharOffset(Vector3 offset)
    {
        //角色和相机的偏差 - 暂时没用
    }

    public void ShowSkill(SkillData data)
    {
        // Kept so FixedUpdate can restart the same state.
        curSkilldata = data;
        shower.SwitchState(data.stateName);
    }

    void FixedUpdate()
    {
        //角色单次循环问题
        if (shower.CurState == "IdleState")
        {
            // Restarting here makes the preview loop the skill.
            shower.SwitchState(curSkilldata.stateName );
        }
    }
}
