/*
 * Wraps one brand as an editable, observable row and rebuilds a Brand from it with a trimmed name.
 * Its delete and edit commands pass the row to the owning list view model, which also decides
 * whether management is allowed.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.ViewModels.Catalog;

public partial class BrandRowViewModel : ObservableObject, ICatalogRow
{
    private readonly BrandsViewModel _owner;
    private int _id;
    [ObservableProperty] private string _name = string.Empty;
    [ObservableProperty] private bool _isActive = true;
    // Not edited on this page, but carried through on save.
    private readonly string? _imagePath;

    public BrandRowViewModel(BrandsViewModel owner, Brand? source = null)
    {
        _owner = owner;
        // Without a source the row is new: Id stays 0, the name is empty and the row is active.
        if (source is null) return;
        Id = source.Id;
        _name = source.Name;
        _isActive = source.IsActive;
        _imagePath = source.ImagePath;
    }

    public int Id { get => _id; set => _id = value; }
    public bool IsNew => Id == 0;
    public bool CanManage => _owner.CanManage;

    public Brand ToEntity() => new()
    {
        Id = Id,
        Name = (Name ?? string.Empty).Trim(),
        IsActive = IsActive,
        ImagePath = _imagePath
    };

    [RelayCommand] private Task DeleteAsync() => _owner.DeleteAsync(this);
    [RelayCommand] private void Edit() => _owner.Edit(this);
}
