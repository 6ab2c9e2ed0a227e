/*
 * Builds the Reaper rotation. Both the Reaper and the Red Mage settings files are loaded from the
 * given folder first, so their static Instance fields are set before the resolver, opener,
 * sequence, handler and views below are constructed.
 */
using System.Collections.Generic;
using CombatRoutine;
using Obtarix.Reaper.GCD;
using Obtarix.RedMage;

namespace Obtarix.Reaper;

public class RPRRotationEntry : IRotationEntry
{
    public Rotation Build(string settingFolder)
    {
        RPRSettings.Build(settingFolder);
        RDMSettings.Build(settingFolder);
        return new Rotation
        {
            Resolvers = new List<ISlotResolver> { new RPRGCD_BaseCombo() },
            Opener = new OpenerRPR90(),
            Sequences = new List<ISlotSequence> { new WildfireSequence() },
            EventHandler = new RPRRotationEventHandler(),
            SettingView = new MeleeRPRSettingView(),
            Overlay = new ReaperOverlay().Draw
        };
    }
}
