/*
 * Checks CBuffer's buff rules on two bare fighters. The constructor wires a BattleManager and a
 * hidden UI_Main into the game by hand, and xUnit builds a new instance for each test. Each test
 * casts buffs through Cast and checks damage, criticals, poison ticks or clearing. Dispose removes
 * the wiring and destroys the objects.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class BuffTests : IDisposable
{
    CControler player = Fighter("Player", CControler.CType.Player);
    CControler enemy = Fighter("Enemy", CControler.CType.Snotlings);
    GameObject battle;
    GameObject main;

    /// <summary>
    /// Each fighter holds status, controller and buffer on one GameObject, and SetCType marks it as
    /// player or enemy.
    /// </summary>
    static CControler Fighter(string name, CControler.CType type)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<CStatus>();
        CControler controler = go.AddComponent<CControler>();
        go.AddComponent<CBuffer>();
        controler.SetCType(type);
        return controler;
    }

    // A battle between the two fighters with a UI_Main for the buff icons, built without assets.
    public BuffTests()
    {
        EngineLoop.Step(0.01f);
        enemy.Status.SetTotalAttack(40);
        battle = new GameObject("BattleManager");
        BattleManager manager = battle.AddComponent<BattleManager>();
        manager.playerCtl = player;
        manager.currentTargetEnemy = enemy;
        main = new GameObject("UI_Main");
        main.SetActive(false);
        UI_Main ui = main.AddComponent<UI_Main>();
        ui.playerBuffArea = main.AddComponent<UI_BuffArea>();
        ui.enemyBuffArea = ui.playerBuffArea;
        // UIMgr keeps loaded screens in a private dictionary; registering UI_Main there by
        // reflection lets code that looks it up find this one without loading assets.
        LoadedUIs()["UI_Main"] = ui;
    }

    public void Dispose()
    {
        // Unregistering first keeps later code from finding a destroyed UI_Main.
        LoadedUIs().Remove("UI_Main");
        foreach (GameObject go in new[] { player.gameObject, enemy.gameObject, battle, main })
        {
            UnityEngine.Object.DestroyImmediate(go);
        }
        EngineLoop.Step(0.01f);
    }

    static Dictionary<string, UIBase> LoadedUIs()
    {
        FieldInfo field = typeof(UIMgr).GetField("loadedUIs", BindingFlags.Instance | BindingFlags.NonPublic);
        return (Dictionary<string, UIBase>)field.GetValue(UIMgr.Instance);
    }

    void Cast(CControler caster, CBuffType type, params float[] buffParams)
    {
        // A cast both records the buff as used by the caster and adds it to the caster's buffer;
        // what buffParams mean depends on the type.
        caster.AddUsedBuff(new List<BuffData> { new BuffData { buffType = type, buffParams = buffParams } }, 0, 0);
        caster.cBuffer.AddBuff(type, buffParams);
    }

    [Fact]
    public void QianghuaAndPofangRaiseTheCastersHitsWhileTiebiAndShuairuoLowerTheHitsOnTheirCaster()
    {
        Cast(player, CBuffType.qianghua, 0.2f, 1);
        Cast(player, CBuffType.pofang, 0.5f, 2);
        Cast(enemy, CBuffType.tiebi, 0.3f, 2);
        Cast(enemy, CBuffType.shuairuo, 0.4f, 2);

        // 100 × 1.5 = 150, × 1.2 for qianghua = 180, × 1.5 for pofang (1 + 0.5) = 270, × 0.7 for
        // tiebi = 189, and × 0.6 for shuairuo = 113.4.
        Assert.Equal(100 * 1.5 * 1.2 * 1.5 * 0.7 * 0.6, player.cBuffer.CalculateRealDamage(100, enemy.cBuffer, 1.5f), 3);
        Assert.Equal(100, enemy.cBuffer.CalculateRealDamage(100, player.cBuffer, 1f), 3);
    }

    [Fact]
    public void BaojiGivesItsChanceInPercent()
    {
        Assert.False(player.cBuffer.RandomIsCritical());
        Cast(player, CBuffType.baoji, 30);

        int crits = 0;
        for (int i = 0; i < 4000; i++)
        {
            crits += player.cBuffer.RandomIsCritical() ? 1 : 0;
        }

        // 30 means 30%, or about 1200 of 4000 draws; 1000 to 1400 are accepted.
        Assert.InRange(crits / 4000f, 0.25f, 0.35f);
    }

    [Fact]
    public void DuEndsAfterItsCountOfTicks()
    {
        // With a count of 3, two ticks leave the poison on and the third removes it.
        Cast(enemy, CBuffType.du, 0.5f, 3);

        enemy.cBuffer.CheckDuDamage();
        enemy.cBuffer.CheckDuDamage();
        Assert.True(enemy.ContainSpecialBuff(CBuffType.du));
        enemy.cBuffer.CheckDuDamage();
        Assert.False(enemy.ContainSpecialBuff(CBuffType.du));
    }

    [Fact]
    public void PaiduClearsTheNegativeBuffsTheOpponentCastAndLeavesItsOwnBuffs()
    {
        Cast(enemy, CBuffType.du, 0.5f, 3);
        Cast(enemy, CBuffType.pofang, 0.5f, 2);
        Cast(enemy, CBuffType.shuairuo, 0.4f, 2);
        Cast(enemy, CBuffType.tiebi, 0.3f, 2);

        // paidu with parameter 0 strips du, pofang and shuairuo from the enemy but keeps tiebi.
        player.cBuffer.AddBuff(CBuffType.paidu, new float[] { 0 });

        Assert.False(enemy.ContainSpecialBuff(CBuffType.du));
        Assert.Equal(100, enemy.cBuffer.CalculateRealDamage(100, player.cBuffer, 1f), 3);
        // With only tiebi left, the player's 100 becomes 70, and the enemy's 100 no longer gets
        // the pofang raise.
        Assert.Equal(70, player.cBuffer.CalculateRealDamage(100, enemy.cBuffer, 1f), 3);
        Assert.True(enemy.ContainSpecialBuff(CBuffType.tiebi));
    }
}
