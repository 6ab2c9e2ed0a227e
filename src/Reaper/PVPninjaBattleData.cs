/*
 * Holds a replaceable singleton; Reset swaps in a fresh instance.
 */
namespace Obtarix.Reaper;

public class PVPninjaBattleData
{
    public static PVPninjaBattleData Instance = new PVPninjaBattleData();


    public void Reset()
    {
        Instance = new PVPninjaBattleData();
    }
}
