/*
 * Describes one piece of equipment and builds its per-quality, per-level upgrade data from a
 * single CSV text asset. Init splits that text at the first occurrences of White, Green, Blue,
 * Purple and Gold and drops each section's marker line. It hands each section to the matching
 * QualitySetup, whose nested LevelSetUpTable parses the rows into LevelSetUp entries with their
 * effects. Init then indexes every QualitySetup and LevelSetUp into two dictionaries, so
 * FindQualityByLevel and FindLevelSetUp return null until Init has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class EquipmentData : ScriptableObject
{
    public enum EquipmentTpye
    {
        Weapon,
        Armor,
        Shoe,
        Item
    }

    /// <summary>
    /// LoadEffect turns a CSV column into one of these members with Enum.Parse, so the text must
    /// match a member name exactly, and Enum.Parse throws for any other name. The switch there
    /// decides how many of the following columns each type consumes.
    /// </summary>
    public enum EffectType
    {
        Invalid,
        AtkAddition,                //攻击力加成
        HpAddition,                 //生命值加成
        EnhanceSkillAtk,            //技能攻击力提升
        EnhanceSkillHp,             //技能生命值提升
        EnhanceCriticalDmg,         //提升暴击伤害
        HealAddition,               //提升出现血药的概率
        MoneyAddition,              //提升金币出现的概率
        DoubleAddition,             //提升出现双倍buff的概率
        EnhanceBuffValue,           //提升buff效果
        EnhanceBuffRound,           //提升buff持续时间
    }

    /// <summary>
    /// One level row of a quality's table. LevelSetUpTable.LoadTable fills the level, the iron
    /// count and the effects, while name is left at its default.
    /// </summary>
    public class LevelSetUp
    {
        [HideInInspector]
        public string name;

        [Header("装备等级")]
        public int equimentLevel;

        [Header("升级需要铁块数量")]
        public int needIronMat;

        [Header("装备特效")]
        public List<EquipmentEffect> equipmentEffects = new List<EquipmentEffect>();
    }

    [Serializable]
    public class QualitySetup
    {
        [Header("装备名称")]
        public string equipmentName;

        [Header("装备图标")]
        public Sprite icon;

        [Header("品质等级")]
        public QualityLevel qualityLevel;

        [Header("装备描述")]
        public string description;

        [Header("打造需求的铁块数量")]
        public int gainNeedMat;

        [Header("打造需求的图纸数量")]
        public int gainNeedBlueprint;

        [Header("升级需求的铁块数量")]
        public int upNeedMat;

        [Header("升级需求的图纸数量")]
        public int upNeedBlueprint;

        [HideInInspector]
        [Header("回收材料")]
        public int recyleMat;

        [HideInInspector]
        [Header("装备特效")]
        public List<EquipmentEffect> equipmentEffects;
       
        //这里的等级是装备配置等级
        [Header("装备等级配置")]
        public List<LevelSetUp> levelSetUps;

        /// <summary>
        /// Init sets this to a fresh table, and levelSetUps then refers to this table's own list,
        /// replacing whatever the Inspector held.
        /// </summary>
        public LevelSetUpTable levelSetUpTable;

        [Header("套装标识(不填则没有套装效果)")]
        public string unitIdentity;

        /// <summary>
        /// Takes one quality section of the CSV, whose marker line EquipmentData.Init has already
        /// removed, and loads it into a new LevelSetUpTable through the CSV table manager before
        /// exposing the parsed rows.
        /// </summary>
        public void Init(string csvText)
        {
            levelSetUpTable = new LevelSetUpTable();
            Singlton<CSVTableManager>.Instance.LoadTableDirectly(csvText, levelSetUpTable);
            levelSetUps = levelSetUpTable.levelSetUps;
        }
    }

    [Serializable]
    public class EquipmentEffect
    {
        [Header("特效类型")]
        public EffectType effectType;

        [Header("特效参数")]
        public string[] effectParams;
    }

    [Header("装备标识")]
    public string Identity;

    [Header("装备类型")]
    public EquipmentTpye equipmentTpye;

    [Header("装备属性配置表")]
    public TextAsset EquipmentDataTable;

    [Header("装备品级设置")]
    public List<QualitySetup> qualitySetups;

    private Dictionary<QualityLevel, QualitySetup> qualitySetupDic = new Dictionary<QualityLevel, QualitySetup>();

    /// <summary>
    /// For each quality, maps equimentLevel to its row; like qualitySetupDic, only Init fills it.
    /// </summary>
    private Dictionary<QualityLevel, Dictionary<int, LevelSetUp>> levelSetUpDic = new Dictionary<QualityLevel, Dictionary<int, LevelSetUp>>(); 

    public QualitySetup FindQualityByLevel(QualityLevel qualityLevel)
    {
        if(qualitySetupDic.ContainsKey(qualityLevel))
        {
            return qualitySetupDic[qualityLevel];
        }
        return null;
    }

    /// <summary>
    /// Both the quality and the level must be present. A miss on either logs an error naming
    /// Identity, the quality and the level, then returns null, whereas FindQualityByLevel returns
    /// null without logging.
    /// </summary>
    public LevelSetUp FindLevelSetUp(QualityLevel qualityLevel,int equipmentLevel)
    {
        if(levelSetUpDic.ContainsKey(qualityLevel))
        {
            Dictionary<int, LevelSetUp> epSet = levelSetUpDic[qualityLevel];
            if(epSet.ContainsKey(equipmentLevel))
            {
                return epSet[equipmentLevel];
            }
        }
        Debug.LogError("Can't Find Level Set Up  ," + Identity + "," + qualityLevel + "," + equipmentLevel);
        return null;
    }

    /// <summary>
    /// Drops everything up to and including the first newline. If the text is "White,a" followed by
    /// a newline and then "b,c", the newline is at index 7, so cutPoint is 8 and "b,c" remains.
    /// With no newline, cutPoint is 0 and the whole string is returned.
    /// </summary>
    public string CutLine(string original)
    {
        int cutPoint = original.IndexOf('\n') + 1;
        return original.Substring(cutPoint, original.Length - cutPoint);
    }

    /// <summary>
    /// The five marker words must appear in the order White, Green, Blue, Purple, Gold, and none
    /// may occur earlier than its own section. IndexOf takes the first match, and an out-of-order
    /// pair gives Substring a negative length, which throws.
    /// </summary>
    public void Init()
    {
        string allLines = EquipmentDataTable.text;
        int whiteIndex = allLines.IndexOf("White");
        int greenIndex = allLines.IndexOf("Green");
        int blueIndex = allLines.IndexOf("Blue");
        int purpleIndex = allLines.IndexOf("Purple");
        int goldIndex = allLines.IndexOf("Gold");

        List<string> childTables = new List<string>();

        childTables.Add(CutLine(allLines.Substring(whiteIndex,greenIndex-whiteIndex)));
        childTables.Add(CutLine(allLines.Substring(greenIndex, blueIndex - greenIndex)));
        childTables.Add(CutLine(allLines.Substring(blueIndex, purpleIndex - blueIndex)));
        childTables.Add(CutLine(allLines.Substring(purpleIndex, goldIndex - purpleIndex)));
        childTables.Add(CutLine(allLines.Substring(goldIndex)));

        qualitySetupDic.Clear();
        foreach (QualitySetup qualitySetup in qualitySetups)
        {
            // childTables is ordered White to Gold, so casting qualityLevel to int must give 0 for
            // the White section through 4 for Gold; any value outside 0 to 4 throws.
            qualitySetup.Init(childTables[(int)qualitySetup.qualityLevel]);
            // Dictionary.Add throws on a second QualitySetup with the same qualityLevel, and on
            // two rows with the same level inside one section.
            qualitySetupDic.Add(qualitySetup.qualityLevel, qualitySetup);
            levelSetUpDic.Add(qualitySetup.qualityLevel,new Dictionary<int, LevelSetUp>());
            foreach (var item in qualitySetup.levelSetUps)
            {
                levelSetUpDic[qualitySetup.qualityLevel].Add(item.equimentLevel, item);
            }

        }
    }

    public class LevelSetUpTable : CSVTable
    {
        public List<LevelSetUp> levelSetUps = new List<LevelSetUp>();

        public override void LoadTable(string[] tableLines)
        {
            base.LoadTable(tableLines);
            // Starts at 1, so the first line of tableLines is never read as data; empty lines are
            // skipped.
            for(int i=1;i< tableLines.Length;i++)
            {
                string singleRow = tableLines[i];
                if(!string.IsNullOrEmpty(singleRow))
                {
                    string[] cols = singleRow.Split(',');
                    LevelSetUp levelSetUp = new LevelSetUp();
                    levelSetUp.equimentLevel = int.Parse(cols[0]);
                    // An empty iron column counts as 0; a non-empty one must be an integer or
                    // int.Parse throws.
                    levelSetUp.needIronMat = string.IsNullOrEmpty( cols[1]) ? 0 : int.Parse(cols[1]);
                    int tmp_index = 2;
                    // LoadEffect moves tmp_index past each effect it reads and sets it to -1 at
                    // the end of the row or at an empty column. For
                    // "3,20,AtkAddition,0.5,HpAddition,0.2" it reads one effect at 2 and moves to
                    // 4, reads the next at 4 and moves to 6, then 6 is past the six columns and
                    // the loop ends.
                    while(tmp_index > -1)
                    {
                        EquipmentEffect effect = LoadEffect( cols,ref tmp_index);
                        if (null != effect)
                        {
                            levelSetUp.equipmentEffects.Add(effect);
                        }
                    }
                    levelSetUps.Add(levelSetUp);
                }
            }
        }

        /// <summary>
        /// Returns null with index set to -1 to signal that the row has no more effects. Otherwise
        /// it returns the parsed effect, with index moved to the next effect's type column.
        /// </summary>
        public EquipmentEffect LoadEffect(string[] cols, ref int index)
        {
            //超出数量直接返回
            if(index>=cols.Length)
            {
                index = -1;
                return null;
            }
            string effectType = cols[index];
            if(string.IsNullOrEmpty(effectType))
            {
                index = -1;
                return null;
            }
            EquipmentEffect equipmentEffect = new EquipmentEffect();
            EffectType targetType = (EffectType)Enum.Parse(typeof(EffectType), effectType);
            equipmentEffect.effectType = targetType;
            switch (targetType)
            {
                case EffectType.AtkAddition:
                case EffectType.HpAddition:
                case EffectType.EnhanceCriticalDmg:
                case EffectType.HealAddition:
                case EffectType.MoneyAddition:
                case EffectType.DoubleAddition:
                    {
                        equipmentEffect.effectParams = new string[1];
                        equipmentEffect.effectParams[0] = cols[index + 1];
                        index = index + 2;
                    }
                    break;
                case EffectType.EnhanceBuffValue:
                case EffectType.EnhanceBuffRound:
                    {
                        equipmentEffect.effectParams = new string[2];
                        equipmentEffect.effectParams[0] = cols[index + 1];
                        // When the first parameter is the literal "paidu", two columns are
                        // consumed and effectParams[1] stays null. Any other value takes the next
                        // column as the second parameter and consumes three.
                        if (equipmentEffect.effectParams[0] == "paidu")
                        {
                            index = index + 2;
                        }
                        else
                        {
                            equipmentEffect.effectParams[1] = cols[index + 2];
                            index = index + 3;
                        }
                        
                        break;
                    }
                case EffectType.EnhanceSkillAtk:
                case EffectType.EnhanceSkillHp:
                    {
                        equipmentEffect.effectParams = new string[2];
                        // Rows are split on commas, so a parameter containing a comma spans two
                        // columns and is joined back here. The columns type,a,b,c give the
                        // parameters "a,b" and "c", and four columns are consumed.
                        equipmentEffect.effectParams[0] = cols[index + 1] + "," + cols[index + 2];
                        equipmentEffect.effectParams[1] = cols[index + 3];
                        index = index + 4;
                    }
                    break;
            }
            return equipmentEffect;
        }
    }
}
