namespace JalneVik.Desktop.ViewModels.QuickButtons;

/// <summary>Lets the shortcut assignment dialog bind an ItemsControl of
/// radios, one per assignable slot. Slot value of null represents
/// "None".</summary>
public class ShortcutSlotOption
{
    /// <summary>
    /// Null stands for the "None" choice rather than a missing value.
    /// </summary>
    public int? Slot { get; init; }
    /// <summary>
    /// Defaults to empty so the bound label never shows null.
    /// </summary>
    public string Display { get; init; } = string.Empty;
}
