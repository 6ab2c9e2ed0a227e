/*
 * Gives the Reaper windows one shared ImGui look. SetStyle pushes three style variables and one
 * colour, which EndStyle pops in the same counts, so each SetStyle call must be paired with an
 * EndStyle in the same frame. Button draws a toggle whose colour shows its state.
 */
using System.Numerics;
using ImGuiNET;

namespace Obtarix.Reaper;

public static class Style
{
    public static readonly Vector2 ButtonSize = new Vector2(80, 28);
    public static readonly Vector2 Spacing = new Vector2(4, 4);

    public static ImGuiWindowFlags WindowFlag =
        ImGuiWindowFlags.NoTitleBar | ImGuiWindowFlags.AlwaysAutoResize | ImGuiWindowFlags.NoScrollbar;

    private static readonly Vector4 On = new Vector4(0.2f, 0.6f, 0.3f, 1f);
    private static readonly Vector4 Off = new Vector4(0.35f, 0.35f, 0.35f, 1f);

    public static void SetStyle()
    {
        ImGui.PushStyleVar(ImGuiStyleVar.WindowRounding, 6f);
        ImGui.PushStyleVar(ImGuiStyleVar.FrameRounding, 4f);
        ImGui.PushStyleVar(ImGuiStyleVar.ItemSpacing, Spacing);
        ImGui.PushStyleColor(ImGuiCol.WindowBg, new Vector4(0.1f, 0.1f, 0.1f, 0.85f));
    }

    public static void EndStyle()
    {
        ImGui.PopStyleColor();
        // The 3 matches the three PushStyleVar calls in SetStyle. Changing one side without the
        // other unbalances ImGui's style stack.
        ImGui.PopStyleVar(3);
    }

    public static void Button(string label, ref bool value)
    {
        ImGui.PushStyleColor(ImGuiCol.Button, value ? On : Off);
        // The bool is flipped through ref on the frame of the click. The colour pushed above still
        // shows the old value until the next frame.
        if (ImGui.Button(label, ButtonSize)) value = !value;
        ImGui.PopStyleColor();
    }
}
