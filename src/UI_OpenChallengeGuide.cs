/*
 * Runs a challenge-mode tutorial on an overlay in the same pattern: clone the main challenge
 * button, then the level button, then the first shortage skill. Each clone forwards its click to
 * the next step, with a half-second delay after each panel opens. The last step leaves the real
 * challenge screen usable but locks it to a single drag demo. onFinish restores the tags and drag
 * state and closes the guide; OnDisview re-enables saving and saves.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UI_OpenChallengeGuide : UIBase {
    public RectTransform Thumb;
    public RectTransform hintRect;
    public Button challengeButton;
    public Text hintText;
    UI_Main ui_main;
    UI_ChallengeManager ui_ChallengeManager;
    /// <summary>
    /// Clone of the challenge panel's level button, created in onShowLvSel.
    /// </summary>
    Button lvButton;
    UI_ChallengeMode ui_ChallengeMode;
    /// <summary>
    /// Clone of the first shortage skill; its pointer-click callback advances the guide instead of
    /// starting a drag.
    /// </summary>
    UI_Skill showSkill;

    // Start is called before the first frame update
    void Start() {

    }

    public override void OnView() {
        base.OnView();
        MonoSinglton<GameManager>.Instance.PauseBattle();
        MonoSinglton<GameManager>.Instance.SetCanSave(false);
        ui_main=MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main");
        challengeButton = Instantiate(ui_main.ChallengeButton.gameObject,transform).GetComponent<Button>();
        challengeButton.image.rectTransform.position=ui_main.ChallengeButton.transform.position;
        challengeButton.image.rectTransform.localScale=ui_main.ChallengeButton.transform.localScale;

        challengeButton.onClick.RemoveAllListeners();
        challengeButton.onClick.AddListener(onOpenChallenge);

        Thumb.DOKill();
        // Positions from the original button, which the clone was placed over, so both give the
        // same spot.
        Thumb.transform.position=ui_main.ChallengeButton.transform.position;
        Thumb.anchoredPosition+=new Vector2(0,-70);
        Thumb.DOAnchorPos(Thumb.anchoredPosition+new Vector2(0,-10),1).SetLoops(-1,LoopType.Yoyo);
        Thumb.gameObject.SetActive(true);

        hintRect.anchoredPosition=Thumb.anchoredPosition + new Vector2(150,-150);

        ShowHint("挑战模式已开启");
        
        MonoSinglton<GuideManager>.Instance.SetInGuide(true);
    }

    void onOpenChallenge(){
        ui_ChallengeManager=MonoSinglton<UIMgr>.Instance.OpenUI<UI_ChallengeManager>("UI_ChallengeManager");
        transform.SetAsLastSibling();
        HideHint();
        Thumb.gameObject.SetActive(false);
        challengeButton.gameObject.SetActive(false);
        MonoSinglton<TimerManager>.Instance.ApplyTimer(0.5f,onShowLvSel);
    }

    void onShowLvSel(){
        Button b =ui_ChallengeManager.ui_ChallengeSwap.challengeButton;
        lvButton = Instantiate(b.gameObject,transform).GetComponent<Button>();
        lvButton.image.rectTransform.position=b.transform.position;
        lvButton.image.rectTransform.localScale=b.transform.localScale;

        lvButton.onClick.RemoveAllListeners();
        lvButton.onClick.AddListener(onLvSel);

        Thumb.DOKill();
        Thumb.transform.position=lvButton.transform.position;
        Thumb.anchoredPosition+=new Vector2(0,-70);
        Thumb.DOAnchorPos(Thumb.anchoredPosition+new Vector2(0,-10),1).SetLoops(-1,LoopType.Yoyo);
        Thumb.gameObject.SetActive(true);

        // The hint goes 100 left and 225 above the pointer's resting point.
        hintRect.anchoredPosition=Thumb.anchoredPosition + new Vector2(-100,225);

        ShowHint("现在让我们来进入挑战的第一关");
    }

    void onLvSel(){
        // The panel's own BindChallenge handles the level click; UI_ChallengeMode is then looked
        // up for the skill steps.
        ui_ChallengeManager.BindChallenge();

        ui_ChallengeMode = MonoSinglton<UIMgr>.Instance.FindUI<UI_ChallengeMode>("UI_ChallengeMode");
        transform.SetAsLastSibling();
        HideHint();
        Thumb.gameObject.SetActive(false);
        lvButton.gameObject.SetActive(false);

        MonoSinglton<TimerManager>.Instance.ApplyTimer(0.5f,onShowSkillDetail);
    }

    void onShowSkillDetail(){
        // shortageSkills is keyed by slot index, so entry 0 must exist when the timer fires.
        UI_Skill old = ui_ChallengeMode.ui_Shortage.shortageSkills[0];
        showSkill = Instantiate(old.gameObject,transform).GetComponent<UI_Skill>();
        showSkill.rectTrans.position=old.rectTrans.position;
        showSkill.rectTrans.localScale=old.rectTrans.localScale;
        // Dragging is disabled so that the clone only reacts to the click.
        showSkill.SetCanDrag(false);
        showSkill.onPointClickCB=onShowDragSkill;

        Thumb.DOKill();
        Thumb.transform.position=showSkill.transform.position;
        Thumb.anchoredPosition+=new Vector2(0,-70);
        Thumb.DOAnchorPos(Thumb.anchoredPosition+new Vector2(0,-10),1).SetLoops(-1,LoopType.Yoyo);
        Thumb.gameObject.SetActive(true);

        hintRect.anchoredPosition=Thumb.anchoredPosition + new Vector2(150,250);
        ShowHint("点击武功可以查看详细信息");
    }

    void onShowDragSkill(){
        // Turning off this overlay's Image stops it from drawing and catching raycasts, which
        // exposes the real challenge screen below.
        GetComponent<Image>().enabled=false;
        showSkill.gameObject.SetActive(false);
        HideHint();
        Thumb.gameObject.SetActive(false);
        
        // Starting at 1 leaves slot 0, its skill, and equip slot 0 with their tags and drag state,
        // so only that one pair stays usable. Empty slots have no skill entry, so they are checked
        // with ContainsKey.
        for(int i=1;i<ui_ChallengeMode.ui_Shortage.shortageSlots.Count;i++){
            if (ui_ChallengeMode.ui_Shortage.shortageSkills.ContainsKey(i)) {
                ui_ChallengeMode.ui_Shortage.shortageSkills[i].SetCanDrag(false);
                ui_ChallengeMode.ui_Shortage.shortageSkills[i].tag="Untagged";
            }
            ui_ChallengeMode.ui_Shortage.shortageSlots[i].tag="Untagged";
        }
        for(int i=1;i<ui_ChallengeMode.ui_Equipement.equipSlots.Count;i++){
            ui_ChallengeMode.ui_Equipement.equipSlots[i].tag="Untagged";
        }
        
        Thumb.DOKill();
        Thumb.transform.position=ui_ChallengeMode.ui_Shortage.shortageSlots[0].position;
        // Restart loops make the pointer slide from shortage slot 0 to equip slot 0 again and
        // again, acting out the drag.
        Thumb.DOMove(ui_ChallengeMode.ui_Equipement.equipSlots[0].position,1).SetLoops(-1,LoopType.Restart);
        Thumb.gameObject.SetActive(true);

        // The hint is placed by world position at the battle button, then moved 150 up in anchored
        // space.
        hintRect.position=ui_ChallengeMode.BtnBattle.image.rectTransform.position;
        hintRect.anchoredPosition+=new Vector2(0,150);

        ShowHint("战斗前你可以配置武功，每个武功只能使用一次，配置好了点击下方的开始战斗按钮即可");
    }

    public void onFinish(){
        // Starts at 0, so the kept pair is also reset; the tag strings must match the ones the
        // drag code checks.
        for(int i=0;i<ui_ChallengeMode.ui_Shortage.shortageSlots.Count;i++){
            if (ui_ChallengeMode.ui_Shortage.shortageSkills.ContainsKey(i)) {
                ui_ChallengeMode.ui_Shortage.shortageSkills[i].SetCanDrag(true);
                ui_ChallengeMode.ui_Shortage.shortageSkills[i].tag="SkillUI";
            }
            ui_ChallengeMode.ui_Shortage.shortageSlots[i].tag="ShortageSlot";
        }
        for(int i=0;i<ui_ChallengeMode.ui_Equipement.equipSlots.Count;i++){
            ui_ChallengeMode.ui_Equipement.equipSlots[i].tag="EqupeSlot";
        }
        MonoSinglton<UIMgr>.Instance.CloseUI(Identity,true);
        MonoSinglton<GuideManager>.Instance.FinishConditionGuide(GuideManager.ConditionGuideState.OpenChallengeGuide);
    }

    /// <summary>
    /// Mirrors OnView: clears the guide flag, allows saving again and saves right away.
    /// </summary>
    public override void OnDisview() {
        base.OnDisview();
        MonoSinglton<GuideManager>.Instance.SetInGuide(false);
        MonoSinglton<GameManager>.Instance.SetCanSave(true);
        MonoSinglton<GameManager>.Instance.Save();
    }

    void ShowHint(string text){
        hintRect.gameObject.SetActive(true);
        hintText.text=text;
    }

    void HideHint(){
        hintRect.gameObject.SetActive(false);
    }
}
