/*
 * Copies a DiningTable's id, floor id, name and position into a bindable item. Name, X, Y and
 * IsSelected raise change notifications, while the id and floor id stay fixed.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.ViewModels.Tables;

public partial class TableItemViewModel : ObservableObject
{
    private readonly int _id;
    private readonly int _floorId;

    [ObservableProperty]
    private string _name;

    [ObservableProperty]
    private double _x;

    [ObservableProperty]
    private double _y;
    
    [ObservableProperty]
    private bool _isSelected;

    public TableItemViewModel(DiningTable source)
    {
        _id = source.Id;
        _floorId = source.FloorId;
        _name = source.Name;
        _x = source.PosX;
        _y = source.PosY;
    }

    public int Id => _id;
    public int FloorId => _floorId;

    /// <summary>
    /// Builds a new entity from the current values and leaves the source untouched. Any DiningTable
    /// members not set here keep their defaults.
    /// </summary>
    public DiningTable ToEntity() => new()
    {
        Id = Id,
        FloorId = FloorId,
        Name = Name,
        PosX = X,
        PosY = Y
    };
}
