/*
 * Picks the next step of a single-target or an area combo from the last combo spell id, and queues
 * it only while the current target is within the configured attack range.
 */
using CombatRoutine;
using CombatRoutine.Setting;
using CombatRoutine.View;
using Common;
using Common.Define;
using Common.Language;
using YoyokityPVP.PVPApi.Target;

namespace Obtarix.Reaper.GCD;

public class RPRGCD_BaseCombo : CombatRoutine.ISlotResolver
{
    public SlotMode SlotMode { get; } = SlotMode.Gcd;

    private Spell GetSpell()
    {
        // The area chain needs the AOE option, three or more enemies from
        // GetNearbyEnemyCount(Core.Me, 5, 5), and no single-target chain in progress (last id not
        // 24373 or 24374). It goes 24376 then 24377, and after 24377 it restarts at 24376.
        if (CombatRoutine.PlayerOptions.Instance.AOE)
        {
            var nr = TargetHelper.GetNearbyEnemyCount(Core.Me, 5, 5);

            if (nr >= 3 &&
                Core.Get<IMemApiSpell>().GetLastComboSpellId() != 24373 &&
                Core.Get<IMemApiSpell>().GetLastComboSpellId() != 24374)
            {
                if (Core.Get<IMemApiSpell>().GetLastComboSpellId() == 24376)
                    return SpellHelper.GetSpell(24377);
                return SpellHelper.GetSpell(24376);
            }
        }

        // Single-target chain: 24373, then 24374, then 24375; any other last id starts over at
        // 24373.
        if (Core.Get<IMemApiSpell>().GetLastComboSpellId() == 24374)
            return SpellHelper.GetSpell(24375);
        if (Core.Get<IMemApiSpell>().GetLastComboSpellId() == 24373)
            return SpellHelper.GetSpell(24374);
        return SpellHelper.GetSpell(24373);
    }

    public int Check()
    {
        // -1 only when DistanceMelee exceeds AttackRange; a distance equal to it still passes.
        if (Core.Me.DistanceMelee(Common.Helper.UnitHelper.GetCurrTarget(Core.Me)) >
            CombatRoutine.Setting.SettingMgr.GetSetting<GeneralSettings>().AttackRange)
            return -1;

        return 0;
    }

    public void Build(Slot slot)
    {
        var spell = GetSpell();
        if (spell == null) return;

        slot.Add(spell);
    }
}
