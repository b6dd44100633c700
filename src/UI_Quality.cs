/*
 * Shows the player's buy level with material progress toward the next level, lets the player buy a
 * level-up, and returns to the skills screen on back. OnView reads the level, the material owned
 * and the amount needed from saved data and config, and BuyLevelUp refreshes the view through the
 * UI manager and holds a short cooldown.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Quality : UIBase
{
    public Button backButton;
    public Button buttonBuyLevelUp;
    public Text LvText;
    public Text MatText;
    public Text MatText2;
    public Text BuyLevelText;
    public Image MatFill;
    private bool inLevelUpCD;
    public RectTransform lvUpEffect;

    private int needBuyMat;
    private void Start()
    {
        backButton.onClick.AddListener(Back);
        buttonBuyLevelUp.onClick.AddListener(BuyLevelUp);
    }

    private void BuyLevelUp()
    {
        if (inLevelUpCD)
        {
            return;
        }

        if (MonoSinglton<GameManager>.Instance.BuyLevelUp())
        {
            // The refresh runs before the cooldown below is set, so OnView clearing inLevelUpCD
            // cannot end it early.
            MonoSinglton<UIMgr>.Instance.OpenUI<UI_Quality>(nameof(UI_Quality));
            lvUpEffect.gameObject.SetActive(true);
            // Blocks purchases for 1.5 seconds so the effect can play, then gives the button back
            // the state the refreshed view set.
            inLevelUpCD = true;
            bool canBuy = buttonBuyLevelUp.interactable;
            buttonBuyLevelUp.interactable = false;
            MonoSinglton<TimerManager>.Instance.ApplyTimer(1.5f, () =>
            {
                buttonBuyLevelUp.interactable = canBuy;
                inLevelUpCD = false;
            }, true);
        }
    }

    private void Back()
    {
        MonoSinglton<UIMgr>.Instance.CloseUI(this.Identity,false);
        MonoSinglton<UIMgr>.Instance.OpenUI<UI_Skills>(nameof(UI_Skills));
    }

    public override void OnView()
    {
        base.OnView();
        lvUpEffect.gameObject.SetActive(false);
        var buyLevel = MonoSinglton<GameManager>.Instance.GetPlayerData().buyLevel;
        LvText.text = MonoSinglton<GameManager>.Instance.GetPlayerData().buyLevel.ToString();
        var buyData = MonoSinglton<GameConfigMgr>.Instance.FindBuyData(buyLevel);
        var curMat = MonoSinglton<GameManager>.Instance.GetPlayerData().buyMat;
        needBuyMat = buyData.NeedMat;
        MatText.text = $"{curMat}/{needBuyMat}";
        // E.g. 30 owned of 50 needed shows 30/50 on MatText, the shortage text on MatText2, a 0.6
        // fill and a disabled button.
        MatText2.text = curMat>=needBuyMat? $"{curMat}/{needBuyMat}":"材料不足";
        buttonBuyLevelUp.interactable = curMat >= needBuyMat;

        MatFill.fillAmount = (float)curMat / buyData.NeedMat;
        // At max level the texts and button are overridden after the normal values are set.
        if (buyLevel >= MonoSinglton<GameConfigMgr>.Instance.MaxBuyLevel)
        {
            MatText.text = "最高等级";
            MatText2.text = "最高等级";
            buttonBuyLevelUp.interactable = false;
        }

        inLevelUpCD = false;
    }

    public override void OnDisview()
    {
        base.OnDisview();
    }
}
