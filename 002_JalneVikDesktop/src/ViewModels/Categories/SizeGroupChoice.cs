/*
 * One selectable size group: its id and name are fixed at construction, and only IsSelected raises
 * change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace JalneVik.Desktop.ViewModels.Categories;

public partial class SizeGroupChoice : ObservableObject
{
    private readonly int _id;
    private readonly string _name;

    [ObservableProperty] private bool _isSelected;

    public SizeGroupChoice(int id, string name)
    {
        _id = id;
        _name = name;
    }

    public int Id => _id;
    public string Name => _name;
}
