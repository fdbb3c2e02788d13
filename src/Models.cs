/*
 * Holds the macro data types and a view model that binds one macro to the main window's settings.
 * MacroVM reads hotkey and enabled state from main.Settings, keyed by the macro Id, and sends
 * Enabled changes back through MainWindow.SetEnabled. Every display property is computed on read,
 * so RaiseAll must be called after the model or settings change.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace RLMacroStudio;

public class CheckItem
{
    public string? Level { get; set; }
    public string? Glyph { get; set; }
    public string? Title { get; set; }
    public string? Message { get; set; }
    public Brush? Brush { get; set; }
    public Brush? Border { get; set; }
}

public class Macro
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
    public string? Group { get; set; }
    public string? Description { get; set; }
    public bool Repeat { get; set; }
    public List<MacroStep> Steps { get; set; } = new();
}

public class MacroStep
{
    /// <summary>
    /// Milliseconds.
    /// </summary>
    public int Delay { get; set; }
}

public class MacroVM : INotifyPropertyChanged
{
    private readonly MainWindow main;
    public Macro Model;
    public MacroVM(MainWindow main, Macro model) { this.main = main; Model = model; }

    public string Id => Model.Id;
    public string Name => Model.Name;
    /// <summary>
    /// A blank or whitespace group is shown under "My macros".
    /// </summary>
    public string Group => string.IsNullOrWhiteSpace(Model.Group) ? "My macros" : Model.Group;
    /// <summary>
    /// Without a description, three steps with delays 50, 100 and 0 show "3 steps · 150 ms".
    /// </summary>
    public string Subtitle => string.IsNullOrWhiteSpace(Model.Description)
        ? $"{Model.Steps.Count} steps · {Model.Steps.Sum(s => s.Delay)} ms"
        : Model.Description;

    /// <summary>
    /// A macro with no hotkey entry yields "", which the two properties below treat as unset.
    /// </summary>
    public string HotkeyText => main.Settings.Hotkeys.TryGetValue(Model.Id, out var h) ? h : "";
    public string HotkeyDisplay => string.IsNullOrEmpty(HotkeyText) ? "Set hotkey" : HotkeyDef.Display(HotkeyText);
    public Brush HotkeyBrush => (Brush)Application.Current.Resources[string.IsNullOrEmpty(HotkeyText) ? "MutedBrush" : "TextBrush"];
    public Visibility RepeatVisibility => Model.Repeat ? Visibility.Visible : Visibility.Collapsed;
    public string RepeatTag => Model.Repeat ? "Hold to repeat" : "";

    public bool Enabled
    {
        // A missing entry counts as disabled.
        get => main.Settings.Enabled.TryGetValue(Model.Id, out var e) && e;
        set { main.SetEnabled(this, value); Raise(nameof(Enabled)); }
    }

    public event PropertyChangedEventHandler? PropertyChanged;
    public void Raise(string p) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(p));
    /// <summary>
    /// An empty property name tells bindings that every property may have changed.
    /// </summary>
    public void RaiseAll() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
}
