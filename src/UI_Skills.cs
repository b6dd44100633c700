/*
 * Lists the skills of groups A, B and C and the player's two level tracks, and pauses the battle
 * while the screen is shown. Awake collects the UI_OpSkill children of each row and spaces them to
 * fit the canvas. OnView pauses the battle and runs Refresh, which marks each group's chosen and
 * strongest skill and draws both tracks from player data and the game config. OnDisview resumes
 * the battle.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Skills : UIBase
{
    public Button backButton;

    public HorizontalLayoutGroup AlayoutGroup;
    public UI_OpSkill[] AopSkill;

    public HorizontalLayoutGroup BlayoutGroup;
    public UI_OpSkill[] BopSkill;

    public HorizontalLayoutGroup ClayoutGroup;
    public UI_OpSkill[] CopSkill;

    [Header("悟性等级")]
    public Button buttonBuyLevel;
    public Text buyLevelText;
    public Text buyMatText;
    public Image buyLevelFill;
    public GameObject buyLevelArrow;

    [Header("内功等级")]
    public Button buttonShortageLevel;
    public Text shortageLevelText;
    public Text shortageMatText;
    public Image shortageLevelFill;

    /// <summary>
    /// Width assumed for each skill entry when Awake computes the spacing.
    /// </summary>
    public float opSkillSizeX = 150;

    private void Awake()
    {
        //就是图标不会大于等于爆压被切掉
        var spaceX = (MonoSinglton<UIMgr>.Instance.canvasWidth - 5 * opSkillSizeX) / 5;
        // Each array is rebuilt from the layout's children in hierarchy order, replacing any
        // assigned value, so entry i stands for skill i of the group.
        AopSkill = AlayoutGroup.GetComponentsInChildren<UI_OpSkill>();
        AlayoutGroup.spacing = spaceX;
        BopSkill = BlayoutGroup.GetComponentsInChildren<UI_OpSkill>();
        BlayoutGroup.spacing = spaceX;
        CopSkill = ClayoutGroup.GetComponentsInChildren<UI_OpSkill>();
        ClayoutGroup.spacing = spaceX;
        backButton.onClick.AddListener(Back);

        buttonBuyLevel.onClick.AddListener(openBuyLevel);
        buttonShortageLevel.onClick.AddListener(openShortageLevel);
    }

    private void openBuyLevel()
    {
        MonoSinglton<UIMgr>.Instance.OpenUI<UI_Quality>("UI_Quality");
    }

    private void openShortageLevel()
    {

    }

    private void Back()
    {
        MonoSinglton<UIMgr>.Instance.CloseUI(Identity);
    }

    /// <summary>
    /// Gives each entry its group type and index and marks the group's chosen index as selected.
    /// The top hint goes to the unlocked skill with the highest BaseAttack; because the test is
    /// &gt;=, ties go to the later index, so attacks 100, 120, 120 put the hint on index 2.
    /// </summary>
    private void RefreshOpSkill(UI_OpSkill[] opSkills, SkillGroupData.GroupType groupType)
    {
        double topAtk = 0;
        int topIndex = 0;
        var group = MonoSinglton<GameManager>.Instance.GetSkillGroup(groupType);
        for (int i = 0; i < opSkills.Length; i++)
        {
            opSkills[i].SetGroupInfo(groupType, i);
            if (group.groupIndex == i)
            {
                opSkills[i].SetSelected(true);
            }
            opSkills[i].SetTopSkillHint(false);
            if (group.isGroupUnlock(i) && group.GetSingleSkillData(i).BaseAttack >= topAtk)
            {
                topAtk = group.GetSingleSkillData(i).BaseAttack;
                topIndex = i;
            }
        }
        // topIndex stays 0 when no skill is unlocked, so the hint is shown only if that skill
        // really is unlocked.
        if (group.isGroupUnlock(topIndex))
            opSkills[topIndex].SetTopSkillHint(true);
    }

    private void Refresh()
    {
        RefreshOpSkill(AopSkill, SkillGroupData.GroupType.A);
        RefreshOpSkill(BopSkill, SkillGroupData.GroupType.B);
        RefreshOpSkill(CopSkill, SkillGroupData.GroupType.C);

        //buyLevel
        int buyLevel = MonoSinglton<GameManager>.Instance.GetPlayerData().buyLevel;
        buyLevelText.text = buyLevel.ToString();
        // The track shows the cost of the next step, which is spent at the current level, and is
        // at max from MaxBuyLevel on.
        var buyData = buyLevel < MonoSinglton<GameConfigMgr>.Instance.MaxBuyLevel ? MonoSinglton<GameConfigMgr>.Instance.FindBuyData(buyLevel) : null;
        if (buyData == null)
        {
            buyLevelFill.fillAmount = 1;
            buyMatText.text = "最高等级";
            buyLevelArrow.SetActive(false);
        }
        else
        {
            var curMat = MonoSinglton<GameManager>.Instance.GetPlayerData().buyMat;
            buyMatText.text = $"{curMat}/{buyData.NeedMat}";
            buyLevelArrow.SetActive(curMat >= buyData.NeedMat);
            buyLevelFill.fillAmount = curMat / (float)buyData.NeedMat;
        }

        int scLv = MonoSinglton<GameManager>.Instance.GetPlayerData().shortageLevel;
        int scCurMat = MonoSinglton<GameManager>.Instance.GetPlayerData().shortageMat;
        var shortageNeedMat = MonoSinglton<GameConfigMgr>.Instance.gameConfig.shortageNeedMat;
        // Out-of-range levels give a need of 0, but the check below sends every level from Count
        // upward to the max branch. Example: with five entries, level 5 shows the max label.
        int scNeedMat = scLv >= 0 && scLv < shortageNeedMat.Count ? shortageNeedMat[scLv] : 0;

        //ShortageLv
        shortageLevelText.text = scLv.ToString();

        if (scLv >= MonoSinglton<GameConfigMgr>.Instance.gameConfig.shortageNeedMat.Count)
        {
            shortageLevelFill.fillAmount = 1;
            shortageMatText.text = "最高等级";
        }
        else
        {
            shortageMatText.text = $"{scCurMat}/{scNeedMat}";
            shortageLevelFill.fillAmount = (float)scCurMat / scNeedMat;
        }
    }

    public override void OnView()
    {
        base.OnView();
        // Pausing here and resuming in OnDisview keeps the battle stopped while this screen is
        // viewed.
        MonoSinglton<GameManager>.Instance.PauseBattle();
        Refresh();
    }

    public override void OnDisview()
    {
        base.OnDisview();
        MonoSinglton<GameManager>.Instance.ResumeBattle();
    }
}
