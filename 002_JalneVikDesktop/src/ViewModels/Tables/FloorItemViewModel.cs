/*
 * Wraps a Floor for binding, copying its id, name and map size and building one TableItemViewModel
 * per table once at construction. Name and IsSelected raise change notifications. Tables is a
 * plain List, so later additions or removals raise none.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.ViewModels.Tables;

public partial class FloorItemViewModel : ObservableObject
{
    private readonly int _id;

    [ObservableProperty]
    private string _name;

    [ObservableProperty]
    private bool _isSelected;

    private readonly List<TableItemViewModel> _tables;

    public FloorItemViewModel(Floor source)
    {
        _id = source.Id;
        _name = source.Name;
        // Each table becomes a new view model holding copied values, so edits made here do not
        // reach source.Tables.
        _tables = [.. source.Tables.Select(t => new TableItemViewModel(t))];
        MapWidth = source.MapWidth;
        MapHeight = source.MapHeight;
    }

    public int Id => _id;
    public double? MapWidth { get; set; }
    public double? MapHeight { get; set; }
    public List<TableItemViewModel> Tables => _tables;
}
