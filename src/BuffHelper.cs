/*
 * Turns CBuffType values into battle UI: display names, floating text coloured by buff group,
 * icons in the player or enemy buff area, description strings built from BuffData parameters, and
 * effects on a CControler. Each UI path looks up UI_Main through UIMgr on every call, and colours
 * and font size come from GameConfigMgr's gameConfig. Icon add and remove share one routing rule,
 * so the two must change together.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuffHelper
{
    /// <summary>
    /// Indexed by the numeric CBuffType value, so entry order must match the enum; slot 0 is a
    /// placeholder.
    /// </summary>
    static string[] buffNameList = new string[] { "Invaild", "强化", "暴击", "连击", "吸血", "内伤", "破防", "嗜血", "衰弱", "驱散", "铁壁", "回复", "蓄力" };


    public static string GetBuffName(CBuffType buffType)
    {
        return buffNameList[(int)buffType];
    }

    public static void ShowBuffText(CBuffType buffType, int filter, CControler cControler)
    {
        // Shows text only when Utils.ContainBuffType reports a match of buffType against filter;
        // otherwise does nothing.
        if (Utils.ContainBuffType(buffType, filter))
        {
            UI_Main main = MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main");
            // Groups buff values in bands of four to pick a colour: values 1 to 4 use entry 0, 5
            // to 8 entry 1, 9 to 12 entry 2, so both colour arrays need three entries for the
            // twelve named buffs.
            int index = ((int)buffType - 1) / 4;
            main.ShowFloatText(GetBuffName(buffType),cControler,
                MonoSinglton<GameConfigMgr>.Instance.gameConfig.BuffTextColors[index],MonoSinglton<GameConfigMgr>.Instance.gameConfig.BuffOutlineColors[index]
                ,MonoSinglton<GameConfigMgr>.Instance.gameConfig.FloatEffectFontSize);
        }
    }

    /// <summary>
    /// Same colour banding as the filtered overload, but shows the caller's text unconditionally.
    /// </summary>
    public static void ShowBuffText(string text,CBuffType buffType, CControler cControler)
    {
        UI_Main main = MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main");
        int index = ((int)buffType - 1) / 4;
        main.ShowFloatText(text, cControler, 
            MonoSinglton<GameConfigMgr>.Instance.gameConfig.BuffTextColors[index],MonoSinglton<GameConfigMgr>.Instance.gameConfig.BuffOutlineColors[index],
            MonoSinglton<GameConfigMgr>.Instance.gameConfig.FloatEffectFontSize);

    }

    //显示BuffIcon
    public static void AddBuffIcon(CBuffType buffType,CControler cControler)
    {
        UI_Main main = MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main");            
        if (cControler.isPlayer)
        {
            // shuairuo, du and pofang go to the opposing side's area and every other buff to the
            // owner's own area; for the player that sends these three to the enemy area.
            if (buffType== CBuffType.shuairuo|| buffType == CBuffType.du || buffType == CBuffType.pofang)
            {
                main.enemyBuffArea.AddBuffIcon(buffType);
            }
            else
            {
                main.playerBuffArea.AddBuffIcon(buffType);
            }
            
        }
        else
        {
            // Mirror of the player case: for an enemy these three land in the player's area.
            if (buffType == CBuffType.shuairuo || buffType == CBuffType.du || buffType == CBuffType.pofang)
            {
                main.playerBuffArea.AddBuffIcon(buffType);
            }
            else
            {
                main.enemyBuffArea.AddBuffIcon(buffType);
            }
        }
    }

    //移除BuffIcon
    public static void RemoveBuffIcon(CBuffType buffType, CControler cControler)
    {
        UI_Main main = MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main");
        // Must route exactly like AddBuffIcon, or the icon is looked for in the other area.
        if (cControler.isPlayer)
        {
            if (buffType == CBuffType.shuairuo || buffType == CBuffType.du||buffType == CBuffType.pofang)
            {
                main.enemyBuffArea.RemoveBuffIcon(buffType);
            }
            else
            {
                main.playerBuffArea.RemoveBuffIcon(buffType);
            }            
        }
        else
        {
            if (buffType == CBuffType.shuairuo || buffType == CBuffType.du || buffType == CBuffType.pofang)
            {
                main.playerBuffArea.RemoveBuffIcon(buffType);
            }
            else
            {
                main.enemyBuffArea.RemoveBuffIcon(buffType);
            }
           
        }
    }

    //移除所有BuffIcon
    public static void ClearAllBuffIcon(CControler cControler)
    {
        UI_Main main = MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main");
        // Clears only the area on the controller's own side, so icons placed in the opposing area
        // by the three routed buffs stay.
        if (cControler.isPlayer)
        {
            main.playerBuffArea.ClearAllBuffIcon();
        }
        else
        {
            main.enemyBuffArea.ClearAllBuffIcon();
        }
    }

    public static string GetBuffDesString(BuffData buffData)
    {
        string str = "";
        switch (buffData.buffType)
        {
            case CBuffType.qianghua:
                // Fractional parameters are scaled to percent: buffParams[0] of 0.2 is shown as
                // 20.
                str = string.Format("强化：用此技能击杀敌人后，下一招的伤害提高{0}%。", buffData.buffParams[0] * 100);
                break;
            case CBuffType.lianji:
                // lianji and baoji chances are stored as percent already, so buffParams[0] is
                // shown unscaled.
                str = string.Format("连击：{0}%的几率下一回合继续出招。", buffData.buffParams[0]);
                break;
            case CBuffType.xixue:
                str = string.Format("吸血：自身回复伤害值{0}%的血量", buffData.buffParams[0] * 100);
                break;
            case CBuffType.baoji:
                str = string.Format("暴击：有{0}%的几率造成暴击，暴击时伤害提高50%", buffData.buffParams[0]);
                break;
            case CBuffType.du:
                // buffParams[1] is printed as stored here, unlike the halved round counts below.
                str = string.Format("内伤：对方回合开始时造成伤害值的{0}%,持续{1}次", buffData.buffParams[0] * 100, buffData.buffParams[1]);
                break;
            case CBuffType.pofang:
                // buffParams[1] is cast to int before integer division by 2, so 5 shows as 2
                // rounds and 6 as 3.
                str = string.Format("破防：对方下{0}回合受到的伤害提高{1}%", (int)buffData.buffParams[1]/2, buffData.buffParams[0] * 100);
                break;
            case CBuffType.shixue:
                str = string.Format("嗜血：击杀敌人时回复对方血量上限{0}%的血量", buffData.buffParams[0] * 100);
                break;
            case CBuffType.shuairuo:
                str = string.Format("衰弱：对方下{0}回合造成的伤害降低{1}%", (int)buffData.buffParams[1] / 2, buffData.buffParams[0] * 100);
                break;
            case CBuffType.paidu:
                str = string.Format("驱散：去除自身一切负面效果");
                break;
            case CBuffType.tiebi:
                str = string.Format("铁壁：下{0}回合受到的伤害降低{1}%", (int)buffData.buffParams[1] / 2, buffData.buffParams[0] * 100);
                break;
            case CBuffType.huifu:
                str = string.Format("回复：释放后回复自身血量的{0}%", buffData.buffParams[0] * 100);
                break;
            case CBuffType.xuli:
                str = string.Format("蓄力：下一招的伤害提高{0}%", buffData.buffParams[0] * 100);
                break;
            // Unlisted types, including slot 0, yield an empty string.
            default:
                break;
        }
        return str;
    }

    public static void ShowHealEffect(CControler cControler)
    {
        cControler.SelfEffect("HealOnce,2,0.5,0",false,1,true);
    }

    public static void ShowXuliEffect(CControler cControler)
    {
        // Created once on first use, parented to rootBone and lifted 0.2 units in world space;
        // later calls only reactivate the cached instance.
        if (cControler.EffectC4 == null)
        {
            cControler.EffectC4 = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Effect/effect_C4"), cControler.rootBone);
            cControler.EffectC4.transform.position += new Vector3(0f, 0.2f, 0f);
        }
        cControler.EffectC4.SetActive(true);
    }


    public static void HideXuliEffect(CControler cControler)
    {
        // Deactivates but keeps the instance for ShowXuliEffect to reuse; does nothing when it was
        // never created.
        if (cControler.EffectC4!=null)
        {
            cControler.EffectC4.SetActive(false);
        }
    }

    public static void ShowPaiDuEffect(CControler cControler)
    {
        cControler.SelfEffect("effect_C1,2,-0.5,0", false, 1, true);
    }
}
