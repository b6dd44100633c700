/*
 * Result popup for a finished idle reward. SetSwapResult hides both reward rows, then shows the
 * iron row and the blueprint row only for counts above zero. It doubles the shown numbers when
 * isDouble is set. The back button closes the panel by its Identity.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_SwapResult : UIBase
{
    public RectTransform IronRect;
    public RectTransform PrintRect;
    public Text IronNum;

    public Image blueBg;
    public Image blueIcon;
    public Text PrintNum;
    public Button backButton;

    private void Start()
    {
        backButton.onClick.AddListener(() =>
        {
            MonoSinglton<UIMgr>.Instance.CloseUI(Identity);
        });
    }

    public void SetSwapResult(ChallengeSwapManager.SwapResult swapResult,bool isDouble)
    {
        IronRect.gameObject.SetActive(false);
        PrintRect.gameObject.SetActive(false);
        if(swapResult.IronCount > 0)
        {
            IronRect.gameObject.SetActive(true);
            // For example, an IronCount of 15 with isDouble shows 30; the caller makes the grant
            // itself.
            IronNum.text = isDouble?(swapResult.IronCount*2).ToString() : swapResult.IronCount.ToString();
        }

        if(swapResult.printCount > 0)
        {
            PrintRect.gameObject.SetActive(true);
            // The blueprint icon comes from the quality entry for this equipment type and level.
            // The background uses the shared QualityIcon table, indexed by the numeric quality
            // level.
            BlueprintQuality blue = MonoSinglton<GameConfigMgr>.Instance.blueprintData.FindBlueprintQuality(swapResult.equipmentTpye, swapResult.qualityLevel);
            blueBg.sprite = MonoSinglton<GameConfigMgr>.Instance.gameConfig.QualityIcon[(int)swapResult.qualityLevel];
            blueIcon.sprite = blue.Icon;
            PrintNum.text = isDouble ? (swapResult.printCount * 2).ToString() : swapResult.printCount.ToString();
        }
    }
}
