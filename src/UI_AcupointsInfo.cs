/*
 * Shows the points of one meridian: it fills each point image's label from config and picks each
 * image's sprite by its position relative to the current point. InitPointsInfo has to run first,
 * since it stores the host that SetPointState reads.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_AcupointsInfo : MonoBehaviour
{
    #region 属性
    UI_Acupoints hostUI;
    public Image[] pointsImage;

    #endregion

    #region 主要方法

    public void InitPointsInfo(AcupointsData acupointsData, UI_Acupoints host)
    {
        hostUI = host;
        for (int i = 0; i < pointsImage.Length; i++)
        {
            pointsImage[i].GetComponentInChildren<Text>().text = acupointsData.acupoints[i].acupName;
            pointsImage[i].GetComponentInChildren<Text>().fontSize = 24;
        }
    }

	/// <summary>
	/// Points before curIndex get the unlocked sprite and the one at curIndex the current sprite,
	/// e.g. curIndex 2 gives unlocked, unlocked, current, locked.
	/// </summary>
	public void SetPointState(int curIndex)
    {
        for (int i = 0; i < pointsImage.Length; i++)
        {
            if (i < curIndex)
            {
                pointsImage[i].sprite = hostUI.pointUnlockedSprite;
            }
            else if(i == curIndex)
            {
                pointsImage[i].sprite = hostUI.curPointSprite;
            }
            else
            {
                pointsImage[i].sprite = hostUI.pointLockedSprite;
            }
        }
    }

    #endregion
}
