//攻击状态
public class CAttackState : CAnimaState
{
    //角色在攻击结束后执行的逻辑
    public override void Exit(FSMCore fsm)
    {base.Exit(fsm);
        // customData must be the CControler. Shower-type characters skip all post-attack handling.
        CControler cctrl = (CControler)fsm.customData;
        if (cctrl.cType == CControler.CType.Shower)
        {
            return;
        }
        
        // Marks the listed buff types as used for the current attack uid in the current battle
        // round.
        cctrl.SetUpUsedBuff(cctrl.curAttackUid, MonoSinglton<BattleManager>.Instance.curBattleRoundCount, Utils.GetBuffTypeFilter(CBuffType.du, CBuffType.shuairuo, CBuffType.pofang, CBuffType.tiebi, CBuffType.paidu));
 
        //判定治疗
        float healEquipMulti = (cctrl.cEquipment == null)?1:cctrl.cEquipment.GetHealAddtion();
        // Without equipment the multiplier is 1. For example, a heal of 10 with a multiplier of
        // 1.5 recovers 15, shown with two decimals.
        double heal = cctrl.cBuffer.CalculateHeal(cctrl.Status) * healEquipMulti;
        if (heal > 0)
        {
            string healText = BuffHelper.GetBuffName(CBuffType.huifu) + "+" + Utils.GetNumberString(heal, "0.00");
            BuffHelper.ShowBuffText(healText, CBuffType.huifu, cctrl);
            BuffHelper.ShowHealEffect(cctrl);
            MonoSinglton <BattleManager>.Instance.Recover(cctrl, heal);
        }

        //蓄力积蓄
        if (cctrl.ContainSpecialBuff(CBuffType.xuli))
        {
            BuffHelper.ShowXuliEffect(cctrl);
            BuffHelper.AddBuffIcon(CBuffType.xuli, cctrl);
        }

        // Death is checked last, after any healing has been applied.
        cctrl.CheckDeath();
    }
}
