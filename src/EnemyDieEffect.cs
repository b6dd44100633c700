/*
 * A coin that flies from a defeated enemy to the money icon on UI_Main. It rises for timeval
 * seconds, then curves toward the icon around a shifted midpoint, and on arrival destroys itself
 * and pulses the icon. The target is looked up through UIMgr in Awake, so UI_Main must be
 * registered before the coin spawns.
 */
using DG.Tweening;
using UnityEngine;

public class EnemyDieEffect : MonoBehaviour
{

    private float timer = 0;
    public float timeval;
    int markNum;
    Transform moneyIcon_trans;
    private void Awake()
    {
        //获取金钱增加特效的目的动画
        moneyIcon_trans = MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main").transform.Find("Money").transform.Find("money_icon");
    }
    // Use this for initialization
    void Start()
    {
        if (transform.rotation.eulerAngles.z < 0 || transform.rotation.eulerAngles.z > 180)
        {
            markNum = -1;
        }
        else
        {
            markNum = 1;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (timer >= timeval)
        {
            //设计了4个点，以两点的中间点为圆心画圆。

            Vector3 pos = (transform.position + moneyIcon_trans.transform.position) / 2;
            // A markNum of 1 moves the curve centre 2 units toward negative x; -1 moves it toward
            // positive x.
            pos -= new Vector3(2 * markNum, 0, 0);


            Vector3 v2 = transform.position - pos;
            Vector3 v3 = moneyIcon_trans.transform.position - pos;


            transform.position = Vector3.Slerp(v2, v3, 0.2f);
            transform.position += pos;

            if (Vector3.Distance(transform.position, moneyIcon_trans.transform.position) <= 1.0f)
            {
                // Destroy takes effect at the end of the frame and the tween runs on the icon's
                // transform, so the pulse still plays after this object is gone.
                GameObject.Destroy(this.gameObject);
                moneyIcon_trans.DOScale(1.2f, 0.2f).OnComplete(() => {
                    moneyIcon_trans.DOScale(1.0f, 0.1f);
                });
            }
        }
        else
        {
            timer += Time.deltaTime;
            transform.Translate(Vector3.up * Time.deltaTime * 4);
        }
    }
}
