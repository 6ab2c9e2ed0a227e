// Stand-in for the combat-routine host (namespaces CombatRoutine, CombatRoutine.Opener,
// CombatRoutine.Setting, CombatRoutine.View, CombatRoutine.View.MeleePos): the contracts a
// rotation implements and the host's parts it calls, kept as plain state. Nothing is cast or
// drawn by it; the example plays the host.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CombatRoutine.Opener;
using CombatRoutine.View;
using Common;
using Common.Define;

namespace CombatRoutine
{
    public enum SlotMode { Gcd, Ability }

    public enum SpellTargetType { Self, Target }

    public class Spell
    {
        public uint Id;
        public Character Target;
        public SpellTargetType TargetType;
        public TimeSpan Cooldown;
        public bool IsPotion;

        public Spell(uint id, SpellTargetType targetType) { Id = id; TargetType = targetType; }
        public Spell(uint id, Character target) { Id = id; Target = target; }
        public static Spell CreatePotion() => new Spell(0, SpellTargetType.Self) { IsPotion = true };
    }

    public class SlotAction
    {
        public enum WaitType { None, Checktime }

        public WaitType Wait;
        public int Time;
        public Spell Spell;

        public SlotAction(WaitType waitType, int time, Spell spell) { Wait = waitType; Time = time; Spell = spell; }
    }

    public class Slot
    {
        public readonly List<SlotAction> Actions = new List<SlotAction>();
        public void Add(Spell spell) => Actions.Add(new SlotAction(SlotAction.WaitType.None, 0, spell));
        public void Add(SlotAction action) => Actions.Add(action);
    }

    public interface ISlotResolver
    {
        SlotMode SlotMode { get; }
        int Check();
        void Build(Slot slot);
    }

    public interface ISlotSequence
    {
        int StartCheck();
        int StopCheck(int index);
        List<Action<Slot>> Sequence { get; }
        Action CompeltedAction { get; set; }
    }

    public class CountDownHandler
    {
        public readonly List<(int Time, Spell Spell)> Actions = new List<(int, Spell)>();
        public void AddAction(int time, uint spellId, SpellTargetType targetType) => Actions.Add((time, new Spell(spellId, targetType)));
    }

    public interface IRotationEventHandler
    {
        void OnResetBattle();
        Task OnPreCombat();
        Task OnNoTarget();
        void AfterSpell(Slot slot, Spell spell);
        void OnBattleUpdate(int currTime);
    }

    public class PlayerOptions
    {
        public static PlayerOptions Instance = new PlayerOptions();
        public bool Stop, Burst = true, AOE = true, FinalBurst;
    }

    public class AI
    {
        public static AI Instance = new AI();
        public int GetGCDCooldown() => GameState.Current.GcdCooldown;
    }

    // What the host runs of a rotation it loads.
    public class Rotation
    {
        public List<ISlotResolver> Resolvers = new List<ISlotResolver>();
        public IOpener Opener;
        public List<ISlotSequence> Sequences = new List<ISlotSequence>();
        public IRotationEventHandler EventHandler;
        public ISettingUI SettingView;
        public Action Overlay;
    }

    public interface IRotationEntry
    {
        Rotation Build(string settingFolder);
    }
}

namespace CombatRoutine.Opener
{
    public interface IOpener : ISlotSequence
    {
        uint Level { get; }
        void InitCountDown(CountDownHandler countDownHandler);
    }
}

namespace CombatRoutine.Setting
{
    public class GeneralSettings
    {
        public bool UsePotion;
        public float AttackRange = 3;
    }

    public class AutoResetSetting
    {
        public bool ResetButton;
    }

    public static class SettingMgr
    {
        static readonly Dictionary<Type, object> settings = new Dictionary<Type, object>();

        public static T GetSetting<T>() where T : new()
        {
            if (!settings.TryGetValue(typeof(T), out var setting)) settings[typeof(T)] = setting = new T();
            return (T)setting;
        }
    }
}

namespace CombatRoutine.View
{
    public interface ISettingUI
    {
        string Name { get; }
        void Draw();
    }

    // The host's own overlay parts; the stand-in draws none of them.
    public static class OverlayHelper
    {
        public static void DrawCommon() { }
        public static void DrawTriggerlineInfo() { }
    }
}

namespace CombatRoutine.View.MeleePos
{
    // Keeps what it was last told to draw; null once cleared.
    public static class MeleePosHelper
    {
        public enum Pos { Behind, Flank }

        public static Pos? Shown;
        public static int Percent;

        public static void Draw(Pos pos, int percent) => (Shown, Percent) = (pos, percent);
        public static void Clear() => Shown = null;
    }
}
