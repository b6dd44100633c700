/*
 * One selectable map entry in the challenge list. SetupMap stores the ChallengeData, refreshes the
 * lock and completion visuals through CheckMap, and binds a click handler. At press time that
 * handler re-checks both unlock rules before asking UI_ChallengeManager to choose the map. A map
 * counts as complete once its challengeResult entry reaches 6.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChalllengeMapItem : MonoBehaviour
{
    public Text MapName;
    public Image Icon;
    public GameObject LockObject;
    public Button MapButton;
    public GameObject Select;
    private ChallengeData _challenge;
    public void SetupMap(ChallengeData challengeData)
    {
        
        _challenge = challengeData;

        CheckMap();

        MapName.text = challengeData.mapName;
        Icon.sprite = challengeData.mapIcon;
        MapButton.onClick.RemoveAllListeners();
        MapButton.onClick.AddListener(() =>{
            bool levelLocked = MonoSinglton<GameManager>.Instance.GetPlayerData().maxPassedSceneLevel < _challenge.unlockLevel;
            // Map 0 needs no predecessor. Every later map needs the previous challengeResult entry
            // to be at least 6, so index mapIndex-1 is only read when mapIndex is above 0.
            bool previousCleared = _challenge.mapIndex == 0  ||
                    MonoSinglton<GameManager>.Instance.GetAdditionData().challengeResult[_challenge.mapIndex-1] >= 6;
            // When both rules fail, the level requirement is the one reported.
            if (levelLocked)
            {
                Utils.ShowSignPopups2(string.Format("通关第{0}关解锁", _challenge.unlockLevel));
                return;
            }

            if (!previousCleared)
            {
                Utils.ShowSignPopups2("请先通关前边关卡");
                return;
            }
            MonoSinglton<UIMgr>.Instance.FindUI<UI_ChallengeManager>("UI_ChallengeManager").ChooseMap(challengeData.mapIndex);
        });
        

    }

    /// <summary>
    /// Reads _challenge, so it must run after SetupMap has stored the data. The lock shown here
    /// reflects only the level requirement; the predecessor rule is enforced only on click.
    /// </summary>
    public void CheckMap()
    {
        transform.Find("Complete").gameObject.SetActive(MonoSinglton<GameManager>.Instance.GetAdditionData().challengeResult[_challenge.mapIndex] >= 6);
        
        //拿出通关数据
        bool locked = MonoSinglton<GameManager>.Instance.GetPlayerData().maxPassedSceneLevel < _challenge.unlockLevel;
        LockObject.SetActive(locked);
        MapName.transform.parent.gameObject.SetActive(!locked);
        // Locked maps keep their icon, drawn at 0.7 alpha.
        Icon.color = new Color(1,1,1, locked?0.7f:1);
    }

    public void setSelect(bool isSel)
    {
        Select.SetActive(isSel);
    }

}
