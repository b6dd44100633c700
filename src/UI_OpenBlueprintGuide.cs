/*
 * Runs a fixed, click-driven equipment tutorial as an overlay on top of the real panels: open the
 * pack, pick the first blueprint, choose a craft item, preview its properties, craft it, and equip
 * it. Each step clones a real control from another open UI onto this overlay at the same position
 * and scale. It rewires the clone's click to the next step, then moves the bobbing Thumb pointer
 * and the hint box next to it. Steps are chained by clicks and TimerManager delays, and each one
 * reads the panel references stored by the step before it. OnView pauses battle and blocks saving;
 * OnDisview lifts the block and saves.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UI_OpenBlueprintGuide : UIBase {

    /// <summary>
    /// The one pointer reused by every step; each step kills its tween before moving it so that
    /// loops never stack.
    /// </summary>
    public RectTransform Thumb;
    public RectTransform hintRect;
    public Text hintText;
    /// <summary>
    /// Public, but OnView overwrites it with a runtime clone; later steps do the same for
    /// blueprint, makeEquipTemp, makeButton and equipButton.
    /// </summary>
    public Button packButton;
    public UI_Blueprint blueprint;
    public MakeEquipTemp makeEquipTemp;
    public Button makeButton;
    public Button equipButton;
    public Button backButton;
    /// <summary>
    /// Set by earlier steps and read by later ones, so the steps must run in order.
    /// </summary>
    UI_Pack ui_Pack;
    UI_MakeEquipment ui_MakeEquipment;
    UI_EquipDetail ui_EquipDetail;

    // Start is called before the first frame update
    void Start() {

    }
    public override void OnView() {
        base.OnView();
        MonoSinglton<GameManager>.Instance.PauseBattle();
        MonoSinglton<GameManager>.Instance.SetCanSave(false);
        // Adds -300 to z on every OnView call, so repeated views keep moving the overlay further
        // along z.
        GetComponent<RectTransform>().anchoredPosition3D=GetComponent<RectTransform>().anchoredPosition3D+new Vector3(0,0,-300);
        UI_Main ui_main=MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main");
        // The clone is parented to this overlay and placed over the original; RemoveAllListeners
        // drops only runtime listeners, so the clone's click goes to onOpenPack.
        packButton = Instantiate(ui_main.PackButton.gameObject,transform).GetComponent<Button>();
        packButton.image.rectTransform.position=ui_main.PackButton.transform.position;
        packButton.image.rectTransform.localScale=ui_main.PackButton.transform.localScale;

        packButton.onClick.RemoveAllListeners();
        packButton.onClick.AddListener(onOpenPack);

        // Puts the pointer 70 units below the target, then yoyos it 10 units further down every
        // second, forever; a target at y=0 bobs between -70 and -80.
        Thumb.DOKill();
        Thumb.transform.position=packButton.transform.position;
        Thumb.anchoredPosition+=new Vector2(0,-70);
        Thumb.DOAnchorPos(Thumb.anchoredPosition+new Vector2(0,-10),1).SetLoops(-1,LoopType.Yoyo);
        Thumb.gameObject.SetActive(true);

        // The hint sits 150 right and 150 below the pointer's resting point.
        hintRect.anchoredPosition=Thumb.anchoredPosition+new Vector2(150,-150);

        ShowHint("装备系统已开启");

        // Paired with SetInGuide(false) in OnDisview.
        MonoSinglton<GuideManager>.Instance.SetInGuide(true);
    }

    void onOpenPack(){
        ui_Pack=MonoSinglton<UIMgr>.Instance.OpenUI<UI_Pack>("UI_Pack");
        packButton.gameObject.SetActive(false);
        Thumb.gameObject.SetActive(false);
        HideHint();
        // Keeps this overlay after the newly opened panel in sibling order, so it draws on top
        // when they share a parent.
        transform.SetAsLastSibling();
        // The half-second delay gives the pack time to fill its groups before onSelBlueprint reads
        // them.
        MonoSinglton<TimerManager>.Instance.ApplyTimer(0.5f,onSelBlueprint);
    }
    
    void onSelBlueprint(){
        // GetChild(0) requires the pack to hold at least one blueprint entry.
        UI_Blueprint b=ui_Pack.BlueprintGroup.transform.GetChild(0).GetComponent<UI_Blueprint>();
        blueprint = Instantiate(b.gameObject,transform).GetComponent<UI_Blueprint>();
        blueprint.transform.position=b.transform.position;
        blueprint.transform.localScale=b.transform.localScale;
        // sizeDelta is copied because the clone sits under a different parent and would otherwise
        // keep its prefab size.
        blueprint.GetComponent<RectTransform>().sizeDelta=b.GetComponent<RectTransform>().sizeDelta;
        blueprint.button.onClick.RemoveAllListeners();
        blueprint.button.onClick.AddListener(onOpenMakeEquipment);

        Thumb.DOKill();
        Thumb.transform.position=blueprint.transform.position;
        Thumb.anchoredPosition+=new Vector2(0,-70);
        Thumb.DOAnchorPos(Thumb.anchoredPosition+new Vector2(0,-10),1).SetLoops(-1,LoopType.Yoyo);
        Thumb.gameObject.SetActive(true);

        hintRect.anchoredPosition=Thumb.anchoredPosition+new Vector2(125,-125);

        ShowHint("恭喜你获得一份珍贵的凡兵图录，现在点击图录来打造你的专属武器吧");
    }

    void onOpenMakeEquipment(){
        // Runs the blueprint's own click on the clone; the lines that follow expect
        // UI_MakeEquipment to be findable afterwards.
        blueprint.onClick();
        blueprint.gameObject.SetActive(false);
        HideHint();
        Thumb.gameObject.SetActive(false);
        transform.SetAsLastSibling();
        ui_MakeEquipment=MonoSinglton<UIMgr>.Instance.FindUI<UI_MakeEquipment>("UI_MakeEquipment");
        MonoSinglton<TimerManager>.Instance.ApplyTimer(0.5f,()=>{
            // Uses the second child of Content, so Content needs at least two children when the
            // timer fires.
            MakeEquipTemp m=ui_MakeEquipment.Content.transform.GetChild(1).GetComponent<MakeEquipTemp>();
            makeEquipTemp = Instantiate(m.gameObject,transform).GetComponent<MakeEquipTemp>();
            makeEquipTemp.transform.position=m.transform.position;
            makeEquipTemp.transform.localScale=m.transform.localScale;
            makeEquipTemp.GetComponent<RectTransform>().sizeDelta=m.GetComponent<RectTransform>().sizeDelta;
            makeEquipTemp.selButton.onClick.RemoveAllListeners();
            makeEquipTemp.selButton.onClick.AddListener(onSelEq);

            Thumb.DOKill();
            Thumb.transform.position=makeEquipTemp.transform.position;
            Thumb.anchoredPosition+=new Vector2(0,-70);
            Thumb.DOAnchorPos(Thumb.anchoredPosition+new Vector2(0,-10),1).SetLoops(-1,LoopType.Yoyo);
            Thumb.gameObject.SetActive(true);
            
            hintRect.anchoredPosition=Thumb.anchoredPosition+new Vector2(0,-125);
            ShowHint("图纸可以打造四种不同的装备，点击可以切换打造的装备");
        });
    }

    void onSelEq(){
        // The clone keeps the original's index, so the real panel selects the same entry.
        ui_MakeEquipment.SelectMakeItem(makeEquipTemp.index);
        makeEquipTemp.gameObject.SetActive(false);
        HideHint();
        Thumb.gameObject.SetActive(false);

        Thumb.DOKill();
        // A y scale of -1 flips the pointer; the offsets then go upward (+125) instead of
        // downward. Later steps set the same flip again.
        Thumb.transform.localScale=new Vector3(1,-1,1);
        Thumb.transform.position=ui_MakeEquipment.propertityTexts[0].transform.position;
        Thumb.anchoredPosition+=new Vector2(30,125);
        Thumb.DOAnchorPos(Thumb.anchoredPosition+new Vector2(0,-10),1).SetLoops(-1,LoopType.Yoyo);
        Thumb.gameObject.SetActive(true);
        
        hintRect.anchoredPosition=Thumb.anchoredPosition+new Vector2(0,125);

        ShowHint("这里是对应装备属性的预览，在打造之前要注意看清楚装备对应加成的功法");

        // The property preview advances on its own after three seconds, with no click needed.
        MonoSinglton<TimerManager>.Instance.ApplyTimer(3,onShowPro);
    }

    void onShowPro(){
        // Grants exactly the material count that the selected item's quality needs, then refreshes
        // the text so the craft button can be used.
        int mats = ui_MakeEquipment.makeEquips[ui_MakeEquipment.curSelIndex].qualitySetup.gainNeedMat;
        MonoSinglton<GameManager>.Instance.GainEquipMat(mats,"");
        ui_MakeEquipment.RefreshMatText();

        HideHint();
        Thumb.gameObject.SetActive(false);

        Button b = ui_MakeEquipment.makeButton;
        makeButton = Instantiate(b.gameObject,transform).GetComponent<Button>();
        makeButton.transform.position=b.transform.position;
        makeButton.transform.localScale=b.transform.localScale;
        makeButton.GetComponent<RectTransform>().sizeDelta=b.GetComponent<RectTransform>().sizeDelta;
        makeButton.onClick.RemoveAllListeners();
        makeButton.onClick.AddListener(onMakeEquip);

        Thumb.DOKill();
        Thumb.transform.localScale=new Vector3(1,-1,1);
        Thumb.transform.position=makeButton.transform.position;
        Thumb.anchoredPosition+=new Vector2(0,150);
        Thumb.DOAnchorPos(Thumb.anchoredPosition+new Vector2(0,-10),1).SetLoops(-1,LoopType.Yoyo);
        Thumb.gameObject.SetActive(true);
        hintRect.anchoredPosition=Thumb.anchoredPosition+new Vector2(0,125);

        ShowHint("这里是打造需要的材料，点击打造按钮即可打造对应装备");
    }

    void onMakeEquip(){
        // After crafting, the detail of the pack's first item is opened, and its equip button
        // becomes the next target.
        ui_MakeEquipment.MakeItem();
        makeButton.gameObject.SetActive(false);
        HideHint();
        Thumb.gameObject.SetActive(false);
        
        ui_Pack.PackGroup.transform.GetChild(0).GetComponent<EquipItem>().showDetail();

        transform.SetAsLastSibling();
        ui_EquipDetail = MonoSinglton<UIMgr>.Instance.FindUI<UI_EquipDetail>("UI_EquipDetail");
        Button b = ui_EquipDetail.btnSuit;
        equipButton = Instantiate(b.gameObject,transform).GetComponent<Button>();
        equipButton.transform.position=b.transform.position;
        equipButton.transform.localScale=b.transform.localScale;
        equipButton.GetComponent<RectTransform>().sizeDelta=b.GetComponent<RectTransform>().sizeDelta;

        // Turns off the first inspector-set listener, which RemoveAllListeners leaves in place;
        // this needs the button to have at least one.
        equipButton.onClick.SetPersistentListenerState(0,UnityEngine.Events.UnityEventCallState.Off);
        equipButton.onClick.RemoveAllListeners();
        equipButton.onClick.AddListener(onFinish);

        Thumb.DOKill();
        Thumb.transform.localScale=new Vector3(1,-1,1);
        Thumb.transform.position=equipButton.transform.position;
        Thumb.anchoredPosition+=new Vector2(0,70);
        Thumb.DOAnchorPos(Thumb.anchoredPosition+new Vector2(0,-10),1).SetLoops(-1,LoopType.Yoyo);
        Thumb.gameObject.SetActive(true);

        hintRect.anchoredPosition=Thumb.anchoredPosition+new Vector2(30,125);

        ShowHint("恭喜成功打造装备，点击装备按钮即可使用");
    }

    void onFinish(){
        ui_EquipDetail.Suit();
        
        // Closes the guide and the pack, marks this guide finished, and clears the equipment-guide
        // flag.
        MonoSinglton<UIMgr>.Instance.CloseUI(Identity,true);
        MonoSinglton<UIMgr>.Instance.CloseUI("UI_Pack",false);

        MonoSinglton<GuideManager>.Instance.FinishConditionGuide(GuideManager.ConditionGuideState.OpenBlueprintGuide);

        MonoSinglton<GameManager>.Instance.ShowEQGuide=false;
    }

    /// <summary>
    /// Undoes OnView's save block and guide flag, then saves at once.
    /// </summary>
    public override void OnDisview() {
        base.OnDisview();
        MonoSinglton<GuideManager>.Instance.SetInGuide(false);
        MonoSinglton<GameManager>.Instance.SetCanSave(true);
        MonoSinglton<GameManager>.Instance.Save();
    }

    /// <summary>
    /// The hint box is shown and hidden as a whole; only its text changes between steps.
    /// </summary>
    void ShowHint(string text){
        hintRect.gameObject.SetActive(true);
        hintText.text=text;
    }

    void HideHint(){
        hintRect.gameObject.SetActive(false);
    }
}
