/*
 * Holds one right's key, description and tick, and reports every tick change to the owning group
 * so it can recompute its three-state box from all of its rights.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace JalneVik.Desktop.ViewModels.Users;

public partial class PermissionItemViewModel : ObservableObject
{
    private readonly PermissionGroupViewModel _parent;

    public string Key { get; }
    public string Description { get; }

    [ObservableProperty]
    private bool isSelected;

    public PermissionItemViewModel(string key, string description, PermissionGroupViewModel parent)
    {
        Key = key;
        Description = description;
        _parent = parent;
    }

    partial void OnIsSelectedChanged(bool value) => _parent.UpdateFromChildren();
}
