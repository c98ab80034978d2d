/*
 * Edits one charge type as a row on the charges screen. The constructor copies an existing entity
 * into editable fields, or leaves defaults for a new row. HasValidValue checks the typed amount
 * and ToEntity turns the row back into an entity. The Save and Delete commands hand the row to the
 * owning ChargesViewModel, which validates it and persists or removes it.
 */
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.ViewModels.Charges;

public partial class ChargeTypeRowViewModel : ObservableObject
{
    private readonly ChargesViewModel _owner;

    public ChargeTypeRowViewModel(ChargesViewModel owner, ChargeType? source = null)
    {
        _owner = owner;
        // With no source the row is new: Id stays 0, IsActive is true and the other fields keep
        // their defaults.
        if (source == null) return;

        Id = source.Id;
        _name = source.Name;
        _mode = source.Mode;
        // Waived rows show no amount; others use up to three decimals, so 12.5 shows as "12.5" and
        // 3 as "3".
        _valueText = source.Mode == ChargeAmountMode.Waived
            ? string.Empty
            : source.Value.ToString("0.###", CultureInfo.InvariantCulture);
        _profitEffect = source.ProfitEffect;
        _isActive = source.IsActive;
    }

    public int Id { get; set; }
    public bool IsNew => Id == 0;
    public bool NeedsValue => Mode != ChargeAmountMode.Waived;
    public string ValueSuffix => Mode == ChargeAmountMode.Percentage
        ? "%"
        : ChargesViewModel.T("CurrencySymbol");

    [ObservableProperty] private string _name = string.Empty;
    /// <summary>
    /// When Mode changes, the UI is also told to refresh NeedsValue and ValueSuffix, which both
    /// depend on it.
    /// </summary>
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(NeedsValue), nameof(ValueSuffix))] private ChargeAmountMode _mode;
    [ObservableProperty] private string _valueText = string.Empty;
    [ObservableProperty] private ChargeProfitEffect _profitEffect;
    [ObservableProperty] private bool _isActive = true;

    public ChargeType ToEntity()
    {
        // A comma is turned into a dot so "12,5" parses as 12.5 under the invariant culture; if
        // parsing fails, value stays 0.
        decimal.TryParse((ValueText ?? string.Empty).Replace(',', '.').Trim(),
            NumberStyles.Any, CultureInfo.InvariantCulture, out var value);

        return new ChargeType
        {
            Id = Id,
            Name = (Name ?? string.Empty).Trim(),
            Mode = Mode,
            Value = Mode == ChargeAmountMode.Waived ? 0m : value,
            ProfitEffect = ProfitEffect,
            IsActive = IsActive
        };
    }

    public bool HasValidValue()
    {
        if (!NeedsValue) return true;
        // Percentages must lie in 0–100 and fixed amounts must not be negative; for example, "150"
        // passes in Fixed mode but fails in Percentage mode.
        return decimal.TryParse((ValueText ?? string.Empty).Replace(',', '.').Trim(),
                   NumberStyles.Any, CultureInfo.InvariantCulture, out var value)
               && value >= 0m
               && (Mode != ChargeAmountMode.Percentage || value <= 100m);
    }

    [RelayCommand]
    private Task Save() => _owner.SaveAsync(this);

    [RelayCommand]
    private Task Delete() => _owner.DeleteAsync(this);
}
