/*
 * Per-battle singleton with no fields; Reset, called from OnResetBattle, replaces Instance.
 */
using CombatRoutine;
using Common;
using Common.Language;

namespace Obtarix.Reaper;

public class RPRBattleData
{
    public static RPRBattleData Instance = new RPRBattleData();


    public void Reset()
    {
        Instance = new RPRBattleData();
    }
}
