using UnityEngine;

/// <summary>
/// Numbered guides run one after another, each from a level of maxPassedSceneLevel on; the last
/// finished one is saved as curGuideState. Condition guides are overlays started by the screens and
/// saved by name once finished; one without a screen counts as finished when started. With
/// isOpenGuide off no guide runs and every condition guide counts as finished.
/// </summary>
public class GuideManager : MonoSinglton<GuideManager>
{
    public enum GuideState
    {
        None = 0,
        Guide1,
        Guide2,
        Guide3,
        Guide10,
        Guide12,
    }

    public enum ConditionGuideState
    {
        OpenEquipmentGuide,
        OpenBlueprintGuide,
        OpenAcupointGuide,
        OpenChallengeGuide,
        OpenSchoolGuide,
        BossButtonGuide,
        NewBossFailedGuide,
        IncaseDoubleAtkGuide,
        TrashCanGuide,
        BlockingGuide,
        BlockingSucceedGuide,
    }

    /// <summary>
    /// The level from which Guide1, Guide2, Guide3, Guide10 and Guide12 are due.
    /// </summary>
    static readonly int[] guideLevels = { 1, 2, 3, 17, 19 };

    public bool inGuide { get; private set; }

    bool isOpenGuide
    {
        get { return MonoSinglton<GameConfigMgr>.Instance.gameConfig.isOpenGuide; }
    }

    public void SetInGuide(bool inGuide)
    {
        this.inGuide = inGuide;
    }

    /// <summary>
    /// Opens the numbered guide that is due and returns true, so the caller does not start the battle.
    /// </summary>
    public bool CheckGuideState()
    {
        if (!isOpenGuide)
        {
            return false;
        }
        GuideState next = MonoSinglton<GameManager>.Instance.GetCurGuideState() + 1;
        if (next > GuideState.Guide12 || MonoSinglton<GameManager>.Instance.GetPlayerData().maxPassedSceneLevel < guideLevels[(int)next - 1])
        {
            return false;
        }
        return MonoSinglton<UIMgr>.Instance.OpenUI<UIBase>("UI_" + next) != null;
    }

    public void NextGuide(GuideState finished)
    {
        MonoSinglton<GameManager>.Instance.SetCurGuideState(finished);
    }

    /// <summary>
    /// Called every frame by some screens, so it does nothing while its screen is open or a guide runs.
    /// </summary>
    public void StartConditionGuide(ConditionGuideState state)
    {
        if (inGuide || isFinishConditionGuide(state))
        {
            return;
        }
        string uiName = "UI_" + state;
        UIBase ui = MonoSinglton<UIMgr>.Instance.FindUI<UIBase>(uiName);
        if (ui != null && ui.gameObject.activeSelf)
        {
            return;
        }
        if (Resources.Load<GameObject>("Prefabs/UI/" + uiName) == null)
        {
            FinishConditionGuide(state);
            return;
        }
        MonoSinglton<UIMgr>.Instance.OpenUI<UIBase>(uiName);
    }

    /// <summary>
    /// The blueprint guide opens the equipment system, so it finishes the equipment guide too.
    /// </summary>
    public void FinishConditionGuide(ConditionGuideState state)
    {
        var finished = MonoSinglton<GameManager>.Instance.GetAdditionData().conditionGuideState;
        if (!finished.Contains(state.ToString()))
        {
            finished.Add(state.ToString());
        }
        if (state == ConditionGuideState.OpenBlueprintGuide && !finished.Contains(ConditionGuideState.OpenEquipmentGuide.ToString()))
        {
            finished.Add(ConditionGuideState.OpenEquipmentGuide.ToString());
        }
        MonoSinglton<GameManager>.Instance.Save();
    }

    public bool isFinishConditionGuide(ConditionGuideState state)
    {
        return !isOpenGuide || MonoSinglton<GameManager>.Instance.GetAdditionData().conditionGuideState.Contains(state.ToString());
    }
}
