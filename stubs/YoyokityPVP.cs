// Stand-in for the YoyokityPVP targeting library: picks units from the host stand-in's game
// state by range from the player, HP and who targets whom. A method that returns one unit
// returns the player itself when none qualifies.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Common;
using Common.Define;

namespace YoyokityPVP.PVPApi.Target
{
    public enum Group { Enemy }

    // miqite keeps the units that are still alive.
    public enum Filter { miqite }

    public static class PVPTargetHelper
    {
        static IEnumerable<Character> InRange(Group group, int range) =>
            GameState.Current.Units.Where(u => u.IsEnemy && Core.Me.Distance(u) <= range);

        static IEnumerable<Character> Alive(IEnumerable<Character> units) => units.Where(u => u.CurrentHp > 0);

        static Character Weakest(IEnumerable<Character> units) => units.OrderBy(u => u.CurrentHp).FirstOrDefault() ?? Core.Me;

        public static List<Character> Get看着目标的人(Group group, Character target, int range) =>
            InRange(group, range).Where(u => u.Target == target).ToList();

        public static Character Get血量最少(Group group, int range, Filter filter) => Weakest(Alive(InRange(group, range)));

        // The weakest enemy in range at or below the given percent of its HP.
        public static Character Get忍者LB斩杀_血量最少(int hpPercent, int range) =>
            Weakest(Alive(InRange(Group.Enemy, range)).Where(u => 100 * u.CurrentHp / u.MaxHp <= hpPercent));

        public static List<Character> Get全部单位(Group group, int range, Filter filter) => Alive(InRange(group, range)).ToList();

        // The enemy in range with the most enemies (itself included) within radius of it.
        public static (StrongBox<Character>, int) Get最佳aoe敌人(int range, int radius)
        {
            var enemies = Alive(InRange(Group.Enemy, range)).ToList();
            var best = enemies.Select(e => (Unit: e, Count: enemies.Count(o => e.Distance(o) <= radius)))
                .OrderByDescending(x => x.Count).FirstOrDefault();
            return (new StrongBox<Character>(best.Unit ?? Core.Me), best.Count);
        }
    }
}
