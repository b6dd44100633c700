// The first scene's objects, as the Unity scene holds them, built in the order their Awakes run there.
using UnityEngine;

/// <summary>
/// The scene exists only in code: Build must run before any frame, and later lookups by name rely
/// on the root names given here.
/// </summary>
static class Scene
{
    /// <summary>
    /// Each entry describes one root for PrefabBinder.Build: name, optional tag and "active" flag,
    /// components given as a type name or as {type, fields}, and nested children. References
    /// written as null in the fields are filled in by Build afterwards.
    /// </summary>
    static readonly string[] Roots =
    {
        @"{""name"":""GameConfigMgr"",""components"":[""GameConfigMgr""]}",
        @"{""name"":""SchoolManager"",""components"":[""SchoolManager""]}",
        @"{""name"":""SoundMgr"",""components"":[""SoundMgr""]}",
        @"{""name"":""UICamera"",""components"":[{""type"":""Camera"",""fields"":{""orthographicSize"":667}}]}",
        @"{""name"":""UI"",""components"":[{""type"":""RectTransform"",""fields"":{""sizeDelta"":{""x"":750,""y"":1334}}},""Canvas"",""UIMgr""]}",
        @"{""name"":""EventSystem"",""components"":[""EventSystem""]}",
        @"{""name"":""Main Camera"",""tag"":""MainCamera"",""components"":[""Camera"",""CameraFellow"",""AudioSource""]}",
        @"{""name"":""GameScene""}",
        @"{""name"":""DieEffect""}",
        @"{""name"":""GameManager"",""components"":[""GameManager""],""children"":[
            {""name"":""skillPreview_1"",""components"":[""SkillPreview""],""children"":[{""name"":""previewChar""},{""name"":""previewCamera"",""components"":[""Camera"",""CameraFellow""]}]},
            {""name"":""skillPreview_2"",""components"":[""SkillPreview""],""children"":[{""name"":""previewChar""},{""name"":""previewCamera"",""components"":[""Camera"",""CameraFellow""]}]}]}",
        @"{""name"":""GDTObject"",""components"":[{""type"":""GDTObject"",""fields"":{""appid"":""local"",""sceneId"":""reward""}}]}",
        @"{""name"":""Player"",""components"":[{""type"":""CStatus"",""fields"":{""BaseHealth"":100}},""CControler"",""CEquipment"",""CAcupoint"",""CBuffer"",""Rigidbody""]}",
        @"{""name"":""EnemyTemp"",""active"":false,""components"":[""CStatus"",""CControler"",""CBuffer"",""Rigidbody""]}",
        @"{""name"":""BattleManager"",""components"":[{""type"":""BattleManager"",""fields"":{""playerCtl"":null,""enemyTemp"":null,""currentTargetEnemy"":null}}]}",
        @"{""name"":""BackgroundManager"",""components"":[""BackgroundManager""],""children"":[{""name"":""Backgrounds"",""children"":[
            {""name"":""Background1"",""tag"":""Background"",""components"":[{""type"":""BackGround"",""fields"":{""CameraFellow"":null}},""SpriteRenderer""]}]}]}",
        @"{""name"":""BlockEffectHelper"",""components"":[""BlockEffectHelper""]}",
    };

    /// <summary>
    /// Builds every root first, then wires the BattleManager references that the descriptions leave
    /// null.
    /// </summary>
    public static void Build()
    {
        // A null parent makes each description a root object.
        foreach (var json in Roots) PrefabBinder.Build(json, null);
        // GameObject.Find works here because BattleManager and Player are active.
        var battle = GameObject.Find("BattleManager").GetComponent<BattleManager>();
        battle.playerCtl = GameObject.Find("Player").GetComponent<CControler>();
        // EnemyTemp is built inactive, which GameObject.Find does not return, so it is found by
        // scanning the root objects instead. With several roots of that name, the last one wins.
        foreach (var root in EngineLoop.GetRootObjects())
            if (root.name == "EnemyTemp") battle.enemyTemp = root;
    }
}
