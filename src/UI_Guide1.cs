/*
 * Runs the first scripted tutorial over the main UI. A copy of the buy-skill button fills storage
 * slots 0-3 with four purchases. UI_Main's slot and skill tags and drag flags are then switched
 * step by step, so only the next intended drag is possible: merge to level 2, again to level 2,
 * then to level 3, then equip. onMerge and onEquip are public entry points that move the looping
 * thumb to each next step. OnView blocks saving and raises the in-guide flag; OnDisview restores
 * the slot tags and saves.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UI_Guide1 : UIBase
{
    public Image maskBg;
    public Image bottomMaskBg;
    public Button buyButton;
    /// <summary>
    /// Counts purchases since OnView; reaching 4 switches the guide from buying to merging.
    /// </summary>
    public int CurBuyCount;
    public RectTransform Thumb;
    public RectTransform Cycle;

    UI_Main ui_main;

    public RectTransform hintRect;
    public Text hintText;

    void Start()
    {
        // Start adds the listener only once, so reopening the guide through OnView does not stack
        // handlers.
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
        // Size, position and scale are copied from UI_Main's buy button so this button sits
        // exactly over it.
        buyButton.image.rectTransform.sizeDelta = ui_main.BuySkillButton.image.rectTransform.sizeDelta;
        buyButton.transform.position = ui_main.BuySkillButton.transform.position;
        buyButton.transform.localScale = ui_main.BuySkillButton.transform.localScale;


        Thumb.transform.position = buyButton.transform.position;
        // The thumb starts 20 units below the button and bobs 10 units up and back each second.
        Thumb.anchoredPosition += new Vector2(0, -20);
        Thumb.DOAnchorPos(Thumb.anchoredPosition + new Vector2(0, 10), 1).SetLoops(-1, LoopType.Yoyo);
        Thumb.gameObject.SetActive(true);

        CurBuyCount = 0;
        // While buying, only maskBg is shown; onBuyComplete swaps it for bottomMaskBg.
        maskBg.enabled = true;
        bottomMaskBg.enabled = false;

        ShowHint("大侠，快点击按钮获得武功");
    }

    public override void OnDisview()
    {
        base.OnDisview();
        MonoSinglton<GuideManager>.Instance.SetInGuide(false);
        MonoSinglton<GameManager>.Instance.SetCanSave(true);
        MonoSinglton<GameManager>.Instance.Save();
        // Puts every storage slot back to "ShortageSlot" and equip slot 0 back to "EqupeSlot",
        // undoing onBuyComplete and onMerge. This relies on ui_main having been set by OnView.
        for (int i = 0; i < ui_main.ui_Shortage.SlotCount; i++)
        {
            ui_main.ui_Shortage.shortageSlots[i].tag = "ShortageSlot";
        }
        ui_main.ui_Equipement.equipSlots[0].tag = "EqupeSlot";
    }

    void BuySkill()
    {
        // When storage is full the click is ignored entirely, including the completion check
        // below.
        if (ui_main.ui_Shortage.isFull)
        {
            return;
        }
        
        int index = ui_main.ui_Shortage.GetFirstEmptySlot();
        // Only slots 0-3 are filled here. For example, with slots 0 and 1 taken, index is 2: 10
        // money is spent, a skill is added with last argument 1, and the count rises to 3. If the
        // first empty slot is 4 or higher, nothing is bought.
        if (index != -1 && index < 4)
        {
            ShowHint("单个武功不够，多来几个");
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

        // The thumb now slides from slot 0 to slot 1 and restarts, showing the first drag.
        Thumb.DOKill();
        Thumb.transform.position = ui_main.ui_Shortage.shortageSlots[0].position;
        Thumb.DOMove(ui_main.ui_Shortage.shortageSlots[1].position, 1).SetLoops(-1, LoopType.Restart);
        Thumb.gameObject.SetActive(true);
        // Slots from index 4 upward and equip slot 0 lose their tags. Only skill 0 among skills
        // 0-3 stays draggable, and skills 2 and 3 are untagged, which leaves the slot-0-to-slot-1
        // merge as the only set-up step.
        for (int i = 4; i < ui_main.ui_Shortage.SlotCount; i++)
        {
            ui_main.ui_Shortage.shortageSlots[i].tag = "Untagged";
        }
        ui_main.ui_Equipement.equipSlots[0].tag = "Untagged";
        ui_main.ui_Shortage.shortageSkills[0].SetCanDrag(true);
        ui_main.ui_Shortage.shortageSkills[1].SetCanDrag(false);
        ui_main.ui_Shortage.shortageSkills[2].SetCanDrag(false);
        ui_main.ui_Shortage.shortageSkills[3].SetCanDrag(false);
        ui_main.ui_Shortage.shortageSkills[2].tag = "Untagged";
        ui_main.ui_Shortage.shortageSkills[3].tag = "Untagged";


        ShowHint("拖动可以将两个相同等级的武功合并成更高级的武功");
    }
    /// <summary>
    /// Receives the merged skill's level and the slot it landed in. Only the pairs (1,2), (3,2) and
    /// (3,3) change anything; every other pair is ignored. The expected order is skill 0 onto slot
    /// 1 giving (1,2), skill 2 onto slot 3 giving (3,2), then skill 1 onto slot 3 giving (3,3).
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

                // Slot 0, now emptied, is untagged, and skill 1 is untagged and locked. Skills 2
                // and 3 are tagged SkillUI and only skill 2 can be dragged, which sets up the
                // second level-2 merge.
                ui_main.ui_Shortage.shortageSlots[0].tag = "Untagged";
                ui_main.ui_Shortage.shortageSkills[2].tag = "SkillUI";
                ui_main.ui_Shortage.shortageSkills[3].tag = "SkillUI";
                ui_main.ui_Shortage.shortageSkills[1].tag = "Untagged";
                ui_main.ui_Shortage.shortageSkills[1].SetCanDrag(false);
                ui_main.ui_Shortage.shortageSkills[2].SetCanDrag(true);
                ui_main.ui_Shortage.shortageSkills[3].SetCanDrag(false);
                ShowHint("就是这样，再来一次");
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
                // the level-2 skill in slot 3; slot 2, now empty, is untagged.
                ui_main.ui_Shortage.shortageSkills[1].SetCanDrag(true);
                ui_main.ui_Shortage.shortageSkills[3].SetCanDrag(false);
                ui_main.ui_Shortage.shortageSkills[1].tag = "SkillUI";
                ui_main.ui_Shortage.shortageSlots[2].tag = "Untagged";

                ShowHint("做得好，把他们合成为3级武功");
            }
            else if (level == 3)
            {
                Thumb.DOKill();
                Thumb.transform.position = ui_main.ui_Shortage.shortageSlots[3].position;
                Thumb.DOMove(ui_main.ui_Equipement.equipSlots[0].position, 1.2f).SetLoops(-1, LoopType.Restart);
                Thumb.gameObject.SetActive(true);
                // Equip slot 0 gets its tag back so the level-3 skill in slot 3 can be dropped
                // there, which leads to onEquip.
                ui_main.ui_Shortage.shortageSlots[1].tag = "Untagged";
                ui_main.ui_Equipement.equipSlots[0].tag = "EqupeSlot";
                ShowHint("厉害，拖动武功到上面的装备区即可打败敌人");
            }
        }
    }
    /// <summary>
    /// Called once the skill is equipped. OnFinish closes the UI, moves GuideManager past Guide1
    /// and starts the level battle, in that order.
    /// </summary>
    public void onEquip()
    {
        OnFinish();
    }

    void OnFinish()
    {
        MonoSinglton<UIMgr>.Instance.CloseUI(Identity, true);
        MonoSinglton<GuideManager>.Instance.NextGuide(GuideManager.GuideState.Guide1);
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
