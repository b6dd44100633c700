/*
 * A revive prompt for the current scene level. After a completed rewarded ad, the level continues.
 * Declining records the level ID as failedBossLevel and reports the battle as failed. OnView
 * pauses the battle and starts a 10-second window, and if reborn is not pressed in that time,
 * Update declines automatically.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Reborn : UIBase {

    public Button rebornButton;
    public Button backButton;

    private bool autoDecline;

    /// <summary>
    /// realtimeSinceStartup ignores the time scale, so the window keeps counting while the battle
    /// is paused.
    /// </summary>
    private float _openOnViewTime;
    void Start() {
        backButton.onClick.AddListener(onCancelReborn);
        rebornButton.onClick.AddListener(onReborn);
    }

    void onReborn() {
        if (!GDTAD.couldShow()) {
            UI_Tips.ShowTips("");
            return;
        }

        GDTAD.ADFinishCallBack = (adComplete) => {
            if (!adComplete) {
                return;
            }
            MonoSinglton<UIMgr>.Instance.CloseUI(Identity);
            MonoSinglton<BattleManager>.Instance.ContinueCurSceneLevel();
        };
        // Pressing reborn turns off the auto-decline until the next OnView, even if the ad is then
        // aborted.
        autoDecline = false;
        GDTAD.ShowReward("reborn");
    }

    void onCancelReborn() {
        MonoSinglton<UIMgr>.Instance.CloseUI(Identity);

        SceneLevelData sceneLevelData = MonoSinglton<GameManager>.Instance.GetCurrentSceneLevel();
        // The level ID is stored before SceneBatttleFailed runs.
        MonoSinglton<GameManager>.Instance.GetPlayerData().failedBossLevel = sceneLevelData.LevelID;
        
        MonoSinglton<BattleManager>.Instance.SceneBatttleFailed();
    }

    public override void OnView() {
        base.OnView();
    
        MonoSinglton<GameManager>.Instance.PauseBattle();

        _openOnViewTime = Time.realtimeSinceStartup;
        autoDecline = true;
    }

    public override void OnDisview() {
        base.OnDisview();

    }

    private void Update() {
        if (!autoDecline) {
            return;
        }

        if (Time.realtimeSinceStartup - _openOnViewTime >= 10) {
            onCancelReborn();
        }
    }
}
