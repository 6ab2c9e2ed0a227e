/*
 * Holds the shared test base, the Reaper tests and a headless ImGui driver. HostTests gives each
 * test fresh game state, options and a temporary settings folder; a test adds enemies and auras,
 * finds a resolver by class name and compares the spell ids a slot receives. GameState.Current and
 * the settings are static singletons, so the assembly runs tests one at a time. The view tests
 * click the settings and overlay windows through Gui at fixed screen points.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using CombatRoutine;
using CombatRoutine.Setting;
using CombatRoutine.View.MeleePos;
using Common;
using Common.Define;
using ImGuiNET;
using Obtarix.Reaper;
using Obtarix.RedMage;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The host's part, as the tests need it: fresh game state, a rotation built from its entry, and
// slots built from resolvers and sequence steps.
public abstract class HostTests
{
    /// <summary>
    /// Each test instance installs a new GameState as the current one, so nothing carries over from
    /// an earlier test.
    /// </summary>
    protected readonly GameState Game = GameState.Current = new GameState();
    /// <summary>
    /// A new temporary folder per test; building a rotation writes its settings files there.
    /// </summary>
    protected readonly string Folder = Directory.CreateTempSubdirectory().FullName;

    protected HostTests()
    {
        PlayerOptions.Instance = new PlayerOptions();
        // Potions start off, so Built lists none unless a test turns UsePotion on.
        SettingMgr.GetSetting<GeneralSettings>().UsePotion = false;
    }

    /// <summary>
    /// Enemies sit on the X axis, so the distance is the X coordinate; hp is out of 100.
    /// </summary>
    protected Character Enemy(string name, float distance, float hp = 100) =>
        Add(new Character { Name = name, IsEnemy = true, Position = new Vector3(distance, 0, 0), CurrentHp = hp, MaxHp = 100 });

    protected Character Add(Character unit)
    {
        Game.Units.Add(unit);
        return unit;
    }

    protected void Aura(params uint[] ids) => Game.Me.Auras.AddRange(ids.Select(id => new Aura(id, 10000, true)));

    protected static ISlotResolver Resolver(Rotation rotation, string name) => rotation.Resolvers.Single(r => r.GetType().Name == name);

    protected static List<uint> Built(Action<Slot> build)
    {
        var slot = new Slot();
        build(slot);
        // A potion shows up as 1 rather than its spell id, which the tests match with 1u.
        return slot.Actions.Select(a => a.Spell.IsPotion ? 1u : a.Spell.Id).ToList();
    }
}

public class ReaperTests : HostTests
{
    readonly Rotation rotation;

    public ReaperTests()
    {
        rotation = new RPRRotationEntry().Build(Folder);
        HsOptions.Instance = new HsOptions();
        Game.Me.Target = Enemy("Dummy", 2);
    }

    uint NextGcd()
    {
        var combo = Resolver(rotation, "RPRGCD_BaseCombo");
        // NextGcd fails the test unless the combo is ready, and expects exactly one action.
        Assert.Equal(0, combo.Check());
        return Built(combo.Build).Single();
    }

    [Fact]
    public void GcdComboFollowsTheLastComboSpell()
    {
        Assert.Equal(24373u, NextGcd());
        Game.LastComboSpell = 24373;
        Assert.Equal(24374u, NextGcd());
        Game.LastComboSpell = 24374;
        Assert.Equal(24375u, NextGcd());
    }

    [Fact]
    public void GcdComboGoesAoeWithThreeEnemiesNearAndNothingOutOfRange()
    {
        // Dummy at 2, B at 3 and C at 4 make three enemies near, so the AOE chain 24376, 24377
        // runs; after 24373 the single-target chain still continues with 24374.
        Enemy("B", 3);
        Enemy("C", 4);
        Assert.Equal(24376u, NextGcd());
        Game.LastComboSpell = 24376;
        Assert.Equal(24377u, NextGcd());
        Game.LastComboSpell = 24373;
        Assert.Equal(24374u, NextGcd());
        PlayerOptions.Instance.AOE = false;
        Game.LastComboSpell = 0;
        Assert.Equal(24373u, NextGcd());

        // A target at distance 10, or none, gives -1.
        Game.Me.Target.Position = new Vector3(10, 0, 0);
        Assert.Equal(-1, Resolver(rotation, "RPRGCD_BaseCombo").Check());
        Game.Me.Target = null;
        Assert.Equal(-1, Resolver(rotation, "RPRGCD_BaseCombo").Check());
    }

    [Fact]
    public void OpenerChecksChargesAndCooldownsThenRunsItsSteps()
    {
        var opener = rotation.Opener;
        Assert.Equal(90u, opener.Level);
        Assert.Equal(-13, opener.StartCheck());
        (Game.Charges[24380], Game.MaxCharges[24380]) = (2, 3);
        // Two of three charges give -2, so 24380 must be at full charge.
        Assert.Equal(-2, opener.StartCheck());
        Game.MaxCharges[24380] = 2;
        Assert.Equal(0, opener.StartCheck());
        // Each cooldown stays set as the next is added, so the codes show the check order: 24405
        // before 24393, and 24393 before 24394.
        foreach (var (spell, ms, code) in new[] { (24394u, 1, -4), (24393u, 17501, -3), (24405u, 1, -1) })
        {
            Game.CooldownMs[spell] = ms;
            Assert.Equal(code, opener.StartCheck());
        }

        var countDown = new CountDownHandler();
        opener.InitCountDown(countDown);
        // With aura 2594 present, the 24387 cast at 5000 ms is left out and only 24386 remains.
        Assert.Equal(new[] { (5000, 24387u), (1300, 24386u) }, countDown.Actions.Select(a => (a.Time, a.Spell.Id)));
        Aura(2594);
        countDown = new CountDownHandler();
        opener.InitCountDown(countDown);
        Assert.Equal(new[] { (1300, 24386u) }, countDown.Actions.Select(a => (a.Time, a.Spell.Id)));

        var steps = opener.Sequence;
        Assert.Equal(new[] { 24378u, 24405u }, Built(steps[0]));
        Assert.Equal(new[] { 24380u }, Built(steps[1]));
        Assert.Equal(new[] { 24380u }, Built(steps[2]));
        Assert.Equal(new[] { 24385u, 24394u }, Built(steps[3]));
        SettingMgr.GetSetting<GeneralSettings>().UsePotion = true;
        // With potions on, the potion joins step 2; DoubleEnshroundPotion drops it from that step.
        Assert.Equal(new[] { 24380u, 1u }, Built(steps[2]));
        RPRSettings.Instance.DoubleEnshroundPotion = true;
        Assert.Equal(new[] { 24380u }, Built(steps[2]));
    }

    [Fact]
    public void EnshroudSequenceStartsOnlyWhenReadyThenRunsTwoSteps()
    {
        var sequence = rotation.Sequences.Single();
        Assert.Equal(-1, sequence.StartCheck());
        Game.Shroud = 50;
        Assert.Equal(0, sequence.StartCheck());
        // Each failure is undone before the next, so each code stands alone; 24405 at 5500 ms
        // passes and 5501 fails.
        var failures = new (Action Set, Action Undo, int Code)[]
        {
            (() => Game.CooldownMs[24405] = 5501, () => Game.CooldownMs[24405] = 5500, -5),
            (() => Game.CooldownMs[24394] = 1, () => Game.CooldownMs.Remove(24394), -1),
            (() => PlayerOptions.Instance.Burst = false, () => PlayerOptions.Instance.Burst = true, -2),
            (() => HsOptions.Instance.Enshroud = false, () => HsOptions.Instance.Enshroud = true, -2),
            (() => Aura(2587), () => Game.Me.Auras.Clear(), -2),
            (() => Aura(2593), () => Game.Me.Auras.Clear(), -101),
        };
        foreach (var (set, undo, code) in failures)
        {
            set();
            Assert.Equal(code, sequence.StartCheck());
            undo();
        }

        Assert.Equal(new[] { 24394u, 24378u }, Built(sequence.Sequence[0]));
        SettingMgr.GetSetting<GeneralSettings>().UsePotion = true;
        Assert.Equal(new[] { 24394u, 24378u, 1u }, Built(sequence.Sequence[0]));
        Assert.Equal(new[] { 24378u, 24405u }, Built(sequence.Sequence[1]));
        Game.Me.Target.Auras.Add(new Aura(2586, 40000, true));
        Aura(2594);
        // Aura 2586 on the target and 2594 on the player make 24388 replace 24378 in the second
        // step.
        Assert.Equal(new[] { 24388u, 24405u }, Built(sequence.Sequence[1]));
    }

    [Fact]
    public void EventHandlerResetsBattleAndDrawsThePositionalHint()
    {
        var handler = rotation.EventHandler;
        var battle = RPRBattleData.Instance;
        HsOptions.Instance.Gluttony = false;
        SettingMgr.GetSetting<AutoResetSetting>().ResetButton = false;
        handler.OnResetBattle();
        Assert.NotSame(battle, RPRBattleData.Instance);
        Assert.False(HsOptions.Instance.Gluttony);
        SettingMgr.GetSetting<AutoResetSetting>().ResetButton = true;
        handler.OnResetBattle();
        // RPRBattleData is replaced even with ResetButton off, but Gluttony is set back to true
        // only with it on.
        Assert.True(HsOptions.Instance.Gluttony);

        Game.GcdCooldown = 1000;
        Aura(2587, 2589);
        // Auras 2587 and 2589 at 1000 ms of GCD show Behind at 40 percent; 2588 instead of 2589
        // shows Flank; at 2300 ms nothing is shown.
        handler.OnBattleUpdate(0);
        Assert.Equal((MeleePosHelper.Pos.Behind, 40), (MeleePosHelper.Shown, MeleePosHelper.Percent));
        Game.Me.Auras.RemoveAll(a => a.Id == 2589);
        Aura(2588);
        handler.OnBattleUpdate(0);
        Assert.Equal(MeleePosHelper.Pos.Flank, MeleePosHelper.Shown);
        Game.GcdCooldown = 2300;
        handler.OnBattleUpdate(0);
        Assert.Null(MeleePosHelper.Shown);
    }

    [Fact]
    public void SettingsAreCreatedReadBackSavedAndSurviveABrokenFile()
    {
        var file = Path.Combine(Folder, "RPRSettings.json");
        Assert.True(File.Exists(file));
        Assert.True(File.Exists(Path.Combine(Folder, "RDMSettings.json")));
        Assert.Equal((false, false, 0), (RPRSettings.Instance.poscheak, RPRSettings.Instance.DoubleEnshroundPotion, RPRSettings.Instance.opener));

        RPRSettings.Instance.opener = 1;
        RPRSettings.Instance.poscheak = true;
        RPRSettings.Instance.Save();
        RPRSettings.Build(Folder);
        Assert.Equal((true, 1), (RPRSettings.Instance.poscheak, RPRSettings.Instance.opener));

        File.WriteAllText(file, "{ broken");
        RPRSettings.Build(Folder);
        // An unreadable file gives the defaults again instead of throwing.
        Assert.Equal((false, 0), (RPRSettings.Instance.poscheak, RPRSettings.Instance.opener));
    }

    [Fact]
    public void SettingsViewTogglesChoosesTheOpenerAndSaves()
    {
        Action draw = () => Gui.Window(new Vector2(0, 0), rotation.SettingView.Draw);
        Gui.Frame(draw, Vector2.Zero, false);
        Gui.Click(draw, new Vector2(17, 36));
        Gui.Click(draw, new Vector2(17, 59));
        Assert.True(RPRSettings.Instance.poscheak);
        Assert.True(RPRSettings.Instance.DoubleEnshroundPotion);

        // These two clicks set opener to 1, and Build reads 1 back from the file, so the choice is
        // saved without a Save call.
        Gui.Click(draw, new Vector2(60, 116));
        Gui.Click(draw, new Vector2(60, 157));
        Assert.Equal(1, RPRSettings.Instance.opener);
        RPRSettings.Build(Folder);
        Assert.Equal(1, RPRSettings.Instance.opener);

        File.Delete(Path.Combine(Folder, "RPRSettings.json"));
        File.Delete(Path.Combine(Folder, "RDMSettings.json"));
        // Both files were deleted, so their return shows this click saves both settings.
        Gui.Click(draw, new Vector2(40, 139));
        Assert.True(File.Exists(Path.Combine(Folder, "RPRSettings.json")));
        Assert.True(File.Exists(Path.Combine(Folder, "RDMSettings.json")));
    }

    [Fact]
    public void OverlayButtonsFlipTheTogglesAndShowTheNextPosition()
    {
        Action draw = () => Gui.Window(new Vector2(400, 0), rotation.Overlay);
        var toggles = new Func<bool>[]
        {
            () => Share.Pull, () => SettingMgr.GetSetting<GeneralSettings>().UsePotion, () => PlayerOptions.Instance.Stop,
            () => PlayerOptions.Instance.Burst, () => PlayerOptions.Instance.AOE, () => PlayerOptions.Instance.FinalBurst,
            () => HsOptions.Instance.Gluttony, () => HsOptions.Instance.BloodStalk, () => HsOptions.Instance.Enshroud,
            () => RPRSettings.Instance.poscheak, () => HsOptions.Instance.ShadowofDeath,
        };
        Gui.Frame(draw, Vector2.Zero, false);
        for (int i = 0; i < toggles.Length; i++)
        {
            bool before = toggles[i]();
            // The toggle window opens at (60, 60): three buttons a row, each with its spacing.
            Gui.Click(draw, new Vector2(60 + 8 + (i % 3) * (Style.ButtonSize.X + Style.Spacing.X) + 10,
                60 + 8 + (i / 3) * (Style.ButtonSize.Y + Style.Spacing.Y) + 10));
            // Each click must flip only the toggle at that index, so the list order follows the
            // button grid.
            Assert.NotEqual(before, toggles[i]());
        }

        Aura(2589);
        Assert.Contains("下一个身位：背面", Gui.Text(draw));
        RPRSettings.Instance.poscheak = false;
        // The next-position hint shows only while poscheak is true.
        Assert.DoesNotContain("下一个身位", Gui.Text(draw));
    }
}

// One headless ImGui context, driven frame by frame with the mouse.
static class Gui
{
    static Gui()
    {
        ImGui.CreateContext();
        var io = ImGui.GetIO();
        io.DisplaySize = new Vector2(800, 600);
        // The font atlas is built up front because ImGui will not start a frame until its fonts
        // are built; the texture data is unused.
        io.Fonts.GetTexDataAsRGBA32(out IntPtr _, out int _, out int _);
    }

    public static void Window(Vector2 position, Action draw)
    {
        ImGui.SetNextWindowPos(position);
        ImGui.SetNextWindowSize(new Vector2(390, 300));
        // The title carries the X position, so the settings and overlay windows stay separate
        // ImGui windows.
        ImGui.Begin("host" + position.X);
        draw();
        ImGui.End();
    }

    public static void Frame(Action draw, Vector2 mouse, bool down)
    {
        var io = ImGui.GetIO();
        // Mouse events are queued before NewFrame, so that frame sees the new position and button.
        io.AddMousePosEvent(mouse.X, mouse.Y);
        io.AddMouseButtonEvent(0, down);
        ImGui.NewFrame();
        draw();
        ImGui.Render();
    }

    public static void Click(Action draw, Vector2 at)
    {
        // ImGui buttons fire on release while hovered, so a click takes a frame with the button
        // up, one down and one up again.
        Frame(draw, at, false);
        Frame(draw, at, true);
        Frame(draw, at, false);
    }

    // The text that one frame draws.
    public static string Text(Action draw)
    {
        ImGui.NewFrame();
        // Text drawn during the frame goes to the clipboard log and is read back after LogFinish.
        ImGui.LogToClipboard();
        draw();
        ImGui.LogFinish();
        ImGui.Render();
        return ImGui.GetClipboardText();
    }
}
