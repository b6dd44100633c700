/*
 * Presents a newly obtained skill with its attack, health, name, type name and a preview, pausing
 * the battle while open and resuming it on close. SetNewSkill fills the view from a text key.
 * Closing through the get button also hides the shared skill preview that SetNewSkill turned on.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_NewSkill : UIBase
{
    public Button uiGetButton;
    public Text uiAttack;
    public Text uiHealth;
    public Image uiLight;
    public Image uiSkillIcon;
    public Text uiSkillName;
    public Text uiSkillLv;

    public Text uiSkillShortName;
    public RectTransform skillEffect;

    private SkillData newSkillData;

    // Start is called before the first frame update
    void Start()
    {
        uiGetButton.onClick.AddListener(() => 
        {
            MonoSinglton<UIMgr>.Instance.CloseUI(Identity);
        });
    }
    public override void OnView()
    {
        base.OnView();
        transform.SetAsLastSibling();
        MonoSinglton<GameManager>.Instance.PauseBattle();
    }

    public override void OnDisview()
    {
        base.OnDisview();
        MonoSinglton<GameManager>.Instance.skillPreview_1.SetActive(false);
        MonoSinglton<GameManager>.Instance.ResumeBattle();
    }

    public void SetNewSkill(string skill)
    {
        // The key has the form group#rank, where the first part is parsed as a GroupType name and
        // the second as an integer rank; a missing or invalid part throws.
        string[] skilltxtlist = skill.Split('#');
        SkillGroupData.GroupType kind = (SkillGroupData.GroupType)System.Enum.Parse(typeof(SkillGroupData.GroupType), skilltxtlist[0]);
        int rank = int.Parse(skilltxtlist[1]);
        var skillGroup = MonoSinglton<GameManager>.Instance.GetSkillGroup(kind);
        var skillData = skillGroup.GetSingleSkillData(rank);
        uiSkillIcon.sprite = skillGroup.GetIcon(rank);



        uiAttack.text = $"攻击：{skillData.BaseAttack}";
        uiHealth.text = $"血量：{skillData.BaseHealth}";
        uiSkillName.text = skillData.skillData.skillName;
        uiSkillShortName.text = skillData.skillData.skillTypeName;

        // skillPreview_1 is shared through GameManager, which is why OnDisview switches it off
        // again.
        MonoSinglton<GameManager>.Instance.skillPreview_1.ShowSkill(skillData.skillData);
        MonoSinglton<GameManager>.Instance.skillPreview_1.SetActive(true);
    }
} 
