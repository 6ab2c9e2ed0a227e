/*
 * Loads the Red Mage settings from RDMSettings.json in the given folder into the static Instance.
 * If the file is missing, a default file is written. If reading or parsing fails, the defaults are
 * used and the error is logged.
 */
using System;
using System.IO;
using Common.Helper;

namespace Obtarix.RedMage;

public class RDMSettings
{
    public static RDMSettings Instance;

    /// <summary>
    /// Set only by Build and used by Save, so Build must run before any Save.
    /// </summary>
    private static string path;

    public static void Build(string settingPath)
    {
        path = Path.Combine(settingPath, "RDMSettings.json");
        if (!File.Exists(path))
        {
            Instance = new RDMSettings();
            Instance.Save();
        }
        else
        {
            try
            {
                Instance = JsonHelper.FromJson<RDMSettings>(File.ReadAllText(path));
            }
            catch (Exception e)
            {
                // The unreadable file is left as it is on disk and is only overwritten if Save is
                // called later.
                Instance = new RDMSettings();
                LogHelper.Error(e.ToString());
            }
        }
    }

    public void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, JsonHelper.ToJson(this));
    }
}
