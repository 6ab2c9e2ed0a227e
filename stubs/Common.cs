// Stand-in for the game side of the combat-routine host (namespaces Common, Common.Define,
// Common.Helper, Common.Language). No game runs here: the game is plain state in
// GameState.Current, which the example and tests set, and every member answers from it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Text.Json;
using Common.Define;

namespace Common.Define
{
    public record Aura(uint Id, int TimeLeft, bool Mine);

    public class Character
    {
        public string Name;
        public Vector3 Position;
        public float HitboxRadius = 0.5f;
        public float CurrentHp = 1, MaxHp = 1;
        public bool IsEnemy;
        public Character Target;
        public List<Aura> Auras = new List<Aura>();

        public bool HasAura(uint id) => Auras.Any(a => a.Id == id);
        public bool HasMyAura(uint id) => Auras.Any(a => a.Id == id && a.Mine);
        public float Distance(Character other) => Vector3.Distance(Position, other.Position);

        // From hitbox to hitbox; no target is out of any range.
        public float DistanceMelee(Character other) =>
            other == null ? float.MaxValue : Distance(other) - HitboxRadius - other.HitboxRadius;
    }

    public interface IMemApiSpell
    {
        float GetCharges(uint spellId);
        uint GetLastComboSpellId();
        TimeSpan GetComboTimeLeft();
    }

    public interface IMemApiTarget
    {
        string GetTargetName(Character unit);
        bool IsFlanking { get; }
        bool IsBehind { get; }
    }

    public interface IMemApiReaper
    {
        int ShroudGauge { get; }
    }
}

namespace Common
{
    public class GameState : IMemApiSpell, IMemApiTarget, IMemApiReaper
    {
        public static GameState Current = new GameState();

        public Character Me = new Character { Name = "Me" };
        public List<Character> Units = new List<Character>();
        public Dictionary<uint, float> Charges = new Dictionary<uint, float>(), MaxCharges = new Dictionary<uint, float>();
        public Dictionary<uint, double> CooldownMs = new Dictionary<uint, double>();
        public Dictionary<uint, int> UsedMsAgo = new Dictionary<uint, int>();
        public uint LastComboSpell;
        public double ComboMsLeft;
        public bool Flanking, Behind;
        public int Shroud;
        public int GcdCooldown;

        public double Cooldown(uint spellId) => CooldownMs.TryGetValue(spellId, out var ms) ? ms : 0;
        // A spell without charges of its own has one while it is off cooldown.
        public float GetCharges(uint spellId) => Charges.TryGetValue(spellId, out var c) ? c : Cooldown(spellId) <= 0 ? 1 : 0;
        public float GetMaxCharges(uint spellId) => MaxCharges.TryGetValue(spellId, out var c) ? c : 1;
        public uint GetLastComboSpellId() => LastComboSpell;
        public TimeSpan GetComboTimeLeft() => TimeSpan.FromMilliseconds(ComboMsLeft);
        public string GetTargetName(Character unit) => unit?.Name;
        public bool IsFlanking => Flanking;
        public bool IsBehind => Behind;
        public int ShroudGauge => Shroud;
    }

    public static class Core
    {
        public static Character Me => GameState.Current.Me;
        public static T Get<T>() => (T)(object)GameState.Current;
    }

    public static class Share
    {
        public static bool Pull;
    }

    public static class SpellHelper
    {
        const int GcdMs = 2500;
        static GameState Game => GameState.Current;

        public static CombatRoutine.Spell GetSpell(uint id) =>
            new CombatRoutine.Spell(id, CombatRoutine.SpellTargetType.Target) { Cooldown = TimeSpan.FromMilliseconds(Game.Cooldown(id)) };

        public static bool IsReady(uint id) => Game.GetCharges(id) >= 1;
        public static bool IsMaxChargeReady(uint id, float delta) => Game.GetCharges(id) >= Game.GetMaxCharges(id) - delta;
        public static bool CoolDownInGCDs(uint id, int gcds) => Game.Cooldown(id) <= gcds * GcdMs;
        public static bool RecentlyUsed(uint id, int ms) => Game.UsedMsAgo.TryGetValue(id, out var ago) && ago <= ms;
    }

    public static class TargetHelper
    {
        // Enemies within radius of the unit and within range of the player.
        public static int GetNearbyEnemyCount(Character unit, int range, int radius) =>
            GameState.Current.Units.Count(u => u.IsEnemy && u.Distance(unit) <= radius && Core.Me.Distance(u) <= range);
    }
}

namespace Common.Helper
{
    public static class UnitHelper
    {
        public static Character GetCurrTarget(Character unit) => unit.Target;
    }

    public static class AuraHelper
    {
        public static bool HasMyAuraWithTimeleft(Character unit, uint id, int ms) =>
            unit != null && unit.Auras.Any(a => a.Id == id && a.Mine && a.TimeLeft >= ms);
    }

    public static class JsonHelper
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
        public static string ToJson(object value) => JsonSerializer.Serialize(value, value.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public static class LogHelper
    {
        public static void Error(string message) => Console.Error.WriteLine(message);
    }
}

namespace Common.Language
{
    public static class LanguageHelper
    {
        // No translations here: the text stays as written.
        public static string Loc(string text) => text;
    }
}
