using CombatRoutine;
using CombatRoutine.View.JobView;
using CombatRoutine.View.JobView.RPR;
using Common;
using Common.Language;
using ECommons.EzSharedDataManager;
using ECommons.MathHelpers;

namespace Obtarix.Reaper;

public class RPRBattleData
{
    public static RPRBattleData Instance = new RPRBattleData();


    public void Reset()
    {
        Instance = new RPRBattleData();
    }
}
