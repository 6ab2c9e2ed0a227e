/*
 * A two-step slot sequence. StartCheck decides whether to begin, Step0 casts 29507 on the player,
 * and Step1 then picks a follow-up spell from whichever of the auras 3194, 3196 and 3193 the
 * player has. The threeM setting is checked after the enemy-presence tests, and StopCheck always
 * returns -1.
 */
using System;
using System.Collections.Generic;
using CombatRoutine;
using Common;
using Common.Define;
using Common.Language;
using Obtarix;
using YoyokityPVP.PVPApi.Target;

namespace Obtarix.PVPninja.list;

public class ThreeMudrag_out : ISlotSequence
{
    public Action CompeltedAction { get; set; }

    public int StartCheck()
    {
        if (Core.Me.HasMyAura(3054))
            return -2;

        // With aura 3196 up, starting needs an enemy within 22; in every case at least one enemy
        // within 50 is required, and each failure gives -3.
        if (Core.Me.HasMyAura(3196) && PVPTargetHelper.Get全部单位(Group.Enemy, 22, Filter.miqite).Count == 0)
            return -3;

        if (PVPTargetHelper.Get全部单位(Group.Enemy, 50, Filter.miqite).Count == 0)
            return -3;

        if (!PVPninjaSettings.Instance.threeM)
            return -1;

        // Starts with at least one charge of 29507, its Cooldown under 1500 ms, and none of the
        // player's own aura 1317.
        if (Core.Get<IMemApiSpell>().GetCharges(29507u) >= 1f &&
            SpellHelper.GetSpell(29507u).Cooldown.TotalMilliseconds < 1500.0
            && !Core.Me.HasMyAura(1317) && !Core.Me.HasMyAura(3054))
            return 0;
        return -1;
    }

    public int StopCheck(int index)
    {
        return -1;
    }


    private static void Step0(Slot slot)
    {
        slot.Add(new Spell(29507u, SpellTargetType.Self));
    }


    public List<Action<Slot>> Sequence { get; } = new List<Action<Slot>>
    {
        Step0,
        Step1,
    };

    private static void Step1(Slot slot)
    {
        // The three aura blocks are separate ifs, not else-ifs, so when several of these auras are
        // present Step1 adds several spells to the slot.
        if (Core.Me.HasAura(3194))
        {
            // Get最佳aoe敌人(20, 5) supplies a hit count in Item2 and a unit in Item1. With 3194,
            // 29504 goes to that unit when it covers two or more and Get看着目标的人 finds at most two
            // enemies within 20; otherwise 29512 goes on self.
            if (PVPTargetHelper.Get最佳aoe敌人(20, 5).Item2 >= 2
                && PVPTargetHelper.Get看着目标的人(Group.Enemy, Core.Me, 20).Count <= 2)
            {
                slot.Add(new Spell(29504, PVPTargetHelper.Get最佳aoe敌人(20, 5).Item1.Value));
            }
            else
            {
                slot.Add(new Spell(29512, Core.Me));
            }
        }

        if (Core.Me.HasAura(3196))
        {
            // With 3196, the area spell needs three or more; otherwise 29506 goes to the Get血量最少
            // enemy within 20.
            if (PVPTargetHelper.Get最佳aoe敌人(20, 5).Item2 >= 3)
            {
                slot.Add(new Spell(29504, PVPTargetHelper.Get最佳aoe敌人(20, 5).Item1.Value));
            }
            else
            {
                slot.Add(new Spell(29506, PVPTargetHelper.Get血量最少(Group.Enemy, 20, Filter.miqite)));
            }
        }

        if (Core.Me.HasAura(3193))
        {
            // With 3193, four or more in Get看着目标的人's result switch the choice to 29512 on self.
            if (PVPTargetHelper.Get看着目标的人(Group.Enemy, Core.Me, 20).Count >= 4)
            {
                slot.Add(new Spell(29512, Core.Me));
            }
            else
            {
                slot.Add(new Spell(29506, PVPTargetHelper.Get血量最少(Group.Enemy, 20, Filter.miqite)));
            }
        }
    }
}
