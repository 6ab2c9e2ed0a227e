/*
 * Event handler that resets battle data on battle reset and, on each update, draws or clears a
 * melee position hint.
 */
using System.Threading.Tasks;
using CombatRoutine;
using CombatRoutine.Opener;
using CombatRoutine.View.MeleePos;
using Common;
using Common.Define;
using Common.Helper;
using System.Threading.Channels;
using YoyokityPVP.PVPApi.Target;
using Common.Language;
using CombatRoutine.Setting;
using ImGuiNET;
using System.Numerics;

namespace Obtarix.Reaper;

public class RPRRotationEventHandler : IRotationEventHandler
{
    public void OnResetBattle()
    {
        RPRBattleData.Instance.Reset();

        // HsOptions are reset as well, but only when ResetButton is on.
        if (SettingMgr.GetSetting<AutoResetSetting>().ResetButton)
        {
            HsOptions.Instance.Reset();
        }
    }


    public Task OnPreCombat()
    {
        return Task.CompletedTask;
    }

    public Task OnNoTarget()
    {
        return Task.CompletedTask;
    }

    public void AfterSpell(Slot slot, Spell spell)
    {
    }

    public void OnBattleUpdate(int currTime)
    {
        // The hint shows only with aura 2587 and a GCD cooldown of at most 2250; its progress
        // value is cooldown*100/2500, e.g. 1250 gives 50.
        if (Core.Me.HasAura(2587u) && AI.Instance.GetGCDCooldown() <= 2250)
        {
            // Aura 2589 draws Behind and 2588 draws Flank; when both are present, both draws run.
            if(Core.Me.HasAura(2589))
                MeleePosHelper.Draw(MeleePosHelper.Pos.Behind,
                AI.Instance.GetGCDCooldown() * 100 / 2500);
            
            if(Core.Me.HasAura(2588))
                MeleePosHelper.Draw(MeleePosHelper.Pos.Flank,
                    AI.Instance.GetGCDCooldown() * 100 / 2500);
        }
        else
        {
            MeleePosHelper.Clear();
        }
    }
}
