using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Challenge-won screen. The get button grants the stage's blueprints and iron, goes back to the
/// challenge manager, runs the callback (which closes the stage screen) and counts the stage as won.
/// </summary>
public class UI_ChallengeWin : UIBase
{
    public RectTransform IronRect;
    public RectTransform PrintRect;
    public Text IronNum;

    public Image blueBg;
    public Image blueIcon;
    public Text PrintNum;
    public Button getButton;

    private string blueprint;
    private int ironCount;
    private System.Action onClose;
    private bool hasGot;

    private void Start()
    {
        getButton.onClick.AddListener(onGet);
    }

    /// <summary>
    /// blueprint is "Type,Quality,count" as BlueprintManager saves it; empty or "Null" gives none.
    /// A zero count leaves its row hidden.
    /// </summary>
    public void ShowResult(string blueprint, int ironCount, System.Action onClose)
    {
        this.blueprint = blueprint;
        this.ironCount = ironCount;
        this.onClose = onClose;
        hasGot = false;
        getButton.interactable = true;

        IronRect.gameObject.SetActive(ironCount > 0);
        IronNum.text = ironCount.ToString();

        PrintRect.gameObject.SetActive(false);
        if (HasBlueprint())
        {
            string[] info = blueprint.Split(',');
            EquipmentData.EquipmentTpye eqType = (EquipmentData.EquipmentTpye)System.Enum.Parse(typeof(EquipmentData.EquipmentTpye), info[0]);
            QualityLevel quality = (QualityLevel)System.Enum.Parse(typeof(QualityLevel), info[1]);
            BlueprintQuality blue = MonoSinglton<GameConfigMgr>.Instance.blueprintData.FindBlueprintQuality(eqType, quality);
            PrintRect.gameObject.SetActive(true);
            blueBg.sprite = MonoSinglton<GameConfigMgr>.Instance.gameConfig.QualityIcon[(int)quality];
            blueIcon.sprite = blue.Icon;
            PrintNum.text = info[2];
        }
    }

    bool HasBlueprint()
    {
        return !string.IsNullOrEmpty(blueprint) && blueprint != "Null" && int.Parse(blueprint.Split(',')[2]) > 0;
    }

    void onGet()
    {
        if (hasGot)
            return;
        hasGot = true;
        getButton.interactable = false;

        if (HasBlueprint())
        {
            string[] info = blueprint.Split(',');
            EquipmentData.EquipmentTpye eqType = (EquipmentData.EquipmentTpye)System.Enum.Parse(typeof(EquipmentData.EquipmentTpye), info[0]);
            QualityLevel quality = (QualityLevel)System.Enum.Parse(typeof(QualityLevel), info[1]);
            Singlton<BlueprintManager>.Instance.GainBlueprint(eqType, quality, int.Parse(info[2]));
        }
        if (ironCount > 0)
        {
            MonoSinglton<GameManager>.Instance.GainEquipMat(ironCount, "challenge");
        }

        MonoSinglton<UIMgr>.Instance.CloseUI(Identity);
        var manager = MonoSinglton<UIMgr>.Instance.OpenUI<UI_ChallengeManager>("UI_ChallengeManager");
        onClose?.Invoke();
        // Stage progress rises only through the manager's ChallengeWin.
        manager.ChallengeWin();
    }
}
