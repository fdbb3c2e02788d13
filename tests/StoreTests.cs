/*
 * Round-trips RememberStore and Settings through files, with the config folder redirected for each
 * test.
 */
using RLMacroStudio;
using Xunit;

// %AppData% (XDG_CONFIG_HOME here) points at a new temporary folder for each test.
public class StoreTests
{
    public StoreTests() => Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory().FullName);

    [Fact]
    public void RememberStoreSavesLoadsAndClears()
    {
        // default here is (null, null), which Load returns while no file exists.
        Assert.Equal(default, RememberStore.Load());
        RememberStore.Save("a@example.com", "tok");
        Assert.Equal(("a@example.com", "tok"), RememberStore.Load());
        RememberStore.Clear();
        Assert.Equal(default, RememberStore.Load());
    }

    [Fact]
    public void SettingsKeepEnabledAndHotkey()
    {
        var s = Settings.Load();
        s.Enabled["m1"] = true; s.Hotkeys["m1"] = "Ctrl+Shift+F5";
        s.Save();
        s = Settings.Load();
        Assert.True(s.Enabled["m1"]);
        // Display is expected to put spaces around each plus in the stored hotkey string.
        Assert.Equal("Ctrl + Shift + F5", HotkeyDef.Display(s.Hotkeys["m1"]));
    }
}
