/*
 * Keeps one email and token pair as JSON in remember.json under Settings.Dir. Save overwrites the
 * file, Load gives (null, null) while no file exists, and Clear deletes it.
 */
using System.IO;
using System.Text.Json;

namespace RLMacroStudio;

/// <summary>
/// The remembered login, remember.json beside the settings.
/// </summary>
public static class RememberStore
{
    static string FileName => Path.Combine(Settings.Dir, "remember.json");

    public static (string? email, string? token) Load()
    {
        if (!File.Exists(FileName)) return (null, null);
        var r = JsonSerializer.Deserialize<Remembered>(File.ReadAllText(FileName))!;
        return (r.Email, r.Token);
    }

    public static void Save(string? email, string? token)
    {
        // Creating the folder first lets Save work even before anything else has written to
        // Settings.Dir.
        Directory.CreateDirectory(Settings.Dir);
        File.WriteAllText(FileName, JsonSerializer.Serialize(new Remembered(email, token)));
    }

    public static void Clear() => File.Delete(FileName);

    record Remembered(string? Email, string? Token);
}
