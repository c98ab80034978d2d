using JalneVik.Core.Entities;
using JalneVik.Desktop.ViewModels.QuickButtons;

namespace JalneVik.Desktop.ViewModels.POS;

public abstract class PosGridItemBase
{
    protected PosGridItemBase() { }
}

public sealed class PosButtonItem : PosGridItemBase
{
    public QuickButtonViewModel ButtonVm { get; init; }
}

public sealed class PosSectionHeaderItem : PosGridItemBase
{
    public QuickButton CategoryButton { get; init; }
    public bool IsSelected { get; init; }

    public string Label => CategoryButton.Label;
    public string Color => CategoryButton.Color;
    /// <summary>
    /// Header buttons must carry a category id; no fallback is applied.
    /// </summary>
    public int CategoryId => CategoryButton.CategoryId.Value;
    /// <summary>
    /// No loaded category gives a null path, making HasImage false.
    /// </summary>
    public string ImagePath => CategoryButton.Category?.ImagePath;
    public bool HasImage => !string.IsNullOrEmpty(ImagePath);
}

/// <summary>
/// A category tile of the POS grid: a tap filters the grid to that category.
/// </summary>
public sealed class PosSectionTileItem : PosGridItemBase
{
    /// <summary>The category to show; -1 is the "Global" tile (all categories).</summary>
    public int TargetCategoryId { get; init; }
    public string Label { get; init; } = string.Empty;
    public string? Color { get; init; }
    public string? ImagePath { get; init; }
    public bool HasImage => !string.IsNullOrEmpty(ImagePath);
}
