using JalneVik.Core.Entities;

namespace JalneVik.Desktop.ViewModels.QuickButtons;

/// <summary>View model cho category trong dialog chọn category → auto-create button.</summary>
public class QuickButtonCategorySelectionItem
{
    private readonly Category _category;
    /// <summary>
    /// Fixed at construction, and this class raises no change notifications, so the badge stays as
    /// built until the item is recreated.
    /// </summary>
    private readonly bool _alreadyHasButton;

    public QuickButtonCategorySelectionItem(Category category, bool alreadyHasButton)
    {
        _category = category;
        _alreadyHasButton = alreadyHasButton;
    }

    public Category Category => _category;
    public int Id => _category.Id;
    public string PathDisplay => _category.PathDisplay;

    /// <summary>True nếu category này đã có button → hiển thị badge "Đã thêm"</summary>
    public bool AlreadyHasButton => _alreadyHasButton;
}
