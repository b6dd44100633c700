/*
 * Previews up to two enemies from spawn data. InitChallengeEnemyInfo takes the first two spawn
 * entries marked for preview, sets their head icons and shows the first enemy's panel. Each head
 * button switches to that enemy's health, scaled by difficulty, and up to five skill slots.
 * Tapping a skill opens a tooltip with its scaled damage and buff text, which Update hides after
 * two real seconds. With no preview enemies the whole panel slides out of view.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UI_ChallengeEnemyInfo : MonoBehaviour {
    public EnemyData EnemyData1;

    public EnemyData EnemyData2;

    public Button Enemy1;
    public Button Enemy2;

    public RectTransform EnemyInfo1;

    public RectTransform[] Enemy1Skills;

    public RectTransform EnemyInfo2;

    public RectTransform[] Enemy2Skills;

    public Text HealthText;

    public float diffcultRate = 0;

    public UI_SkillDetailDes ui_SkillDetailDes;

    /// <summary>
    /// The real-time moment the tooltip was last shown, which Update reads for the two-second
    /// auto-hide.
    /// </summary>
    private float _showSkillDetailTime = 0;
    private bool inShowSkillDetail = false;

    // Start is called before the first frame update
    void Start() {
        Enemy1.onClick.AddListener(() => { ShowEnemyInfo1(); });
        Enemy2.onClick.AddListener(() => { ShowEnemyInfo2(); });

        HideSkillDetail();
    }

    /// <summary>
    /// diffcultRate is stored for the health and damage scaling done later, when panels and
    /// tooltips are shown.
    /// </summary>
    public void InitChallengeEnemyInfo(SpawnData spawnData, float diffcultRate) {
        ui_SkillDetailDes.Hide();
        this.diffcultRate = diffcultRate;
        Enemy1.gameObject.SetActive(false);
        Enemy2.gameObject.SetActive(false);
        EnemyInfo1.gameObject.SetActive(false);
        EnemyInfo2.gameObject.SetActive(false);
        HealthText.gameObject.SetActive(false);
        // Counts the preview enemies taken so far; the loop stops after the second, so any further
        // flagged entries are ignored.
        int count = 0;
        foreach (var so in spawnData.spawnList) {
            if (so.ShowChallengePreview) {
                if (count == 0) {
                    count++;
                    Enemy1.gameObject.SetActive(true);
                    EnemyData1 = MonoSinglton<GameConfigMgr>.Instance.FindEnemyDataByUid(so.EnemyIdentity);
                    Enemy1.image.sprite = EnemyData1.HeadIcon;
                }
                else if (count == 1) {
                    count++;
                    Enemy2.gameObject.SetActive(true);
                    EnemyData2 = MonoSinglton<GameConfigMgr>.Instance.FindEnemyDataByUid(so.EnemyIdentity);
                    Enemy2.image.sprite = EnemyData2.HeadIcon;
                    break;
                }
            }
        }

        if (count > 0) {
            ShowInfo();
            ShowEnemyInfo1();
        }
        else {
            HideInfo();
        }
    }

    void ShowEnemyInfo1() {
        if (EnemyData1 != null) {
            HideSkillDetail();
            // Health grows by a factor of 1.5 per difficulty step, so 1000 health at rate 2 shows
            // 1000 × 2.25 = 2250.
            HealthText.text = "血量：" + Utils.GetNumberString(EnemyData1.Health * System.Math.Pow(1.5,diffcultRate));
            HealthText.gameObject.SetActive(true);
            EnemyInfo1.gameObject.SetActive(true);
            EnemyInfo2.gameObject.SetActive(false);

            // Exactly five slots are filled or hidden, so Enemy1Skills needs at least five
            // entries, and skills past the fifth are not shown.
            for (int i = 0; i < 5; i++) {
                if (i < EnemyData1.enemySkillList.Count) {
                    var es= EnemyData1.enemySkillList[i];
                    var skillData=MonoSinglton<GameConfigMgr>.Instance.FindSkillData(es.SkillIdentity);
                    Enemy1Skills[i].Find("icon").GetComponent<Image>().sprite = es.SkillIcon;
                    Enemy1Skills[i].Find("icon/Text").GetComponent<Text>().text = skillData.skillTypeName;
                    Enemy1Skills[i].gameObject.SetActive(true);
                    var clickButton = Enemy1Skills[i].Find("icon").GetComponent<Button>();
                    // Clearing old listeners stops a slot from still opening a previous enemy's
                    // skill after the panel is rebuilt.
                    clickButton.onClick.RemoveAllListeners();
                    // This copies i for the closure. The for loop's variable is shared across
                    // iterations, so capturing it directly would give every button the final
                    // value.
                    int index = i;
                    clickButton.onClick.AddListener(
                        () => {
                            ShowSkillDetail(index, Enemy1Skills[index], EnemyData1, es);
                        }
                    );
                    
                    // Skills flagged for challenge mode get the extra effect shown on their slot.
                    if (es.SpecialInChallengeMode) {
                        Enemy1Skills[i].Find("Effect").gameObject.SetActive(true);
                    }
                    else {
                        Enemy1Skills[i].Find("Effect").gameObject.SetActive(false);
                    }
                }
                else {
                    Enemy1Skills[i].gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Works like ShowEnemyInfo1 for the second enemy, using its own panel and skill slots.
    /// </summary>
    void ShowEnemyInfo2() {
        if (EnemyData2 != null) {
            HideSkillDetail();
            HealthText.text = "血量：" +  Utils.GetNumberString(EnemyData2.Health * System.Math.Pow(1.5,diffcultRate));
            HealthText.gameObject.SetActive(true);
            EnemyInfo2.gameObject.SetActive(true);
            EnemyInfo1.gameObject.SetActive(false);
            for (int i = 0; i < 5; i++) {
                if (i < EnemyData2.enemySkillList.Count) {
                    
                    var es= EnemyData2.enemySkillList[i];
                    var skillData=MonoSinglton<GameConfigMgr>.Instance.FindSkillData(es.SkillIdentity);
                    Enemy2Skills[i].Find("icon").GetComponent<Image>().sprite = es.SkillIcon;
                    Enemy2Skills[i].Find("icon/Text").GetComponent<Text>().text = skillData.skillTypeName;
                    Enemy2Skills[i].gameObject.SetActive(true);
                    var clickButton = Enemy2Skills[i].Find("icon").GetComponent<Button>();
                    clickButton.onClick.RemoveAllListeners();
                    int index = i;
                    
                    clickButton.onClick.AddListener(
                        () => {
                            ShowSkillDetail(index, Enemy2Skills[index], EnemyData2, es);
                        }
                    );
                    if (es.SpecialInChallengeMode) {
                        Enemy2Skills[i].Find("Effect").gameObject.SetActive(true);
                    }
                    else {
                        Enemy2Skills[i].Find("Effect").gameObject.SetActive(false);
                    }
                }
                else {
                    Enemy2Skills[i].gameObject.SetActive(false);
                }
            }
        }
    }

    void ShowSkillDetail(int index, RectTransform rect, EnemyData enemy, EnemyData.EnemySkill es) {
        var skillData = MonoSinglton<GameConfigMgr>.Instance.FindSkillData(es.SkillIdentity);
        // Damage is attack × 1.5^difficulty × skill rate, so attack 100, rate 1 and SkillRate 2
        // give 300. The second argument here is always 0.
        ui_SkillDetailDes.SetInfo(skillData.skillName, 0, enemy.Attack * System.Math.Pow(1.5, diffcultRate) * es.SkillRate
        ,BuffHelper.GetBuffDesString(es.buffData));
        // Placement depends on the slot. The first slot shifts the tooltip 80 right, the last
        // (index 4) shifts it 80 left and mirrors the background horizontally, and middle slots
        // keep it centred. Every case drops it 125 below the slot and flips the background
        // vertically.
        if (index == 0) {
            ui_SkillDetailDes.SetBg(1);
            ui_SkillDetailDes.Desbg.rectTransform.localScale = new Vector3(1, -1, 1);
            ui_SkillDetailDes.rect.position = rect.position;
            ui_SkillDetailDes.rect.anchoredPosition += new Vector2(80, -125);
        }
        else if (index == 4) {
            ui_SkillDetailDes.SetBg(2);
            ui_SkillDetailDes.Desbg.rectTransform.localScale = new Vector3(-1, -1, 1);
            ui_SkillDetailDes.rect.position = rect.position;
            ui_SkillDetailDes.rect.anchoredPosition += new Vector2(-80, -125);
        }
        else {
            ui_SkillDetailDes.SetBg(0);
            ui_SkillDetailDes.Desbg.rectTransform.localScale = new Vector3(1, -1, 1);
            ui_SkillDetailDes.rect.position = rect.position;
            ui_SkillDetailDes.rect.anchoredPosition += new Vector2(0, -125);
        }

        inShowSkillDetail = true;
        _showSkillDetailTime = Time.realtimeSinceStartup;
        ui_SkillDetailDes.Show();
    }

    void HideSkillDetail() {
        inShowSkillDetail = false;
        ui_SkillDetailDes.Hide();
    }

    // Update is called once per frame
    void Update() {
        // It uses realtimeSinceStartup, so the two-second timeout still runs when Time.timeScale
        // is zero.
        if (inShowSkillDetail && Time.realtimeSinceStartup - _showSkillDetailTime >= 2) {
            HideSkillDetail();
        }
    }

    public void HideInfo() {
        // Slides the panel out to y = 1000 over half a second. ShowInfo kills this tween so that a
        // pending slide cannot move a panel that was just shown.
        GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, 1000), 0.5f, false);
    }

    public void ShowInfo() {
        GetComponent<RectTransform>().DOKill();
        GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -47.5f);
    }
}
