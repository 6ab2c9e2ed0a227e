/*
 * Tests the PvP ninja rotation through HostTests: each resolver is found by class name, its Check
 * code read under set game state and its Build output compared as spell ids. Zero means ready,
 * negative codes differ by the condition that failed, and purify and Shuriken_out also return
 * positive case numbers. The settings singleton is renewed per test because the tests flip its
 * switches.
 */
using System.Linq;
using CombatRoutine;
using Obtarix.PVPninja;
using Xunit;

public class PvpNinjaTests : HostTests
{
    readonly Rotation rotation = new PVPninjaRotationEntry().Build("");

    public PvpNinjaTests()
    {
        PVPninjaSettings.Instance = new PVPninjaSettings();
    }

    [Fact]
    public void BunnsinnIsCastOnSelfWhenReady()
    {
        // With the 1000 ms cooldown still set, adding aura 3054 turns -1 into -2, so the aura is
        // tested before the cooldown.
        var bunnsinn = Resolver(rotation, "bunnsinn");
        Assert.Equal(0, bunnsinn.Check());
        Assert.Equal(new[] { 29511u }, Built(bunnsinn.Build));
        Game.CooldownMs[29511] = 1000;
        Assert.Equal(-1, bunnsinn.Check());
        Aura(3054);
        Assert.Equal(-2, bunnsinn.Check());
    }

    [Fact]
    public void PurifyAnswersEachCrowdControlCase()
    {
        // 1343 alone gives 0 and spell 29056, 1345 with 3192 gives 1, and 1344 with three enemies
        // targeting the player gives 2; the purify switch off then gives -1.
        var purify = Resolver(rotation, "purify");
        Assert.Equal(-1, purify.Check());
        Aura(1343);
        Assert.Equal(0, purify.Check());
        Assert.Equal(new[] { 29056u }, Built(purify.Build));
        Game.Me.Auras.Clear();
        Aura(1345);
        Assert.Equal(-1, purify.Check());
        Aura(3192);
        Assert.Equal(1, purify.Check());
        Game.Me.Auras.Clear();
        Aura(1344);
        for (int i = 0; i < 3; i++) Enemy("E" + i, 10 + i).Target = Game.Me;
        Assert.Equal(2, purify.Check());
        PVPninjaSettings.Instance.purify = false;
        Assert.Equal(-1, purify.Check());
    }

    [Fact]
    public void SprintAndThreeMudraWaitForTheirConditions()
    {
        var sprint = Resolver(rotation, "sprint");
        Assert.Equal(new[] { 29057u }, Built(sprint.Build));
        Assert.Equal(0, sprint.Check());
        Game.UsedMsAgo[29507] = 500;
        Assert.Equal(-1, sprint.Check());
        Game.UsedMsAgo.Clear();
        Aura(3211);
        Assert.Equal(-2, sprint.Check());

        // Without charges of 29507 the check fails; two charges make it ready, and aura 1317
        // blocks it again.
        var threeMudra = Resolver(rotation, "ThreeMudrag");
        Assert.Equal(-1, threeMudra.Check());
        Game.Charges[29507] = 2;
        Assert.Equal(0, threeMudra.Check());
        Assert.Equal(new[] { 29507u }, Built(threeMudra.Build));
        Aura(1317);
        Assert.Equal(-1, threeMudra.Check());
    }

    [Fact]
    public void BaseComboHitsTheWeakestEnemyInRange()
    {
        // Far is the weakest but out of range at 8, so Weak at 4 with 30 hp beats Strong; the
        // chain 29500, 29501, 29502 follows the last combo spell, always on Weak.
        var combo = Resolver(rotation, "baseGCD");
        Assert.Equal(-4, combo.Check());
        Enemy("Strong", 3, 90);
        var weak = Enemy("Weak", 4, 30);
        Enemy("Far", 8, 10);
        Assert.Equal(0, combo.Check());
        foreach (var (last, next) in new[] { (0u, 29500u), (29500u, 29501u), (29501u, 29502u) })
        {
            Game.LastComboSpell = last;
            var slot = new Slot();
            combo.Build(slot);
            Assert.Equal((next, weak), (slot.Actions.Single().Spell.Id, slot.Actions.Single().Spell.Target));
        }
    }

