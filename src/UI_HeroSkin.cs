/*
 * Shows a page of hero skins and lets the player pick one that is unlocked. Awake reads the saved
 * skin index, builds the large preview and one page item per configured skin, then shows the
 * selection state. Each page change updates curHeroIndex, refreshes the select button or its lock
 * label, and rebuilds the preview. A skin is unlocked once the saved ad-watch count reaches that
 * skin's unLockAdCount. Choosing a skin saves the index and asks the pack UI and the battle
 * manager to reload the hero model.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UI_HeroSkin : UIBase
{
    public RectTransform skinContent;
    public RectTransform curHeroTransform;
    public GameObject SkinItemTemplate;
    public PageView PageView;
    public Button BtnSel;
    public GameObject HasSelect;
    public Text heroName;
    public Text heroDesc;
    public Text ADTips;
    /// <summary>
    /// Index into HeroInfos of the skin on show, which is not necessarily the saved selection; it
    /// is shared by the preview and the page callbacks.
    /// </summary>
    private int curHeroIndex;

    void Awake(){
        // Must be set before the two setup calls, because SetUpMainHero indexes HeroInfos with it
        // and SetUpGroup uses it as the first page.
        curHeroIndex = MonoSinglton<GameManager>.Instance.GetAdditionData().curHeroSkinIndex;
        SetUpMainHero();
        SetUpGroup();
        RefreshHeroState(curHeroIndex);
    }
    
    void SetUpGroup(){
        // Each page item is one third of the canvas width, so three items fit across the canvas;
        // the same width is passed to PageView as its page step.
        var width = MonoSinglton<UIMgr>.Instance.canvasWidth / 3f;
        foreach(var heroInfo in MonoSinglton<GameConfigMgr>.Instance.gameConfig.HeroSkinData.HeroInfos){
            var go = GameObject.Instantiate(SkinItemTemplate, skinContent);
            SetUpHero(heroInfo.HeroObject, go.transform.Find("HeroTrans"));
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(width, go.GetComponent<RectTransform>().rect.height);
        }

        PageView.SetUp(width);
        PageView.AutoIndex = curHeroIndex;
        // Jumps to the saved skin's page before the change handler is attached.
        PageView.pageToAutoIndex();
        PageView.OnPageChanged = (i)=>{
            curHeroIndex = i;
            RefreshHeroState(i);
            SetUpMainHero();
        };
        
    }
    
    void RefreshHeroState(int index){
        // Clears the previous listener so that refreshing again never stacks several select
        // actions on the button.
        BtnSel.onClick.RemoveAllListeners();
        // The skin that is already saved shows the fixed label in HasSelect and no button.
        if(index == MonoSinglton<GameManager>.Instance.GetAdditionData().curHeroSkinIndex){
            HasSelect.SetActive(true);
            HasSelect.GetComponentInChildren<Text>().text = "已选择";
            BtnSel.gameObject.SetActive(false);
        }else{
            var info = MonoSinglton<GameConfigMgr>.Instance.gameConfig.HeroSkinData.HeroInfos[index];
            // Unlock test. For example, with watchAdCount 2 and unLockAdCount 5 the else branch
            // shows "2/5" and hides the button; at 5 or more the button appears.
            if(MonoSinglton<GameManager>.Instance.GetAdditionData().watchAdCount >= info.unLockAdCount){
                HasSelect.SetActive(false);
                BtnSel.gameObject.SetActive(true);
                BtnSel.onClick.AddListener(()=>{
                    MonoSinglton<GameManager>.Instance.GetAdditionData().curHeroSkinIndex = index;
                    MonoSinglton<GameManager>.Instance.Save();
                    // Re-runs the refresh with the new saved index, so this page switches to the
                    // selected label and the button hides.
                    RefreshHeroState(index);
                    MonoSinglton<UIMgr>.Instance.FindUI<UI_Pack>("UI_Pack").SetUpHeroSkin();
                    MonoSinglton<BattleManager>.Instance.ReloadHeroModel();
                });
            }else{
                HasSelect.SetActive(true);
                HasSelect.GetComponentInChildren<Text>().text = string.Format("{0}/{1}", MonoSinglton<GameManager>.Instance.GetAdditionData().watchAdCount, info.unLockAdCount);
                BtnSel.gameObject.SetActive(false);
            }
        }
    }

    void SetUpHero(GameObject model, Transform parent){
        // Destroy takes effect at the end of the frame, so the child count stays stable while this
        // loop runs.
        if(parent.childCount > 0){
            for(int index = 0; index < parent.childCount; ++index){
                GameObject.Destroy(parent.GetChild(index).gameObject);
            }
        }
        var go = GameObject.Instantiate(model, parent);
        // GetComponentsInChildren includes the root, so every object in the instance, including
        // the root, is put on the UI layer; child layers are not inherited.
        var transformList = go.GetComponentsInChildren<Transform>();
        foreach(var trans in transformList){
            trans.gameObject.layer = LayerMask.NameToLayer("UI");
        }
    }

    void SetUpMainHero(){
        // Shows the skin at curHeroIndex, not the saved one, and replaces any earlier preview
        // model.
        var info = MonoSinglton<GameConfigMgr>.Instance.gameConfig.HeroSkinData.HeroInfos[curHeroIndex];
        if(curHeroTransform.childCount > 0){
            for(int index = 0; index < curHeroTransform.childCount; ++index){
                GameObject.Destroy(curHeroTransform.GetChild(index).gameObject);
            }
        }
        var go = GameObject.Instantiate(info.HeroObject, curHeroTransform);
        var transformList = go.GetComponentsInChildren<Transform>();
        foreach(var trans in transformList){
            trans.gameObject.layer = LayerMask.NameToLayer("UI");
        }
        heroName.text = info.heroName;
        // The ad hint with the required count appears only while the skin is still locked; the
        // description is set in both branches.
        if(MonoSinglton<GameManager>.Instance.GetAdditionData().watchAdCount < info.unLockAdCount){
            heroDesc.text = info.heroDesc ?? "";
            ADTips.gameObject.SetActive(true);
            ADTips.text = string.Format("观看{0}次广告解锁", info.unLockAdCount);
        }else{
            heroDesc.text = info.heroDesc ?? "";
            ADTips.gameObject.SetActive(false);
        }
    }

    public override void OnView()
    {
        base.OnView();
        // Runs with the index from before any jump below.
        RefreshHeroState(curHeroIndex);

        // When the flag is set, it is cleared and saved first, then the view jumps to
        // unlockSkinIndex and the same page-change handler is attached again.
        if(MonoSinglton<GameManager>.Instance.GetAdditionData().showSkinRed){
            MonoSinglton<GameManager>.Instance.GetAdditionData().showSkinRed = false;
            MonoSinglton<GameManager>.Instance.Save();
            curHeroIndex = MonoSinglton<GameManager>.Instance.GetAdditionData().unlockSkinIndex;
            PageView.AutoIndex = curHeroIndex;
            PageView.pageToAutoIndex();
            PageView.OnPageChanged = (i)=>{
                curHeroIndex = i;
                RefreshHeroState(i);
                SetUpMainHero();
            };
        }
    }

    public void OnBack(){
        OnDisview();
    }

    void Update(){
    }
}
