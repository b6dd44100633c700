/*
 * A clickable equipment slot. SetupEquip draws the quality background, icon, lock marker and level
 * label from a PlayerEquipment and keeps that equipment. A press on the background opens
 * UI_EquipDetail with the stored equipment and suit flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipItem : MonoBehaviour
{

    public Button BgQuality;
    public Image Icon;

    [HideInInspector]
    public bool isSuit;

    public GameObject Lock;

    private PlayerEquipment _equipment;
    public PlayerEquipment equipment
    {
        get
        {
            return _equipment;
        }
    }
    public Text levelText;
    private void OnEnable()
    {
        // Removed before it is added again, so after re-enables one press still opens the detail
        // panel once.
        BgQuality.onClick.RemoveListener(showDetail);
        BgQuality.onClick.AddListener(showDetail);
    }
    public void SetupEquip(PlayerEquipment equipment,bool isSuit = false,bool resetPos = true)
    {
        Lock.SetActive(equipment.isLock);
        BgQuality.gameObject.GetComponent<Image>().sprite = equipment.getQualitySprite();
        this._equipment = equipment;
        this.isSuit = isSuit;

        // With resetPos the slot is snapped to its anchor at unit scale; passing false keeps its
        // current placement.
        if (resetPos)
        {
            GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            transform.localScale = Vector3.one;

        }
        gameObject.SetActive(true);
        Icon.sprite = equipment.qualitySetup.icon;

        // The label shows equipmentLevel minus one and is empty at level 1, so level 3 reads "2
        // 级".
        levelText.text = (equipment.equipmentLevel == 1)?"": string.Format("{0} 级", equipment.equipmentLevel-1);
    }
    public void showDetail()
    {
        // Passes the equipment and suit flag from the most recent SetupEquip.
        MonoSinglton<UIMgr>.Instance.OpenUI<UI_EquipDetail>("UI_EquipDetail").SetupEquip(_equipment, isSuit);
    }
}
