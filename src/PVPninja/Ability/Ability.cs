/*
 * Four ability-slot resolvers each decide in Check whether their spell applies and, in Build, add
 * that spell aimed at the player. Check returns 0 or a positive value when the ability applies and
 * a negative code otherwise, and the code depends on which condition blocked it. Three of them
 * stop early with -2 while the player has its own aura 3054.
 */
using CombatRoutine;
using Common;
using Common.Define;
using Common.Helper;
using Common.Language;
using YoyokityPVP.PVPApi.Target;

namespace Obtarix.PVPninja.Ability;

internal class bunnsinn : CombatRoutine.ISlotResolver
{
    public SlotMode SlotMode { get; } = SlotMode.Ability;

    public int Check()
    {
        if (Core.Me.HasMyAura(3054)) return -2;
        if (!SpellHelper.IsReady(29511)) return -1;
        return 0;
    }

    public void Build(Slot slot)
    {
        slot.Add(new Spell(SpellHelper.GetSpell(29511u).Id, Core.Me));
    }
}

internal class purify : CombatRoutine.ISlotResolver
{
    public SlotMode SlotMode { get; } = SlotMode.Ability;

    public int Check()
    {
        // The non-negative result depends on which aura group matched: 0 for any of 1343, 1348 or
        // 3219; 1 when 1345 or 1347 occurs together with 3192; 2 when 1344 is up and Get看着目标的人
        // returns at least three enemies within 20. Every branch also needs the purify setting on
        // and spell 29056 ready.
        if ((Core.Me.HasAura(1343) || Core.Me.HasAura(1348) || Core.Me.HasAura(3219)) &&
            PVPninjaSettings.Instance.purify &&
            SpellHelper.IsReady(29056)) return 0;
        if ((Core.Me.HasAura(1345) || Core.Me.HasAura(1347)) &&
            Core.Me.HasAura(3192) && PVPninjaSettings.Instance.purify &&
            SpellHelper.IsReady(29056))
            return 1;
        if (Core.Me.HasAura(1344) && PVPTargetHelper.Get看着目标的人(Group.Enemy, Core.Me, 20).Count >= 3 &&
            PVPninjaSettings.Instance.purify && SpellHelper.IsReady(29056))
            return 2;
        return -1;
    }

    public void Build(Slot slot)
    {
        slot.Add(new Spell(SpellHelper.GetSpell(29056u).Id, Core.Me));
    }
}

internal class sprint : CombatRoutine.ISlotResolver
{
    public SlotMode SlotMode { get; } = SlotMode.Ability;

    public int Check()
    {
        if (Core.Me.HasMyAura(3054)) return -2;
        if (Core.Me.HasAura(1342)) return -1;
        // Also declines for 1000 ms after spell 29507 was used, through RecentlyUsed.
        if (Core.Me.HasAura(1317) || SpellHelper.RecentlyUsed(29507, 1000)) return -1;
        if (Core.Me.HasMyAura(3211)) return -2;
        return 0;
    }

    public void Build(Slot slot)
    {
        slot.Add(new Spell(SpellHelper.GetSpell(29057u).Id, Core.Me));
    }
}

internal class ThreeMudrag : CombatRoutine.ISlotResolver
{
    public SlotMode SlotMode { get; } = SlotMode.Ability;

    public int Check()
    {
        if (Core.Me.HasMyAura(3054)) return -2;
        // Needs at least two charges of 29507, and none of the player's own aura 1317.
        if (Core.Get<IMemApiSpell>().GetCharges(29507u) >= 2f && !Core.Me.HasMyAura(1317)) return 0;
        return -1;
    }

    public void Build(Slot slot)
    {
        slot.Add(new Spell(SpellHelper.GetSpell(29507u).Id, Core.Me));
    }
}
