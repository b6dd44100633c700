/*
 * Drives the inventory screen: the hero skin model, the four equipped slots with their stat
 * bonuses, a grid of unequipped items from saved data, and a grid of owned blueprints. OnView
 * pauses the battle and OnDisview resumes it; on open it rebuilds the hero slots, the item grid
 * and the blueprint grid. Item tiles are EquipItem objects taken from and returned to a shared
 * pool, while blueprint tiles are instantiated from a template and destroyed on each rebuild. The
 * sort button and the bulk-recycle confirm flow both end by rebuilding the item grid through
 * SetUpPack.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System;
using System.Collections.Generic;

using System.Linq;

public class UI_Pack : UIBase
{
    [Header("武器装备")]
    public Image Weapon;
    [Header("护甲装备")]
    public Image Armor;
    [Header("鞋子装备")]
    public Image Shoot;
    [Header("饰品装备")]
    public Image Accessory;
    [Header("皮肤选择")]
    public Button btnSelect;
    [Header("排序")]
    public Button btnSort;
    [Header("一键拆掉")]
    public Button btnDestroy;
    public Text EquipMatText;
    public Transform HeroGroup;
    public Transform PackGroup;
    public RectTransform[] contentChild;
    [Header("英雄模型Parent")]
    public RectTransform heroParent;
    public Text HeroNameText;
    public Text HpText;
    public Text AttackText;
    public GameObject ConfirmPop;
    public Button Cancel;
    public Button ConfirmBtn;
    public GameObject heroObject;

    public RuntimeAnimatorController IdleController;
    public Button HeroMask;
    static readonly int Idle = Animator.StringToHash("Idle");
    static readonly int Free_1 = Animator.StringToHash("Free_1");
    static readonly int Free_2 = Animator.StringToHash("Free_2");

    [Header("皮肤红点")]
    public GameObject SkinRedpoint;
    public Button backButton;
    [Header("图纸Group")]
    public LayoutGroup BlueprintGroup;
    [Header("图纸UI模版")]
    public UI_Blueprint BlueprintTemp;
    private void Awake()
    {
        foreach (var item in contentChild)
        {
            // Each page is set to the canvas width, keeping its own height.
            item.sizeDelta = new Vector2(MonoSinglton<UIMgr>.Instance.canvasWidth, item.rect.size.y);
        }

        SetUpHeroSkin();
        HeroMask.onClick.AddListener(() =>
        {
            if (heroObject == null)
            {
                return;
            }
            // Random.Range with ints excludes the upper bound, so id is 0 or 1 and picks one of
            // the two idle variants with equal chance.
            int id = UnityEngine.Random.Range(0, 2);
            heroObject.GetComponent<Animator>().SetTrigger(id == 0 ? Free_1 : Free_2);
            // Blocks further taps until ResetIdleAnim re-enables the mask.
            HeroMask.interactable = false;
        });
    }

    public void SetUpHeroSkin()
    {
        for (int i = 0; i < heroParent.childCount; i++)
        {
            // Destroy takes effect at the end of the frame, so the child count stays stable during
            // this loop; children with Light in their name are kept.
            if (!heroParent.GetChild(i).name.Contains("Light"))
            {
                Destroy(heroParent.GetChild(i).gameObject);
            }
        }
        var heroData = MonoSinglton<GameConfigMgr>.Instance.gameConfig.HeroSkinData;
        // curHeroSkinIndex must be a valid index into HeroInfos.
        var heroInfo = heroData.HeroInfos[MonoSinglton<GameManager>.Instance.GetAdditionData().curHeroSkinIndex];
        HeroNameText.text = heroInfo.heroName;
        heroObject = Instantiate(heroInfo.HeroObject, heroParent);
        foreach (var item in heroObject.GetComponentsInChildren<Transform>())
        {
            // Every child of the model is moved to the UI layer, not just the root.
            item.gameObject.layer = LayerMask.NameToLayer("UI");
        }

        heroObject.GetComponent<Animator>().runtimeAnimatorController = IdleController;
        heroObject.AddComponent<IdleAnimReceiver>();
    }

    public void ResetIdleAnim()
    {
        heroObject.GetComponent<Animator>().SetTrigger(Idle);
        HeroMask.interactable = true;
    }


    public override void OnView()
    {
        base.OnView();
        // Paired with ResumeBattle in OnDisview.
        MonoSinglton<GameManager>.Instance.PauseBattle();
        SetUpHero();
        SetUpPack();
        HeroMask.interactable = true;

        // The skin red dot follows the saved showSkinRed flag; the skin button hides it when
        // pressed.
        SkinRedpoint.SetActive(MonoSinglton<GameManager>.Instance.GetAdditionData().showSkinRed);
        SetUpBlueprint();
    }


    public void SetUpHero()
    {
        EquipMatText.text =
            MonoSinglton<GameManager>.Instance.getEquipMat().ToString();

        // Returns the previous slot tiles to the pool first so each refresh does not stack
        // duplicates; a slot stays empty when nothing of its type is equipped.
        var equipItems = HeroGroup.GetComponentsInChildren<EquipItem>();

        foreach (var item in equipItems)
        {
            MonoSinglton<ObjPool>.Instance.Push(nameof(EquipItem), item.gameObject);
        }

        var playerEquip = MonoSinglton<BattleManager>.Instance.playerCtl.GetComponent<CEquipment>();
        var weaponEquip = playerEquip.GetPlayerEquipment(EquipmentData.EquipmentTpye.Weapon);

        var armorEquip = playerEquip.GetPlayerEquipment(EquipmentData.EquipmentTpye.Armor);
        var shootEquip = playerEquip.GetPlayerEquipment(EquipmentData.EquipmentTpye.Shoe);
        var itemEquip = playerEquip.GetPlayerEquipment(EquipmentData.EquipmentTpye.Item);


        if (weaponEquip != null)
        {
            GameObject obj = MonoSinglton<ObjPool>.Instance.Pop(nameof(EquipItem));
            obj.transform.SetParent(Weapon.transform);
            obj.GetComponent<EquipItem>().SetupEquip(weaponEquip, true, true);
            obj.transform.localScale = Vector3.one * 1.2110091f;
        }

        if (armorEquip != null)
        {
            GameObject obj = MonoSinglton<ObjPool>.Instance.Pop(nameof(EquipItem));
            obj.transform.SetParent(Armor.transform);
            obj.GetComponent<EquipItem>().SetupEquip(armorEquip, true, true);
            obj.transform.localScale = Vector3.one * 1.2110091f;
        }

        if (shootEquip != null)
        {
            GameObject obj = MonoSinglton<ObjPool>.Instance.Pop(nameof(EquipItem));
            obj.transform.SetParent(Shoot.transform);
            obj.GetComponent<EquipItem>().SetupEquip(shootEquip, true, true);
            obj.transform.localScale = Vector3.one * 1.2110091f;
        }

        if (itemEquip != null)
        {
            GameObject obj = MonoSinglton<ObjPool>.Instance.Pop(nameof(EquipItem));
            obj.transform.SetParent(Accessory.transform);
            obj.GetComponent<EquipItem>().SetupEquip(itemEquip, true, true);
            obj.transform.localScale = Vector3.one * 1.2110091f;
        }

        // Listeners are cleared before being added because SetUpHero runs on every view, and
        // stacked listeners would fire once per past call.
        btnDestroy.onClick.RemoveAllListeners();
        btnSort.onClick.RemoveAllListeners();
        btnDestroy.onClick.AddListener(() =>
        {
            ConfirmPop.SetActive(true);
            // The confirm popup's buttons are rebound each time it opens, so only the latest
            // handlers remain.
            Cancel.onClick.RemoveAllListeners();
            Cancel.onClick.AddListener(() => { ConfirmPop.SetActive(false); });

            ConfirmBtn.onClick.RemoveAllListeners();
            ConfirmBtn.onClick.AddListener(() =>
            {
                EasyDestroy();
                ConfirmPop.SetActive(false);
            });
        });

        btnSort.onClick.AddListener(() =>
        {
            MonoSinglton<GameManager>.Instance.ChangeSortType();
            SetUpPack();
        });

        btnSelect.onClick.RemoveAllListeners();
        btnSelect.onClick.AddListener(() =>
        {
            MonoSinglton<UIMgr>.Instance.OpenUI<UI_HeroSkin>(nameof(UI_HeroSkin));
            SkinRedpoint.SetActive(false);
        });

        // Bonuses are fractions, e.g. 0.25 shows as 25%.
        HpText.text = string.Format("血量: {0}%",
            MonoSinglton<BattleManager>.Instance.playerCtl.Status.equip_hp_addtion * 100);
        AttackText.text = string.Format("攻击: {0}%",
            MonoSinglton<BattleManager>.Instance.playerCtl.Status.equip_atk_addtion * 100);
    }

    public override void OnDisview()
    {
        base.OnDisview();
        MonoSinglton<GameManager>.Instance.ResumeBattle();
        btnDestroy.onClick.RemoveAllListeners();
        btnSort.onClick.RemoveAllListeners();
    }

    public void Back()
    {
        MonoSinglton<UIMgr>.Instance.CloseUI(this.Identity,false);
    }

    /// <summary>
    /// 简易删除新装备
    /// </summary>
    public void EasyDestroy()
    {
        // Iterates a copy, so removals made through RemoveEquipment cannot change the list being
        // enumerated.
        var equips = MonoSinglton<GameManager>.Instance.GetAdditionData().newShortageEquipments;
        List<string> needDestroyEquips = new List<string>();
        needDestroyEquips.AddRange(equips);
        // With nothing new there is no effect; if items exist but all are filtered out, the effect
        // still plays with zero material.
        if (needDestroyEquips.Count == 0)
        {
            return;
        }
        var num = 0;
        // Only unlocked items of quality up to Superior are recycled; each adds its recycle
        // material to num.
        foreach (var itemEquip in needDestroyEquips.Select(equipment => new PlayerEquipment(equipment)).Where(equip => equip.isLock == false).Where(equip => equip.qualityLevel <= QualityLevel.Superior))
        {
            num += itemEquip.qualitySetup.recyleMat;
            MonoSinglton<GameManager>.Instance.RemoveEquipment(itemEquip, false);
        }
        ShowSteelEffect(num);
    }

    public void SetUpPack()
    {
        var userData = MonoSinglton<GameManager>.Instance.GetAdditionData();
        // The recycle button unlocks once the two new-item lists hold 10 or more entries together,
        // and the flag is saved.
        if (!userData.hasUnLockDestroy)
        {
            if (userData.newUsedEquipments.Count +
                userData.newShortageEquipments.Count >= 10)
            {
                userData.hasUnLockDestroy = true;
                MonoSinglton<GameManager>.Instance.Save();
            }
        }

        btnDestroy.gameObject.SetActive(userData.hasUnLockDestroy);
        btnSort.GetComponentInChildren<Text>().text =
            (userData.SortType == GameManager.AdditionSaveData.SortTypeEnum.SortByEquip) ? "按装备排序" : "按品质排序";


        var equipItem = PackGroup.GetComponentsInChildren<EquipItem>();

        foreach (var item in equipItem)
        {
            MonoSinglton<ObjPool>.Instance.Push(nameof(EquipItem), item.gameObject);
        }

        Vector2 groupSize = PackGroup.GetComponent<RectTransform>().rect.size;

        // This is the game data's list itself, so the sort below reorders it in place.
        var newShortageEquipments = userData.newShortageEquipments;
        //排序
        newShortageEquipments.Sort(SortShortage);

        // Columns are the canvas width less 80, divided by 130 and truncated; the leftover width
        // is spread over the gaps. E.g. width 777: 697 / 130 gives 5 columns, and (777 - 80 - 545)
        // / 4 gives 38 spacing.
        int group = (int)((MonoSinglton<UIMgr>.Instance.canvasWidth - 80) / 130);
        float spacing = (MonoSinglton<UIMgr>.Instance.canvasWidth - 80 - 109 * group) / (group - 1);
        PackGroup.GetComponent<GridLayoutGroup>().spacing = new Vector2(spacing, 10);
        PackGroup.GetComponent<GridLayoutGroup>().constraintCount = group;
        // Rows round up: 12 items in 5 columns give 3 rows and a content height of 3 * 139 = 417.
        int row = newShortageEquipments.Count % group == 0
            ? newShortageEquipments.Count / group
            : newShortageEquipments.Count / group + 1;
        PackGroup.GetComponent<RectTransform>().sizeDelta = new Vector2(groupSize.x, 139 * row);

        foreach (string equipment in newShortageEquipments)
        {
            // A "null" entry, in any letter case, ends the loop, so no entries after it are shown.
            if ("null".Equals(equipment.ToLower()))
            {
                return;
            }

            GameObject obj = MonoSinglton<ObjPool>.Instance.Pop(nameof(EquipItem));
            obj.transform.SetParent(PackGroup);
            // Each entry string is parsed into a PlayerEquipment for its tile.
            obj.GetComponent<EquipItem>().SetupEquip(new PlayerEquipment(equipment));
        }
    }

    private int SortShortage(string a, string b)
    {
        // Both strings are parsed into PlayerEquipment on every comparison.
        PlayerEquipment equipment = new PlayerEquipment(a);
        PlayerEquipment equipment1 = new PlayerEquipment(b);
        // By equipment: type ascending, then quality descending, then name in ordinal order.
        if (MonoSinglton<GameManager>.Instance.GetAdditionData().SortType ==
            GameManager.AdditionSaveData.SortTypeEnum.SortByEquip)
        {
            if (((int)equipment.equipmentData.equipmentTpye).CompareTo(
                    (int)equipment1.equipmentData.equipmentTpye) != 0)
            {
                return ((int)equipment.equipmentData.equipmentTpye).CompareTo(
                    (int)equipment1.equipmentData.equipmentTpye);
            }
            else if (((int)equipment.qualityLevel).CompareTo((int)equipment1.qualityLevel) != 0)
            {
                // Negated so the higher-numbered quality comes first.
                return -((int)equipment.qualityLevel).CompareTo((int)equipment1.qualityLevel);
            }
            else
            {
                return string.Compare(equipment.qualitySetup.equipmentName, equipment1.qualitySetup.equipmentName, StringComparison.Ordinal);
            }
        }

        // By quality: quality descending, then type ascending, then name in ordinal order.
        if (((int)equipment.qualityLevel).CompareTo((int)equipment1.qualityLevel) != 0)
        {
            return -((int)equipment.qualityLevel).CompareTo((int)equipment1.qualityLevel);
        }
        else if ((equipment.equipmentData.equipmentTpye).CompareTo(
                equipment1.equipmentData.equipmentTpye) != 0)
        {
            return ((int)equipment.equipmentData.equipmentTpye).CompareTo(
                (int)equipment1.equipmentData.equipmentTpye);
        }
        else
        {
            return string.Compare(equipment.qualitySetup.equipmentName,
                equipment1.qualitySetup.equipmentName, StringComparison.Ordinal);
        }
    }

    public void ShowSteelEffect(int num)
    {
        // The material is granted before the effect plays; the callback then refreshes the counter
        // and rebuilds the grid.
        MonoSinglton<GameManager>.Instance.GainEquipMat(num, "");
        MonoSinglton<GameManager>.Instance.ShowSteelAddEffect(Vector3.zero, EquipMatText.transform, transform, () =>
        {
            EquipMatText.text = MonoSinglton<GameManager>.Instance.getEquipMat().ToString();
            SetUpPack();
        }, 10);
    }

    private void Update()
    {
    }

    public void SetUpBlueprint()
    {
        var blueprintCount = Singlton<BlueprintManager>.Instance.GetBlueprintTypeCount();

        Vector2 groupSize = BlueprintGroup.GetComponent<RectTransform>().rect.size;

        // Same column and spacing math as SetUpPack, with 20 vertical spacing; rows come from the
        // count of blueprint types.
        int group = (int)((MonoSinglton<UIMgr>.Instance.canvasWidth - 80) / 130);
        float spacing = (MonoSinglton<UIMgr>.Instance.canvasWidth - 80 - 109 * group) / (group - 1);
        
        BlueprintGroup.GetComponent<GridLayoutGroup>().spacing = new Vector2(spacing, 20);
        BlueprintGroup.GetComponent<GridLayoutGroup>().constraintCount = group;
        int row = blueprintCount % group == 0
            ? blueprintCount / group
            : blueprintCount / group + 1;
        BlueprintGroup.GetComponent<RectTransform>().sizeDelta = new Vector2(groupSize.x, 139 * row);
        //清空数据
        for (int i = 0; i < BlueprintGroup.transform.childCount; i++)
        {
            // Deactivating first removes the old tiles from layout at once, since Destroy only
            // runs at the end of the frame.
            BlueprintGroup.transform.GetChild(i).gameObject.SetActive(false);
            Destroy(BlueprintGroup.transform.GetChild(i).gameObject);
        }

        foreach (var item in Singlton<BlueprintManager>.Instance.blueprintCache)
        {
            var type = item.Key;
            foreach (var qualityEntry in item.Value)
            {
                var quality = qualityEntry.Key;
                var count = Singlton<BlueprintManager>.Instance.GetBlueprintCount(type, quality);
                // One tile per type and quality with a positive count.
                if (count > 0)
                {
                    var uiBlueprint =
                        Instantiate(BlueprintTemp.gameObject, BlueprintGroup.transform).GetComponent<UI_Blueprint>();
                    uiBlueprint.SetBlueprint(type, quality);
                }
            }
        }
    }
}
