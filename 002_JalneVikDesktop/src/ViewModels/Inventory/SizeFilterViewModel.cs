using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.Inventory;

/// <summary>
/// Represents one size dimension (e.g. "Width" or "Length") with its own selectable option list.
/// </summary>
public partial class SizeFilterViewModel : ObservableObject
{
    private readonly VariantStockDialogViewModel _owner;
    private readonly int _groupId;
    private readonly int _index;
    private readonly string _label;
    private readonly string _allLabel;

    public SizeFilterViewModel(int groupId, int index, string label, VariantStockDialogViewModel owner)
    {
        _groupId = groupId;
        _index = index;
        _label = label;
        // Formatted once here, so the "all" text keeps the language active when this filter was
        // built.
        _allLabel = string.Format(T("VARIANTWINDOW_ALLFMT"), label);
        _owner = owner;
    }

    public int GroupId => _groupId;
    public int Index => _index;
    public string Label => _label;
    public string AllLabel => _allLabel;

    /// <summary>True when a real (non-"All") option is selected.</summary>
    public bool IsActive => Selected != null && Selected != AllLabel;

    /// <summary>Translates a resource key via the DI localization service, falling back safely.</summary>
    private static string T(string key) =>
        (App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService)?.Get(key) ?? key;

    public ObservableCollection<string> Options { get; } = new();

    /// <summary>
    /// Null or exactly the AllLabel text both mean no filter.
    /// </summary>
    [ObservableProperty] private string? _selected;

    /// <summary>
    /// Every real change refreshes the owner, including a reset to "all" or null. Assigning the
    /// current value again does not.
    /// </summary>
    partial void OnSelectedChanged(string? value) => _owner.ApplyFilter();
}
