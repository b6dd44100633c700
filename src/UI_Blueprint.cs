/*
 * One blueprint cell. SetBlueprint stores the equipment type and quality, then sets the background
 * from the quality icon table indexed by the quality's enum value, the icon from the blueprint
 * config, and the count from BlueprintManager. Clicking opens UI_MakeEquipment with the stored
 * pair.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Blueprint : MonoBehaviour
{
    public Image bgImage;
    public Image iconImage;
    public Text countText;
    public Button button;

    public EquipmentData.EquipmentTpye equipmentTpye;
    public QualityLevel qualityLevel;

    public void Awake()
    {
        button = GetComponent<Button>();
        GetComponent<Button>().onClick.AddListener(onClick);
    }

    public void SetBlueprint(EquipmentData.EquipmentTpye eqType, QualityLevel quType)
    {
        equipmentTpye = eqType;
        qualityLevel = quType;
        var data = MonoSinglton<GameConfigMgr>.Instance.blueprintData.FindBlueprintQuality(equipmentTpye, qualityLevel);

        bgImage.sprite = MonoSinglton<GameConfigMgr>.Instance.gameConfig.QualityIcon[(int)quType];
        iconImage.sprite = data.Icon;
        countText.text = Singlton<BlueprintManager>.Instance.GetBlueprintCount(eqType, quType).ToString();
        
    }

    public void onClick()
    {
        MonoSinglton<UIMgr>.Instance.OpenUI<UI_MakeEquipment>(StringHelper.UI_MakeEquipment).SetBlueprint(equipmentTpye,qualityLevel);
    }
}
