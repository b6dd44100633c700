using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Third tutorial, for a newly unlocked equipment slot: buy one skill, then drag it into the
/// first empty equipment slot. Tags and drag flags leave that slot as the only target.
/// </summary>
public class UI_Guide3 : UIBase
{
    public Image maskBg;
    public Image bottomMaskBg;
    public Button buyButton;
    public RectTransform Thumb;

    UI_Main ui_main;

    public RectTransform hintRect;
    public Text hintText;

    private int targetSlot;
    private int boughtSlot = -1;

    void Start()
    {
        buyButton.onClick.AddListener(() =>
        {
            BuySkill();
        });
    }

    public override void OnView()
    {
        base.OnView();
        MonoSinglton<GuideManager>.Instance.SetInGuide(true);
        MonoSinglton<GameManager>.Instance.SetCanSave(false);
        ui_main = MonoSinglton<UIMgr>.Instance.OpenUI<UI_Main>("UI_Main");

        // The target is the first empty equipment slot; with none left there is nothing to teach.
        targetSlot = -1;
        for (int i = 0; i < ui_main.ui_Equipement.SlotCount; i++)
        {
            if (ui_main.ui_Equipement.isSlotEmpty(i))
            {
                targetSlot = i;
                break;
            }
        }
        if (targetSlot == -1)
        {
            OnFinish();
            return;
        }

        // The overlay buy button covers the real one exactly under the mask.
        buyButton.image.rectTransform.sizeDelta = ui_main.BuySkillButton.image.rectTransform.sizeDelta;
        buyButton.transform.position = ui_main.BuySkillButton.transform.position;
        buyButton.transform.localScale = ui_main.BuySkillButton.transform.localScale;

        Thumb.DOKill();
        Thumb.transform.position = buyButton.transform.position;
        Thumb.anchoredPosition += new Vector2(0, -20);
        Thumb.DOAnchorPos(Thumb.anchoredPosition + new Vector2(0, 10), 1).SetLoops(-1, LoopType.Yoyo);
        Thumb.gameObject.SetActive(true);

        boughtSlot = -1;
        maskBg.enabled = true;
        bottomMaskBg.enabled = false;

        ShowHint("新的装备格子已经解锁，先获得一个武功吧");
    }

    public override void OnDisview()
    {
        base.OnDisview();
        MonoSinglton<GuideManager>.Instance.SetInGuide(false);
        MonoSinglton<GameManager>.Instance.SetCanSave(true);
        MonoSinglton<GameManager>.Instance.Save();
        // Restores the drop targets and drag flags that onBuyComplete changed.
        for (int i = 0; i < ui_main.ui_Shortage.SlotCount; i++)
        {
            ui_main.ui_Shortage.shortageSlots[i].tag = "ShortageSlot";
        }
        for (int i = 0; i < ui_main.ui_Equipement.SlotCount; i++)
        {
            ui_main.ui_Equipement.equipSlots[i].tag = "EqupeSlot";
        }
        foreach (var item in ui_main.ui_Shortage.shortageSkills)
        {
            item.Value.SetCanDrag(true);
            item.Value.tag = "SkillUI";
        }
    }

    void BuySkill()
    {
        // One purchase only; a full storage ignores the press.
        if (boughtSlot != -1 || ui_main.ui_Shortage.isFull)
        {
            return;
        }

        int index = ui_main.ui_Shortage.GetFirstEmptySlot();
        if (index != -1)
        {
            MonoSinglton<GameManager>.Instance.CostMoney(10);
            // A level-1 card of group A, whose name holds "A11", so equipping it calls onEquip.
            ui_main.ui_Shortage.AddToShortage(index, MonoSinglton<GameManager>.Instance.GetSkillGroup(SkillGroupData.GroupType.A), 1);
            ui_main.ui_Shortage.shortageSkills[index].PlayShowAnima(null);
            boughtSlot = index;
            onBuyComplete();
        }
    }

    void onBuyComplete()
    {
        maskBg.enabled = false;
        bottomMaskBg.enabled = true;

        Thumb.DOKill();
        Thumb.transform.position = ui_main.ui_Shortage.shortageSlots[boughtSlot].position;
        Thumb.DOMove(ui_main.ui_Equipement.equipSlots[targetSlot].position, 1.2f).SetLoops(-1, LoopType.Restart);
        Thumb.gameObject.SetActive(true);

        // Only the bought card moves, and only the target slot takes it. The card's own slot keeps
        // its tag, because the equip drop checks where the card comes from.
        for (int i = 0; i < ui_main.ui_Shortage.SlotCount; i++)
        {
            if (i != boughtSlot)
                ui_main.ui_Shortage.shortageSlots[i].tag = "Untagged";
        }
        for (int i = 0; i < ui_main.ui_Equipement.SlotCount; i++)
        {
            if (i != targetSlot)
                ui_main.ui_Equipement.equipSlots[i].tag = "Untagged";
        }
        foreach (var item in ui_main.ui_Shortage.shortageSkills)
        {
            item.Value.SetCanDrag(item.Key == boughtSlot);
            item.Value.tag = "Untagged";
        }

        ShowHint("拖动武功到新的装备格子里");
    }

    public void onEquip()
    {
        OnFinish();
    }

    void OnFinish()
    {
        MonoSinglton<UIMgr>.Instance.CloseUI(Identity, true);
        // Advances the guide state before battle starts, so this tutorial is not shown again.
        MonoSinglton<GuideManager>.Instance.NextGuide(GuideManager.GuideState.Guide3);
        MonoSinglton<GameManager>.Instance.BeginSceneLevelBattle();
    }

    void ShowHint(string text)
    {
        hintRect.gameObject.SetActive(true);
        hintText.text = text;
    }
}
