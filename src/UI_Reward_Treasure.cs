using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One item of the shop's free shelf: shows the entry of treasureFreeEquip at this object's sibling
/// index and gives it for free once. A taken entry becomes "Null" until the daily refresh rolls the
/// shelf again.
/// </summary>
public class UI_Reward_Treasure : MonoBehaviour
{
    public Image BgQuality;
    public Image Icon;
    public Text nameText;
    public Button getButton;
    [Header("已领取标记")]
    public GameObject getImage;

    void Start()
    {
        getButton.onClick.AddListener(onGet);
    }

    /// <summary>
    /// The quality frame is kept square at the shelf's item width.
    /// </summary>
    public void UpdateUI(float iconWidth)
    {
        BgQuality.rectTransform.sizeDelta = new Vector2(iconWidth, iconWidth);

        string saveString = GetSaveString();
        bool taken = saveString == "Null";
        getImage.SetActive(taken);
        getButton.interactable = !taken;
        Icon.gameObject.SetActive(!taken);
        if (taken)
        {
            nameText.text = "";
            return;
        }
        PlayerEquipment equipment = new PlayerEquipment(saveString);
        BgQuality.sprite = equipment.getQualitySprite();
        Icon.sprite = equipment.qualitySetup.icon;
        nameText.text = equipment.qualitySetup.equipmentName;
    }

    string GetSaveString()
    {
        var list = MonoSinglton<GameManager>.Instance.GetAdditionData().treasureFreeEquip;
        int index = transform.GetSiblingIndex();
        return index < list.Count ? list[index] : "Null";
    }

    void onGet()
    {
        string saveString = GetSaveString();
        if (saveString == "Null")
            return;
        // Marked taken before granting; GainEquipment saves both.
        MonoSinglton<GameManager>.Instance.GetAdditionData().treasureFreeEquip[transform.GetSiblingIndex()] = "Null";
        MonoSinglton<GameManager>.Instance.GainEquipment(new PlayerEquipment(saveString));
        UpdateUI(BgQuality.rectTransform.sizeDelta.x);
    }
}
