using CommunityToolkit.Mvvm.ComponentModel;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using System.Globalization;

namespace JalneVik.Desktop.ViewModels.ServiceOrders;

/// <summary>
/// One row of the asset-field editor.
///
/// Loads every field as a string so the XAML can bind uniformly to a TextBox,
/// a DatePicker or a ComboBox — the <see cref="AssetField.FieldType"/> decides
/// which control is visible, the value is always carried as a string.
/// </summary>
public partial class OrderAssetFieldViewModel : ObservableObject
{
    private readonly int _fieldId;
    private readonly string _name;
    private readonly bool _isRequired;
    private readonly AssetFieldType _kind;
    private readonly IReadOnlyList<string> _choices;

    /// <summary>
    /// ChoiceValue and DateValue are computed from Value, so each change must re-raise them or the
    /// bound ComboBox and DatePicker show stale values.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(ChoiceValue)), NotifyPropertyChangedFor(nameof(DateValue))]
    private string _value;

    public OrderAssetFieldViewModel(AssetField field, string value)
    {
        _fieldId = field.Id;
        _name = field.Name;
        _isRequired = field.IsRequired;
        _kind = field.FieldType;
        // A null options string gives an empty list; blank lines are dropped and entries trimmed,
        // so "A\n\n B " yields A and B.
        _choices = (field.Options ?? string.Empty)
            .Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .ToList();
        _value = value;
    }

    public int FieldId => _fieldId;
    public string Name => _name;
    public bool IsRequired => _isRequired;
    public AssetFieldType Kind => _kind;
    public IReadOnlyList<string> Choices => _choices;

    public bool IsTextLike => Kind is AssetFieldType.Text or AssetFieldType.Number;
    public bool IsDate => Kind == AssetFieldType.Date;
    public bool IsChoice => Kind == AssetFieldType.Choice;

    public string Label => IsRequired ? $"{Name}{AppStrings.RequiredMark}" : Name;

    public string? ChoiceValue
    {
        // Empty maps to null so the ComboBox shows no selection; clearing stores an empty string,
        // never null.
        get => string.IsNullOrEmpty(Value) ? null : Value;
        set => Value = value ?? string.Empty;
    }

    public DateTimeOffset? DateValue
    {
        // Empty or unparseable text yields null instead of throwing.
        get => DateTime.TryParse(Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)
            ? new DateTimeOffset(d)
            : null;
        // Keeps only the invariant date part; time and offset are dropped.
        set => Value = value?.DateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) ?? string.Empty;
    }
}
