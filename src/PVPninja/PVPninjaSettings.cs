/*
 * Holds two switches, both on by default, in one shared static instance.
 */
namespace Obtarix.PVPninja;

public class PVPninjaSettings
{
    public static PVPninjaSettings Instance = new PVPninjaSettings();

    public bool purify = true;
    public bool threeM = true;
}
