/*
 * Drives a treasure screen. On show it pauses battle, displays the coin count, wires the back
 * button to close the screen and starts a once-a-second tick for every TreasureInfo child. The
 * free-equipment section stays hidden, with shorter scroll content, until a level threshold and a
 * guide are done. Otherwise it is sized once per instance and its reward items are refreshed. On
 * hide it saves, resumes battle, stops the tick and clears back-button listeners, so each OnView
 * must pair with an OnDisview.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UI_Treasure : UIBase
{
    public Button Back;
    public Text CoinNum;
    TreasureInfo[] _infos;

    public RectTransform Content;
    public GameObject FreeTitle;
    public GameObject FreeGroup;
    private bool hasChanged = false;


    public static UI_Treasure Instance { get; private set; }
    public override void OnView()
    {
        Instance = this;
        MonoSinglton<GameManager>.Instance.PauseBattle();
        base.OnView();
        CoinNum.text = string.Format("{0}", (int)MonoSinglton<GameManager>.Instance.GetPlayerData().GetCoin());
        // This listener is added on every show, and OnDisview removes all of them; without that,
        // repeated shows would stack close calls.
        Back.onClick.AddListener(() =>
        {
            MonoSinglton<UIMgr>.Instance.CloseUI(Identity, false);

        });
        _infos = this.GetComponentsInChildren<TreasureInfo>();
        // The coroutine is started by name, so the string-based StopCoroutine in OnDisview can
        // stop it.
        StartCoroutine("TimeChange");

        OnFreeChanged();
        Debug.Log($"{Screen.safeArea} : {Screen.height}");
    }

    public void OnFreeChanged()
    {
        if (MonoSinglton<GameManager>.Instance.GetPlayerData().maxPassedSceneLevel < MonoSinglton<GameConfigMgr>.Instance.gameConfig.freeEquipUnlockLevel
            || !MonoSinglton<GuideManager>.Instance.isFinishConditionGuide(GuideManager.ConditionGuideState.OpenEquipmentGuide))
        {
            Content.sizeDelta = new Vector2(0, 1050);
            FreeGroup.SetActive(false);
            FreeTitle.SetActive(false);
        }
        else
        {
            // 160 / 2 is integer 80, so the width is (canvasWidth - 110) / 4. For example, a
            // canvas width of 1080 gives 242.5 per icon.
            float iconWidth = (MonoSinglton<UIMgr>.Instance.canvasWidth - 160 / 2 - 30) / 4f;
            if (!hasChanged)
            {
                hasChanged = true;
                Content.sizeDelta = new Vector2(0, 1450);
                // This is the height-to-width ratio for each free icon, so a width of 242.5 gives
                // a height of about 321.8.
                float radio = 1.3269231f;
                FreeGroup.SetActive(true);
                FreeTitle.SetActive(true);
                for (var i = 0; i < FreeGroup.transform.childCount; i++)
                {
                    FreeGroup.transform.GetChild(i).GetComponent<RectTransform>().sizeDelta = new Vector2(iconWidth, iconWidth * radio);
                }
            }

            // With fewer than four free equipment entries stored, the list is refilled before the
            // items are drawn.
            if (MonoSinglton<GameManager>.Instance.GetAdditionData().treasureFreeEquip.Count < 4)
            {
                MonoSinglton<GameManager>.Instance.RefreshFreeEquip();
            }

            foreach (UI_Reward_Treasure item in FreeGroup.GetComponentsInChildren<UI_Reward_Treasure>())
            {
                item.UpdateUI(iconWidth);
            }
        }
    }

    IEnumerator TimeChange()
    {

        while (true)
        {

            foreach (var info in _infos)
            {
                info.OnSecond();
            }
            yield return new WaitForSeconds(1);
        }

    }

    public override void OnDisview()
    {
        MonoSinglton<GameManager>.Instance.Save();
        MonoSinglton<GameManager>.Instance.ResumeBattle();
        StopCoroutine("TimeChange");
        base.OnDisview();
        Back.onClick.RemoveAllListeners();
    }


    public void RefreshTop()
    {
        CoinNum.text = string.Format("{0}", (int)MonoSinglton<GameManager>.Instance.GetPlayerData().GetCoin());
    }
}
