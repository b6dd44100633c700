/*
 * Runs the second scripted tutorial. It uses the same buy-then-merge flow as UI_Guide1, but the
 * last step points at the equipment area. A copy of the buy button fills storage slots 0-3 with
 * four purchases. Tags and drag flags on storage slots, storage skills and equip skill 0 are then
 * switched so only the next intended drag is possible. onMerge steps the looping thumb through two
 * level-2 merges and a level-3 merge, then points at equip slot 0, and onEquip ends the guide.
 * OnDisview restores the tags, lets equip skill 0 drag again and saves.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UI_Guide2 : UIBase
{
    public Image maskBg;
    public Image bottomMaskBg;
    public Button buyButton;
    /// <summary>
    /// Counts purchases since OnView; reaching 4 switches the guide to the merge step.
    /// </summary>
    public int CurBuyCount;
    public RectTransform Thumb;

    UI_Main ui_main;

    public RectTransform hintRect;
    public Text hintText;

    void Start()
    {
        // Start adds the listener only once, so reopening the guide does not stack handlers.
        buyButton.onClick.AddListener(() =>
        {
            BuySkill();
        });
    }

    public override void OnView()
    {
        base.OnView();
        MonoSinglton<GuideManager>.Instance.SetInGuide(true);
        ui_main = MonoSinglton<UIMgr>.Instance.OpenUI<UI_Main>("UI_Main");
        // Size, position and scale are copied from UI_Main's buy button so the copy lies exactly
        // over it.
        buyButton.image.rectTransform.sizeDelta = ui_main.BuySkillButton.image.rectTransform.sizeDelta;
        buyButton.transform.position = ui_main.BuySkillButton.transform.position;
        buyButton.transform.localScale = ui_main.BuySkillButton.transform.localScale;

        Thumb.DOKill();
        Thumb.transform.position = buyButton.transform.position;
        // The thumb starts 20 units below the button and bobs 10 units up and back each second.
        Thumb.anchoredPosition += new Vector2(0, -20);
        Thumb.DOAnchorPos(Thumb.anchoredPosition + new Vector2(0, 10), 1).SetLoops(-1, LoopType.Yoyo);
        Thumb.gameObject.SetActive(true);

        CurBuyCount = 0;

        MonoSinglton<GameManager>.Instance.SetCanSave(false);

        maskBg.enabled = true;
        // While buying, only maskBg is shown; onBuyComplete swaps it for bottomMaskBg.
        bottomMaskBg.enabled = false;

        ShowHint("打败敌人即可获得功力，点击获得更多武功吧");
    }

    public override void OnDisview()
    {
        base.OnDisview();
        MonoSinglton<GuideManager>.Instance.SetInGuide(false);
        MonoSinglton<GameManager>.Instance.SetCanSave(true);
        MonoSinglton<GameManager>.Instance.Save();
        // Every storage slot goes back to "ShortageSlot" and equip slot 0 to "EqupeSlot". This
        // relies on ui_main having been set by OnView.
        for (int i = 0; i < ui_main.ui_Shortage.SlotCount; i++)
        {
            ui_main.ui_Shortage.shortageSlots[i].tag = "ShortageSlot";
        }            
        ui_main.ui_Equipement.equipSlots[0].tag = "EqupeSlot";
        // Equip skill 0 was locked in onBuyComplete; this makes it draggable again after the
        // guide.
        ui_main.ui_Equipement.equipSkills[0].SetCanDrag(true);
    }

    void BuySkill()
    {
        // When storage is full the click is ignored, including the completion check.
        if (ui_main.ui_Shortage.isFull)
        {
            return;
        }
        
        int index = ui_main.ui_Shortage.GetFirstEmptySlot();
        // Only slots 0-3 are filled. For example, with slot 0 taken, index is 1: 10 money is
        // spent, a skill is added with last argument 1, and the count becomes 2. A first empty
        // slot at 4 or higher buys nothing.
        if (index != -1 && index < 4)
        {
            MonoSinglton<GameManager>.Instance.CostMoney(10);
            ui_main.ui_Shortage.AddToShortage(index, MonoSinglton<GameManager>.Instance.GetSkillGroup(SkillGroupData.GroupType.A), 1); //小于4的是Level1的
            ui_main.ui_Shortage.shortageSkills[index].PlayShowAnima();
            CurBuyCount++;
        }
        // The check runs on every click once the count is 4 or more, not only on the fourth
        // purchase.
        if (CurBuyCount >= 4)
        {
            onBuyComplete();
        }
    }

    void onBuyComplete()
    {
        maskBg.enabled = false;
        bottomMaskBg.enabled = true;

        Thumb.DOKill();
        Thumb.transform.position = ui_main.ui_Shortage.shortageSlots[0].position;
        // The thumb slides from slot 0 to slot 1 and restarts, showing the first merge.
        Thumb.DOMove(ui_main.ui_Shortage.shortageSlots[1].position, 1).SetLoops(-1, LoopType.Restart);
        Thumb.gameObject.SetActive(true);
        // Slots from index 4 upward lose their tags, as in the first guide.
        for (int i = 4; i < ui_main.ui_Shortage.SlotCount; i++)
        {
            ui_main.ui_Shortage.shortageSlots[i].tag = "Untagged";
        }
        // Unlike UI_Guide1, equip skill 0 is also untagged here, and below it is made undraggable.
        ui_main.ui_Equipement.equipSkills[0].tag = "Untagged";
        ui_main.ui_Equipement.equipSlots[0].tag = "Untagged";
        // Only skill 0 among storage skills 0-3 stays draggable at this point.
        ui_main.ui_Shortage.shortageSkills[0].SetCanDrag(true);
        ui_main.ui_Shortage.shortageSkills[1].SetCanDrag(false);
        ui_main.ui_Shortage.shortageSkills[2].SetCanDrag(false);
        ui_main.ui_Shortage.shortageSkills[3].SetCanDrag(false);
        ui_main.ui_Shortage.shortageSkills[2].tag = "Untagged";
        ui_main.ui_Shortage.shortageSkills[3].tag = "Untagged";
        ui_main.ui_Equipement.equipSkills[0].SetCanDrag(false);


        ShowHint("上次做的很好，再合成一个3级武功吧");
    }
    /// <summary>
    /// Receives the merged level and the destination slot; only (1,2), (3,2) and (3,3) act, and any
    /// other pair is ignored. In the first two steps the hint set in onBuyComplete stays unchanged.
    /// The sequence is skill 0 onto slot 1, skill 2 onto slot 3, then skill 1 onto slot 3.
    /// </summary>
    public void onMerge(int level, int slot)
    {
        if (slot == 1)
        {
            if (level == 2)
            {
                Thumb.DOKill();
                Thumb.transform.position = ui_main.ui_Shortage.shortageSlots[2].position;
                Thumb.DOMove(ui_main.ui_Shortage.shortageSlots[3].position, 1).SetLoops(-1, LoopType.Restart);
                Thumb.gameObject.SetActive(true);
                // Slot 0 is untagged and skill 1 is untagged and locked. Skills 2 and 3 are tagged
                // SkillUI and only skill 2 can be dragged, for the second level-2 merge.
                ui_main.ui_Shortage.shortageSlots[0].tag = "Untagged";
                ui_main.ui_Shortage.shortageSkills[2].tag = "SkillUI";
                ui_main.ui_Shortage.shortageSkills[3].tag = "SkillUI";
                ui_main.ui_Shortage.shortageSkills[1].tag = "Untagged";
                ui_main.ui_Shortage.shortageSkills[1].SetCanDrag(false);
                ui_main.ui_Shortage.shortageSkills[2].SetCanDrag(true);
                ui_main.ui_Shortage.shortageSkills[3].SetCanDrag(false);
            }
        }
        else if (slot == 3)
        {
            if (level == 2)
            {
                Thumb.DOKill();
                Thumb.transform.position = ui_main.ui_Shortage.shortageSlots[1].position;
                Thumb.DOMove(ui_main.ui_Shortage.shortageSlots[3].position, 1.2f).SetLoops(-1, LoopType.Restart);
                Thumb.gameObject.SetActive(true);

                // Unlocks and tags skill 1, the first level-2 result, so it can be dragged onto
                // slot 3; slot 2 is untagged.
                ui_main.ui_Shortage.shortageSkills[1].SetCanDrag(true);
                ui_main.ui_Shortage.shortageSkills[3].SetCanDrag(false);
                ui_main.ui_Shortage.shortageSkills[1].tag = "SkillUI";
                ui_main.ui_Shortage.shortageSlots[2].tag = "Untagged";
            }
            else if (level == 3)
            {
                Thumb.DOKill();
                Thumb.transform.position = ui_main.ui_Shortage.shortageSlots[3].position;
                Thumb.DOMove(ui_main.ui_Equipement.equipSlots[0].position, 1.2f).SetLoops(-1, LoopType.Restart);
                Thumb.gameObject.SetActive(true);

                // Slot 1, now empty, is untagged. Equip slot 0 and equip skill 0 regain their
                // tags, so the level-3 skill in slot 3 can be dragged into the equipment area,
                // where the thumb now points.
                ui_main.ui_Shortage.shortageSlots[1].tag = "Untagged";
                ui_main.ui_Equipement.equipSlots[0].tag = "EqupeSlot";
                ui_main.ui_Equipement.equipSkills[0].tag = "SkillUI";
                ShowHint("装备区也可以进行合成，来合成一个4级武功吧");
            }
        }
    }
    /// <summary>
    /// Called after the equip-area step. onFinish closes the UI, moves GuideManager past Guide2 and
    /// starts the level battle, in that order.
    /// </summary>
    public void onEquip()
    {
        onFinish();
    }

    void onFinish()
    {
        MonoSinglton<UIMgr>.Instance.CloseUI(Identity, true);
        MonoSinglton<GuideManager>.Instance.NextGuide(GuideManager.GuideState.Guide2);
        MonoSinglton<GameManager>.Instance.BeginSceneLevelBattle();
    }

    void ShowHint(string text)
    {
        hintRect.gameObject.SetActive(true);
        hintText.text = text;
    }
    void HideHine()
    {
        hintRect.gameObject.SetActive(false);
    }
}
