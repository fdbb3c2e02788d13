namespace RLMacroStudio;

public static class HotkeyDef
{
    /// <summary>
    /// The stored text as shown: "Ctrl+Shift+F5" reads "Ctrl + Shift + F5".
    /// </summary>
    public static string Display(string text) => string.Join(" + ", text.Split('+'));
}
