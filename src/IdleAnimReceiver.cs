/*
 * Forwards ResetIdleAnim calls to the UI_Pack panel found through UIMgr.
 */
using UnityEngine;

public class IdleAnimReceiver : MonoBehaviour
{
    public void ResetIdleAnim()
    {
        MonoSinglton<UIMgr>.Instance.FindUI<UI_Pack>("UI_Pack").ResetIdleAnim();
    }

}
