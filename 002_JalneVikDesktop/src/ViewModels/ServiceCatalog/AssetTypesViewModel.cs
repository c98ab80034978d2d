using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Desktop.ViewModels.Catalog;

namespace JalneVik.Desktop.ViewModels.ServiceCatalog;

/// <summary>
/// One custom-attribute definition being edited on screen: its label, type,
/// choice options (when it is a dropdown) and whether it is mandatory.
/// Reports its own removal back to the type row that owns it.
/// </summary>
public partial class AssetFieldRowViewModel : ObservableObject
{
    private readonly Action<AssetFieldRowViewModel> _remove;

    public int Id { get; set; }

    /// <summary>
    /// IsChoice must refresh with the index so the options box appears or hides as the type
    /// changes.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsChoice))]
    private int _typeIndex;

    [ObservableProperty] private string _name = string.Empty;
    [ObservableProperty] private string _optionsText = string.Empty;
    [ObservableProperty] private bool _isRequired;

    public AssetFieldRowViewModel(Action<AssetFieldRowViewModel> remove, AssetField? source = null)
    {
        _remove = remove;
        // A new field starts as index 0 with an empty name, which Validate rejects until a name is
        // typed.
        if (source is null) return;

        Id = source.Id;
        Name = source.Name;
        TypeIndex = (int)source.FieldType;
        OptionsText = source.Options ?? string.Empty;
        IsRequired = source.IsRequired;
    }

    /// <summary>Only choice fields carry an OptionsText list.</summary>
    public bool IsChoice => TypeIndex == 3;

    /// <summary>
    /// Clamping maps an out-of-range index (for example -1 while the dropdown has no selection)
    /// onto the nearest type, so -1 becomes 0 and 7 becomes 3. Index order must match the
    /// AssetFieldType numbers and the FieldTypeNames order.
    /// </summary>
    public AssetFieldType FieldType => (AssetFieldType)Math.Clamp(TypeIndex, 0, 3);

    /// <summary>The type's chip label in the fields summary line.</summary>
    public string TypeName => AssetTypesViewModel.FieldTypeNames[Math.Clamp(TypeIndex, 0, 3)];

    /// <summary>Snapshot for save. Options are only meaningful for choice
    /// fields, so they are cleared for the rest.</summary>
    public AssetField ToEntity() => new()
    {
        Id = Id,
        Name = (Name ?? string.Empty).Trim(),
        FieldType = FieldType,
        Options = IsChoice ? OptionsText : null,
        IsRequired = IsRequired,
        IsActive = true
    };

    [RelayCommand]
    private void Remove() => _remove(this);
}

/// <summary>
/// One asset category in the list — its name plus its custom attributes
/// (fields), collapsed into one line for the table and expanded into
/// repeatable cards while it is open in the drawer.
/// </summary>
public partial class AssetTypeRowViewModel : ObservableObject, ICatalogRow
{
    public int Id { get; set; }
    /// <summary>
    /// A row with Id 0 has not been saved yet.
    /// </summary>
    public bool IsNew => Id == 0;

    [ObservableProperty] private string _name = string.Empty;

    /// <summary>Defaults to active for new rows.</summary>
    [ObservableProperty] private bool _isActive = true;

    public ObservableCollection<AssetFieldRowViewModel> Fields { get; } = [];

    /// <summary>All of the type's fields squeezed to one line for the list table.</summary>
    public string FieldsSummary =>
        string.Join(" · ", Fields.Select(f => f.Name));

    public bool HasFields => Fields.Count > 0;

    public AssetTypeRowViewModel(AssetType? source = null)
    {
        if (source is null) return;

        Id = source.Id;
        Name = source.Name;
        IsActive = source.IsActive;
        // Inactive fields are neither shown nor included by ToEntity, so a save sends only the
        // active ones.
        foreach (var field in source.Fields.Where(f => f.IsActive))
            Fields.Add(new AssetFieldRowViewModel(RemoveField, field));
    }

    /// <summary>Snapshot for save — the service replaces the fields wholesale.</summary>
    public AssetType ToEntity() => new()
    {
        Id = Id,
        Name = (Name ?? string.Empty).Trim(),
        IsActive = IsActive,
        Fields = Fields.Select(f => f.ToEntity()).ToList()
    };

    [RelayCommand]
    private void AddField() => Fields.Add(new AssetFieldRowViewModel(RemoveField));

    private void RemoveField(AssetFieldRowViewModel field) => Fields.Remove(field);
}

/// <summary>
/// List + modal form for asset categories (Entities/AssetType) — each
/// category owning a repeatable set of custom-attribute fields.
/// </summary>
public class AssetTypesViewModel : ManagedCatalogViewModel<AssetTypeRowViewModel>
{
    protected override string TitleKey => Loc.AssetTypesTitle;
    protected override string AddKey => Loc.AssetTypesAdd;
    protected override string EditKey => Loc.AssetTypesEdit;

    /// <summary>AssetFieldType display names, for the repeater row's type chip.</summary>
    public static IReadOnlyList<string> FieldTypeNames =>
    [
        L(Loc.AssetTypeFieldTypeText),
        L(Loc.AssetTypeFieldTypeNumber),
        L(Loc.AssetTypeFieldTypeDate),
        L(Loc.AssetTypeFieldTypeChoice)
    ];

    /// <summary>The same four names, for the type dropdown's items.</summary>
    public IReadOnlyList<string> FieldTypes => FieldTypeNames;

    protected override async Task<IEnumerable<AssetTypeRowViewModel>> FetchAsync()
    {
        // Inactive types are fetched too, so they can still be edited or reactivated.
        var all = await Service.GetAssetTypesAsync(includeInactive: true);
        return all.Select(c => new AssetTypeRowViewModel(c)).ToList();
    }

    protected override AssetTypeRowViewModel NewRow() => new();

    /// <summary>
    /// Rebuilding the row from its entity gives the copy its own field rows, whose Remove callbacks
    /// point at the copy, so drawer edits leave the listed row untouched. Names come back trimmed,
    /// and non-choice fields lose their options.
    /// </summary>
    protected override AssetTypeRowViewModel CopyOf(AssetTypeRowViewModel row) => new(row.ToEntity());

    protected override int IdOf(AssetTypeRowViewModel row) => row.Id;

    protected override Task SaveAsync(AssetTypeRowViewModel row) => Service.SaveAssetTypeAsync(row.ToEntity());

    protected override Task<CatalogDeleteResult> DeleteAsync(AssetTypeRowViewModel row) => Service.DeleteAssetTypeAsync(row.Id);

    protected override string? Validate(AssetTypeRowViewModel row)
    {
        // Base errors take precedence. After that, only the first failing field is reported.
        var baseError = base.Validate(row);
        if (baseError is not null) return baseError;

        foreach (var field in row.Fields)
        {
            if (string.IsNullOrWhiteSpace(field.Name))
                return L(Loc.AssetTypeFieldNameRequired);
            // Options are required only for choice fields, matching ToEntity, which drops them for
            // other types.
            if (field.IsChoice && string.IsNullOrWhiteSpace(field.OptionsText))
                return string.Format(L(Loc.AssetTypeFieldOptionsRequired), field.Name);
        }
        return null;
    }
}
