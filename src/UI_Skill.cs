/*
 * A draggable skill card: SetInfo fills its icon, name, type and level from a SkillGroup, and
 * Unity's drag and click interfaces let the player move it between storage slots, equipment slots,
 * a trash can and other cards. When a drag ends, the tag of the object under the pointer and the
 * tag of the card's HostSlot pick the panel call that runs (swap, equip, unequip, merge or sell),
 * and challenge mode uses its own smaller table. Afterwards the card snaps back under whatever
 * HostSlot holds at that moment. The flags canDrag, isFlying and isDestroy gate input. Flights,
 * shakes and destruction run as DOTween tweens on unscaled time, and a delayed reveal counts real
 * seconds in Update before showing the card and reporting the gained skill.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// Slot GameObjects must be named with their integer index, because HostSlot.name, the hovered
/// slot's name and the hovered card's parent name all go through int.Parse.
/// </summary>
public class UI_Skill : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerClickHandler
{
    /// <summary>
    /// Stops being a raycast target while dragging, so the pointer ray passes through the card and
    /// reports the slot or card beneath it.
    /// </summary>
    public Image RaycastImage;
    public RectTransform rectTrans;
    public Image Icon;
    public Image NameBg;
    public Text NameText;
    public Text SkillTypeName;
    public Image LvBg;
    public Text LvText;
    public Image CurBg;
    public GameObject SkillNum;
    public RectTransform DetailDesRect;
    public Text DetailDesText;
    /// <summary>
    /// Shown level, or the star level in challenge mode. A value of zero disables dragging in
    /// SetInfo, and in challenge mode it stops an equipped card from swapping with this one.
    /// </summary>
    public int Level;
    public SkillGroupData.GroupType groupType;
    /// <summary>
    /// Set only on the challenge path of SetInfo, to groupLv minus one. ShowDetailDes reads it
    /// together with groupType to look the skill up again.
    /// </summary>
    public int groupIndex;
	//当前装备挂载节点
    public RectTransform HostSlot;
    /// <summary>
    /// Only records the slot; the card moves under it on the next Reset2Host.
    /// </summary>
    public void SetHost(RectTransform Host) { HostSlot = Host; }
    public bool isDraging { get; private set; }

    public bool isChallenge = false;
    /// <summary>
    /// When false, all three drag callbacks return at once. SetCanDrag and SetInfo (for level zero)
    /// change it, and SetInfo never turns it back on.
    /// </summary>
    bool canDrag = true;
    /// <summary>
    /// True from the start of FlyTo until the move completes. While it is set, drag input is
    /// ignored and Reset2Host does nothing, so the flight cannot be snapped back.
    /// </summary>
    bool isFlying;
    public void SetCanDrag(bool canDrag)
    {
        this.canDrag = canDrag;
    }
    /// <summary>
    /// Normal mode shows the group's current skill with the level frame. Challenge mode reads the
    /// skill at index groupLv minus one, hides the frame and shows the star level: with groupLv 3
    /// it reads index 2 and Level becomes GetStarLevel(2).
    /// </summary>
    public void SetInfo(SkillGroup skillGroup, int groupLv, bool isChallenge = false)
    {
        this.isChallenge = isChallenge;
        var data = skillGroup.GetCurrentSkill();
        Icon.sprite = skillGroup.GetCurrentIcon();
        Level = groupLv;
        LvBg.gameObject.SetActive(true);
        // Loads the frame sprite by mode from Resources on every call.
        LvBg.sprite = Resources.Load("UI/" + (isChallenge? "Skill/UI_skill_icon_star" : "UI_NumFrame_gongfu"), typeof(Sprite)) as Sprite;
        SkillNum.gameObject.SetActive(false);
        if (isChallenge)
        {
            LvBg.gameObject.SetActive(false);
            groupIndex = groupLv - 1;
            data = skillGroup.GetSkillDataOrDefault(groupIndex);
            skillGroup.GetSingleSkillData(groupIndex);
            Icon.sprite = skillGroup.GetIcon(groupIndex);
            skillGroup.CheckMaxLevel(groupLv);
            Level = skillGroup.GetStarLevel(groupIndex);
            SkillNum.gameObject.SetActive(false);
        }
        // The GameObject name becomes the skill identity. Later code matches substrings of it to
        // pick merge effects and guide steps, and reports it through onGainSkill.
        name = data.identity;
        NameText.text = data.skillName;
        SkillTypeName.text = data.skillTypeName;
        if (Level == 0)
        {
            canDrag = false;
        }
        LvText.text = Level.ToString();
        groupType = (SkillGroupData.GroupType)skillGroup.groupType;
    }
    /// <summary>
    /// World units per second for FlyTo. A distance of 3 at speed 1 gives a 3-second flight.
    /// </summary>
    public float FlySpeed = 1f;
    /// <summary>
    /// If the show animation is running, its icon tweens are killed and the scale is reset, so the
    /// card is not left stretched while dragged.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (isDestroy || isFlying || !canDrag)
            return;
        
        if (inShowAnima)
        {
            Icon.transform.DOKill();
            Icon.transform.localScale = Vector3.one;
        }
        HideMergeEffect();
        HideDetailDes();
        isDraging = true;
        RaycastImage.raycastTarget = false;
        // Reparenting to the mode's root panel draws the card above every slot while it follows
        // the pointer.
        RectTransform dragParentRect = isChallenge ? MonoSinglton<UIMgr>.Instance.FindUI<UI_ChallengeMode>("UI_ChallengeMode").GetComponent<RectTransform>() 
            : MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main").GetComponent<RectTransform>();
        transform.SetParent(dragParentRect);
        NameBg.gameObject.SetActive(false);
        LvBg.gameObject.SetActive(false);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (isDestroy || isFlying || !canDrag)
            return;
        // Uses the world point of the current hit. Because the card ignores raycasts, that hit is
        // the object underneath it.
        rectTrans.position = eventData.pointerCurrentRaycast.worldPosition;
        currentOverlayObj = eventData.pointerCurrentRaycast.gameObject;
    }
    /// <summary>
    /// Last object hit under the pointer. HandleEndDrag reads it, and the trash confirmation
    /// callback reads it again later as the flight target.
    /// </summary>
    GameObject currentOverlayObj;
    public void OnEndDrag(PointerEventData eventData)
    {
        if (isDestroy || isFlying || !canDrag)
            return;
        currentOverlayObj = eventData.pointerCurrentRaycast.gameObject;
        // Raycasts come back on, so the card can be clicked again and other cards can be dropped
        // onto it (tag SkillUI).
        RaycastImage.raycastTarget = true;
        NameBg.gameObject.SetActive(false);
        // The level frame comes back only in normal mode, matching SetInfo, which hides it in
        // challenge mode.
        if (!isChallenge)
            LvBg.gameObject.SetActive(true);
        // Runs before isDraging is cleared, so anything reached from here still sees the card as
        // dragging.
        HandleEndDrag();
        isDraging = false;
    }
    /// <summary>
    /// A drop on nothing returns home at once. Every other branch ends in the final Reset2Host,
    /// which reparents the card under the current HostSlot.
    /// </summary>
    void HandleEndDrag()
    {
        if (currentOverlayObj == null)
        {
            Reset2Host();
            return;
        }
        if (isChallenge)
        {
            HandleEndDragForChallenge();
            return;
        }
        var uiMain = MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main");
        // Only a card hosted in a storage slot is sold. A card dropped here from any other slot
        // just returns home.
        if (currentOverlayObj.tag == "TrashCan")
        {
            if (HostSlot.tag == "ShortageSlot")
            {

                // A card three or more levels above the player's buy level needs confirmation;
                // lower ones sell at once. For example, Level 7 with buyLevel 4 gives 3 and opens
                // the dialog, while Level 6 sells straight away.
                if (Level - MonoSinglton<GameManager>.Instance.GetPlayerData().buyLevel >= 3)
                {

                    var ui = MonoSinglton<UIMgr>.Instance.OpenUI<UI_TrashConfrim>("UI_TrashConfrim");
                    // Runs later, when the player answers. By then the trailing Reset2Host has
                    // already put the card back in its slot, so a confirmed sale flies from there
                    // and a cancel just resets again.
                    ui.confrimCb = (confirmed) =>
                    {
                        if (confirmed)
                        {
                            uiMain.ui_Shortage.RemoveFromShortage(int.Parse(HostSlot.name));
                            int playerBuyLv = MonoSinglton<GameManager>.Instance.GetPlayerData().buyLevel;
                            var buyData = MonoSinglton<GameConfigMgr>.Instance.FindBuyData(playerBuyLv);
                            if(buyData!=null)
                            {
                                // Half the buy cost doubled for each level above buyLevel. With
                                // BuyCost 100, Level 7 and buyLevel 4 this is 50 × 8 = 400; one
                                // level below buyLevel gives 50 × 0.5 = 25.
                                double money = (0.5*buyData.BuyCost) * System.Math.Pow(2, Level - playerBuyLv);
                                MonoSinglton<GameManager>.Instance.GainMoney(money);
                                Debug.Log("回收金钱 = " + money);
                            }
                            // FlyTo sets isFlying, so Reset2Host cannot pull the card back. On
                            // arrival, isDestroy is set and the card shrinks to zero over 0.5
                            // unscaled seconds before being destroyed.
                            FlyTo(currentOverlayObj.transform.position, () =>
                            {

                                isDestroy = true;
                                transform.DOScale(0, 0.5f).SetUpdate(true).OnComplete(() => { DestoryUISkill(); });

                            });
                        }
                        else
                            Reset2Host();
                    };
                }
                else
                {

                    // Same sale as the confirmed path, without the dialog.
                    uiMain.ui_Shortage.RemoveFromShortage(int.Parse(HostSlot.name));
                    int playerBuyLv = MonoSinglton<GameManager>.Instance.GetPlayerData().buyLevel;
                    var buyData = MonoSinglton<GameConfigMgr>.Instance.FindBuyData(playerBuyLv);
                    if (buyData != null)
                    {
                        double money = (0.5 * buyData.BuyCost) * System.Math.Pow(2, Level - playerBuyLv);
                        MonoSinglton<GameManager>.Instance.GainMoney(money);
                        Debug.Log("回收金钱 = " + money);
                    }
                    FlyTo(currentOverlayObj.transform.position, () =>
                    {

                        isDestroy = true;
                        transform.DOScale(0, 0.5f).SetUpdate(true).OnComplete(() => { DestoryUISkill(); });

                    });


                }



            }

        }
        else if (currentOverlayObj.tag == "LockedEquipSlot")
        {

        }

        else if (currentOverlayObj.tag == "ShortageSlot")
        {
            if (HostSlot.tag == "ShortageSlot")
            {
                uiMain.ui_Shortage.SwitchShortage(int.Parse(HostSlot.name), int.Parse(currentOverlayObj.name));
            }
            else if (HostSlot.tag == "EqupeSlot")
            {
                // Leaves the equipment slot first, then takes the storage slot.
                uiMain.ui_Equipement.UnequipSkill(int.Parse(HostSlot.name));
                uiMain.ui_Shortage.AddToShortage(int.Parse(currentOverlayObj.name), this);
            }
        }
        else if (currentOverlayObj.tag == "EqupeSlot")
        {
            if (HostSlot.tag == "EqupeSlot")
            {
                uiMain.ui_Equipement.SwitchEquip(int.Parse(HostSlot.name), int.Parse(currentOverlayObj.name));
            }
            else if (HostSlot.tag == "ShortageSlot")
            {

                // Only an empty equipment slot accepts the card; otherwise nothing changes and it
                // returns home.
                if (uiMain.ui_Equipement.isSlotEmpty(int.Parse(currentOverlayObj.name)))
                {
                    uiMain.ui_Shortage.RemoveFromShortage(int.Parse(HostSlot.name));
                    uiMain.ui_Equipement.EquipSkill(int.Parse(currentOverlayObj.name), this);

                    // A card whose name contains "A11" notifies the first and third guide panels,
                    // if they are open.
                    if (name.Contains("A11"))
                    {
                        UI_Guide1 ui_guide = MonoSinglton<UIMgr>.Instance.FindUI<UI_Guide1>("UI_Guide1");
                        if (ui_guide != null)
                            ui_guide.onEquip();

                        UI_Guide3 ui_guide3 = MonoSinglton<UIMgr>.Instance.FindUI<UI_Guide3>("UI_Guide3");
                        if (ui_guide3 != null)
                            ui_guide3.onEquip();

                    }

                }


            }



        }
        else if (currentOverlayObj.tag == "SkillUI")
        {
            // Auto merging counts as finished when its remaining time is zero. Only
            // storage-to-storage merges check this.
            bool isFinishAutoMerging = MonoSinglton<GameManager>.Instance.GetAutoMergeRestTime() == 0;

            var otherSkillUI = currentOverlayObj.GetComponent<UI_Skill>();
            if (HostSlot.tag == "EqupeSlot")
            {
                if (otherSkillUI.HostSlot.tag == "EqupeSlot")
                {
                    int thisEquipSlot = int.Parse(HostSlot.name);
                    // The other card's slot index comes from its parent's name, so this relies on
                    // that card still sitting under its slot.
                    int otherEquipSlot = int.Parse(currentOverlayObj.transform.parent.name);
                    // A merge is tried first; if it is refused, the two equipment slots swap.
                    bool isMerge = uiMain.ui_Equipement.MergeSkill(thisEquipSlot, otherEquipSlot, otherEquipSlot);
                    if (!isMerge)
                        uiMain.ui_Equipement.SwitchEquip(thisEquipSlot, otherEquipSlot);

                }
                else
                {
                    //装备区-->仓库区
                    int thisEquipSlot = int.Parse(HostSlot.name);
                    // Both cards leave their places before MergeSkill. If no merge happens, they
                    // are put back crosswise, which amounts to a swap.
                    uiMain.ui_Equipement.UnequipSkill(thisEquipSlot);
                    int otherShortageSlot = int.Parse(currentOverlayObj.transform.parent.name);
                    uiMain.ui_Shortage.RemoveFromShortage(otherShortageSlot);
                    bool isMerge = uiMain.ui_Shortage.MergeSkill(this, currentOverlayObj.GetComponent<UI_Skill>(), otherShortageSlot);
                    if (!isMerge)
                    {
                        uiMain.ui_Shortage.AddToShortage(otherShortageSlot, this);
                        uiMain.ui_Equipement.EquipSkill(thisEquipSlot, currentOverlayObj.GetComponent<UI_Skill>());
                        Debug.Log(thisEquipSlot + "," + otherShortageSlot);
                        Debug.Log("仓库区交换");
                    }
                }
            }
            else if (HostSlot.tag == "ShortageSlot")
            {
                if (otherSkillUI.HostSlot.tag == "EqupeSlot")
                {

                    ////仓库区-->装备区
                    int thisShortageSlot = int.Parse(HostSlot.name);
                    // Mirror of the equipment-to-storage case: both cards are removed, a merge is
                    // tried, and on refusal they are placed crosswise.
                    uiMain.ui_Shortage.RemoveFromShortage(thisShortageSlot);
                    int otherEquipSlot = int.Parse(currentOverlayObj.transform.parent.name);

                    uiMain.ui_Equipement.UnequipSkill(otherEquipSlot);
                    bool isMerge = uiMain.ui_Equipement.MergeSkill(this, currentOverlayObj.GetComponent<UI_Skill>(), otherEquipSlot);
                    if (isMerge)
                    {
                        if (name.Contains("A11"))
                        {
                            UI_Guide2 ui_guide = MonoSinglton<UIMgr>.Instance.FindUI<UI_Guide2>("UI_Guide2");
                            if (ui_guide != null)
                                ui_guide.onEquip();

                        }
                    } else
                    {
                        uiMain.ui_Shortage.AddToShortage(thisShortageSlot, currentOverlayObj.GetComponent<UI_Skill>());
                        Debug.Log(thisShortageSlot);
                        uiMain.ui_Equipement.EquipSkill(otherEquipSlot, this);
                        Debug.Log(otherEquipSlot);
                        Debug.Log("装备区交换");
                    }

                }
                else
                {
                    ////仓库区之间交换
                    int thisSlot = int.Parse(HostSlot.name);
                    int otherSlot = int.Parse(currentOverlayObj.transform.parent.name);
                    
                    // While auto merging is still running, MergeSkill is not called at all. The
                    // cards then swap, unless a guide is active, in which case nothing changes.
                    if (!(isFinishAutoMerging && uiMain.ui_Shortage.MergeSkill(thisSlot, otherSlot, otherSlot)))
                    {
                        if (!MonoSinglton<GuideManager>.Instance.inGuide)
                            uiMain.ui_Shortage.SwitchShortage(thisSlot, otherSlot);
                    }

                }
            }
        }

        // Puts the card under whatever HostSlot now holds. After a swap or equip, this shows as
        // the card jumping to its new slot.
        Reset2Host();

    }
    /// <summary>
    /// Challenge-mode dispatch, with no trash can and no merging: every outcome is a move or a
    /// swap. Other tags fall through to Reset2Host.
    /// </summary>
    void HandleEndDragForChallenge()
    {
        var ui = MonoSinglton<UIMgr>.Instance.FindUI<UI_ChallengeMode>("UI_ChallengeMode");
        string overLayTag = currentOverlayObj.tag;
        switch (overLayTag)
        {
            case "ShortageSlot":
                if (HostSlot.CompareTag("ShortageSlot"))
                {
                    ui.ui_Shortage.SwitchShortage(int.Parse(HostSlot.name), int.Parse(currentOverlayObj.name));
                }
                else if (HostSlot.CompareTag("EqupeSlot"))
                {
                    ui.ui_Equipement.UnequipSkill(int.Parse(HostSlot.name));
                    ui.ui_Shortage.AddToShortage(int.Parse(currentOverlayObj.name), this);
                }
                break;
            case "EqupeSlot":
                if (HostSlot.CompareTag("EqupeSlot"))
                {
                    ui.ui_Equipement.SwitchEquip(int.Parse(HostSlot.name), int.Parse(currentOverlayObj.name));
                }
                else if (HostSlot.CompareTag("ShortageSlot"))
                {
                    ui.ui_Shortage.RemoveFromShortage(int.Parse(HostSlot.name));
                    ui.ui_Equipement.EquipSkill(int.Parse(currentOverlayObj.name), this);
                }
                break;
            case "SkillUI":
                {
                    var otherSkillUI = currentOverlayObj.GetComponent<UI_Skill>();
                    int thisSlot = int.Parse(HostSlot.name);
                    int otherSlot = int.Parse(currentOverlayObj.transform.parent.name);
                    if (HostSlot.CompareTag("EqupeSlot"))
                    {
                        //装备区交换
                        if (otherSkillUI.HostSlot.CompareTag("EqupeSlot"))
                            ui.ui_Equipement.SwitchEquip(thisSlot, otherSlot);
                        //装备区-->仓库区
                        else
                        {
                            // A level-zero storage card cannot be swapped into equipment.
                            if (otherSkillUI.Level == 0)
                            {
                                Reset2Host();
                                return;
                            }
                            // The equipment slot is emptied and refilled with the other card
                            // before the storage slot is emptied and given this one.
                            ui.ui_Equipement.UnequipSkill(thisSlot);
                            ui.ui_Equipement.EquipSkill(thisSlot, otherSkillUI);
                            ui.ui_Shortage.RemoveFromShortage(otherSlot);
                            ui.ui_Shortage.AddToShortage(otherSlot, this);
                        }
                    }
                    else if (HostSlot.CompareTag("ShortageSlot"))
                    {
                        //仓库区-->装备区
                        if (otherSkillUI.HostSlot.CompareTag("EqupeSlot"))
                        {
                            // The storage slot is refilled with the equipped card before this card
                            // takes that card's equipment slot.
                            ui.ui_Shortage.RemoveFromShortage(thisSlot);
                            ui.ui_Shortage.AddToShortage(thisSlot, currentOverlayObj.GetComponent<UI_Skill>());
                            ui.ui_Equipement.UnequipSkill(otherSlot);
                            ui.ui_Equipement.EquipSkill(otherSlot, this);
                        }
                        //仓库区之间交换
                        else
                        {
                            ui.ui_Shortage.SwitchShortage(thisSlot, otherSlot);
                        }
                    }
                }
                break;

        }
        Reset2Host();
    }
    /// <summary>
    /// Does nothing while flying or after destruction, so a pending flight or shrink is not
    /// interrupted. A null HostSlot leaves the card where it is.
    /// </summary>
    void Reset2Host()
    {
        if (isDestroy||isFlying)
            return;
        if (HostSlot != null)
        {
            transform.SetParent(HostSlot);
            transform.localPosition = Vector3.zero;
        }


    }
    /// <summary>
    /// Renames, hides, detaches and clears HostSlot before Destroy, so the card no longer sits
    /// under a slot or keeps its skill name for the rest of the frame before Unity's deferred
    /// destroy removes it.
    /// </summary>
    public void DestoryUISkill()
    {
        name = "isDestoried";
        gameObject.SetActive(false);
        transform.SetParent(null);
        HostSlot = null;
        Destroy(this.gameObject);
        isDestroy = true;
    }
    public bool isDestroy { get; private set; }
    /// <summary>
    /// Jumps to endPos, then moves x_offset along x and back again through two Yoyo loops, taking
    /// twice the duration in total, on unscaled time.
    /// </summary>
    Tweener DoAnima(Vector3 endPos, float x_offset,float duration)
    {

        HideMergeEffect();
        this.transform.position = endPos;
        return transform.DOMoveX(endPos.x + x_offset, duration).SetLoops(2, LoopType.Yoyo).SetUpdate(true);
    }
    public void AnimaDestroy(Vector3 endPos,float x_offset,float duration)
    {
        // Set before the shake starts, so drag input and Reset2Host are blocked during it.
        isDestroy = true;
        DoAnima(endPos, x_offset, duration).OnComplete(() => { DestoryUISkill(); });
    }
    /// <summary>
    /// Clears the icon's tweens and rotation before flying, then calls onFinish only once the move
    /// has completed.
    /// </summary>
    public void FlyTo(Vector3 endPos, System.Action onFinish)
    {
        HideMergeEffect();
        Icon.DOKill();
        Icon.rectTransform.localEulerAngles = Vector3.zero;
        isFlying = true;
        // Flight time scales with distance, so a zero distance finishes at once.
        float duration = Vector3.Distance(transform.position, endPos) / FlySpeed;
        transform.DOMove(endPos, duration).SetUpdate(true).OnComplete(()=>
        {
            isFlying = false;
            onFinish?.Invoke();
        });
    }
    /// <summary>
    /// OnBeginDrag reads this to cancel the icon's scale tween.
    /// </summary>
    public bool inShowAnima { get; private set; }
    /// <summary>
    /// Hides every part and turns the raycast off, so a card waiting in DelayShow is neither
    /// visible nor clickable.
    /// </summary>
    void Hide()
    {
        RaycastImage.enabled = false;
        Icon.gameObject.SetActive(false);
        NameBg.gameObject.SetActive(false);
        LvBg.gameObject.SetActive(false);
        CurBg.gameObject.SetActive(false);
    }
    /// <summary>
    /// Clears GameManager's auto-merging flag before playing the show animation, with no end
    /// callback.
    /// </summary>
    void Show()
    {
        if (MonoSinglton<GameManager>.Instance.inAutoMergingAnima)
            MonoSinglton<GameManager>.Instance.inAutoMergingAnima = false;
        PlayShowAnima(null);
    }

    /// <summary>
    /// Reports Level and the host slot index to the first two guide panels, for cards whose name
    /// contains "A11".
    /// </summary>
    void CheckGuide()
    {
        if (name.Contains("A11"))
        {
            UI_Guide1 ui_guide = MonoSinglton<UIMgr>.Instance.FindUI<UI_Guide1>("UI_Guide1");
            if (ui_guide != null)
                ui_guide.onMerge(Level, int.Parse(HostSlot.name));

            UI_Guide2 ui_guide2 = MonoSinglton<UIMgr>.Instance.FindUI<UI_Guide2>("UI_Guide2");
            if (ui_guide2 != null)
                ui_guide2.onMerge(Level, int.Parse(HostSlot.name));
        }
    }

    /// <summary>
    /// Only the icon and the raycast come back at first. The icon stretches to 1.5 wide, then to
    /// 1.5 tall, then back to normal, 0.1 seconds each (0.3 in total), before onShowAnimaEnd runs.
    /// </summary>
    public void PlayShowAnima(System.Action onEnd = null)
    {
        RaycastImage.enabled = false;
        Icon.gameObject.SetActive(false);
        NameBg.gameObject.SetActive(false);
        LvBg.gameObject.SetActive(false);
        CurBg.gameObject.SetActive(false);

        Icon.gameObject.SetActive(true);
        RaycastImage.enabled = true;
        inShowAnima = true;
        Icon.rectTransform.DOScale(new Vector3(1.5f, 1f, 1f), 0.1f).OnComplete(() =>
        {
            Icon.rectTransform.DOScale(new Vector3(1f, 1.5f, 1f), 0.1f).OnComplete(() =>
            {
                Icon.rectTransform.DOScale(Vector3.one, 0.1f).OnComplete(() =>
                {
                    onShowAnimaEnd(onEnd);
                });
            });
        });
    }
    /// <summary>
    /// Restores the level frame and keeps the name and current backgrounds hidden before calling
    /// onEnd.
    /// </summary>
    void onShowAnimaEnd(System.Action onEnd)
    {
        Icon.rectTransform.localEulerAngles = Vector3.zero;
        Icon.gameObject.SetActive(true);
        NameBg.gameObject.SetActive(false);
        LvBg.gameObject.SetActive(true);
        CurBg.gameObject.SetActive(false);
        if (onEnd != null)
            onEnd();
    }
    /// <summary>
    /// PlayMergeEffect uses entries 0, 1 and 2 by letter; HideMergeEffect turns off every entry.
    /// </summary>
    public GameObject[] mergeEffectTemps;
    bool playMergeEffect = false;
    /// <summary>
    /// The letters are tested in the order A, B, C, so a name containing both A and B uses entry 0.
    /// Turning the object off and on makes an effect that is already showing go through enabling
    /// again.
    /// </summary>
    public void PlayMergeEffect()
    {
        if (name.Contains("A"))
        {
            mergeEffectTemps[0].gameObject.SetActive(false);
            mergeEffectTemps[0].gameObject.SetActive(true);
        }
        else if (name.Contains("B"))
        {
            mergeEffectTemps[1].gameObject.SetActive(false);
            mergeEffectTemps[1].gameObject.SetActive(true);
        }
        else if (name.Contains("C"))
        {
            mergeEffectTemps[2].gameObject.SetActive(false);
            mergeEffectTemps[2].gameObject.SetActive(true);
        }
        playMergeEffect = true;
    }
    /// <summary>
    /// The flag is cleared inside the loop, so with an empty array it stays as it was.
    /// </summary>
    public void HideMergeEffect()
    {
        foreach (var item in mergeEffectTemps)
        {
            item.gameObject.SetActive(false);
            playMergeEffect = false;
        }

    }
    public bool isUsed { get; private set; }
    public void SetUsed(bool used)
    {
    }
    public void DelayUsed()
    {
    }
    /// <summary>
    /// Restarts the merge effect for either value of isCur.
    /// </summary>
    public void SetCurrent(bool isCur)
    {
        PlayMergeEffect();
    }
    public void OnMerge()
    {
        CheckGuide();
    }
    public bool delayShow { get; private set; }
    private float showDelayTime;
    private float showDelayTimer;
    /// <summary>
    /// Hides the card now and starts the timer that Update advances. A delay of 0 reveals it on the
    /// next Update.
    /// </summary>
    public void DelayShow(float Delay)
    {
        Hide();
        showDelayTime = Delay;
        showDelayTimer = 0;
        delayShow = true;

    }
    public void Update()
    {
        if (delayShow)
        {
            // Unscaled time keeps the delay in real seconds while the game runs slower or faster,
            // or is stopped with a timeScale of zero.
            showDelayTimer += Time.unscaledDeltaTime;
            // The card is shown and then reported to GameManager by name, once, before the flag is
            // cleared.
            if (showDelayTimer >= showDelayTime)
            {

                Show();
                MonoSinglton<GameManager>.Instance.onGainSkill(name);
                delayShow = false;
            }
        }
		//点击技能详情界面时 将飞行技能的特效关闭
		if(this.playMergeEffect && !(MonoSinglton<UIMgr>.Instance.TopUI is UI_Main))
		{
			HideMergeEffect();
		}
    }
    public System.Action onPointClickCB;
    public void OnPointerClick(PointerEventData eventData)
    {
        // Shows details (challenge mode only) and then invokes the click callback on every click.
        ShowDetailDes();
        onPointClickCB?.Invoke();
    }

    /// <summary>
    /// Only acts in challenge mode. It looks up the star level and skill data again from groupType
    /// and groupIndex, then opens the detail panel next to this card.
    /// </summary>
    void ShowDetailDes()
    {

        if (MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.ChallengeMode)
        {
            var skillGroup = MonoSinglton<GameManager>.Instance.GetSkillGroup(groupType);
            int starLv = skillGroup.GetStarLevel(groupIndex);
            var skill = skillGroup.GetSingleSkillData(groupIndex, starLv);
            int hostSlotIndex = int.Parse(HostSlot.name);
            int headPlateType = 0;
            if (HostSlot.tag == "ShortageSlot")
            {
                // Storage indexes 0 and 6 (the first of each group of six) give 1, and indexes 5
                // and 11 (the last) give 2. In equipment, index 0 gives 1 and index 4 gives 2; all
                // other slots keep 0.
                if (hostSlotIndex == 0 || hostSlotIndex == 6)
                    headPlateType = 1;
                else if (hostSlotIndex == 5 || hostSlotIndex == 11)
                    headPlateType = 2;
            }
            else if (HostSlot.tag == "EqupeSlot")
            {
                if (hostSlotIndex == 0)
                    headPlateType = 1;
                else if (hostSlotIndex == 4)
                    headPlateType = 2;
            }
            var playerStatus = MonoSinglton<BattleManager>.Instance.playerCtl.Status;
            // Base attack times four multipliers. For example, 100 × 1.2 × 1.1 × 1.0 × 1.5 = 198.
            double damagePreview = skill.BaseAttack * playerStatus.school_atk_addtion * playerStatus.equip_atk_addtion
                * playerStatus.acupoint_atk_addtion * MonoSinglton<BattleManager>.Instance.playerCtl.cEquipment.GetGroupSkillAtkEnhance(groupType, groupIndex);
            MonoSinglton<UIMgr>.Instance.FindUI<UI_ChallengeMode>("UI_ChallengeMode").ShowSkillDetail(skill.skillData.skillName, starLv, damagePreview,
                BuffHelper.GetBuffDesString(skill.buffData), rectTrans, headPlateType);
        }
    }
    /// <summary>
    /// Called when a drag starts, so the detail panel closes as the card is picked up.
    /// </summary>
    void HideDetailDes()
    {
        if (MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.ChallengeMode)
            MonoSinglton<UIMgr>.Instance.FindUI<UI_ChallengeMode>("UI_ChallengeMode").HideSkillDetail();

    }
}
