/*
 * Builds the display text for one equipment effect, choosing a template by EffectType and, for
 * buff effects, by the CBuffType named in the first parameter. Numeric parameters arrive as
 * strings and are parsed with the invariant culture, so a dot is always the decimal separator.
 * Skill effects resolve the skill's display name through GameManager's skill groups. An effect
 * type without a template is logged and yields an empty string, while an unknown buff type yields
 * an empty string without a log.
 */
using System.Globalization;
using UnityEngine;

public class EquipmentHelper
{
    /// <summary>
    /// Entry i is the Chinese numeral for i, covering 0 through 10.
    /// </summary>
    public static readonly string[] NUM_TO_CHAR_MAP = new string[] { "零","一", "二", "三", "四", "五", "六", "七", "八", "九","十"};

    public static string GetEquipmentEffectStr(EquipmentData.EquipmentEffect effect)
    {
        string str = "";
        switch (effect.effectType)
        {
            case EquipmentData.EffectType.AtkAddition:
                // Percent effects store fractions: "0.15" parses to 0.15 and is shown as 15.
                str = string.Format("攻击力增加,{0}%", float.Parse(effect.effectParams[0], CultureInfo.InvariantCulture) * 100);
                break;
            case EquipmentData.EffectType.HpAddition:
                // Same fraction-to-percent rule as the attack case, for health.
                str = string.Format("生命值增加,{0}%", float.Parse(effect.effectParams[0], CultureInfo.InvariantCulture) * 100);
                break;
            case EquipmentData.EffectType.EnhanceSkillAtk:
                // effectParams[0] holds "GroupType,N" with N counted from 1, the same key
                // SchoolHelper builds for matching; the bonus fraction sits in effectParams[1].
                string[] atkgroupinfo = effect.effectParams[0].Split(',');
                // Enum.Parse needs an exact, case-sensitive member name and throws if it is
                // missing; N - 1 converts to a zero-based index, so N of 1 passes index 0.
                SkillGroupData.SingleSkillData atkskilldata = MonoSinglton<GameManager>.Instance.GetSkillGroup((SkillGroupData.GroupType)System.Enum.Parse(typeof(SkillGroupData.GroupType), atkgroupinfo[0])).GetSingleSkillData(int.Parse(atkgroupinfo[1])-1);
                // The resolved skill name is prefixed to the text, and effectParams[1] is again a
                // fraction shown times 100.
                str = string.Format("{0}攻击力增加,{1}%", atkskilldata.skillData.skillName, float.Parse(effect.effectParams[1], CultureInfo.InvariantCulture) * 100);
                break;
            case EquipmentData.EffectType.EnhanceSkillHp:
                string[] hpgroupinfo = effect.effectParams[0].Split(',');
                // Same parsing as the attack case; a malformed entry throws before any text is
                // built.
                SkillGroupData.SingleSkillData hpskilldata = MonoSinglton<GameManager>.Instance.GetSkillGroup((SkillGroupData.GroupType)System.Enum.Parse(typeof(SkillGroupData.GroupType), hpgroupinfo[0])).GetSingleSkillData(int.Parse(hpgroupinfo[1])-1);
                str = string.Format("{0}生命值增加,{1}%", hpskilldata.skillData.skillName, float.Parse(effect.effectParams[1], CultureInfo.InvariantCulture) * 100);
                break;
            case EquipmentData.EffectType.EnhanceCriticalDmg:
                // Single-parameter percent effects from here down all follow the same fraction
                // times 100 rule.
                str = string.Format("暴击伤害增加,{0}%", float.Parse(effect.effectParams[0], CultureInfo.InvariantCulture) * 100);
                break;
            case EquipmentData.EffectType.HealAddition:
                str = string.Format("回复增加,{0}%", float.Parse(effect.effectParams[0], CultureInfo.InvariantCulture) * 100);
                break;
            case EquipmentData.EffectType.MoneyAddition:
                str = string.Format("内力获取增加,{0}%",float.Parse(effect.effectParams[0], CultureInfo.InvariantCulture) * 100);
                break;
            case EquipmentData.EffectType.DoubleAddition:
                str = string.Format("双倍攻击增加,{0}%", float.Parse(effect.effectParams[0], CultureInfo.InvariantCulture) * 100);
                break;
            case EquipmentData.EffectType.EnhanceBuffValue:
                // effectParams[0] names a CBuffType member and effectParams[1] holds the amount;
                // Enum.Parse throws on an unknown name.
                CBuffType buffValType = (CBuffType)System.Enum.Parse(typeof(CBuffType), effect.effectParams[0]);
                switch (buffValType)
                {
                    case CBuffType.qianghua:                        
                        str = string.Format("少林拳的强化效果增加,{0}%", float.Parse(effect.effectParams[1], CultureInfo.InvariantCulture) * 100);
                        break;
                    case CBuffType.baoji:
                        // baoji and lianji amounts are percentages already and are shown unscaled;
                        // the other buffs multiply the fraction by 100.
                        str = string.Format("鸳鸯腿的暴击几率提高,{0}%", float.Parse(effect.effectParams[1], CultureInfo.InvariantCulture));
                        break;
                    case CBuffType.lianji:                        
                        str = string.Format("降龙十八掌的连击几率提高,{0}%", float.Parse(effect.effectParams[1], CultureInfo.InvariantCulture));
                        break;
                    case CBuffType.xixue:                        
                        str = string.Format("八极拳的吸血效果提高,{0}%", float.Parse(effect.effectParams[1], CultureInfo.InvariantCulture) * 100);
                        break;
                    case CBuffType.du: 
                        str = string.Format("升龙霸的内伤伤害提高,{0}%", float.Parse(effect.effectParams[1], CultureInfo.InvariantCulture) * 100);
                        break;
                    case CBuffType.pofang:                        
                        // Even the duration wording for pofang scales the value by 100, so the
                        // parameter is read as a fraction like the others.
                        str = string.Format("梯云纵的破防效果持续时间增加,{0}%", float.Parse(effect.effectParams[1], CultureInfo.InvariantCulture) * 100);
                        break;
                    case CBuffType.shixue:                        
                        str = string.Format("无影脚的嗜血效果提高,{0}%", float.Parse(effect.effectParams[1], CultureInfo.InvariantCulture) * 100);
                        break;
                    case CBuffType.shuairuo:
                        str = string.Format("凌波微步的衰弱效果提高,{0}%", float.Parse(effect.effectParams[1], CultureInfo.InvariantCulture) * 100);
                        break;
                    case CBuffType.tiebi:                        
                        str = string.Format("金钟罩的持续时间增加,{0}%", float.Parse(effect.effectParams[1], CultureInfo.InvariantCulture) * 100);
                        break;
                    case CBuffType.huifu:                        
                        str = string.Format("九阳神功的回复效果提高,{0}%", float.Parse(effect.effectParams[1], CultureInfo.InvariantCulture) * 100);
                        break;
                    case CBuffType.xuli:                        
                        str = string.Format("易筋经的蓄力效果延长,{0}%", float.Parse(effect.effectParams[1], CultureInfo.InvariantCulture) * 100);
                        break;
                    case CBuffType.paidu:
                        // paidu ignores effectParams[1] and uses fixed text.
                        str = "一阳指可以驱散对方身上的增益效果,";
                        break;
                    // A parsed type outside these cases leaves str empty.
                    default:
                        break;
                }
                break;
            case EquipmentData.EffectType.EnhanceBuffRound:
                // Same two-parameter layout as EnhanceBuffValue, but the amount is parsed as an
                // integer count.
                CBuffType buffRoundType = (CBuffType)System.Enum.Parse(typeof(CBuffType), effect.effectParams[0]);
                switch (buffRoundType)
                {
                    case CBuffType.qianghua:                        
                        // Integer division halves the stored count and drops the remainder: "3" is
                        // shown as 1 round and "4" as 2.
                        str = string.Format("少林拳的强化效果增加,{0}回合", int.Parse(effect.effectParams[1]) / 2);
                        break;
                    case CBuffType.baoji:                        
                        str = string.Format("鸳鸯腿的暴击伤害提高,{0}回合", int.Parse(effect.effectParams[1]) / 2);
                        break;
                    case CBuffType.lianji:
                        str = string.Format("降龙十八掌的连击几率提高,{0}回合", int.Parse(effect.effectParams[1]) / 2);
                        break;
                    case CBuffType.xixue:                        
                        str = string.Format("八极拳的吸血效果提高,{0}回合", int.Parse(effect.effectParams[1]) / 2);
                        break;
                    case CBuffType.du:                        
                        str = string.Format("升龙霸的内伤伤害提高,{0}回合", int.Parse(effect.effectParams[1]) / 2);
                        break;
                    case CBuffType.pofang:                        
                        str = string.Format("梯云纵的破防效果持续时间增加,{0}回合", int.Parse(effect.effectParams[1]) / 2);
                        break;
                    case CBuffType.shixue:                        
                        str = string.Format("无影脚的嗜血效果提高,{0}回合", int.Parse(effect.effectParams[1]) / 2);
                        break;
                    case CBuffType.shuairuo:
                        str = string.Format("凌波微步的衰弱效果提高,{0}回合", int.Parse(effect.effectParams[1]) / 2);
                        break;
                    case CBuffType.tiebi:                        
                        str = string.Format("金钟罩的持续时间增加,{0}回合", int.Parse(effect.effectParams[1]) / 2);
                        break;
                    case CBuffType.huifu:                        
                        str = string.Format("九阳神功的回复效果提高,{0}回合", int.Parse(effect.effectParams[1]) / 2);
                        break;
                    case CBuffType.xuli:                        
                        str = string.Format("易筋经的蓄力效果延长,{0}回合", int.Parse(effect.effectParams[1]) / 2);
                        break;
                    case CBuffType.paidu:
                        str = "一阳指可以驱散对方身上的增益效果,";
                        break;
                    default:
                        break;
                }
                break;
            default:
                // Effect types without a template, including Invalid, are only logged and return
                // an empty string.
                Debug.Log("没有显示的属性: " + effect.effectType);
                break;
        }                    
        return str;
    }
}
