/*
 * One candidate in the equipment-making list. SetMakeEquip fills its quality background and icon,
 * records its index and host UI_MakeEquipment, and clears the selection mark. A press on selButton
 * reports the index back to the host through SelectMakeItem, and SetSelect shows or hides the
 * mark.
 */
using DG.Tweening;
using TEditor.DataDefine;
using UnityEngine;

public class MakeEquipTemp : MonoBehaviour
{
    public UnityEngine.UI.Image qualityBg;//品质背景
    public UnityEngine.UI.Image equipIcon;//装备图标
    public UnityEngine.UI.Image selectedIm;//是否被选择
    public UnityEngine.UI.Button selButton;//选择按钮
    public int index;
    public EquipmentData.QualitySetup qualitySetup;
    private UI_MakeEquipment HostUI;
    public  string equipmentIdentity;
    private void Awake()
    {
        selButton.onClick.AddListener(onSel);
    }
    public void SetMakeEquip(string equipmentIdentity, EquipmentData.QualitySetup qualitySetup,int index, UI_MakeEquipment hostUI)
    {
        this.equipmentIdentity = equipmentIdentity;
        this.qualitySetup = qualitySetup;
        this.HostUI = hostUI;
        this.index = index;
        // QualityIcon is indexed by the numeric value of qualityLevel, so every quality level
        // needs an entry there.
        qualityBg.sprite = MonoSinglton<GameConfigMgr>.Instance.gameConfig.QualityIcon[(int)qualitySetup.qualityLevel];
        equipIcon.sprite = qualitySetup.icon;
        selectedIm.gameObject.SetActive(false);
    }
    private void onSel()
    {
        // HostUI is only set by SetMakeEquip, so the slot must be set up before it is pressed.
        HostUI.SelectMakeItem(index);

    }
    public void SetSelect(bool sel)
    {
        selectedIm.gameObject.SetActive(sel);
    }

}
