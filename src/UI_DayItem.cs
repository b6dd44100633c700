/*
 * Draws one sign-in day cell. SetDayItem picks the coin, skill or equipment set by signInType,
 * shows only that set, and fills its icon and "x" count. SetGet and SetUnget toggle the claimed
 * mark. The host UI_SignIn supplies the equipment background sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_DayItem : MonoBehaviour
{
    public RectTransform CoinSet;
    public RectTransform SkillSet;
    public RectTransform EquipmentSet;

    public Image getImage;

    UI_SignIn ui_SignIn;
    
    
    public void SetDayItem(UI_SignIn host,SignInData signInData)
    {

        // The host is kept so the equipment branch can read its EquipBgSprites.
        ui_SignIn = host;
        if (signInData.signInType == SignInData.SignInType.Coin)
        {
            // Children are found by name, so they must keep the names "moneyText", "SkillTypeName"
            // and "ItemIcon" in the prefab.
            CoinSet.Find("moneyText").GetComponent<Text>().text = "x" + signInData.rewardCount;
            CoinSet.gameObject.SetActive(true);
            SkillSet.gameObject.SetActive(false);
            EquipmentSet.gameObject.SetActive(false);
        }
        
        else if (signInData.signInType == SignInData.SignInType.SkillMat)
        {
            CoinSet.gameObject.SetActive(false);
            SkillSet.gameObject.SetActive(true);
            EquipmentSet.gameObject.SetActive(false);

            var skillGroup = MonoSinglton<GameManager>.Instance.GetSkillGroup(signInData.groupType);
            
            // groupIndex counts from 1, so groupIndex 1 reads icon and skill 0.
            Sprite iconSprite = skillGroup.GetIcon(signInData.groupIndex - 1);
            
            string skillName = skillGroup.GetSingleSkillData(signInData.groupIndex - 1).skillData.skillTypeName;

            SkillSet.GetComponent<Image>().sprite = iconSprite;
            SkillSet.Find("SkillTypeName").GetComponent<Text>().text = skillName;
            SkillSet.Find("moneyText").GetComponent<Text>().text = "x" + signInData.rewardCount;
        }
        else if(signInData.signInType == SignInData.SignInType.Equipment)
        {
            var qualitySetup = MonoSinglton<GameConfigMgr>.Instance.FindEquipmentData(signInData.equipmentIdentity).
                FindQualityByLevel(signInData.qualityLevel);
            
            CoinSet.gameObject.SetActive(false); 
            SkillSet.gameObject.SetActive(false);
            EquipmentSet.gameObject.SetActive(true);
            
            // The background sprite is indexed by the quality level cast to int.
            EquipmentSet.GetComponent<Image>().sprite = ui_SignIn.EquipBgSprites[(int)qualitySetup.qualityLevel];
            EquipmentSet.Find("ItemIcon").GetComponent<Image>().sprite = qualitySetup.icon;
            EquipmentSet.Find("moneyText").GetComponent<Text>().text = "x" + signInData.rewardCount;

        }
        
        
    }


    public void SetUnget()
    {
        getImage.gameObject.SetActive(false);
    }

    public void SetGet()
    {
        getImage.gameObject.SetActive(true);
    }
}
