using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace RLMacroStudio;

/// <summary>
/// Per-macro hotkeys and on/off switches, settings.json in %AppData%\RLMacroStudio.
/// </summary>
public class Settings
{
    public static string Dir => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RLMacroStudio");
    static string FileName => Path.Combine(Dir, "settings.json");

    /// <summary>
    /// Macro id to hotkey text such as "Ctrl+Shift+F5".
    /// </summary>
    public Dictionary<string, string> Hotkeys { get; set; } = new();
    public Dictionary<string, bool> Enabled { get; set; } = new();

    public static Settings Load() => File.Exists(FileName) ? JsonSerializer.Deserialize<Settings>(File.ReadAllText(FileName))! : new();

    public void Save()
    {
        Directory.CreateDirectory(Dir);
        File.WriteAllText(FileName, JsonSerializer.Serialize(this));
    }
}