    [Fact]
    public void ShurikenNeedsChargesAndAnEnemyLowEnough()
    {
        var shuriken = Resolver(rotation, "Shuriken");
        var shurikenOut = Resolver(rotation, "Shuriken_out");
        // No charges give -3; with one, Shuriken needs an enemy at low hp (4 passes, 90 gives -4),
        // while Shuriken_out gives 1 for that enemy or for two charges at any hp, until a 2000 ms
        // cooldown.
        Game.Charges[29505] = 0;
        Assert.Equal(-3, shuriken.Check());
        Game.Charges[29505] = 1;
        Assert.Equal(-4, shuriken.Check());
        Assert.Equal(-1, shurikenOut.Check());
        Assert.Empty(Built(shuriken.Build));

        var target = Enemy("Low", 15, 4);
        Assert.Equal(0, shuriken.Check());
        Assert.Equal(1, shurikenOut.Check());
        Assert.Equal(new[] { 29505u }, Built(shurikenOut.Build));
        target.CurrentHp = 90;
        Assert.Equal(-4, shuriken.Check());
        Assert.Equal(-1, shurikenOut.Check());
        Game.Charges[29505] = 2;
        Assert.Equal(1, shurikenOut.Check());
        Game.CooldownMs[29505] = 2000;
        Assert.Equal(-1, shurikenOut.Check());
    }

    [Fact]
    public void ThreeMudraSequenceStartsWithEnemiesNearThenPicksByAura()
    {
        var sequence = rotation.Sequences.Single();
        // One enemy at 30 suffices until aura 3196, which needs it at 10; with threeM on, a 1500
        // ms cooldown with one charge gives -1.
        Assert.Equal(-3, sequence.StartCheck());
        var first = Enemy("A", 30, 50);
        Assert.Equal(0, sequence.StartCheck());
        Aura(3196);
        Assert.Equal(-3, sequence.StartCheck());
        first.Position.X = 10;
        Assert.Equal(0, sequence.StartCheck());
        PVPninjaSettings.Instance.threeM = false;
        Assert.Equal(-1, sequence.StartCheck());
        PVPninjaSettings.Instance.threeM = true;
        Game.CooldownMs[29507] = 1500;
        Game.Charges[29507] = 1;
        Assert.Equal(-1, sequence.StartCheck());
        Assert.Equal(new[] { 29507u }, Built(sequence.Sequence[0]));

        // 3196: the AOE needs three enemies around one, else the weakest gets 29506.
        Assert.Equal(new[] { 29506u }, Built(sequence.Sequence[1]));
        // A at 10, B at 12 and C at 13 make three enemies together, so the AOE 29504 is built.
        Enemy("B", 12);
        Enemy("C", 13);
        Assert.Equal(new[] { 29504u }, Built(sequence.Sequence[1]));

        // 3194: the AOE needs two enemies around one and at most two looking at the player.
        Game.Me.Auras.Clear();
        Aura(3194);
        Assert.Equal(new[] { 29504u }, Built(sequence.Sequence[1]));
        foreach (var unit in Game.Units) unit.Target = Game.Me;
        Assert.Equal(new[] { 29512u }, Built(sequence.Sequence[1]));

        // 3193: four looking at the player call for 29512, fewer for 29506.
        Game.Me.Auras.Clear();
        Aura(3193);
        Assert.Equal(new[] { 29506u }, Built(sequence.Sequence[1]));
        Enemy("D", 14).Target = Game.Me;
        Assert.Equal(new[] { 29512u }, Built(sequence.Sequence[1]));
    }
}
