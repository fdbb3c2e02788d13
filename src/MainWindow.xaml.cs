using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Data;

namespace RLMacroStudio;

public partial class MainWindow : Window
{
    public Settings Settings { get; } = Settings.Load();

    public MainWindow()
    {
        InitializeComponent();
        // macros.json sits beside settings.json. Without it the list is empty.
        var file = Path.Combine(Settings.Dir, "macros.json");
        var macros = File.Exists(file) ? JsonSerializer.Deserialize<List<Macro>>(File.ReadAllText(file), new JsonSerializerOptions(JsonSerializerDefaults.Web))! : new();
        var view = new ListCollectionView(macros.Select(m => new MacroVM(this, m)).ToList());
        view.GroupDescriptions.Add(new PropertyGroupDescription(nameof(MacroVM.Group)));
        MacroList.ItemsSource = view;
    }

    /// <summary>
    /// Saved at once, so the toggle is kept across restarts.
    /// </summary>
    public void SetEnabled(MacroVM vm, bool on) { Settings.Enabled[vm.Id] = on; Settings.Save(); }
}
