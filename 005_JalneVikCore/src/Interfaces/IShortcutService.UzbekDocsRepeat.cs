using System.Collections.Generic;
using JalneVik.Core.Models;

namespace JalneVik.Core.Interfaces;

public interface IShortcutService
{
    /// <summary>
    /// Tizimdagi barcha shortcutlarning joriy holatini qaytaradi.
    /// </summary>
    List<ShortcutAction> GetShortcuts();

    /// <summary>
    /// O'zgartirilgan shortcutlarni tizimga saqlaydi.
    /// </summary>
    void SaveShortcuts(List<ShortcutAction> shortcuts);

    /// <summary>
    /// Joriy sozlamalarni JSON fayl sifatida tashqariga chiqaradi.
    /// </summary>
    void ExportShortcuts(string filePath);

    /// <summary>
    /// JSON fayldan shortcutlarni o'qib, tizimga yuklaydi.
    /// </summary>
    void ImportShortcuts(string filePath);

    /// <summary>
    /// Barcha shortcutlarni standart qiymatlarga qaytaradi va tizimga saqlaydi.
    /// </summary>
    List<ShortcutAction> ResetShortcuts();
}
