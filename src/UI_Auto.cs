/*
 * Panel holding a fill image, a time label and two buttons; Start wires the back button to close
 * it through UIMgr and the get button to onGet.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Auto : UIBase
{
    public Image fillImage;
    public Text timeText;
    public Button backButton;
    public Button getButton;

    void Start()
    {
        backButton.onClick.AddListener(onBack);
        getButton.onClick.AddListener(onGet);
    }

    public override void OnView()
    {
        base.OnView();
    }

    public override void OnDisview()
    {
        base.OnDisview();
    }

    void onGet()
    {
        
    }

    void onBack()
    {
        MonoSinglton<UIMgr>.Instance.CloseUI(this.Identity,false);
    }
}
