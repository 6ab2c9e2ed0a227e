/*
 * ImGui overlay that repeats the opener selector and prints live values: GCD cooldown, flank or
 * rear position, combo time left and the potion flag. It then opens a separate window of toggle
 * buttons bound by ref to shared option fields. Draw calls qtDraw, so that window is rebuilt each
 * time Draw runs.
 */
using CombatRoutine;
using CombatRoutine.View;
using Common;
using Common.Define;
using ImGuiNET;
using Common.Helper;
using CombatRoutine.Setting;

namespace Obtarix.Reaper;

public class ReaperOverlay
{
    private bool isHorizontal = false;

    public void Draw()
    {
        var Rpr_opener = "";

        ImGui.Text("起手设置");
        // Same opener mapping as the settings view: values other than 0 and 1 show an empty
        // preview, and choosing an entry saves immediately.
        if (RPRSettings.Instance.opener == 0)

        {
            Rpr_opener = "附体优先";
        }

        else if (RPRSettings.Instance.opener == 1)
        {
            Rpr_opener = "暴食优先";
        }

        if (ImGui.BeginCombo("", Rpr_opener))
        {
            if (ImGui.Selectable("附体优先"))
            {
                RPRSettings.Instance.opener = 0;
                RPRSettings.Instance.Save();
            }

            if (ImGui.Selectable("暴食优先"))
            {
                RPRSettings.Instance.opener = 1;
                RPRSettings.Instance.Save();
            }

            ImGui.EndCombo();
        }


        OverlayHelper.DrawCommon();


        ImGui.Text("GCD Cooldown:" + AI.Instance.GetGCDCooldown());


        // Both position lines appear when both flags are set.
        if (Core.Get<IMemApiTarget>().IsFlanking) ImGui.Text("目前身位：侧面");
        if (Core.Get<IMemApiTarget>().IsBehind) ImGui.Text("目前身位：背面");

        ImGui.Text("连招剩余时间:" + Core.Get<IMemApiSpell>().GetComboTimeLeft().TotalMilliseconds);

        ImGui.Text("爆发药：" + SettingMgr.GetSetting<GeneralSettings>().UsePotion);

        OverlayHelper.DrawTriggerlineInfo();

        DrawOverlay();
        qtDraw();
    }

    public void qtDraw()
    {
        Style.SetStyle();
        // Begin is paired with End, and SetStyle with EndStyle, at the bottom; the buttons must
        // stay between them.
        ImGui.Begin("Hs镰刀", Style.WindowFlag);
        // Style.Button takes each flag by ref, so it can change the shared field in place;
        // SameLine keeps the next button on the same row.
        Style.Button("自动攻击", ref Common.Share.Pull);
        ImGui.SameLine();
        Style.Button("爆发药", ref SettingMgr.GetSetting<GeneralSettings>().UsePotion);
        ImGui.SameLine();
        Style.Button("停手", ref CombatRoutine.PlayerOptions.Instance.Stop);
        Style.Button("爆发", ref CombatRoutine.PlayerOptions.Instance.Burst);
        ImGui.SameLine();
        Style.Button("AOE", ref CombatRoutine.PlayerOptions.Instance.AOE);
        ImGui.SameLine();
        Style.Button("最终爆发", ref CombatRoutine.PlayerOptions.Instance.FinalBurst);
        Style.Button("暴食", ref HsOptions.Instance.Gluttony);
        ImGui.SameLine();
        Style.Button("隐匿挥割", ref HsOptions.Instance.BloodStalk);
        ImGui.SameLine();
        Style.Button("附体", ref HsOptions.Instance.Enshroud);
        // poscheak is the same field as the settings checkbox, but this toggle does not call Save.
        Style.Button("身位检测", ref RPRSettings.Instance.poscheak);
        ImGui.SameLine();
        Style.Button("易伤", ref HsOptions.Instance.ShadowofDeath);
        // With the check on, the next position comes from auras 2588 and 2589, the same auras the
        // event handler maps to Flank and Behind.
        if (RPRSettings.Instance.poscheak)
        {
            ImGui.SameLine();
            if (Core.Me.HasAura(2588)) ImGui.Text("下一个身位：侧面");
            if (Core.Me.HasAura(2589)) ImGui.Text("下一个身位：背面");
        }
        ImGui.End();
        Style.EndStyle();
    }

    private void DrawOverlay()
    {
    }
}
