/*
 * Runs one challenge stage. Each view destroys the old skill icons, builds a fresh storage grid
 * (UI_ChallengeShortage) and equip bar (UI_ChallengeEquipment), and switches the battle manager to
 * challenge skills. UI_ChallengeManager passes the chosen stage to SetupChallenge, which stores
 * it, takes its danger degree as attackPower and fills the enemy panel. The battle button copies
 * the equipped skills' group indices, locks the layout and starts the battle. showResult opens the
 * win or lose screen 1.5 s later, and Update keeps the health text current and hides skill details
 * after 2 s.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_ChallengeMode : UIBase
{
    /// <summary>
    /// 技能布局槽
    /// </summary>
    [Header("装备布局")]
    public HorizontalLayoutGroup equipSkillGroup;
    public GridLayoutGroup storageSkillGroup;
    public UI_Skill uiSkillTemp;

    public Button BtnBack;
    public Button BtnBattle;
    public Text textHealth;

    public UI_ChallengeShortage ui_Shortage;
    public UI_ChallengeEquipment ui_Equipement;
    private ChallengeData.ChallengeItem _challenge;
    public GameObject LockFrame;

    //当前配置方案下的技能序列
    public int[] skillIndexForGroup = new int[5];

    /// <summary>
    /// 是否在战斗中
    /// </summary>
    private bool inBattle;

    [Header("武功细节显示")]
    public UI_SkillDetailDes pcSkillDetailDes;
    public UI_SkillDetailDes enSkillDetailDes;

    [Header("挑战敌人信息")]
    public UI_ChallengeEnemyInfo ui_challengeEnemyInfo;




    private void Awake()
    {
        // Equip-row spacing: the width left after 510 and 100 more units, split into five gaps. A
        // 720 canvas gives (720 − 610) / 5 = 22.
        float hor_offset = (MonoSinglton<UIMgr>.Instance.canvasWidth - 510 -  100) / 5.0f;
        equipSkillGroup.spacing = hor_offset;

        // Canvases narrower than 712 shrink the storage cells to fit six per row at (width − 40) /
        // 6, for example 94 for 604. Wider canvases keep the cell size and widen the gaps instead,
        // for example (800 − 712) / 6 ≈ 14.7.
        if(712> MonoSinglton<UIMgr>.Instance.canvasWidth)
        {
            float size = (MonoSinglton<UIMgr>.Instance.canvasWidth - 40) / 6.0f;
            storageSkillGroup.cellSize = new Vector2(size,size);
            storageSkillGroup.spacing = new Vector2(3, 15);
        }
        else
        {
            float hor_offset1 = (MonoSinglton<UIMgr>.Instance.canvasWidth - 612 - 100) / 6.0f;
            storageSkillGroup.spacing = new Vector2(hor_offset1, 15);
        }
        BtnBack.onClick.AddListener(Back);
        // Ignored during the guide. Otherwise it hides the enemy panel and itself, starts the
        // battle and sets inBattle, which makes Back show the lose screen instead of returning.
        BtnBattle.onClick.AddListener(()=> {
            if (MonoSinglton<GuideManager>.Instance.inGuide)
                return;
            ui_challengeEnemyInfo.HideInfo();
            BtnBattle.gameObject.SetActive(false);
            BeginBattle();
            inBattle = true; });

    }

    public override void OnView()
    {
        base.OnView();

        //设置挑战模式的武功方案

        inBattle = false;

        LockFrame.SetActive(false);
        MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main").HideUI(true);
        // Destroys the skill icons left in the equip slots from the previous view.
        if(equipSkillGroup.transform.GetComponentsInChildren<UI_Skill>()!=null && equipSkillGroup.transform.GetComponentsInChildren<UI_Skill>().Length!=0)
        {
            foreach(UI_Skill skill in equipSkillGroup.transform.GetComponentsInChildren<UI_Skill>())
            {
                Destroy(skill.gameObject);
            }
        }

        if (storageSkillGroup.transform.GetComponentsInChildren<UI_Skill>() != null && storageSkillGroup.transform.GetComponentsInChildren<UI_Skill>().Length != 0)
        {
            foreach (UI_Skill skill in storageSkillGroup.transform.GetComponentsInChildren<UI_Skill>())
            {
                Destroy(skill.gameObject);
            }
        }

        // A new storage object is built on every view, so its slot list and skill map start empty.
        // HostUI lets it reach the skill template and the host transform.
        ui_Shortage = new UI_ChallengeShortage()
        {
            content = storageSkillGroup,
            HostUI = this
        };
        ui_Shortage.SetupShortage();

        ui_Equipement = new UI_ChallengeEquipment()
        {
            content = equipSkillGroup
        };
        ui_Equipement.SetupEquip();


        // Hands the battle over to challenge-mode skills once both layouts are built.
        MonoSinglton<BattleManager>.Instance.ChangeChallengeSkill();

        HideSkillDetail();

    }

    public override void OnDisview()
    {
        // Unlocks the layout and brings the battle button back for the next stage.
        LockFrame.SetActive(false);
        BtnBattle.gameObject.SetActive(true);
        base.OnDisview();

    }
    [HideInInspector]
    public float attackPower = 1.0f;
    /// <summary>
    /// Must run after this screen is opened and before battle, because BeginBattle reads
    /// challengeSpawnId from the stored item.
    /// </summary>
    public void SetupChallenge(ChallengeData.ChallengeItem item)
    {
        _challenge = item;
        attackPower = _challenge.dangerDegree;
        SpawnData spawndata = MonoSinglton<GameConfigMgr>.Instance.FindSpawnData(item.challengeSpawnId);
        ui_challengeEnemyInfo.InitChallengeEnemyInfo(spawndata, item.dangerDegree);
    }

    /// <summary>
    /// 开始挑战
    /// </summary>
    public void BeginBattle()
    {
        // Records the group index of each equipped slot; an empty slot keeps whatever value an
        // earlier battle left in skillIndexForGroup.
        for(int i =0;i<ui_Equipement.SlotCount;i++)
        {
            if(ui_Equipement.equipSkills.ContainsKey(i))
            skillIndexForGroup[i] = ui_Equipement.equipSkills[i].groupIndex;
        }

        // LockFrame covers the layout during battle, and its only handler shows a notice that
        // skills can't be changed while fighting.
        LockFrame.SetActive(true);
        LockFrame.GetComponent<Button>().onClick.RemoveAllListeners();
        LockFrame.GetComponent<Button>().onClick.AddListener(()=>{
            Utils.ShowSignPopups2("挑战模式战斗中无法修改武功配置");
        });

        MonoSinglton<GameManager>.Instance.BeginChallengeBattle(_challenge.challengeSpawnId);
    }

    public void Back()
    {
        if (MonoSinglton<GuideManager>.Instance.inGuide)
            return;
        // During a battle, Back pauses and opens the lose screen, whose callback closes this
        // screen. Otherwise it reopens the map screen and then closes this one.
        if (inBattle)
        {
            MonoSinglton<GameManager>.Instance.PauseBattle();
            MonoSinglton<UIMgr>.Instance.OpenUI<UI_ChallengeLose>("UI_ChallengeLose").SetCB(() => {
                MonoSinglton<UIMgr>.Instance.CloseUI(Identity, false);
            });
        }
        else
        {
            MonoSinglton<UIMgr>.Instance.OpenUI<UI_ChallengeManager>("UI_ChallengeManager");
            MonoSinglton<UIMgr>.Instance.CloseUI(Identity, false);
        }
    }

    public void showResult(bool win)
    {
        Debug.Log(string.Format("iswin  {0}", win));
        // A win counts toward the daily challenge mission at once. The win or lose screen appears
        // 1.5 s later, and each one closes this screen from its callback.
        if (win)
        {
            MonoSinglton<DailyMissionManager>.Instance.UpdateMissionCounter(DailyMissionType.PassChanllengeLevel);
            MonoSinglton<TimerManager>.Instance.ApplyTimer(1.5f, () => { 
                inBattle = false;
                MonoSinglton<UIMgr>.Instance.OpenUI<UI_ChallengeWin>("UI_ChallengeWin").ShowResult(_challenge.blueprintConfig,_challenge.ironCount, () => {
                    MonoSinglton<UIMgr>.Instance.CloseUI(Identity, false);
                });
            },true);
        }
        else
        {
            MonoSinglton<TimerManager>.Instance.ApplyTimer(1.5f, () => {
                MonoSinglton<UIMgr>.Instance.OpenUI<UI_ChallengeLose>("UI_ChallengeLose").SetCB(() => {
                    MonoSinglton<UIMgr>.Instance.CloseUI(Identity, false);
                });
            },true);
        }

        // Restores the buttons and reports the result right away, before the delayed screen opens;
        // stage_level is taken from the map screen's CurMapIndex.
        BtnBack.gameObject.SetActive(true);
        BtnBattle.gameObject.SetActive(true);
        Tea.onEvent("challage_finish", new Dictionary<string, object>()
        {
            { "stage_level",  MonoSinglton<UIMgr>.Instance.FindUI<UI_ChallengeManager>("UI_ChallengeManager").CurMapIndex },
            { "challage_level",  _challenge.challengeIndex },
            { "challage_result",  win }

        });

    }


    public void UpdateStatus()
    {
        var health = MonoSinglton<BattleManager>.Instance.playerCtl.Status.GetHealth();

        // Health above 10000 is shown as a rounded mantissa plus a moneyUnit entry. The exponent
        // is lowered by one before the lookup, and a result below zero uses no unit.
        if (health > 10000)
        {
            var exponent = 0;
            var mantissa = Utils.FormatNumber(health, ref exponent);
            exponent = exponent - 1;
            var unit = exponent >= 0 ? MonoSinglton<GameConfigMgr>.Instance.gameConfig.moneyUnit[exponent] : "";
            textHealth.text = "血量: " + Utils.RoundNumberString(mantissa) + unit;
        }
        else
        {
            textHealth.text = "血量: " + Utils.GetNumberString(health, "0");
        }
    }


    /// <summary>
    /// Plays the in-use effect on an equip slot. An empty slot uses UsingSlotEffects[0] and a
    /// filled one uses the entry at its skill's groupType value. The effect object is switched off
    /// and on so it starts again. Slots at or above SlotCount are ignored.
    /// </summary>
    public void SetCurrentUseEquip(int slotIndex)
    {
        UI_Skill ui_Skill = null;
        if(slotIndex >= ui_Equipement.SlotCount)
        {
            return;
        }
        if (ui_Equipement.equipSkills.ContainsKey(slotIndex))
            ui_Skill = ui_Equipement.equipSkills[slotIndex];
        if (ui_Skill == null)
        {
            RectTransform rf = ui_Equipement.equipSlots[slotIndex];
            UsingSlotEffects[0].transform.position = new Vector3(rf.position.x, rf.position.y, -10);
            UsingSlotEffects[0].gameObject.SetActive(false);
            UsingSlotEffects[0].gameObject.SetActive(true);

        }
        else
        {
            int index = (int)ui_Skill.groupType;
            RectTransform rf = ui_Equipement.equipSlots[slotIndex];

            UsingSlotEffects[index].transform.position = new Vector3(rf.position.x, rf.position.y, -10);
            UsingSlotEffects[index].gameObject.SetActive(false);
            UsingSlotEffects[index].gameObject.SetActive(true);
        }
        playingEquipEffect = true;

    }

    [Header("使用中技能特效")]
    public RectTransform[] UsingSlotEffects;
    private bool playingEquipEffect;
    /// <summary>
    /// Puts the detail panel over rect and shifts it up 125, plus 80 right for toward 1 or 80 left
    /// for toward 2. Any other toward value adds no sideways shift. The stored time drives the 2 s
    /// auto-hide in Update and uses realtimeSinceStartup, which Time.timeScale does not affect.
    /// </summary>
    public void ShowSkillDetail(string name, int star, double atk, string effect, RectTransform rect, int toward = 0)
    {
        pcSkillDetailDes.rect.position = rect.position;
        if (toward == 0)
        {
            pcSkillDetailDes.rect.anchoredPosition += new Vector2(0, 125);
        }
        else if (toward == 1)
        {
            pcSkillDetailDes.rect.anchoredPosition += new Vector2(80, 125);
        }
        else if (toward == 2)
        {
            pcSkillDetailDes.rect.anchoredPosition += new Vector2(-80, 125);
        }
        pcSkillDetailDes.SetBg(toward);
        pcSkillDetailDes.Show();
        pcSkillDetailDes.SetInfo(name, star, atk, effect);
        _showSkillDetailTime = Time.realtimeSinceStartup;
        inShowSkillDetail = true;
   
    }
    private float _showSkillDetailTime;
    private bool inShowSkillDetail = false;
    public void HideSkillDetail()
    {
        // The auto-hide flag is cleared even if the panel is already hidden.
        inShowSkillDetail = false;
        if (pcSkillDetailDes.gameObject.activeSelf)
        {
            pcSkillDetailDes.Hide();
        }
    }

    void Update()
    {
        // Health text is refreshed every frame.
        UpdateStatus();
        if (inShowSkillDetail &&Time.realtimeSinceStartup - _showSkillDetailTime >= 2)
        {
            HideSkillDetail();
        }
    }
}
