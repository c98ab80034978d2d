using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using JalneVik.Core.Constants;
using JalneVik.Core.Interfaces;
using JalneVik.Core.Models;

namespace JalneVik.Desktop.Services;

/// <summary>
/// Keyboard shortcuts kept in shortcuts.json in this PC's data folder. No list of default
/// shortcuts ships with the program, so the default is an empty list.
/// </summary>
public class ShortcutService : IShortcutService
{
    private static string FilePath => Path.Combine(AppFolders.LocalApplicationData, AppFolders.AppFolderName, "shortcuts.json");

    public List<ShortcutAction> GetShortcuts() =>
        File.Exists(FilePath) ? Read(FilePath) : new List<ShortcutAction>();

    public void SaveShortcuts(List<ShortcutAction> shortcuts) => Write(FilePath, shortcuts);

    public void ExportShortcuts(string filePath) => Write(filePath, GetShortcuts());

    public void ImportShortcuts(string filePath) => SaveShortcuts(Read(filePath));

    public List<ShortcutAction> ResetShortcuts()
    {
        var defaults = new List<ShortcutAction>();
        SaveShortcuts(defaults);
        return defaults;
    }

    private static List<ShortcutAction> Read(string path) =>
        JsonSerializer.Deserialize<List<ShortcutAction>>(File.ReadAllText(path)) ?? new List<ShortcutAction>();

    private static void Write(string path, List<ShortcutAction> shortcuts)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, JsonSerializer.Serialize(shortcuts));
    }
}
