/*
 * Shows one skill of a skill group in detail and lets the player activate it or raise its star
 * level. SetSkillInfo reads the group from GameManager and fills in the icon, stats, material
 * progress, per-step buff texts and next-star bars. It also stores the group type and index in the
 * public fields that the button handlers use, so it has to run before those buttons are pressed. A
 * level-up saves, redraws through SetSkillInfo, and then either opens a preview screen or replays
 * the group's level-up effect.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_SkillDetail : UIBase
{
    public Button backButton;
    public Button activeSkillButton;
    public SkillGroupData.GroupType groupType;
    public int groupIndex;

    public Image skillIcon;
    public Text healthText;
    public Text attackText;
    public Text skillName;
    public Text skillTypeName;
    public Button levelUpButton;
    public Text starText;
    public Text matText_1;
    public Text matText_2;
    public Image matFill;

    public RectTransform atkBarRect;
    public RectTransform hpBarRect;
    public RectTransform curStarAtkFill;
    public RectTransform curStarHpFill;
    public RectTransform nextStarAtkFill;
    public RectTransform nextStarHpFill;
    public Text nextStarAtk;
    public Text nextStarAddAtk;
    public Text nextStarHp;
    public Text nextStarAddHp;
    public Text NextStarEffectText;    //升星的buff
    public Text[] BuffEfffectTexts;
    public RectTransform[] BuffEffectRects;
    public Image FrameBgImage;
    public RectTransform[] LevelUpEffects;
    public Image TitleBg;
    public Sprite[] TitleBgs;
    public Color NormalStarColor;
    public Color ShowAcStarColor;

    [Header("Buff图标")]
    public Image BuffIcon;  //buff类型对应灰色图标

    [Header("升级按钮描述")]
    public Text lvUpText;

    [Header("获取更多")]
    public Button getMoreButton;
    /// <summary>
    /// Star levels at which a buff row unlocks. SetEffectAlpha walks this array in order, so
    /// BuffEffectRects needs at least four entries, and SetSkillInfo writes four BuffEfffectTexts.
    /// The same 3, 6 and 10 appear in skillLevelUp, and one star earlier in isSkillEnhance.
    /// </summary>
    private int[] levelStep = new int[] { 1, 3, 6, 10 };

    private void Start()
    {
        backButton.onClick.AddListener(Back);
        activeSkillButton.onClick.AddListener(ActiveSkill);
        levelUpButton.onClick.AddListener(skillLevelUp);
        getMoreButton.onClick.AddListener(() =>
        {
            // Moving the treasure screen to last sibling draws it above its siblings under the
            // same parent.
            var ui = MonoSinglton<UIMgr>.Instance.OpenUI<UI_Treasure>("UI_Treasure");
            ui.transform.SetAsLastSibling();
        });
    }

    private void skillLevelUp()
    {
        MonoSinglton<AudioManager>.Instance.ClcickButton();
        // Read before SkillLevelUp so the preview can compare the old data with the new data read
        // afterwards.
        var skillData = MonoSinglton<GameManager>.Instance.GetSkillGroup(groupType).GetSkillData(groupIndex);
        // The cost is not checked again here; SetSkillInfo makes the button non-interactable when
        // material is short.
        MonoSinglton<GameManager>.Instance.GetSkillGroup(groupType).SkillLevelUp(groupIndex);
        MonoSinglton<GameManager>.Instance.Save();
        // Redrawing rewrites groupType and groupIndex with the same values and disables the button
        // again if the next step cannot be afforded.
        SetSkillInfo(groupType, groupIndex); //UI更新
        var newSkillData = MonoSinglton<GameManager>.Instance.GetSkillGroup(groupType).GetSkillData(groupIndex);
        int lv = MonoSinglton<GameManager>.Instance.GetSkillGroup(groupType).GetStarLevel(groupIndex);
        // Landing on star 3, 6 or 10 reaches a new buff step and opens the comparison preview. Any
        // other star replays the effect indexed by group type, so LevelUpEffects needs one entry
        // per GroupType value.
        switch (lv)
        {
            case 3:
            case 6:
            case 10:
                var nsup = MonoSinglton<UIMgr>.Instance.OpenUI<UI_NewSkillUp>("UI_NewSkillUp");
                nsup.ShowSkillPreviews(skillData, newSkillData);
                break;
            default:
                // Deactivating first makes the following activation take effect even when the
                // effect object is still active from an earlier level-up.
                LevelUpEffects[(int)groupType].gameObject.SetActive(false);
                LevelUpEffects[(int)groupType].gameObject.SetActive(true);
                break;
        }
    }

    private void ActiveSkill()
    {
        // Makes this skill the group's chosen one; UI_Skills reads it back as group.groupIndex to
        // mark the selection when it reopens.
        MonoSinglton<GameManager>.Instance.GetSkillGroup(groupType).ChangeGroupIndex(groupIndex);
        MonoSinglton<UIMgr>.Instance.CloseUI(Identity);
        MonoSinglton<UIMgr>.Instance.OpenUI<UI_Skills>("UI_Skills");
    }

    private void Back()
    {
        MonoSinglton<UIMgr>.Instance.OpenUI<UI_Skills>("UI_Skills");
        MonoSinglton<UIMgr>.Instance.CloseUI(Identity);
    }

    /// <summary>
    /// Hides every level-up effect, so an effect started on an earlier visit does not show when the
    /// screen opens.
    /// </summary>
    public override void OnView()
    {
        base.OnView();
        foreach (var item in LevelUpEffects)
        {
            item.gameObject.SetActive(false);
        }
    }

    public override void OnDisview()
    {
        base.OnDisview();
        // SetSkillInfo turns this shared preview on; turning it off here keeps it from staying
        // visible after the screen closes.
        MonoSinglton<GameManager>.Instance.skillPreview_1.SetActive(false);
    }

    /// <summary>
    /// The index selects both the skill within the group and the frame background sprite in the
    /// game config, so that sprite list must be at least as long as the group.
    /// </summary>
    public void SetSkillInfo(SkillGroupData.GroupType groupType, int index)
    {
        var group = MonoSinglton<GameManager>.Instance.GetSkillGroup(groupType);
        SkillGroupData.SingleSkillData singleSkillData = null;
        // A locked skill shows its star-1 data and cannot be activated, while an unlocked one
        // shows the data of its current star.
        if (group.isGroupUnlock(index))
        {
            singleSkillData = MonoSinglton<GameManager>.Instance.GetSkillGroup(groupType).GetSingleSkillData(index);
            activeSkillButton.interactable = true;
        }
        else
        {
            //未解锁的技能显示1星技能的属性
            singleSkillData = MonoSinglton<GameManager>.Instance.GetSkillGroup(groupType).GetSingleSkillData(index, 1);
            activeSkillButton.interactable = false;
        }
        var starLevel = group.GetStarLevel(index);
        starText.text = starLevel.ToString();
        var skillData = singleSkillData.skillData;

        MonoSinglton<GameManager>.Instance.skillPreview_1.ShowSkill(skillData);
        MonoSinglton<GameManager>.Instance.skillPreview_1.SetActive(true);
        skillIcon.sprite = MonoSinglton<GameManager>.Instance.GetSkillGroup(groupType).GetIcon(index);
        FrameBgImage.sprite = MonoSinglton<GameConfigMgr>.Instance.gameConfig.GroupSkillDetialBgSprites[index];
        healthText.text = $"血量：{singleSkillData.BaseHealth}";
        attackText.text = $"攻击：{singleSkillData.BaseAttack}";
        skillName.text = skillData.skillName;
        skillTypeName.text = skillData.skillTypeName;

        var curMat = group.GetCurMat(index);
        var needMat = group.GetNextNeedMat(index);
        // int.MaxValue from GetNextNeedMat marks the top level. The bar is drawn full, and the
        // curMat >= needMat test below then fails for any smaller count, which disables level-up.
        if (needMat == int.MaxValue)
        {
            matText_1.text = "最高等级";
            matText_2.text = "最高等级";
            matFill.fillAmount = 1;
        }
        else
        {
            matText_1.text = $"{curMat}/{needMat}";
            // The second label repeats the counts only when enough material is held; otherwise it
            // shows the shortage text. Example: 30 of 50 gives 30/50 and a fill of 0.6.
            matText_2.text = curMat >= needMat ? $"{curMat}/{needMat}" : "材料不足";
            matFill.fillAmount = curMat / (float)needMat;
        }
        levelUpButton.interactable = curMat >= needMat; //是否可升级

        // Stars 2, 5 and 9 are one below the buff steps, so the label switches to the advance
        // wording for the level-up that unlocks a new buff.
        lvUpText.text = isSkillEnhance(starLevel) ? "进阶" : "升级";

        // The next star is clamped into 1..max. At star 0 it previews star 1, and at the max star
        // it previews the max star again, so the increments below read +0. Example: star 4 with a
        // max of 10 gives 5.
        int nextStarLv = Mathf.Clamp(starLevel + 1, 1, group.MaxStarLevel(index));
        var nextStarSkillData = group.GetSingleSkillData(index, nextStarLv);
        var nor1SkillData = group.GetSingleSkillData(index, 1);
        var nor3SkillData = group.GetSingleSkillData(index, 3);
        var nor6SkillData = group.GetSingleSkillData(index, 6);
        var nor10SkillData = group.GetSingleSkillData(index, 10);

        // Each row shows the buff of its step star whatever star the skill has reached;
        // SetEffectAlpha then dims the rows not yet reached.
        BuffEfffectTexts[0].text = BuffHelper.GetBuffDesString(nor1SkillData.buffData);
        BuffEfffectTexts[1].text = BuffHelper.GetBuffDesString(nor3SkillData.buffData);
        BuffEfffectTexts[2].text = BuffHelper.GetBuffDesString(nor6SkillData.buffData);
        BuffEfffectTexts[3].text = BuffHelper.GetBuffDesString(nor10SkillData.buffData);
        SetEffectAlpha(starLevel);

        // Stored here so the button handlers act on the skill shown last.
        this.groupType = groupType;
        groupIndex = index;
        var maxSingleSkillData = group.GetSingleSkillData(index, group.MaxStarLevel(index));

        // At star 0 the bars and next-star texts keep what was drawn for the previous skill.
        if (starLevel > 0)
        {
            //下一级进度条
            float atk = (float)(nextStarSkillData.BaseAttack / maxSingleSkillData.BaseAttack) + 0.005f * nextStarSkillData.starLevel;
            nextStarAtkFill.GetComponent<Image>().fillAmount = atk;
            //当前级进度条
            float curAtk = (float)(singleSkillData.BaseAttack / maxSingleSkillData.BaseAttack) + 0.005f * singleSkillData.starLevel;
            curStarAtkFill.GetComponent<Image>().fillAmount = curAtk;

            //下一级进度条
            float hp = (float)(nextStarSkillData.BaseHealth / maxSingleSkillData.BaseHealth) + 0.005f * nextStarSkillData.starLevel;
            nextStarHpFill.GetComponent<Image>().fillAmount = hp;
            //当前级进度条
            float curhp = (float)(singleSkillData.BaseHealth / maxSingleSkillData.BaseHealth) + 0.005f * singleSkillData.starLevel;
            curStarHpFill.GetComponent<Image>().fillAmount = curhp;

            // These labels show the current values, and the add labels show the gain to the next
            // star.
            nextStarAtk.text = singleSkillData.BaseAttack.ToString();
            nextStarHp.text = singleSkillData.BaseHealth.ToString();
            nextStarAddAtk.text = "+" + (nextStarSkillData.BaseAttack - singleSkillData.BaseAttack);
            nextStarAddHp.text = "+" + (nextStarSkillData.BaseHealth - singleSkillData.BaseHealth);
            NextStarEffectText.text = string.Format(BuffHelper.GetBuffDesString(nextStarSkillData.buffData));
        }
        TitleBg.sprite = TitleBgs[(int)groupType];

        // The icon follows the buff of the next star and is hidden when the config has no icon for
        // that buff type.
        var buffIcon = MonoSinglton<GameConfigMgr>.Instance.gameConfig.GetBuffIcon(nextStarSkillData.buffData.buffType);
        if (buffIcon != null)
        {
            BuffIcon.gameObject.SetActive(true);
            BuffIcon.sprite = buffIcon.buffIcon;
        }
        else
        {
            BuffIcon.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Rows whose step is reached are fully opaque and the rest are at half alpha; only the highest
    /// reached row gets the highlight colour and outline. Example: level 7 reaches steps 1, 3 and
    /// 6, so rows 0 to 2 are opaque, row 2 is highlighted and row 3 is dimmed. Level 0 dims every
    /// row and highlights none.
    /// </summary>
    public void SetEffectAlpha(int level)
    {
        int effectIndex = -1;
        for (int i = 0; i < levelStep.Length; i++)
        {
            // Every row is reset first so a highlight from an earlier call does not remain; child
            // 1 of each row must hold a Text with an Outline.
            BuffEffectRects[i].transform.GetChild(1).GetComponent<Text>().color = NormalStarColor;
            BuffEffectRects[i].transform.GetChild(1).GetComponent<Outline>().enabled = false;
            if (level >= levelStep[i])
            {
                SetObjAlpha(BuffEffectRects[i].transform, 1);
                if (i > effectIndex)
                {
                    effectIndex = i;
                }
            }
            else
            {
                SetObjAlpha(BuffEffectRects[i].transform, 0.5f);
            }
        }

        if (effectIndex > -1)
        {
            BuffEffectRects[effectIndex].transform.GetChild(1).GetComponent<Text>().color = ShowAcStarColor;
            BuffEffectRects[effectIndex].transform.GetChild(1).GetComponent<Outline>().enabled = true;
        }
    }

    /// <summary>
    /// Keeps each colour's RGB and replaces only its alpha. GetComponentsInChildren also returns
    /// the root's own components and skips inactive children.
    /// </summary>
    private void SetObjAlpha(Transform trans, float alpha)
    {
        List<Image> imgs = new List<Image>();
        imgs.AddRange(trans.GetComponents<Image>());
        imgs.AddRange(trans.GetComponentsInChildren<Image>());
        List<Text> texts = new List<Text>();
        texts.AddRange(trans.GetComponents<Text>());
        texts.AddRange(trans.GetComponentsInChildren<Text>());

        foreach (var img in imgs)
        {
            img.color = new Color(img.color.r, img.color.g, img.color.b, alpha);
        }

        foreach (var text in texts)
        {
            text.color = new Color(text.color.r, text.color.g, text.color.b, alpha);
        }
    }

    /// <summary>
    /// True for the star just before each buff step (3, 6 and 10), that is, when the coming
    /// level-up is an advancement.
    /// </summary>
    public bool isSkillEnhance(int starLevel)
    {
        switch (starLevel)
        {
            //状态升级，这时有buff的效果
            case 2:
            case 5:
            case 9:
                return true;
            default:
                return false;
        }
    }
}
