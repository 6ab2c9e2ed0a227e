/*
 * GCD-slot resolvers for a base combo and for two uses of spell 29505, each aimed at an enemy
 * picked by the PVPTargetHelper lookups. The name of each picked unit is compared with the
 * player's name. When they match, Check rejects with -4 or Build adds nothing, so the player is
 * never used as the spell target. Each Check also declines with -2 while the player has its own
 * aura 3054.
 */
using CombatRoutine;
using Common;
using Common.Define;
using Common.Language;
using Obtarix;
using YoyokityPVP.PVPApi.Target;

namespace Obtarix.PVPninja.GCD;

internal class baseGCD : CombatRoutine.ISlotResolver
{
    /// <summary>
    /// Advances a three-step chain from the last combo id: after 29500 comes 29501, after 29501
    /// comes 29502, and any other last id, including 29502, restarts at 29500.
    /// </summary>
    private Spell GetSpell()
    {
        var spells = Core.Get<IMemApiSpell>();
        if (spells.GetLastComboSpellId() == 29500u) return SpellHelper.GetSpell(29501u);
        if (spells.GetLastComboSpellId() == 29501u) return SpellHelper.GetSpell(29502u);
        return SpellHelper.GetSpell(29500u);
    }

    public SlotMode SlotMode { get; } = SlotMode.Gcd;

    public int Check()
    {
        if (Core.Me.HasMyAura(3054)) return -2;
        if (Core.Me.HasMyAura(3211)) return -2;
        // Get血量最少 with range 5 and Filter.miqite gives the candidate; if its name equals the
        // player's, -4 stops Build from casting on the player.
        if (Core.Get<IMemApiTarget>().GetTargetName(PVPTargetHelper.Get血量最少(Group.Enemy, 5, Filter.miqite)) ==
            Core.Get<IMemApiTarget>().GetTargetName(Core.Me)) return -4;
        if (Core.Me.HasMyAura(1317)) return -2;
        return 0;
    }

    public void Build(Slot slot)
    {
        // The target is looked up again here instead of reused from Check, so it reflects the
        // state when Build runs.
        slot.Add(new Spell(GetSpell().Id,
            PVPTargetHelper.Get血量最少(Group.Enemy, 5, Filter.miqite)));
    }
}

internal class Shuriken : CombatRoutine.ISlotResolver
{
    public SlotMode SlotMode { get; } = SlotMode.Gcd;

    public int Check()
    {
        if (Core.Me.HasMyAura(3054)) return -2;
        // -3 when no whole charge of 29505 remains.
        if (Core.Get<IMemApiSpell>().GetCharges(29505) < 1f) return -3;
        if (Core.Get<IMemApiTarget>().GetTargetName(PVPTargetHelper.Get忍者LB斩杀_血量最少(80, 20)) ==
            Core.Get<IMemApiTarget>().GetTargetName(Core.Me)) return -4;
        if (Core.Me.HasMyAura(1317)) return -2;
        return 0;
    }

    public void Build(Slot slot)
    {
        // Check tests Get忍者LB斩杀_血量最少(80, 20), but Build targets Get血量最少 within 20, so the two
        // units can differ; nothing is added when this lookup names the player.
        if (Core.Get<IMemApiTarget>().GetTargetName(PVPTargetHelper.Get血量最少(Group.Enemy, 20, Filter.miqite)) !=
            Core.Get<IMemApiTarget>().GetTargetName(Core.Me))
            slot.Add(new Spell(29505u,
                PVPTargetHelper.Get血量最少(Group.Enemy, 20, Filter.miqite)));
    }
}

internal class Shuriken_out : CombatRoutine.ISlotResolver
{
    public SlotMode SlotMode { get; } = SlotMode.Gcd;

    public int Check()
    {
        if (Core.Me.HasMyAura(3054)) return -2;
        // First case: two or more charges, a Cooldown under 2000 ms, and the Get忍者LB斩杀_血量最少(100,
        // 20) unit strictly between 0 and 20 away, so a distance of exactly 0 fails.
        if (Core.Get<IMemApiSpell>().GetCharges(29505) >= 2f && SpellHelper.GetSpell(29505).Cooldown.TotalMilliseconds <
            2000 && !Core.Me.HasMyAura(1317) && !Core.Me.HasMyAura(3054) &&
            Core.Me.Distance(PVPTargetHelper.Get忍者LB斩杀_血量最少(100, 20)) < 20 && Core.Me.Distance(
                PVPTargetHelper.Get忍者LB斩杀_血量最少(100, 20)) != 0) return 1;
        // Second case needs only one charge and a Get忍者LB斩杀_血量最少(5, 20) unit that is not the
        // player; both cases return 1.
        if (Core.Get<IMemApiSpell>().GetCharges(29505) >= 1 && !Core.Me.HasMyAura(1317) &&
            !Core.Me.HasMyAura(3054) && Core.Get<IMemApiTarget>().GetTargetName(
                PVPTargetHelper.Get忍者LB斩杀_血量最少(5, 20)) !=
            Core.Get<IMemApiTarget>().GetTargetName(Core.Me)) return 1;
        return -1;
    }

    public void Build(Slot slot)
    {
        if (Core.Get<IMemApiTarget>().GetTargetName(PVPTargetHelper.Get血量最少(Group.Enemy, 20, Filter.miqite)) !=
            Core.Get<IMemApiTarget>().GetTargetName(Core.Me))
            slot.Add(new Spell(29505u,
                PVPTargetHelper.Get血量最少(Group.Enemy, 20, Filter.miqite)));
    }
}
