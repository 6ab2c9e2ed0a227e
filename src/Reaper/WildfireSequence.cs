/*
 * Two-step burst sequence gated by StartCheck. Step0 casts 24394 and 24378, plus a potion when
 * enabled. Step1 picks 24388 or 24378 and then adds a wait on spell 24405. StopCheck always
 * returns -1.
 */
using System;
using System.Collections.Generic;
using CombatRoutine;
using CombatRoutine.Setting;
using Common;
using Common.Define;
using Common.Helper;
using Common.Language;

namespace Obtarix.Reaper;

public class WildfireSequence : CombatRoutine.ISlotSequence
{
    public Action CompeltedAction { get; set; }

    public int StartCheck()
    {
        // -5 when 24405's cooldown is over 5500 ms. After that it requires 24394 ready, the Burst
        // and Enshroud options, a ShroudGauge of at least 50, and no aura 2587; aura 2593 returns
        // -101.
        if (SpellHelper.GetSpell(24405u).Cooldown.TotalMilliseconds > 5500) return -5;
        if (!SpellHelper.IsReady(24394)) return -1;
        if (!PlayerOptions.Instance.Burst) return -2;
        if (!HsOptions.Instance.Enshroud) return -2;
        if (Core.Get<IMemApiReaper>().ShroudGauge < 50) return -1;
        if (Core.Me.HasAura(2587)) return -2;
        if (Core.Me.HasAura(2593)) return -101;
        return 0;
    }

    public int StopCheck(int index)
    {
        return -1;
    }

    private static void Step0(Slot slot)
    {
        slot.Add(new Spell(24394, SpellTargetType.Self));
        slot.Add(new Spell(24378, SpellTargetType.Target));
        // Unlike the opener, this ignores DoubleEnshroundPotion.
        if (CombatRoutine.Setting.SettingMgr
            .GetSetting<GeneralSettings>().UsePotion)
        {
            slot.Add(Spell.CreatePotion());
        }
    }

    public List<Action<Slot>> Sequence { get; } = new List<Action<Slot>>
    {
        Step0,
        Step1
    };

    private static void Step1(Slot slot)
    {
        // 24388 needs HasMyAuraWithTimeleft on the current target for 2586 with 40000, plus aura
        // 2594 on the player; otherwise 24378 is cast again.
        if (AuraHelper.HasMyAuraWithTimeleft(UnitHelper.GetCurrTarget(Core.Me), 2586u, 40000) && Core.Me.HasAura(2594))
            slot.Add(new Spell(24388, SpellTargetType.Target));
        else
            slot.Add(new Spell(24378, SpellTargetType.Target));
        // A Checktime wait with time 0 on 24405 follows the spell in the same slot.
        slot.Add(new SlotAction(SlotAction.WaitType.Checktime, time: 0,
            SpellHelper.GetSpell(24405u)));
    }
}
