/*
 * Builds the PvP ninja rotation from a fixed list of slot resolvers, kept in the order written,
 * and one slot sequence. It sets no opener, event handler, settings view or overlay.
 */
using System.Collections.Generic;
using CombatRoutine;
using Obtarix.PVPninja.Ability;
using Obtarix.PVPninja.GCD;
using Obtarix.PVPninja.list;

namespace Obtarix.PVPninja;

public class PVPninjaRotationEntry : IRotationEntry
{
    /// <summary>
    /// settingFolder is not used, so no settings file is read, and PVPninjaSettings keeps its field
    /// defaults.
    /// </summary>
    public Rotation Build(string settingFolder)
    {
        return new Rotation
        {
            Resolvers = new List<ISlotResolver>
            {
                new purify(),
                new bunnsinn(),
                new ThreeMudrag(),
                new sprint(),
                new Shuriken_out(),
                new Shuriken(),
                new baseGCD()
            },
            Sequences = new List<ISlotSequence> { new ThreeMudrag_out() }
        };
    }
}
