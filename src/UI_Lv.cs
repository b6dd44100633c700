/*
 * Level panel that shows the icon and name for the player's level, base attack and health, and a
 * live experience bar. The level-up button is enabled only while GameManager reports a level-up is
 * possible. Pressing it closes the panel, and the battle ends shortly after.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Lv: UIBase
{
	public Button backButton;
	public Image lvIcon;
	public Text lvDesText;
	public Image expFillImage;
	public Text statusText;
	public Button lvupButton;

	void Start(){
		backButton.onClick.AddListener(onBack);
		lvupButton.onClick.AddListener(onCanLvUp);
	}

	void onBack(){
		MonoSinglton<UIMgr>.Instance.CloseUI(Identity);
	}

	void onCanLvUp()
	{
		// The panel closes at once. Ending the battle and clearing enemies happens 0.35 s later
		// through the timer.
		MonoSinglton<TimerManager>.Instance.ApplyTimer(0.35f, () =>
		{
			MonoSinglton<BattleManager>.Instance.EndBattleAndClearAllEnemy();
		});
		MonoSinglton<UIMgr>.Instance.CloseUI(Identity);
	}


	public override void OnView()
	{
		base.OnView();

		// Content is filled on each OnView call, so it reflects the player level when the panel
		// opens.
		GameConfig.LevelInfo levelInfo = MonoSinglton<GameConfigMgr>.Instance.FindLevelInfo(MonoSinglton<GameManager>.Instance.GetPlayerData().level);

		lvIcon.sprite = levelInfo.levelIcon;
		lvDesText.text = levelInfo.levelName;
		statusText.text = string.Format("攻击：{0}   血量：{1}", MonoSinglton<BattleManager>.Instance.playerCtl.Status.BaseAttack, MonoSinglton<BattleManager>.Instance.playerCtl.Status.BaseHealth);
	}

	public override void OnDisview()
	{
		base.OnDisview();
	}

	void Update(){
		// The fill and the button state are updated every frame; interactable is written only when
		// it differs from GetCanLvUp.
		expFillImage.fillAmount = MonoSinglton<GameManager>.Instance.GetCurExp() / MonoSinglton<GameManager>.Instance.GetCurUpExp();
		if(MonoSinglton<GameManager>.Instance.GetCanLvUp() != lvupButton.interactable){
			lvupButton.interactable = MonoSinglton<GameManager>.Instance.GetCanLvUp();
        }
    }
}
