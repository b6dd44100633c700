/*
 * Each frame casts a ray leftward from the camera follower's target position and, on hitting a new
 * Background-tagged object, leapfrogs the other backgrounds around it on Z so one sits behind and
 * one in front. When the ray hits nothing and the mask is exactly the FrontBG layer, every
 * background instead snaps to the player's Z. SetSpriteSet swaps the sprite on every background at
 * once.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackGround : MonoBehaviour
{
    public CameraFellow CameraFellow;
    public Transform[] sceneBackground;
    /// <summary>
    /// Background the ray last hit. Layout only changes when the hit differs from it, so setting it
    /// to null forces the next hit to lay out again.
    /// </summary>
    Transform curBg;
    /// <summary>
    /// Z gap between neighbours: with the current background at z=0, one goes to -18.4 and one to
    /// 18.4.
    /// </summary>
    public float distance = 18.4f;
    [Header("图片设置")]
    public List<Sprite> SpriteSets = new List<Sprite>();


    public LayerMask layMask;
    private RaycastHit hit;
    void Start()
    {
        if (CameraFellow == null)
        {
            CameraFellow = Camera.main.GetComponent<CameraFellow>();
        }

    }

    // Update is called once per frame
    void Update()
    {
        // The ray is 1000 units long and only hits colliders on layMask.
        if (Physics.Raycast(CameraFellow.targetPos, Vector3.left, out hit, 1000, layMask.value))
        {
            if (hit.transform.tag == "Background" && curBg != hit.transform)
            {
                curBg = hit.transform;

                // These flags let only the first two non-current entries move, the first behind
                // and the second in front. Any further entries keep their position.
                bool set0 = false;
                bool set1 = false;
                // Entries are matched to curBg by name rather than by reference, so any entry with
                // the same name as the hit object is skipped.
                foreach (var bg in sceneBackground)
                {
                    //Set backGround
                    if(bg.name != curBg.name)
                    {
                        //Set back one
                        if(!set0)
                        {
                            set0 = true;
                            float SetZ = (curBg.transform.position + distance * Vector3.back).z;
                            bg.transform.position = new Vector3(bg.transform.position.x, bg.transform.position.y, SetZ);
                        }
                        //Set front one
                        else if(!set1)
                        {
                            set1 = true;
                            float SetZ = (curBg.transform.position + distance * Vector3.forward).z;
                            bg.transform.position = new Vector3(bg.transform.position.x, bg.transform.position.y, SetZ);
                        }
                    }
                }
            }
        }
        else
        {
            //前置背景
            if(layMask.value == LayerMask.GetMask("FrontBG"))
            {
                // Runs only when the mask equals the FrontBG mask alone. The backgrounds take the
                // player's Z from BattleManager, and curBg is cleared so the next hit repositions
                // them.
                foreach (var bg in sceneBackground)
                {
                    Vector3 bgPosition = bg.transform.position;
                    bgPosition.z = MonoSinglton<BattleManager>.Instance.playerCtl.transform.position.z;
                    bg.transform.position = bgPosition;
                }
                curBg = null;
            }
        }
          
    }


    public void SetSpriteSet(int SetIndex)
    {
        // An index at or past the end of SpriteSets leaves every sprite unchanged.
        if(SetIndex >= SpriteSets.Count)
        {
            return;
        }
        foreach (var bg in sceneBackground)
        {
            // Each background needs a SpriteRenderer.
            bg.GetComponent<SpriteRenderer>().sprite = SpriteSets[SetIndex];
        }
    }
}
