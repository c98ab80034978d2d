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
