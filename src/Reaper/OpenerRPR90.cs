/*
 * Level-90 opener that StartCheck admits only when several cooldowns line up. It queues two casts
 * through the countdown and then runs its four Sequence steps in order. StopCheck always returns
 * -1.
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

public class OpenerRPR90 : CombatRoutine.Opener.IOpener, ISlotSequence
{
    public int StartCheck()
    {
        // Each unmet condition has its own code, e.g. -13 with fewer than two charges of 24380,
        // and -3 unless CoolDownInGCDs(24393, 7) holds.
        if (Core.Get<IMemApiSpell>().GetCharges(24380) < 2) return -13;
        if (!SpellHelper.IsReady(24405)) return -1;
        if (!SpellHelper.IsMaxChargeReady(24380, 0.1f)) return -2;
        if (!SpellHelper.CoolDownInGCDs(24393, 7)) return -3;
        if (!SpellHelper.IsReady(24394)) return -4;
        return 0;
    }

    public int StopCheck(int index)
    {
        return -1;
    }

    public Action CompeltedAction { get; set; }

    public int StepCount => 6;
    private static void Step0(Slot slot)
    {
        slot.Add(new Spell(24378, SpellTargetType.Target));

        slot.Add(new Spell(24405, SpellTargetType.Self));
    }

    private static void Step1(Slot slot)
    {
        slot.Add(new Spell(24380, SpellTargetType.Target));
    }

    private static void Step2(Slot slot)
    {
        slot.Add(new Spell(24380, SpellTargetType.Target));
        // The potion is added only when UsePotion is on and DoubleEnshroundPotion is off, so with
        // that option on this opener uses no potion.
        if (CombatRoutine.Setting.SettingMgr.GetSetting<GeneralSettings>().UsePotion &&
            !RPRSettings.Instance.DoubleEnshroundPotion)
        {
            slot.Add(Spell.CreatePotion());
        }
    }

    private static void Step3(Slot slot)
    {
        slot.Add(new Spell(24385, SpellTargetType.Target));

        slot.Add(new Spell(24394, SpellTargetType.Self));
    }

    /// <summary>
    /// 24387 at 5000 is skipped when the player already has aura 2594; 24386 at 1300 is always
    /// added.
    /// </summary>
    public void InitCountDown(CountDownHandler countDownHandler)
    {
        if (!Core.Me.HasAura(2594))
            countDownHandler.AddAction(5000, 24387, SpellTargetType.Target);
        countDownHandler.AddAction(1300, 24386, SpellTargetType.Target);
    }

    public List<Action<Slot>> Sequence { get; } = new List<Action<Slot>>
    {
        Step0,
        Step1,
        Step2,
        Step3
    };

    public uint Level => 90;
}
