/*
 * Shows one buff's icon, looked up by buff type in the game config.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Buff : MonoBehaviour {
    public Image Icon;
    public Text CountText;

    public void SetupBuff(CBuffType buffType) {
        Icon.sprite = MonoSinglton<GameConfigMgr>.Instance.gameConfig.GetBuffIcon(buffType).buffIcon;
    }
}
