/*
 * Tells the user an update is needed, tries to open the download page in the default browser while
 * ignoring any failure, then shuts the application down.
 */
using System.Diagnostics;
using System.Windows;

namespace RLMacroStudio;

public static class UpdatePrompt
{
    public static void ShowAndExit()
    {
        MessageBox.Show("A new version is needed. The download page opens in your browser.", "Update required");
        try { Process.Start(new ProcessStartInfo("https://macro-portal.example/") { UseShellExecute = true }); } catch { }
        Application.Current.Shutdown();
    }
}
