/*
 * A yes/no dialog that pauses the battle while open. Each button passes its answer to confrimCb,
 * false for cancel and true for confirm, then closes the panel. OnDisview resumes the battle and
 * removes both handlers so reopening does not stack them.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_TrashConfrim : UIBase
{
    public System.Action<bool> confrimCb;
    public Button CancelBtn;
    public Button ConfrimBtn;

    public override void OnView()
    {
        base.OnView();
        MonoSinglton<GameManager>.Instance.PauseBattle();
        CancelBtn.onClick.AddListener(() => {
            confrimCb?.Invoke(false);
            MonoSinglton<UIMgr>.Instance.CloseUI(Identity, false);
        });

        ConfrimBtn.onClick.AddListener(() => {
            confrimCb?.Invoke(true);
            MonoSinglton<UIMgr>.Instance.CloseUI(Identity, false);
        });
    }

    public override void OnDisview()
    {
        MonoSinglton<GameManager>.Instance.ResumeBattle();
        CancelBtn.onClick.RemoveAllListeners();
        ConfrimBtn.onClick.RemoveAllListeners();
        base.OnDisview();
    }
}
