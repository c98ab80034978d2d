using Avalonia.Media;

namespace JalneVik.Desktop.ViewModels.Inventory;

/// <summary>
/// One entry in the variant-window color filter dropdown.
/// Each entry carries its name, its swatch brush, and whether it is the
/// "All colors" sentinel.
/// </summary>
public sealed class ColorFilterItem
{
    public ColorFilterItem(string name, IBrush? brush, bool isAll = false)
    {
        Name = name;
        // A null brush is allowed, and HasColor is then false.
        Brush = brush;
        // Independent of Brush, so an "all" entry may still carry a swatch.
        IsAll = isAll;
    }

    public string Name { get; }

    /// <summary>The swatch brush, if any.</summary>
    public IBrush? Brush { get; }

    public bool IsAll { get; }

    /// <summary>True when there is a concrete swatch brush to render.</summary>
    public bool HasColor => Brush is not null;
}
