/*
 * Keeps a group's three-state tick in step with its rights: a changed right makes the group
 * recompute all, none or some, and a ticked or cleared group pushes that value to every right. The
 * shared _updating flag stops each direction from setting off the other.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;

namespace JalneVik.Desktop.ViewModels.Users;

public partial class PermissionGroupViewModel : ObservableObject
{
    public ObservableCollection<PermissionItemViewModel> Permissions { get; } = new();

    [ObservableProperty]
    private bool? isSelected = false;
    public string Name { get; }

    private bool _updating = false;

    public PermissionGroupViewModel(string name) { Name = name; }

    public void UpdateFromChildren()
    {
        if (_updating) return;
        _updating = true;
        // An empty group counts as fully ticked, because All returns true when there are no items.
        if (Permissions.All(p => p.IsSelected)) IsSelected = true;
        else if (Permissions.All(p => !p.IsSelected)) IsSelected = false;
        else IsSelected = null;
        _updating = false;
    }

    partial void OnIsSelectedChanged(bool? value)
    {
        if (_updating || value == null) return;
        _updating = true;
        foreach (var p in Permissions) p.IsSelected = value.Value;
        _updating = false;
    }
}
