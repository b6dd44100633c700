/*
 * Keeps one icon per buff type under a layout group, creating each from the template on first use
 * and after that only showing or hiding it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_BuffArea : MonoBehaviour {
    private Dictionary<CBuffType, UI_Buff> addedBuff = new Dictionary<CBuffType, UI_Buff>();
    public UI_Buff BuffTemplate;


    public LayoutGroup group;

    public void AddBuffIcon(CBuffType buffType) {
        // Buff types with no icon entry in the config get no icon at all.
        if (MonoSinglton<GameConfigMgr>.Instance.gameConfig.GetBuffIcon(buffType) == null) {
            return;
        }
        
        if (!addedBuff.ContainsKey(buffType)) {
            UI_Buff buff = Instantiate(BuffTemplate, group.transform);
            buff.SetupBuff(buffType);
            addedBuff.Add(buffType, buff);
        }
        addedBuff[buffType].gameObject.SetActive(true);

    }


    public void RemoveBuffIcon(CBuffType buffType) {
        if (addedBuff.ContainsKey(buffType)) {
            addedBuff[buffType].gameObject.SetActive(false);
        }
    }

    // 清空所有buff图标
    public void ClearAllBuffIcon() {
        // Icons are hidden, not destroyed, so a later add reuses them.
        foreach (var b in addedBuff) {
            b.Value.gameObject.SetActive(false);
        }
    }
}
