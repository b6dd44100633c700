/*
 * Back closes this screen, opens the challenge manager UI and then runs the callback stored by
 * SetCB, if there is one.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ChallengeLose : UIBase {
    public System.Action CloseCB;
   
    public override void OnView() {
        base.OnView();
    }

    public void SetCB(System.Action CB) {
        CloseCB = CB;
    }

    public void Back() {
        MonoSinglton<UIMgr>.Instance.CloseUI(Identity);
        MonoSinglton<UIMgr>.Instance.OpenUI<UI_ChallengeManager>("UI_ChallengeManager");
        CloseCB?.Invoke();
    }

    public override void OnDisview() {
        base.OnDisview();
    }
}
