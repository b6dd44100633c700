/*
 * Loads game configuration once in Awake and indexes it for lookup. The sources are the GameConfig
 * asset, ScriptableObject assets under Resources/Config, and CSV tables read through the shared
 * CSVTableManager. Entries are stored in dictionaries keyed by identity, uid or level, and the
 * Find methods return null for an absent key instead of throwing. Order matters in Awake:
 * gameConfig must be set before LoadChallenge reads its ChallengeAsset, and gameConfig.InitConfig
 * runs only after every loader has finished. buyTable is assigned only in LoadTable, so
 * FindBuyData and MaxBuyLevel depend on Awake having run.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameConfigMgr : MonoSinglton<GameConfigMgr> {
    private Dictionary<string, SkillData> skillDatas = new Dictionary<string, SkillData>();
    public SkillData FindSkillData(string identity) {
        if (skillDatas.ContainsKey(identity))
            return skillDatas[identity];

        return null;
    }

    public int MaxSkillLv { get; private set; }

    public GameConfig gameConfig { get; private set; }

    private Dictionary<string, EnemyData> enemyIdDatas = new Dictionary<string, EnemyData>();
    private Dictionary<int, List<EnemyData>> enemyLvDatas = new Dictionary<int, List<EnemyData>>();
    /// <summary>
    /// Returns the stored list itself rather than a copy, so a caller that adds or removes enemies
    /// changes what every later caller sees for that level.
    /// </summary>
    public List<EnemyData> FindEnemyDataByLv(int lv) {
        if (enemyLvDatas.ContainsKey(lv))
            return enemyLvDatas[lv];

        return null;
    }
    public EnemyData FindEnemyDataByUid(string identity) {
        if (enemyIdDatas.ContainsKey(identity))
            return enemyIdDatas[identity];
        return null;
    }
    #region Spawn

    private Dictionary<string, SpawnData> spawnDatas = new Dictionary<string, SpawnData>();
    public SpawnData FindSpawnData(string uid) {
        if (spawnDatas.ContainsKey(uid))
            return spawnDatas[uid];

        return null;
    }

    /// <summary>
    /// level is a zero-based position in levelInfos: with three entries, levels 0 to 2 return an
    /// entry and level 3 returns null.
    /// </summary>
    public GameConfig.LevelInfo FindLevelInfo(int level) {
        if (gameConfig.levelInfos.Count > level)
            return gameConfig.levelInfos[level];

        return null;
    }

    /// <summary>
    /// Scans the groups in order and returns the first one with a matching type, so a later group
    /// of the same type is never returned.
    /// </summary>
    public SkillGroupData FindSkillGroup(SkillGroupData.GroupType groupType) {
        foreach (var skillGroup in gameConfig.skillGroups) {
            if (skillGroup.groupType == groupType)
                return skillGroup;
        }

        return null;
    }

    #endregion

    #region Scene

    private SceneLevelTable sceneLevelTable = new SceneLevelTable();

    /// <summary>
    /// Reads the table that LoadTable builds from CSV; before that, the field initializer's empty
    /// table answers.
    /// </summary>
    public int MaxSceneLevel {
        get {
            return sceneLevelTable.maxSceneLevel;
        }
    }

    public SceneLevelData FindSecenLevelData(int level) {
        return sceneLevelTable.FindSceneLevelData(level);
    }

    private BuyConfigTable buyTable;

    public BuyConfigTable.BuyConfigData FindBuyData(int buyLevel) {
        return buyTable.GetBuyData(buyLevel);
    }

    public int MaxBuyLevel {
        get {
            return buyTable.MaxBuyLevel;
        }
    }

    #endregion
    private Dictionary<string, AwardConfig> AwardConfigDic = new Dictionary<string, AwardConfig>();
    public AwardConfig FindAwardConfig(string awardID) {
        if (AwardConfigDic.ContainsKey(awardID))
            return AwardConfigDic[awardID];

        return null;
    }

    public List<ChallengeData> ChallengeDatas;

    public override void Awake() {
        base.Awake();

        // Must come first, because LoadChallenge and the final InitConfig call both read this
        // asset.
        gameConfig = Resources.Load<GameConfig>("Config/GameConfig");
        LoadSkill();
        LoadEnemy();
        LoadSpawn();
        LoadReward();
        LoadAcupoints();
        LoadTable();
        LoadChallenge();
        LoadEquipment();
        LoadUnit();
        LoadBlueprint();
        LoadDailyMissionConfig();
        // Runs after every loader has filled its index.
        gameConfig.InitConfig();
    }

    public void LoadSkill() {
        var skills = Resources.LoadAll<SkillData>("Config/Skills");
        foreach (var skill in skills) {
            // A duplicate skill identity is logged and skipped, so the first asset returned by
            // LoadAll is the one kept.
            if (skillDatas.ContainsKey(skill.identity)) {
                Debug.LogError($"Skill Data Same Identity = {skill.identity}");
            }
            else {
                skillDatas.Add(skill.identity, skill);
            }
        }
    }
    public void LoadEnemy() {
        var enemys = Resources.LoadAll<EnemyData>("Config/Enemy");
        foreach (var enemy in enemys) {
            // Groups enemies by level, creating the list on the first enemy seen at that level.
            // For example, two enemies at level 3 produce one list holding both.
            if (!enemyLvDatas.ContainsKey(enemy.EnemyLevel))
                enemyLvDatas.Add(enemy.EnemyLevel, new List<EnemyData>());

            enemyLvDatas[enemy.EnemyLevel].Add(enemy);
            // Unlike LoadSkill, this uses Add without a check, so a repeated Identity throws and
            // stops the remaining loaders in Awake. LoadSpawn, LoadReward, LoadEquipment,
            // LoadAcupoints and LoadUnit behave the same way.
            enemyIdDatas.Add(enemy.Identity, enemy);
        }
    }
    public void LoadSpawn() {
        var spawnEnemy = Resources.LoadAll<SpawnData>("Config/SpawnEnemy");
        foreach (var spawn in spawnEnemy) {
            spawnDatas.Add(spawn.Identity, spawn);
        }
    }
    public void LoadReward() {
        var rewardAsset = Resources.LoadAll<AwardConfig>("Config/Reward");
        foreach (var asset in rewardAsset) {
            // Each award asset loads its own table before it is registered, and it is keyed by its
            // asset name rather than by a data field.
            asset.LoadTable();
            AwardConfigDic.Add(asset.name, asset);
        }
    }

    private void LoadTable() {
        // Fresh table instances replace whatever the fields held before the CSV rows are loaded
        // into them.
        buyTable = new BuyConfigTable();
        Singlton<CSVTableManager>.Instance.LoadTable("Config/Table/BuyConfig", buyTable);

        sceneLevelTable = new SceneLevelTable();
        Singlton<CSVTableManager>.Instance.LoadTable("Config/Table/SceneLevelTable", sceneLevelTable);
    }

    private void LoadChallenge() {
        ChallengeDatas = new List<ChallengeData>();
        var challengeAsset = gameConfig.ChallengeAsset;

        // mapIndex is the position in challengeSet, so ChallengeDatas[i].mapIndex equals i.
        for (int i = 0; i < challengeAsset.challengeSet.Count; i++) {
            var csv = gameConfig.ChallengeAsset.challengeSet[i];

            var challengeData = new ChallengeData() {
                mapIndex = i,
                mapName = csv.mapName,
                mapIcon = csv.mapIcon,
                mapBigIcon = csv.mapBigIcon,
                unlockLevel = csv.unlockLevel,
                awardConfig = csv.awardId,
                ChallengeItems = new List<ChallengeData.ChallengeItem>(),
                challengeTips = csv.chalengeTips,
            };
            // Fills the empty ChallengeItems list created above from this map's challengeItems.
            challengeData.LoadTable(csv.challengeItems);
            ChallengeDatas.Add(challengeData);
        }
    }

    private Dictionary<string, EquipmentData> equipmentDatas = new Dictionary<string, EquipmentData>();
    public EquipmentData FindEquipmentData(string identity) {
        if (equipmentDatas.ContainsKey(identity))
            return equipmentDatas[identity];

        return null;
    }

    public List<EquipmentData> FindEquipmentByType(EquipmentData.EquipmentTpye type) {
        // Builds a new list on each call. It excludes any identity containing the case-sensitive
        // substring "test", so "contest_blade" is dropped while "Test_blade" is kept.
        return equipmentDatas.Values.Where((EquipmentData equipment) => equipment.equipmentTpye == type && !equipment.Identity.Contains("test")).ToList();
    }
    private void LoadEquipment() {
        var equipments = Resources.LoadAll<EquipmentData>("Config/Equipment");
        foreach (var equipment in equipments) {
            // Init runs before registration, so every indexed entry is already initialized.
            equipment.Init();
            equipmentDatas.Add(equipment.Identity, equipment);
        }
    }
    /// <summary>
    /// Starts at 1, and MaxAcupointIndex is set from the asset with the largest uid, uid 1 included.
    /// With uids 1, 2 and 3, the max uid ends as 3 and the index comes from uid 3's list (for
    /// example, 5 acupoints gives 4).
    /// </summary>
    public int MaxAcupointUid { get; private set; } = 1;
    public int MaxAcupointIndex { get; private set; }
    private Dictionary<int, AcupointsData> acupointsDatas = new Dictionary<int, AcupointsData>();
    public AcupointsData FindAcupointsData(int uid) {
        if (acupointsDatas.ContainsKey(uid))
            return acupointsDatas[uid];

        return null;
    }
    private void LoadAcupoints() {
        var assets = Resources.LoadAll<AcupointsData>("Config/Acupoint");
        foreach (var asset in assets) {
            acupointsDatas.Add(asset.uid, asset);
            // Assets are visited in load order. A uid below 1 never updates MaxAcupointIndex, so
            // if no asset has uid 1 or higher, the index stays 0. An asset with an empty acupoints
            // list sets it to -1.
            if (asset.uid >= MaxAcupointUid) {
                MaxAcupointUid = asset.uid;
                MaxAcupointIndex = asset.acupoints.Count - 1;
            }
        }
    }
    private Dictionary<string, UnitData> unitsDatas = new Dictionary<string, UnitData>();

    public UnitData FindUnitsData(string identity) {
        if (unitsDatas.ContainsKey(identity))
            return unitsDatas[identity];

        return null;
    }

    private void LoadUnit() {
        var assets = Resources.LoadAll<UnitData>("Config/Unit");
        foreach (var asset in assets) {
            unitsDatas.Add(asset.identity, asset);
        }
    }
    public BlueprintData blueprintData;
    private void LoadBlueprint() {
        blueprintData = Resources.Load<BlueprintData>("Config/Blueprint/BlueprintData");
        // The single blueprint asset is initialized right after loading and is exposed as a public
        // field.
        blueprintData.Init();
    }
    public DailyMissionTable dailyMissionTable;
    public ActiveRewardTable activeRewardTable;
    private void LoadDailyMissionConfig() {
        dailyMissionTable = new DailyMissionTable();
        activeRewardTable = new ActiveRewardTable();
        // Both tables are constructed before loading so that the CSV manager fills the instances
        // these fields hold.
        Singlton<CSVTableManager>.Instance.LoadTable("Config/Table/DailyMissionTable", dailyMissionTable);
        Singlton<CSVTableManager>.Instance.LoadTable("Config/Table/ActiveRewardTable", activeRewardTable);
    }
}
