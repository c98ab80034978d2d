/*
 * Contract for the shortcut list: get or save the whole list, export it to or import it from a
 * file path, or reset it.
 */
using System.Collections.Generic;
using JalneVik.Core.Models;

namespace JalneVik.Core.Interfaces;

public interface IShortcutService
{
    List<ShortcutAction> GetShortcuts();
    void SaveShortcuts(List<ShortcutAction> shortcuts);

    void ExportShortcuts(string filePath);
    void ImportShortcuts(string filePath);
    List<ShortcutAction> ResetShortcuts(); // إرجاع الافتراضي
}
