/*
 * Counts parry attempts and successes separately for SceneLevelMode and BlockingMode, choosing by
 * GameManager's current mode, and reports each pair as a parry_appear event through Tea. Other
 * modes are not counted. Counts accumulate until sendBlockResult reports that mode and zeroes both
 * of its counters.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlockHelper
{
    public static int NormalBlockCount { get; private set; }
    public static int NormalBlockSucceedCount { get; private set; }
    public static int BlockModeBlockCount { get; private set; }
    public static int BlockModeBlockSucceedCount { get; private set; }


    /// <summary>
    /// Call once per parry attempt; the counter chosen follows the mode at the moment of the call.
    /// </summary>
    public static void UpdateBlockCount()
    {
        if (MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.SceneLevelMode)
        {
            NormalBlockCount++;
        }else if (MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.BlockingMode)
        {
            BlockModeBlockCount++;
        }
    }

    /// <summary>
    /// Call once per successful parry; kept apart from the attempt count so the event carries both
    /// numbers.
    /// </summary>
    public static void UpdateBlockSucceedCount()
    {
        if (MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.SceneLevelMode)
        {
            NormalBlockSucceedCount++;
        }
        else if (MonoSinglton<GameManager>.Instance.gameMode == GameManager.GameMode.BlockingMode)
        {
            BlockModeBlockSucceedCount++;
        }
    }

    /// <summary>
    /// Reports only the mode passed in, which may differ from the current game mode; the other
    /// mode's counters are left as they are.
    /// </summary>
    public static void sendBlockResult(GameManager.GameMode mode)
    {
        switch (mode)
        {
            case GameManager.GameMode.SceneLevelMode:
                // With no attempts recorded nothing is sent and the success count is not reset.
                if (NormalBlockCount==0)
                {
                    return;
                }
                //格挡统计
                Dictionary<string, object> normal = new Dictionary<string, object>();
                normal.Add("parry_source", "double power");
                normal.Add("parry_click", NormalBlockCount);
                normal.Add("parry_success", NormalBlockSucceedCount);
                Tea.onEvent("parry_appear", normal);
                NormalBlockCount = 0;
                NormalBlockSucceedCount = 0;
                break;
            case GameManager.GameMode.BlockingMode:
                if (BlockModeBlockCount==0)
                {
                    return;
                }
                //格挡统计
                Dictionary<string, object> block = new Dictionary<string, object>();
                block.Add("parry_source", "parry challage");
                block.Add("parry_click", BlockModeBlockCount);
                block.Add("parry_success", BlockModeBlockSucceedCount);
                Tea.onEvent("parry_appear", block);
                BlockModeBlockCount = 0;
                BlockModeBlockSucceedCount = 0;
                break;
        }
    }


}
