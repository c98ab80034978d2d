/*
 * Holds one editable size group row in a catalog list, loading its name, active flag and active
 * sizes from an entity and turning them back into one with ToEntity. Typed text becomes size
 * chips, and each chip gets a callback that removes it from this row. Edit, copy and delete are
 * handed to the owning SizesViewModel, which also decides CanManage.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Core.Entities;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace JalneVik.Desktop.ViewModels.Catalog;

public partial class SizeGroupRowViewModel : ObservableObject, ICatalogRow
{
    private readonly SizesViewModel _owner;

    /// <summary>
    /// With no source the row stays new: Id 0, empty name, active.
    /// </summary>
    public SizeGroupRowViewModel(SizesViewModel owner, SizeGroup? source = null)
    {
        _owner = owner;
        if (source == null) return;
        Id = source.Id;
        _name = source.Name;
        _isActive = source.IsActive;
        // Inactive sizes are dropped here, so ToEntity marks every remaining size active.
        foreach (var s in source.Sizes.Where(e => e.IsActive))
            Sizes.Add(new SizeChipViewModel(RemoveSize) { Id = s.Id, Name = s.Name });
    }

    public int Id { get; set; }
    public bool IsNew => Id == 0;

    [ObservableProperty] private string _name = string.Empty;
    [ObservableProperty] private bool _isActive = true;
    public ObservableCollection<SizeChipViewModel> Sizes { get; } = new();
    [ObservableProperty] private string _newSizesText = string.Empty;

    public bool CanManage => _owner.CanManage;

    public SizeGroup ToEntity() => new()
    {
        Id = Id,
        Name = (Name ?? string.Empty).Trim(),
        IsActive = IsActive,
        Sizes = Sizes.Select(s => new ProductSize { Id = s.Id, Name = s.Name, IsActive = true }).ToList(),
    };

    [RelayCommand]
    private void AddSizes()
    {
        // Example: "S, M;m\nL" yields S, M, m, L; m is then skipped as a case-insensitive
        // duplicate of M.
        var parts = (NewSizesText ?? string.Empty)
            .Split(new[] { ',', '،', ';', '\n' }, System.StringSplitOptions.RemoveEmptyEntries | System.StringSplitOptions.TrimEntries);
        foreach (var p in parts)
        {
            if (Sizes.Any(s => string.Equals(s.Name, p, System.StringComparison.OrdinalIgnoreCase))) continue;
            Sizes.Add(new SizeChipViewModel(RemoveSize) { Name = p });
        }
        NewSizesText = string.Empty;
    }

    private void RemoveSize(SizeChipViewModel s) => Sizes.Remove(s);

    [RelayCommand] private void Edit() => _owner.Edit(this);
    [RelayCommand] private Task CopyAsync() => _owner.CopyAsync(this);
    [RelayCommand] private Task DeleteAsync() => _owner.DeleteAsync(this);
}
