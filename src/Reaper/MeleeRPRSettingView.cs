/*
 * ImGui settings panel that binds two checkboxes straight to RPRSettings fields and offers a combo
 * box for the opener value.
 */
using CombatRoutine.View;
using Common.Language;
using ImGuiNET;

namespace Obtarix.Reaper;

public class MeleeRPRSettingView : ISettingUI
{
    public string Diy_password;

    public string Name => "镰刀";

    public void Draw()
    {
        ImGui.Checkbox(LanguageHelper.Loc("仅在处于正确的身位时使用隐匿挥割"),
            ref RPRSettings.Instance.poscheak);

        ImGui.Checkbox(LanguageHelper.Loc("延后开场的爆发药至2分钟的双附体爆发"),
            ref RPRSettings.Instance.DoubleEnshroundPotion);
        ImGui.Text("副本结束时间大于8分半的时候，这个选项可以让爆发药多覆盖一次附体");
        var Rpr_opener = "";

        ImGui.Text("起手设置");
        // Only opener values 0 and 1 have labels; any other value leaves the preview text empty.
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
            // Picking a combo entry saves at once, while checkbox changes reach disk only through
            // the save button.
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

        if (ImGui.Button("保存设置"))
        {
            RPRSettings.Instance.Save();
            // The save button also writes RDMSettings.
            Obtarix.RedMage.RDMSettings.Instance.Save();
        }
    }
}
