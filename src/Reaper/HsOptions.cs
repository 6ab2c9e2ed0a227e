/*
 * Keeps four toggles, all on by default, in a static instance.
 */
namespace Obtarix.Reaper;

public class HsOptions
{
    public static HsOptions Instance = new HsOptions();

    public bool Gluttony = true;
    public bool BloodStalk = true;
    public bool Enshroud = true;
    public bool ShadowofDeath = true;

    /// <summary>
    /// Replaces the shared Instance with a new default object instead of changing this one, so any
    /// reference taken earlier keeps the old values.
    /// </summary>
    public void Reset()
    {
        Instance = new HsOptions();
    }
}
