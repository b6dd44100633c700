using System.Globalization;
using UnityEngine;

public class EquipmentHelper
{
    /// <summary>
    /// Index 0–10 maps to its Chinese numeral; larger numbers are not covered.
    /// </summary>
    public static readonly string[] NUM_TO_CHAR_MAP = new string[] { "零","一", "二", "三", "四", "五", "六", "七", "八", "九","十"};

    /// <summary>
    /// Parses params from strings with float.Parse or int.Parse, so malformed data throws instead
    /// of returning text. Unknown types return an empty string and are logged.
    /// </summary>
    public static string GetEquipmentEffectStr(EquipmentData.EquipmentEffect effect)
    {
        string str = "";
        switch (effect.effectType)
        {
            case EquipmentData.EffectType.AtkAddition:
                str = string.Format("攻击力增加,{0}%", float.Parse(effect.effectParams[0], CultureInfo.InvariantCulture) * 100);
                break;
            case EquipmentData.EffectType.HpAddition:
                str = string.Format("生命值增加,{0}%", float.Parse(effect.effectParams[0], CultureInfo.InvariantCulture) * 100);
                break;
            case EquipmentData.EffectType.EnhanceSkillAtk:
                // param 0 is "GroupType,n" with n counted from 1, so 1 is subtracted to get the
                // skill index.
                string[] atkgroupinfo = effect.effectParams[0].Split(',');
                SkillGroupData.SingleSkillData atkskilldata = MonoSinglton<GameManager>.Instance.GetSkillGroup((SkillGroupData.GroupType)System.Enum.Parse(typeof(SkillGroupData.GroupType), atkgroupinfo[0])).GetSingleSkillData(int.Parse(atkgroupinfo[1])-1);
                str = string.Format("{0}攻击力增加,{1}%", atkskilldata.skillData.skillName, float.Parse(effect.effectParams[1], CultureInfo.InvariantCulture) * 100);
                break;
            case EquipmentData.EffectType.EnhanceSkillHp:
                string[] hpgroupinfo = effect.effectParams[0].Split(',');
                SkillGroupData.SingleSkillData hpskilldata = MonoSinglton<GameManager>.Instance.GetSkillGroup((SkillGroupData.GroupType)System.Enum.Parse(typeof(SkillGroupData.GroupType), hpgroupinfo[0])).GetSingleSkillData(int.Parse(hpgroupinfo[1])-1);
                str = string.Format("{0}生命值增加,{1}%", hpskilldata.skillData.skillName, float.Parse(effect.effectParams[1], CultureInfo.InvariantCulture) * 100);
                break;
            case EquipmentData.EffectType.EnhanceCriticalDmg:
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
                // param 0 must be the exact name of a CBuffType member, or Enum.Parse throws.
                CBuffType buffValType = (CBuffType)System.Enum.Parse(typeof(CBuffType), effect.effectParams[0]);
                switch (buffValType)
                {
                    case CBuffType.qianghua:                        
                        string str5 = "少林拳的强化效果";
                        string str6 = "增加";
                        string str8 = ",";
                        float num5 = float.Parse(effect.effectParams[1], CultureInfo.InvariantCulture) * 100;
                        str = str5 + str6 + str8 + num5 + "%";
                        break;
                    case CBuffType.baoji:
                        string str7 = "鸳鸯腿的暴击几率";
                        string str9 = "提高";
                        string str10 = ",";
                        // Crit and combo chances are stored as percentages and not scaled; the
                        // other values are ratios multiplied by 100.
                        float num6 = float.Parse(effect.effectParams[1], CultureInfo.InvariantCulture);
                        str = str7 + str9 + str10 + num6 + "%";
                        break;
                    case CBuffType.lianji:                        
                        string str1 = "降龙十八掌的连击几率";
                        string str2 = "提高";
                        string str3 = ",";
                        float num1 = float.Parse(effect.effectParams[1], CultureInfo.InvariantCulture);
                        str = str1 + str2 + str3 + num1 + "%";
                        break;
                    case CBuffType.xixue:                        
                        string str11 = "八极拳的吸血效果";
                        string str12 = "提高";
                        string str14 = ",";
                        float num7 = float.Parse(effect.effectParams[1], CultureInfo.InvariantCulture) * 100;
                        str = str11 + str12 + str14 + num7 + "%";
                        break;
                    case CBuffType.du: 
                        string str15= "升龙霸的内伤伤害";
                        string str16 = "提高";
                        string str18 = ",";
                        float num8 = float.Parse(effect.effectParams[1], CultureInfo.InvariantCulture) * 100;
                        str = str15 + str16 + str18 + num8 + "%";
                        break;
                    case CBuffType.pofang:                        
                        string str19 = "梯云纵的破防效果持续时间";
                        string str20 = "增加";
                        string str22 = ",";
                        float num9 = float.Parse(effect.effectParams[1], CultureInfo.InvariantCulture) * 100;
                        str = str19 + str20 + str22 + num9 + "%";
                        break;
                    case CBuffType.shixue:                        
                        string str23= "无影脚的嗜血效果";
                        string str24 = "提高";
                        string str26 = ",";
                        float num10 = float.Parse(effect.effectParams[1], CultureInfo.InvariantCulture) * 100;
                        str = str23 + str24 + str26 + num10 + "%";
                        break;
                    case CBuffType.shuairuo:
                        string str27 = "凌波微步的衰弱效果";
                        string str28 = "提高";
                        string str29 = ",";
                        float num11 = float.Parse(effect.effectParams[1], CultureInfo.InvariantCulture) * 100;
                        str = str27 + str28 + str29 + num11 + "%";
                        break;
                    case CBuffType.tiebi:                        
                        string str31 = "金钟罩的持续时间";
                        string str32 = "增加";
                        string str34 = ",";
                        float num13 = float.Parse(effect.effectParams[1], CultureInfo.InvariantCulture) * 100;
                        str = str31 + str32 + str34 + num13 + "%";
                        break;
                    case CBuffType.huifu:                        
                        string str35 = "九阳神功的回复效果";
                        string str36 = "提高";
                        string str38 = ",";
                        float num14 = float.Parse(effect.effectParams[1], CultureInfo.InvariantCulture) * 100;
                        str = str35 + str36 + str38 + num14 + "%";
                        break;
                    case CBuffType.xuli:                        
                        string str39 = "易筋经的蓄力效果";
                        string str40 = "延长";
                        string str42 = ",";
                        float num15 = float.Parse(effect.effectParams[1], CultureInfo.InvariantCulture) * 100;
                        str = str39 + str40 + str42 + num15 + "%";
                        break;
                    case CBuffType.paidu:
                        // Dispel has no value, so the text ends in a comma with nothing after it.
                        str = "一阳指可以驱散对方身上的增益效果,";
                        break;
                    default:
                        break;
                }
                break;
            case EquipmentData.EffectType.EnhanceBuffRound:
                CBuffType buffRoundType = (CBuffType)System.Enum.Parse(typeof(CBuffType), effect.effectParams[0]);
                switch (buffRoundType)
                {
                    case CBuffType.qianghua:                        
                        string str43 = "少林拳的强化效果";
                        string str44 = "增加";
                        // Round params are in half-rounds; integer division drops the remainder,
                        // so 5 shows 2 rounds.
                        int num16 = int.Parse(effect.effectParams[1]) / 2;
                        string str45 = "回合";
                        str = str43 + str44 + "," + num16 + str45;
                        break;
                    case CBuffType.baoji:                        
                        string str46 = "鸳鸯腿的暴击伤害";
                        string str47 = "提高";
                        int num17 = int.Parse(effect.effectParams[1]) / 2;
                        string str48 = "回合";
                        str = str46+str47 + "," + num17 + str48;
                        break;
                    case CBuffType.lianji:
                        string str49 = "降龙十八掌的连击几率";
                        string str50 = "提高";
                        int num18 = int.Parse(effect.effectParams[1]) / 2;
                        string str51 = "回合";
                        str = str49 + str50 + "," + num18 + str51;
                        break;
                    case CBuffType.xixue:                        
                        string str52 = "八极拳的吸血效果";
                        string str53 = "提高";
                        int num20 = int.Parse(effect.effectParams[1]) / 2;
                        string str55 = "回合";
                        str = str52 + str53 + "," + num20 + str55;
                        break;
                    case CBuffType.du:                        
                        string str56= "升龙霸的内伤伤害";
                        string str57 = "提高";
                        int num21 = int.Parse(effect.effectParams[1]) / 2;
                        string str58 = "回合";
                        str = str56 + str57 + "," + num21 + str58;
                        break;
                    case CBuffType.pofang:                        
                        string str59 = "梯云纵的破防效果持续时间";
                        string str60 = "增加";
                        int num22 = int.Parse(effect.effectParams[1]) / 2;
                        string str61 = "回合";
                        str = str59 + str60 + "," + num22 + str61;
                        break;
                    case CBuffType.shixue:                        
                        string str62 = "无影脚的嗜血效果";
                        string str63 = "提高";
                        int num23 = int.Parse(effect.effectParams[1]) / 2;
                        string str64 = "回合";
                        str = str62 + str63 + "," + num23 + str64;
                        break;
                    case CBuffType.shuairuo:
                        string str65= "凌波微步的衰弱效果";
                        string str66 = "提高";
                        int num24 = int.Parse(effect.effectParams[1]) / 2;
                        string str67 = "回合";
                        str = str65 + str66 + "," + num24 + str67;
                        break;
                    case CBuffType.tiebi:                        
                        string str68= "金钟罩的持续时间";
                        string str69 = "增加";
                        int num25 = int.Parse(effect.effectParams[1]) / 2;
                        string str70 = "回合";
                        str = str68 + str69 + "," + num25 + str70;
                        break;
                    case CBuffType.huifu:                        
                        string str71 = "九阳神功的回复效果";
                        string str72 = "提高";
                        int num26 = int.Parse(effect.effectParams[1]) / 2;
                        string str73 = "回合";
                        str = str71 + str72 + "," + num26 + str73;
                        break;
                    case CBuffType.xuli:                        
                        string str74 = "易筋经的蓄力效果";
                        string str75 = "延长";
                        int num27 = int.Parse(effect.effectParams[1]) / 2;
                        string str76 = "回合";
                        str = str74 + str75 + "," + num27 + str76;
                        break;
                    case CBuffType.paidu:
                        str = "一阳指可以驱散对方身上的增益效果,";
                        break;
                    default:
                        break;
                }
                break;
            default:
                Debug.Log("没有显示的属性: " + effect.effectType);
                break;
        }                    
        return str;
    }
}
