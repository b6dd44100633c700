/*
 * Shows a blueprint for one equipment type and quality, lists every equipment of that type as a
 * selectable entry, and crafts the selected one. SetBlueprint is the entry point: it fills the
 * blueprint header, rebuilds the entries from the makeEquipTemp template under Content, and
 * selects the first entry. Selection state lives in makeEquips and curSelIndex, which
 * SelectMakeItem, RefreshMatText and MakeItem all read, so SetBlueprint must run before the make
 * button is pressed. Crafting spends blueprints and material through the managers, opens the pack
 * screen and closes this one.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_MakeEquipment : UIBase
{
    public Text BlueTitle;
    public Image BlueIconBg;
    public Image BlueIcon;
    public Text BlueDesText;

    public HorizontalLayoutGroup Content;

    /// <summary>
    /// Template that is instantiated once per equipment under Content; the template object itself
    /// is never added to makeEquips.
    /// </summary>
    public MakeEquipTemp makeEquipTemp;
    public Text needMatText;

    /// <summary>
    /// Entries built by SetMakeItem in the same order as the index each one receives, so an entry's
    /// position in this list is its selection index.
    /// </summary>
    public List<MakeEquipTemp> makeEquips;
    /// <summary>
    /// Index into makeEquips of the highlighted entry; it is reset to 0 whenever the entries are
    /// cleared.
    /// </summary>
    public int curSelIndex;

    public Button backButton;
    public Button makeButton;

    [Header("属性显示条目")]
    public Text[] propertityTexts;

    [Header("属性值条目")]
    public Text[] propertityValueTexts;

    /// <summary>
    /// Type of the blueprint being shown, kept so that MakeItem checks and spends blueprints of the
    /// same type.
    /// </summary>
    public EquipmentData.EquipmentTpye equipmentTpye;
    

    // Start is called before the first frame update
    private void Start()
    {
        backButton.onClick.AddListener(Back);
        makeButton.onClick.AddListener(MakeItem);
    }

    void Back()
    {
        MonoSinglton<UIMgr>.Instance.CloseUI(Identity);
    }

    public override void OnView()
    {
        base.OnView();
        // The battle stays paused while the crafting screen is open.
        MonoSinglton<GameManager>.Instance.PauseBattle();
    }

    public override void OnDisview()
    {
        base.OnDisview();
    }

    public void SetBlueprint(EquipmentData.EquipmentTpye equipmentTpye,QualityLevel qualityLevel)
    {
        this.equipmentTpye = equipmentTpye;
        ///设置图纸
        var blueprintData = MonoSinglton<GameConfigMgr>.Instance.blueprintData.FindBlueprintQuality(equipmentTpye, qualityLevel);
        BlueTitle.text = blueprintData.Name;
        // The quality's integer value indexes QualityIcon, so that array needs one sprite per
        // quality level, in enum order.
        BlueIconBg.sprite =MonoSinglton<GameConfigMgr>.Instance.gameConfig.QualityIcon[(int)qualityLevel];
        BlueIcon.sprite = blueprintData.Icon;
        BlueDesText.text = blueprintData.Description;

        // Old entries are removed before new ones are built, so switching blueprints never mixes
        // entries of two types.
        ClearMakeItem();
        SetMakeItem(equipmentTpye, qualityLevel);

        // Highlights the first entry and fills its properties and material text; with no entries
        // the index check in SelectMakeItem skips all of this.
        SelectMakeItem(0);
    }

    void ClearMakeItem()
    {
        makeEquips.Clear();
        curSelIndex = 0;
        // Destroy only takes effect at the end of the frame, so childCount stays the same during
        // the loop; deactivating first hides the old entries at once.
        for(int i = 0; i< Content.transform.childCount;i++)
        {
            Content.transform.GetChild(i).gameObject.SetActive(false);
            Destroy(Content.transform.GetChild(i).gameObject);
        }
    }

    void SetMakeItem(EquipmentData.EquipmentTpye equipmentTpye,QualityLevel qualityLevel)
    {
        /// 筛选出装备
        var equipList = MonoSinglton<GameConfigMgr>.Instance.FindEquipmentByType(equipmentTpye);

        int i = 0;
        foreach(var data in equipList)
        {
           // Each equipment supplies its setup for the requested quality, and the entry keeps it
           // so its properties and costs can be shown.
           EquipmentData.QualitySetup qualitySetup = data.FindQualityByLevel(qualityLevel);

            var make = Instantiate(makeEquipTemp.gameObject,Content.transform).GetComponent<MakeEquipTemp>();
            // The running counter i becomes the entry's index and matches the entry's position in
            // makeEquips.
            make.SetMakeEquip(data.Identity, qualitySetup, i, this);

            makeEquips.Add(make);
            i++;
        }
       
    }


    public void SelectMakeItem(int index)
    {
        // Indexes at or past the count are ignored. The old highlight is cleared before the new
        // one is set, so reselecting the current entry still leaves it highlighted.
        if(index < makeEquips.Count)
        {
            makeEquips[curSelIndex].SetSelect(false);
            EquipmentData.QualitySetup qualitySetup = makeEquips[index].qualitySetup;
            makeEquips[index].SetSelect(true);
            curSelIndex = index;

            // Properties come from levelSetUps[0], the first level entry of the selected quality
            // setup.
            SetPropertity(qualitySetup.levelSetUps[0]);

            RefreshMatText();
        }
    }

    public void RefreshMatText()
    {
        EquipmentData.QualitySetup qualitySetup = makeEquips[curSelIndex].qualitySetup;
        // The count is green when owned material meets or exceeds the cost and red otherwise; for
        // example, 30 owned against 50 needed shows a red "30/50".
        string colorTag = MonoSinglton<GameManager>.Instance.GetAdditionData().equipMat >= qualitySetup.gainNeedMat ? "<color=green>" : "<color=red>";
        needMatText.text = string.Format(colorTag + "{0}</color>/{1}", MonoSinglton<GameManager>.Instance.GetAdditionData().equipMat, qualitySetup.gainNeedMat);
    }

    public void SetPropertity(EquipmentData.LevelSetUp levelSetUp)
    {
        int index = 0;
        // Every property row is hidden first, so rows left from a previous selection with more
        // effects do not stay visible.
        foreach(var pro in propertityTexts)
        {
            pro.gameObject.SetActive(false);
            propertityValueTexts[index].gameObject.SetActive(false);
            index++;
        }

        index = 0;
        // One row per effect, split at commas into a name and a value, so each effect string needs
        // a comma and the effect count must fit within both row arrays.
        foreach(var effect in levelSetUp.equipmentEffects)
        {
            var str = EquipmentHelper.GetEquipmentEffectStr(effect);
            var res = str.Split(',');
            propertityTexts[index].text = res[0];
            propertityValueTexts[index].text = res[1];

            propertityTexts[index].gameObject.SetActive(true);
            propertityValueTexts[index].gameObject.SetActive(true);

            index++;
        }
        
    }

    public void MakeItem()
    {
        string identity = makeEquips[curSelIndex].equipmentIdentity;
        EquipmentData.QualitySetup qualitySetup = makeEquips[curSelIndex].qualitySetup;

        // Blueprints are checked first but spent only after CostEquipMat succeeds, so a failed
        // material check leaves the blueprints untouched.
        if(Singlton<BlueprintManager>.Instance.CanCostBlueprint(this.equipmentTpye, qualitySetup.qualityLevel, qualitySetup.gainNeedBlueprint)) 
        {
            if (MonoSinglton<GameManager>.Instance.CostEquipMat(qualitySetup.gainNeedMat))
            {
                Singlton<BlueprintManager>.Instance.CostBlueprint(this.equipmentTpye, qualitySetup.qualityLevel, qualitySetup.gainNeedBlueprint);
                MonoSinglton<GameManager>.Instance.GainEquipment(new PlayerEquipment(identity, qualitySetup.qualityLevel, 1));
                MonoSinglton<UIMgr>.Instance.OpenUI<UI_Pack>("UI_Pack");

                Dictionary<string, object> eventData = new Dictionary<string, object>
                {
                    { "equipment_type", this.equipmentTpye.ToString() },
                    { "equipment_identity", identity },
                    { "equipment_quality", qualitySetup.qualityLevel.ToString() },
                };
                // Reports the crafted type, identity and quality as an equipment_get event before
                // the screen closes.
                Tea.onEvent("equipment_get", eventData);
                Back();
            }
            else
            {
                // Material check failed; neither material nor blueprints have been spent.
                Utils.ShowSignPopups2("铁块不足");
            }
            
        }
        else
        {
            // Not enough blueprints of this type and quality; nothing has been spent.
            Utils.ShowSignPopups2("图纸不足");
        }
       
    }


}
