/*
 * JSON-backed settings singleton. Build must run first to set the file path and to load or create
 * Instance, and Save then writes the current fields back to that path.
 */
using System.IO;
using ImGuiNET;
using Common.Helper;
using System;
using System.Security.Cryptography;
using Common.Language;
using Obtarix.RedMage;

namespace Obtarix.Reaper;

public class RPRSettings
{
    public bool poscheak;
    public bool DoubleEnshroundPotion;
    public int opener;

    public static RPRSettings Instance;


    private static string path;

    public static void Build(string settingPath)
    {
        path = Path.Combine(settingPath, "RPRSettings.json");
        // A missing file gets defaults written at once; an unreadable one falls back to defaults
        // and logs the error without overwriting the file.
        if (!File.Exists(path))
        {
            Instance = new RPRSettings();
            Instance.Save();
        }
        else
        {
            try
            {
                Instance = JsonHelper.FromJson<RPRSettings>(File.ReadAllText(path));
            }
            catch (Exception e)
            {
                Instance = new RPRSettings();
                LogHelper.Error(e.ToString());
            }
        }
    }

    public void Save()
    {
        // Creates the folder first so the write also works the first time.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, JsonHelper.ToJson(this));
    }
}
