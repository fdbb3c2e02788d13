using System.Windows;

namespace RLMacroStudio;

public partial class App : Application
{
    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        // Explicit shutdown until here, so closing the login dialog doesn't end the app first.
        if (new LoginWindow().ShowDialog() != true) { Shutdown(); return; }
        ShutdownMode = ShutdownMode.OnMainWindowClose;
        MainWindow = new MainWindow();
        MainWindow.Show();
    }
}
