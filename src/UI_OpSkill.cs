/*
 * Shows one skill card of a skill group: icon, star level, material progress toward the next star,
 * lock tint and an optional level-up arrow, and opens the skill detail screen on tap. SetGroupInfo
 * fills all of this from the game manager's skill group and the game config. A looping squash
 * animation marks a new skill; the isShowSkillHintAnima flag both guards against starting it twice
 * and ends the loop when cleared, and a top-skill hint takes the badge's place while shown.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UI_OpSkill : MonoBehaviour
{
    public Button skillButton;
    public SkillGroupData.GroupType groupType;
    public int groupIndex;
    public Image iconImage;
    public Text nameImage;
    public Text skillTypeName;
    public Text startLvtext;
    public Color lockColor;
    public Image bgImage;
    public Image selectImage;
    public Image fillMatImage;
    public Text matText;
    public GameObject levelUpArrow;
    [Header("新技能提示")]
    public RectTransform newSkillHint;
    [Header("最强技能提示")]
    public RectTransform skillTopHint;

    /// <summary>
    /// True while the new-skill badge is meant to show; the timer callback checks it before each
    /// pulse.
    /// </summary>
    bool isShowSkillHintAnima;

    public void SetTopSkillHint(bool show)
    {
        skillTopHint.gameObject.SetActive(show);
        // The new-skill badge is hidden under the top hint and restored when the top hint goes,
        // but only if a new-skill hint was active.
        if (show)
        {
            if (isShowSkillHintAnima)
            {
                newSkillHint.gameObject.SetActive(false);
            }
        }
        else
        {
            if (isShowSkillHintAnima)
            {
                newSkillHint.gameObject.SetActive(true);
            }
        }

    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
        // Clears the flag so the pulse loop stops scheduling itself while the card is inactive.
        HideNewSkillHint();
    }

    // Start is called before the first frame update
    void Start()
    {
        skillButton.onClick.AddListener(SelectSkill);
    }

    private void SelectSkill()
    {
        MonoSinglton<UIMgr>.Instance.OpenUI<UI_SkillDetail>(nameof(UI_SkillDetail)).SetSkillInfo(groupType, groupIndex);
        MonoSinglton<GameManager>.Instance.RemoveNewSkill(groupType, groupIndex);
    }

    public void SetGroupInfo(SkillGroupData.GroupType groupType, int index)
    {
        SetSelected(false);
        groupIndex = index;
        this.groupType = groupType;
        SkillGroup group = MonoSinglton<GameManager>.Instance.GetSkillGroup(groupType);
        // index must be within the config's background sprite array.
        bgImage.sprite = MonoSinglton<GameConfigMgr>.Instance.gameConfig.GroupSkillBgSprites[index];
        iconImage.sprite = group.GetIcon(index);
        int lv = group.GetStarLevel(index);
        startLvtext.text = lv.ToString();

        int curMat = group.GetCurMat(groupIndex);
        int needMat = group.GetNextNeedMat(groupIndex);
        // needMat is int.MaxValue at max level; the fill is then forced to 1 below.
        fillMatImage.fillAmount = (float)curMat / needMat;

        if (needMat == int.MaxValue)
        {
            fillMatImage.fillAmount = 1;
            matText.text = "最高等级";
        }
        else
        {
            matText.text = string.Format("{0}/{1}", curMat, needMat);
        }

        SkillData skillData = null;
        if (group.isGroupUnlock(index))
        {
            skillData = group.GetSkillData(index);
            iconImage.color = Color.white;
            skillButton.interactable = true;
        }
        else
        {
            // Locked skills show their star-1 data, with the icon tinted by lockColor and the
            // button disabled.
            skillData = group.GetSkillData(index, star: 1);
            iconImage.color = lockColor;
            skillButton.interactable = false;
        }

        if (skillData != null)
        {
            nameImage.text = skillData.skillName;
            skillTypeName.text = skillData.skillTypeName;
        }
        else
        {
            Debug.Log("Get Skill Index = " + index);
        }
        // The arrow shows when enough material is stored for the next star level; at max level
        // curMat cannot reach int.MaxValue.
        levelUpArrow.SetActive(curMat >= needMat);

        if (MonoSinglton<GameManager>.Instance.isNewSkill(groupType, groupIndex))
        {
            ShowNewSkillHint();
        }
        else
        {
            HideNewSkillHint();
        }
    }

    public void SetSelected(bool selected)
    {
        selectImage.gameObject.SetActive(selected);
    }

    public void ShowNewSkillHint()
    {
        if (isShowSkillHintAnima)
        {
            return;
        }
        newSkillHint.gameObject.SetActive(true);
        isShowSkillHintAnima = true;
        NewSkillHintAnima();
    }

    void NewSkillHintAnima()
    {
        if (isShowSkillHintAnima)
        {
            // Each cycle waits 1 second, then plays three 0.1-second scale steps; OnComplete calls
            // back here, so the pulse repeats until the flag is cleared.
            MonoSinglton<TimerManager>.Instance.ApplyTimer(1, () =>
            {
                if (isShowSkillHintAnima)
                {
                    // Kills any leftover tween on the badge so two sequences never scale it at
                    // once.
                    newSkillHint.DOKill();
                    var seq = DOTween.Sequence();
                    seq.Append(newSkillHint.DOScale(new Vector3(1.5f, 1, 1), .1f));
                    seq.Append(newSkillHint.DOScale(new Vector3(1, 1.5f, 1), .1f));
                    seq.Append(newSkillHint.DOScale(Vector3.one, .1f));
                    // SetUpdate(true) runs the sequence on unscaled time, so it keeps pulsing when
                    // Time.timeScale is zero.
                    seq.SetUpdate(true).OnComplete(NewSkillHintAnima);
                }
            }, true);

        }
    }

    public void HideNewSkillHint()
    {
        if (!isShowSkillHintAnima)
        {
            return;
        }
        newSkillHint.gameObject.SetActive(false);
        isShowSkillHintAnima = false;
        // Stops a running pulse; a pending timer callback then sees the flag false and does
        // nothing.
        newSkillHint.DOKill();
    }

}
