using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using CombatRoutine;
using CombatRoutine.View.MeleePos;
using Common;
using Common.Define;
using ImGuiNET;
using Obtarix.PVPninja;
using Obtarix.Reaper;
using System.Runtime.InteropServices;
using csLTDMC;
using HalconDotNet;
using OBTARIX;

var bhs = new BHS();

// Distance to pulses and back on the X axis.
int pulses = bhs.XMC(10, bhs.XQM, bhs.XDC);
Console.WriteLine($"10 mm on X = {pulses} pulses = {bhs.X(pulses, bhs.XQM, bhs.XDC):F3} mm");

// Move axis 0 of card 0 relative, then read where it is and its IO status.
bhs.LS_PosMove(0, 0, pulses, 1, 0, 100, 1000, 0.1, 0.1, 100);
Console.WriteLine($"axis 0 at {LTDMC.Axis(0, 0).Position} pulses, IO status {bhs.LS_GetAxisStatus(0, 0)}");

// Toggle output 3.
bhs.writeoutbit(3);
Console.WriteLine($"output 3 = {LTDMC.dmc_read_outbit(0, 3)}");

// Fit a line to a slanted edge in an image made here.
const int width = 120, height = 200;
var pixels = GC.AllocateArray<byte>(width * height, pinned: true);
for (int row = 0; row < height; row++)
    for (int col = 0; col < width; col++)
        pixels[row * width + col] = (byte)(col >= 50 + 0.1 * row ? 100 : 0);
var image = new HImage();
image.GenImage1("byte", width, height, (long)Marshal.UnsafeAddrOfPinnedArrayElement(pixels, 0));
bhs.FitLine1(image, out HObject line, out _, 10.0, 55.0, 190.0, 55.0, 20, 35, 2, 0, 0, 1.0, 20, 2.0, 5,
    out HTuple rows, out HTuple cols);
HOperatorSet.GetContourXld(line, out HTuple lineRows, out HTuple lineCols);
Console.WriteLine($"{rows.Length} edge points; line from ({lineRows[0].D:F1}, {lineCols[0].D:F1}) to ({lineRows[1].D:F1}, {lineCols[1].D:F1})");

// The host's part for the two rotations: build each entry in a settings folder, set a small game
// state, and run a few steps: a sequence that may start, else the first resolver that may.
var settingFolder = Path.Combine(Path.GetTempPath(), "obtarix-example-settings");
var target = new Character { Name = "Dummy", IsEnemy = true, Position = new Vector3(0, 0, 2), CurrentHp = 40, MaxHp = 100 };
GameState.Current.Me.Target = target;
GameState.Current.Units.Add(target);

var reaper = new RPRRotationEntry().Build(settingFolder);
var ninja = new PVPninjaRotationEntry().Build(settingFolder);
GameState.Current.Me.Auras.Add(new Aura(3196, 10000, true));
foreach (var (name, rotation) in new[] { ("Reaper", reaper), ("PVP ninja", ninja) })
{
    for (int step = 0; step < 3; step++)
    {
        var slots = new List<Slot>();
        var sequence = rotation.Sequences.FirstOrDefault(s => s.StartCheck() >= 0);
        var resolver = rotation.Resolvers.FirstOrDefault(r => r.Check() >= 0);
        foreach (var build in sequence?.Sequence ?? (resolver == null ? new List<Action<Slot>>() : new List<Action<Slot>> { resolver.Build }))
        {
            var slot = new Slot();
            build(slot);
            slots.Add(slot);
        }
        Console.WriteLine($"{name} step {step}: " + string.Join(" | ", slots.Select(s => string.Join(", ",
            s.Actions.Select(a => a.Spell.IsPotion ? "potion" : $"{a.Spell.Id}{(a.Wait == SlotAction.WaitType.Checktime ? " (wait)" : "")}")))));
        // The game: what was cast goes on cooldown, and the first spell becomes the last combo spell.
        foreach (var action in slots.SelectMany(s => s.Actions)) GameState.Current.CooldownMs[action.Spell.Id] = 2500;
        if (slots.Count > 0 && slots[0].Actions.Count > 0) GameState.Current.LastComboSpell = slots[0].Actions[0].Spell.Id;
    }
}

// The event handler, then the settings view and the overlay in one headless ImGui frame.
GameState.Current.Me.Auras.AddRange(new[] { new Aura(2587, 10000, true), new Aura(2589, 10000, true) });
GameState.Current.GcdCooldown = 1250;
reaper.EventHandler.OnBattleUpdate(0);
Console.WriteLine($"positional hint: {MeleePosHelper.Shown} at {MeleePosHelper.Percent}%");

ImGui.CreateContext();
var io = ImGui.GetIO();
io.DisplaySize = new Vector2(800, 600);
io.Fonts.GetTexDataAsRGBA32(out IntPtr _, out int _, out int _);
ImGui.NewFrame();
reaper.SettingView.Draw();
reaper.Overlay();
ImGui.Render();
Console.WriteLine($"drew {reaper.SettingView.Name} settings and overlay: {ImGui.GetDrawData().TotalVtxCount} vertices");
