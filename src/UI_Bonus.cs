/*
 * Bonus panel with two buttons: the gain button runs WatchAD, onWatchAD and Gain in turn, and both
 * that path and the pass button end by closing the panel through UIMgr.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Bonus : UIBase
{
    public Button gainButton;
    public Button passButton;
    void Start()
    {
        gainButton.onClick.AddListener(WatchAD);
        passButton.onClick.AddListener(Pass);
    }

    public override void OnView()
    {
        base.OnView();

    }

    public override void OnDisview()
    {
        base.OnDisview();
    }

    void WatchAD()
    {
        onWatchAD();
    }

    void onWatchAD()
    {
        Gain();
    }

    void Gain()
    {
        MonoSinglton<UIMgr>.Instance.CloseUI(this.Identity, false);
    }

    void Pass()
    {
        MonoSinglton<UIMgr>.Instance.CloseUI(this.Identity, false);
    }
}
