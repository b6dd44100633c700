/*
 * Shows one piece of player equipment in a detail panel and runs its actions: wear or take off,
 * recycle, destroy, lock, and level up or advance. SetupEquip fills the panel from the stored
 * `_equipment` and `isSuit`. Each action changes the item between a `GameManager.RemoveEquipment`
 * call and a `GainEquipment` call that pass the same worn flag. It then calls RefreshPack, which
 * runs SetupEquip again and redraws the hero and pack views of `UI_Pack`. Level-ups stay within
 * the current quality's `levelSetUps`. Once the last entry is reached, the next step is an advance
 * to the next quality, which resets the level to 1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_EquipDetail : UIBase
{
    //按钮
    public Button BtnBack;//打开该界面按钮
    public Text Title; //标题
    public Image Icon; //头像
    public Image QualityBg; //品阶
    public Button btnRestore;//回收
    public Button btnDestroy;//销毁
    public Button btnLock;//锁装备
    public Button btnSuit;//装备
    public Button btnUpgrade;    //升级
    /// <summary>
    /// Set by SetupEquip and flipped by Suit. Every Remove/GainEquipment call here passes this
    /// flag, so it must say where the item sits right now: worn when true, in the pack when false.
    /// </summary>
    bool isSuit = false;  //是否已经穿戴

    /// <summary>
    /// The item on display. DestroyEquip sets it to null before refreshing, so SetupEquip returns
    /// early and fills nothing.
    /// </summary>
    private PlayerEquipment _equipment;
    public Text UpgradeNum;  //升级需求的强化材料
    public GameObject LockObject;         //锁图片

    public ParticleSystem MagicBuff;  //强化buff特效

    /// <summary>
    /// SetupEffect writes exactly five rows into each of these arrays. Each array needs at least
    /// five entries, and each entry needs a child Text for the value.
    /// </summary>
    public Text[] NowParamTexts; //当前数据
    public Text[] UpgradeParamTexts;//升级后的数据

    #region 销毁
    [Header("销毁高等级装备提示框")]
    public GameObject DestroyPop;
    public Text DescText;
    public Button Cancel;
    public Button Confirm;
    #endregion

    #region 升级界面
    //需求材料
    public Text needPrintText;
    public Image needPrintBg;
    public Image needPrintIcon;

    [Header("需求铁块")]
    public RectTransform needIron;   //需求铁块区域
    [Header("需求图纸")]
    public RectTransform needBlueprint; //需求图纸区域
    
    public Text nextLevelDesText; //升阶/升级
    public Text lvUpBtnText;  //升阶/升级文本
    #endregion


    #region 描述
    [Header("装备描述")]
    public Text DesText; //装备描述

    [Header("需求材料描述")]
    public Text NeedMatText;//升级\升阶所需强化材料文本
    #endregion
    

    public GameObject nextProTitle;
    public GameObject nextProArea;
    public GameObject needMatTitle;
    public GameObject needMatArea;
    
    /// <summary>
    /// Toggles the four preview and requirement panels together. They are hidden when CanLvUp is
    /// false, so a maxed item shows only its current stats.
    /// </summary>
    public  void ShowNextAndNeedMat(bool show)
    {
        nextProTitle.SetActive(show);
        nextProArea.SetActive(show);
        needMatTitle.SetActive(show);
        needMatArea.SetActive(show);
    }
    

    /// <summary>
    /// Listeners are added once for the life of this object, so calling SetupEquip again and again
    /// does not stack handlers.
    /// </summary>
    private void Awake()
    {
        BtnBack.onClick.AddListener(Back);
        initListener();
    }

    public override void OnView()
    {
        base.OnView();
    }

    public void Back()
    {
        OnDisview();
    }

    /// <summary>
    /// Redraws the whole panel from the given item and worn flag. It stores both, so later button
    /// handlers act on this item.
    /// </summary>
    public void SetupEquip(PlayerEquipment equipment, bool isSuit)
    {
        // Hidden before the null check, so a refresh after destroying the item still closes the
        // confirm popup.
        DestroyPop.SetActive(false);
        if (equipment == null)
            return;

        _equipment = equipment;
        this.isSuit = isSuit;
        btnLock.GetComponentInChildren<Text>().text = _equipment.isLock ? "解锁" : "锁定";
        btnUpgrade.gameObject.SetActive(equipment.CanLvUp());

        if (equipment.CanLvUp())
        {
            ShowNextAndNeedMat(true);
            // The last entry of levelSetUps gives the top level of the current quality. For
            // example, if the last entry is level 5: an item at level 4 takes the upgrade branch,
            // and an item at level 5 takes the advance branch.
            int maxLevel = equipment.qualitySetup.levelSetUps[equipment.qualitySetup.levelSetUps.Count - 1].equimentLevel;
            if (equipment.equipmentLevel < maxLevel) //升级
            {
                int nextLevel = equipment.equipmentLevel + 1;
                // The preview shows the stats of the next level. The iron cost shown is that
                // level's needIronMat.
                EquipmentData.LevelSetUp levelSetup = equipment.equipmentData.FindLevelSetUp(equipment.qualityLevel, nextLevel);
                SetupEffect(levelSetup, UpgradeParamTexts);
                needIron.gameObject.SetActive(true);
                needBlueprint.gameObject.SetActive(false);
                // Unity rich text. With 120 iron owned and 100 needed, the line reads
                // "<color=green>120</color>/100"; with 80 owned it turns red.
                string matColor = MonoSinglton<GameManager>.Instance.getEquipMat() >= levelSetup.needIronMat ? "green" : "red";
                UpgradeNum.text = string.Format("<color={0}>{1}</color>/{2}", matColor, MonoSinglton<GameManager>.Instance.getEquipMat(), levelSetup.needIronMat);
                lvUpBtnText.text = "升级";
                nextLevelDesText.text = "升级";
                NeedMatText.text = "升级材料";
            }
            else  //进阶
            {
                // Enum arithmetic gives the next quality. FindQualityByLevel must have an entry
                // for it, or qualitySetup is used as returned.
                QualityLevel nextQualityLevel = equipment.qualityLevel + 1;
                EquipmentData.QualitySetup qualitySetup = equipment.equipmentData.FindQualityByLevel(nextQualityLevel);
                // The preview uses the first level entry of the next quality, because a successful
                // advance in Upgrade resets equipmentLevel to 1.
                SetupEffect(qualitySetup.levelSetUps[0], UpgradeParamTexts);
                needIron.gameObject.SetActive(true);
                needBlueprint.gameObject.SetActive(true);
                string matColor = MonoSinglton<GameManager>.Instance.getEquipMat() >= qualitySetup.upNeedMat ? "green" : "red";
                UpgradeNum.text = string.Format("<color={0}>{1}</color>/{2}", matColor, MonoSinglton<GameManager>.Instance.getEquipMat(), qualitySetup.upNeedMat);
                // Blueprints are counted per equipment type and per target quality, the same keys
                // that Upgrade checks and spends.
                int count = Singlton<BlueprintManager>.Instance.GetBlueprintCount(equipment.equipmentData.equipmentTpye, qualitySetup.qualityLevel);
                string printColor = count >= qualitySetup.upNeedBlueprint ? "green" : "red";
                needPrintText.text = string.Format("<color={0}>{1}</color>/{2}", printColor, count, qualitySetup.upNeedBlueprint);
                BlueprintQuality blueprint = MonoSinglton<GameConfigMgr>.Instance.blueprintData.FindBlueprintQuality(equipment.equipmentData.equipmentTpye, qualitySetup.qualityLevel);
                // The quality enum's integer value indexes QualityIcon, so that array needs an
                // entry for every quality an item can advance to.
                needPrintBg.sprite = MonoSinglton<GameConfigMgr>.Instance.gameConfig.QualityIcon[(int)qualitySetup.qualityLevel];
             
                needPrintIcon.sprite = blueprint.Icon;
                lvUpBtnText.text = "进阶";
                nextLevelDesText.text = "进阶";
                NeedMatText.text = "进阶材料";
            }
        }
        else
        {
            ShowNextAndNeedMat(false);
        }

        LockObject.SetActive(_equipment.isLock);
        SetupEffect(equipment.levelSetup, NowParamTexts);
        btnSuit.GetComponentInChildren<Text>().text = isSuit ? "卸下" : "装备";
        // Levels above 1 add a suffix from NUM_TO_CHAR_MAP at index level minus 1. For example,
        // level 3 reads entry 2, and level 1 shows only the name.
        Title.text = equipment.qualitySetup.equipmentName + (equipment.equipmentLevel > 1 ? string.Format("({0}阶)", EquipmentHelper.NUM_TO_CHAR_MAP[equipment.equipmentLevel - 1]) : "");
        QualityBg.sprite = equipment.getQualitySprite();
        Icon.sprite = equipment.qualitySetup.icon;
        DesText.text = equipment.qualitySetup.description;
    }

    /// <summary>
    /// For each of the five rows, clears the name and the value, then fills them from the effect
    /// with the same index. Rows past the effect count stay blank.
    /// </summary>
    void SetupEffect(EquipmentData.LevelSetUp equip, Text[] paramInfo)
    {
        for (int i = 0; i < 5; i++)
        {
            Text text = paramInfo[i].GetComponent<Text>();//属性名     
            text.text = "";
            // GetComponentsInChildren includes the Text on the row itself at index 0, so index 1
            // is the first child Text, which holds the value.
            text.GetComponentsInChildren<Text>()[1].text = ""; //属性值
            if (i < equip.equipmentEffects.Count)
            {
                // The helper's string holds "name,value". An empty string leaves the row blank,
                // and the split expects at least one comma.
                string effectStr = EquipmentHelper.GetEquipmentEffectStr(equip.equipmentEffects[i]);
                if (effectStr != "")
                {
                    string[] effectStrs = effectStr.Split(',');
                    text.text = effectStrs[0];
                    text.GetComponentsInChildren<Text>()[1].text = effectStrs[1];     //属性值

                    /*修正属性值为空时属性名中心偏移问题，属性值和属性名在一行显示*/
                    RectTransform nameRect = text.GetComponent<RectTransform>();
                    // With a value present, the name shifts 53 units left to share the line. With
                    // an empty value it stays centred at 0.
                    nameRect.anchoredPosition = new Vector2(effectStrs[1] == "" ? 0 : -53, nameRect.anchoredPosition.y);
                }

            }



        }
    }

    /// <summary>
    /// Suit is not wired here; only these four buttons get handlers in Awake.
    /// </summary>
    void initListener()
    {
        btnRestore.onClick.AddListener(Restore);  //回收按钮
        btnDestroy.onClick.AddListener(DestroyEquip);//销毁按钮
        btnLock.onClick.AddListener(Lock);   //锁定按钮
        btnUpgrade.onClick.AddListener(Upgrade); //升级\升阶按钮
    }

    /// <summary>
    /// A worn item is moved back to the pack. A pack item is worn, and whatever is worn of the same
    /// equipment type goes back to the pack first, so only one item per type is worn. The panel
    /// then closes.
    /// </summary>
    public void Suit()//装备按钮
    {
        Debug.Log($"装备被点击 {isSuit}");
        if (isSuit) //穿戴状态
        {
            MonoSinglton<GameManager>.Instance.RemoveEquipment(_equipment, true); //移除穿戴的装备
            MonoSinglton<GameManager>.Instance.GainEquipment(_equipment, false);  //给玩家原有的装备生成背包里的装备
        }
        else //背包里的装备
        {
            // Looks up the item the player controller currently wears for this equipment type;
            // null means the slot is free.
            var playerEquip = MonoSinglton<BattleManager>.Instance.playerCtl.GetComponent<CEquipment>()
                .GetPlayerEquipment(_equipment.equipmentData.equipmentTpye);
            if (playerEquip != null)//有穿戴
            {
                MonoSinglton<GameManager>.Instance.RemoveEquipment(playerEquip, true);//移除穿戴的装备
                MonoSinglton<GameManager>.Instance.GainEquipment(playerEquip, false);//给玩家原有的装备生成背包里的装备
            }

            MonoSinglton<GameManager>.Instance.RemoveEquipment(_equipment, false);//移除背包
            MonoSinglton<GameManager>.Instance.GainEquipment(_equipment, true);//穿戴新的装备
        }

        // Flipped before RefreshPack so the redraw and the button label match the new position.
        isSuit = !isSuit;
        RefreshPack();
        Back();
    }

    public void Restore() //回收
    {
        // White items are refused with a warning; recycling turns any other quality back into
        // White.
        if (_equipment.qualityLevel == QualityLevel.White)
        {
            Debug.LogWarning(_equipment.qualitySetup.equipmentName + " level is last can not restore");
            return;
        }

        //换成看视频回收
        if (GDTAD.couldShow())
        {
            // All work happens in this callback, and only when the ad finished. If couldShow is
            // false, Restore does nothing.
            GDTAD.ADFinishCallBack = delegate (bool adComplete)
            {
                if (!adComplete)
                {
                    return;
                }
                MonoSinglton<GameManager>.Instance.RemoveEquipment(_equipment, isSuit);
                MonoSinglton<GameManager>.Instance.GainEquipMat(_equipment.qualitySetup.recyleMat, "");
                // The item keeps its level but drops to White. The player gets the old quality's
                // recyleMat first, because qualitySetup is read before the change.
                _equipment.qualityLevel = QualityLevel.White;
                MonoSinglton<GameManager>.Instance.GainEquipment(_equipment, isSuit);
                RefreshPack();
            };
            GDTAD.ShowReward("equip_restore");
        }
    }


    public void DestroyEquip()///////销毁
    {
        // Declared outside the lambda so the confirm callback can write to it; it is reset to 0
        // inside anyway.
        int matCount = 0;
        // Only qualities above Superior ask for confirmation; the two lowest destroy immediately.
        if (_equipment.qualityLevel > QualityLevel.Superior) //高等级装备
        {
            DestroyPop.SetActive(true);
            DescText.text = _equipment.qualitySetup.equipmentName + "\n是高等级装备, 是否回收?";  //设置销毁提示
            // Cleared first so that opening the popup several times does not stack confirm
            // handlers that would destroy more than once.
            Cancel.onClick.RemoveAllListeners();
            Confirm.onClick.RemoveAllListeners();
            Cancel.onClick.AddListener(delegate () { DestroyPop.SetActive(false); });
            Confirm.onClick.AddListener(delegate ()
            {


                MonoSinglton<GameManager>.Instance.RemoveEquipment(_equipment, isSuit);  //装备损坏
                matCount = 0;
                // Refunds the upNeedMat of every quality from 0 up to the current one. For each of
                // those qualities it also adds needIronMat for levels 1 through the current level.
                // Example: at quality index 2 and level 3, it adds three upNeedMat values plus the
                // first three level costs of each of the three qualities.
                for (int i = 0; i <= (int)_equipment.qualityLevel; i++) //品阶
                {
                    EquipmentData.QualitySetup qualitySetup = _equipment.equipmentData.FindQualityByLevel((QualityLevel)i); //根据品阶找该套装
                    matCount += qualitySetup.upNeedMat;  //加当前需求材料
                    for (int j = 1; j <= _equipment.equipmentLevel; j++) //加当前强化等级回收的材料
                    {
                        EquipmentData.LevelSetUp levelSetup = qualitySetup.levelSetUps[j - 1];
                        matCount += levelSetup.needIronMat;
                    }
                }
                Debug.Log("回收铁块数量 = " + matCount);
                // Cleared before RefreshPack, so SetupEquip hides the popup and returns without
                // touching the destroyed item.
                _equipment = null;
                RefreshPack();
                MonoSinglton<UIMgr>.Instance.OpenUI<UI_Pack>("UI_Pack").ShowSteelEffect(matCount);//这里注意正确的回收铁块数量 
                Back();
            });

        }
        else //低等级装备
        {
            MonoSinglton<GameManager>.Instance.RemoveEquipment(_equipment, isSuit); //装备损坏
            // Low qualities refund only their recyleMat, read before `_equipment` is cleared.
            matCount = _equipment.qualitySetup.recyleMat;
            _equipment = null;
            RefreshPack();
            MonoSinglton<UIMgr>.Instance.OpenUI<UI_Pack>("UI_Pack").ShowSteelEffect(matCount);//这里注意正确的回收铁块数量 
            Back();
        }
        

    }

    /// <summary>
    /// The item is removed and added again around the lock change, so GameManager stores the item
    /// with its new lock state in the same worn or pack place.
    /// </summary>
    public void Lock()///////锁定
    {
        // Disabled and enabled again within this one synchronous call, so the button is never seen
        // disabled by the player.
        btnLock.interactable = false;
        MonoSinglton<GameManager>.Instance.RemoveEquipment(_equipment, isSuit);  //重新生成一个背包/已穿戴装备
        _equipment.setLock(!_equipment.isLock);
        MonoSinglton<GameManager>.Instance.GainEquipment(_equipment, isSuit);
        RefreshPack();
        btnLock.interactable = true;
    }

    /// <summary>
    /// Spends materials to raise the level within the current quality, or to advance to the next
    /// quality once at top level. It plays the effect on success and always refreshes the panel
    /// when the item can level up.
    /// </summary>
    public void Upgrade()///////强化按钮
    {
        btnUpgrade.interactable = false;
        bool succeed = false;
        if (_equipment.CanLvUp())
        {
            // Same top-level test as SetupEquip, so the action always matches the branch the panel
            // previewed.
            int maxLevel = _equipment.qualitySetup.levelSetUps[_equipment.qualitySetup.levelSetUps.Count - 1].equimentLevel;
            if (_equipment.equipmentLevel < maxLevel) //升级
            {
                int nextLevel = _equipment.equipmentLevel + 1;
                EquipmentData.LevelSetUp levelSetup = _equipment.equipmentData.FindLevelSetUp(_equipment.qualityLevel, nextLevel);
                // The level changes only when CostEquipMat reports success; otherwise a shortage
                // message is shown.
                if (MonoSinglton<GameManager>.Instance.CostEquipMat(levelSetup.needIronMat, ""))
                {
                    // Remove, change, then Gain with the same isSuit flag, so the stored entry is
                    // replaced by one at the new level.
                    MonoSinglton<GameManager>.Instance.RemoveEquipment(_equipment, isSuit);
                    _equipment.equipmentLevel = nextLevel;
                    MonoSinglton<GameManager>.Instance.GainEquipment(_equipment, isSuit);
                    succeed = true;
                    // Analytics event sent after the change, so it reports the new level.
                    Tea.onEvent("equipment_intensify", new Dictionary<string, object>
            {
                {"equipment_type", _equipment.equipmentData.equipmentTpye.ToString()},
                {"equipment_identity", _equipment.equipmentData.Identity},
                {"equipment_quality", _equipment.qualityLevel.ToString()},                   //装备品质
                {"equipment_level", _equipment.equipmentLevel},
                {"intensify_type", "intensify"},    //强化类型：intensify/advance
            });
                }
                else
                {
                    Utils.ShowSignPopups2("铁块不足");
                }

            }
            else
            {
                QualityLevel nextQualityLevel = _equipment.qualityLevel + 1;
                EquipmentData.QualitySetup qualitySetup = _equipment.equipmentData.FindQualityByLevel(nextQualityLevel);
                // The blueprint check spends nothing, so a blueprint shortage leaves iron
                // untouched. Blueprints are taken only after the iron cost succeeds.
                if (Singlton<BlueprintManager>.Instance.CanCostBlueprint(_equipment.equipmentData.equipmentTpye, qualitySetup.qualityLevel, qualitySetup.upNeedBlueprint))
                {
                    if (MonoSinglton<GameManager>.Instance.CostEquipMat(qualitySetup.upNeedMat, ""))
                    {

                        Singlton<BlueprintManager>.Instance.CostBlueprint(_equipment.equipmentData.equipmentTpye, qualitySetup.qualityLevel, qualitySetup.upNeedBlueprint);
                        MonoSinglton<GameManager>.Instance.RemoveEquipment(_equipment, isSuit);
                        // The new quality starts at level 1, which is the entry SetupEquip
                        // previewed from levelSetUps[0].
                        _equipment.qualityLevel = nextQualityLevel;
                        _equipment.equipmentLevel = 1;
                        MonoSinglton<GameManager>.Instance.GainEquipment(_equipment, isSuit);
                        succeed = true;
                        // Opens the pack UI after an advance; RefreshPack below then finds it
                        // through FindUI.
                        MonoSinglton<UIMgr>.Instance.OpenUI<UI_Pack>("UI_Pack");
                        Debug.Log("进阶成功");
                        Tea.onEvent("equipment_intensify", new Dictionary<string, object>
            {
                {"equipment_type", _equipment.equipmentData.equipmentTpye.ToString()},
                {"equipment_identity", _equipment.equipmentData.Identity},
                {"equipment_quality", _equipment.qualityLevel.ToString()},                   //装备品质
                {"equipment_level", _equipment.equipmentLevel},
                {"intensify_type", "advance"},    //强化类型：intensify/advance
            });
                    }
                    else
                    {
                        Utils.ShowSignPopups2("铁块不足");     //提示xxx不足
                    }
                }
                else
                {
                    Utils.ShowSignPopups2("图纸不足");         //提示xxx不足
                }
            }

            if (succeed)
            {
                // On a first success the effect is switched on. On a repeat within a second it
                // restarts, and the pending close is cancelled, so it hides one second after the
                // latest success.
                if (!MagicBuff.gameObject.activeInHierarchy)  //播放buff特效
                {
                    MagicBuff.gameObject.SetActive(true);
                    MagicBuff.Play();
                    // Invoke finds the method by name, so renaming CloseMagicBuff breaks the timed
                    // close silently.
                    Invoke("CloseMagicBuff", 1);
                }
                else
                {
                    MagicBuff.Stop();
                    MagicBuff.Play();
                    CancelInvoke("CloseMagicBuff");
                    Invoke("CloseMagicBuff", 1);
                }

                //播放升级音效
                MonoSinglton<SoundMgr>.Instance.PlaySound("blocking", 1f, false);
            }

            // Runs on failure too, so the owned counts and colours are redrawn after each press.
            RefreshPack();
        }

        btnUpgrade.interactable = true;
    }

    /// <summary>
    /// Called through Invoke one second after the effect starts or restarts.
    /// </summary>
    public void CloseMagicBuff()
    {
        MagicBuff.gameObject.SetActive(false);
    }



    /// <summary>
    /// Redraws this panel from the current item, then the hero and pack views. `UI_Pack` must
    /// already exist for FindUI to return it.
    /// </summary>
    public void RefreshPack()
    {
        SetupEquip(_equipment, isSuit);
        //刷新强化装备
        MonoSinglton<UIMgr>.Instance.FindUI<UI_Pack>("UI_Pack").SetUpHero();
        //刷新背包装备
        MonoSinglton<UIMgr>.Instance.FindUI<UI_Pack>("UI_Pack").SetUpPack();

    }
}
