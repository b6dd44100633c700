/*
 * A reward marker that flies to the icon in the AcuPower area of the acupoint UI. It first drifts
 * upward for timeval seconds, then each frame swings along a curve toward the icon. On arrival it
 * destroys itself and gives the icon a short scale pulse. Awake finds the target by scene path, so
 * that UI instance must already exist when the effect spawns. Start picks the side the curve
 * bulges to from the object's z rotation.
 */
using DG.Tweening;
using UnityEngine;

public class AcupointEffect : MonoBehaviour
{
 
  private float timer = 0;
  public  float timeval;
    int markNum;
    Transform moneyText_trans;
    Transform moneyIcon_trans;
    void Awake()
    {
        //获取金钱增加特效的目的动画
        moneyIcon_trans = GameObject.Find("UI_Acupoints(Clone)").transform.Find("Overlay").Find("AcuPower").Find("icon");
  
        moneyText_trans = GameObject.Find("UI_Acupoints(Clone)").transform.Find("Overlay").Find("AcuPower").Find("acupower_text");
    }
    // Use this for initialization
    void Start()
    {
        if (transform.rotation.eulerAngles.z < 0 || transform.rotation.eulerAngles.z > 180)
        {
            // Unity reports eulerAngles.z in the 0 to 360 range, so any tilt past 180 selects the
            // mirrored side.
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
            // The curve's centre is the midpoint shifted 2 units on x. For example, start (0,0,0),
            // icon (10,4,0) and markNum 1 give a centre of (3,2,0).
            pos -= new Vector3(2 * markNum,0,0);

     
            Vector3 v2 = transform.position - pos;
            Vector3 v3 =  moneyIcon_trans.transform.position - pos;


            // Slerp turns the start offset 20% of the way toward the icon offset around that
            // centre, and adding pos back turns the result into a world position.
            transform.position = Vector3.Slerp(v2, v3, 0.2f);
            transform.position += pos;

            if(Vector3.Distance(transform.position, moneyIcon_trans.transform.position) <= 1.0f)
            {
                GameObject.Destroy(this.gameObject);
                moneyIcon_trans.DOScale(1.2f,0.2f).OnComplete(()=> 
                {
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
