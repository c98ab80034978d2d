namespace JalneVik.Core.Models;

/// <summary>
/// One keyboard shortcut: the action it runs, its shown name and its key combination (null when
/// no key is set).
/// </summary>
public class ShortcutAction
{
    public string ActionKey { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string? KeyCombination { get; set; }
}
