/*
 * Holds one editable service row whose text fields are turned into numbers only when read.
 * ToEntity then builds a ServiceItem from those values. The constructor goes the other way: it
 * loads a ServiceItem, splits its duration into the largest unit that divides it evenly, and wraps
 * its resources and options as sub-rows. Each sub-row receives a callback into this row that
 * removes it from the matching collection. HasResources is computed, so it is raised by hand
 * whenever this class changes the resources.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Desktop.ViewModels.Catalog;

namespace JalneVik.Desktop.ViewModels.ServiceCatalog;

/// <summary>
/// Editable row for a service. Options and resources are the service's
/// inline sub-rows.
/// </summary>
public partial class ServiceRowViewModel : ObservableObject, ICatalogRow
{
    /// <summary>
    /// Equals 100 times the largest UnitMinutes entry; any larger total makes DurationMinutes
    /// return null.
    /// </summary>
    public const int MaxDurationMinutes = 52560000;

    /// <summary>
    /// Minutes per unit, indexed by DurationUnitIndex and by AppBrand.DurationUnit; it must stay
    /// ascending because the unit search walks down from the end to find the largest even divisor.
    /// </summary>
    public static readonly int[] UnitMinutes = [1, 60, 1440, 43200, 525600];

    private readonly string categoryName;

    public int Id { get; set; }

    [ObservableProperty] private string name = string.Empty;
    [ObservableProperty] private int categoryId;
    [ObservableProperty] private string priceText = string.Empty;
    [ObservableProperty] private bool hasDuration;
    [ObservableProperty] private string durationText = "30";
    [ObservableProperty] private int durationUnitIndex;
    [ObservableProperty] private bool hasPrice = true;
    [ObservableProperty] private bool isActive = true;

    private readonly CommissionEditor commission;
    private readonly ObservableCollection<ServiceOptionRowViewModel> options = [];
    private readonly ObservableCollection<ServiceResourceRowViewModel> resources = [];

    public ObservableCollection<ServiceOptionRowViewModel> Options => options;

    [RelayCommand]
    private void AddOption()
    {
        // A null source gives a blank option.
        options.Add(new ServiceOptionRowViewModel(RemoveOption, null));
    }

    private void RemoveOption(ServiceOptionRowViewModel row)
    {
        options.Remove(row);
    }

    public ObservableCollection<ServiceResourceRowViewModel> Resources => resources;

    public bool HasResources => resources.Count > 0;

    public void AddResource(int productId, string name)
    {
        // A product already present is ignored rather than having its quantity raised.
        if (resources.Any(r => r.ProductId == productId))
        {
            return;
        }

        resources.Add(
            new ServiceResourceRowViewModel(RemoveResource, productId, name, 1));
        // HasResources has no backing field, so its binding only updates when notified here.
        OnPropertyChanged(nameof(HasResources));
    }

    [RelayCommand]
    private void IncreaseDuration()
    {
        var parsed = ServiceNumberText.ParseDecimal(DurationText);
        // Unparsable text counts as 0, so the result is 1; the cast truncates, so "2.7" becomes 3,
        // and the value is capped at 99999.
        var current = parsed.HasValue ? (long)parsed.Value : 0L;
        DurationText = Math.Min(current + 1L, 99999L).ToString();
    }

    [RelayCommand]
    private void DecreaseDuration()
    {
        var parsed = ServiceNumberText.ParseDecimal(DurationText);
        // Unparsable text counts as 1, so the result is the floor of 1.
        var current = parsed.HasValue ? (long)parsed.Value : 1L;
        DurationText = Math.Max(current - 1L, 1L).ToString();
    }

    private void RemoveResource(ServiceResourceRowViewModel row)
    {
        resources.Remove(row);
        OnPropertyChanged(nameof(HasResources));
    }

    public bool IsNew => Id == 0;

    public CommissionEditor Commission => commission;

    public ServiceRowViewModel(
        ServiceItem? source = null,
        string categoryName = "")
    {
        // Built before the null check, so a new row still gets an editor with no commission and
        // zero value.
        commission = new CommissionEditor(
            source?.CommissionType ?? CommissionType.None,
            source?.CommissionValue ?? 0m);
        this.categoryName = categoryName;

        if (source is null)
        {
            return;
        }

        Id = source.Id;
        // Backing fields are set directly, so no change notifications or OnHasPriceChanged run
        // during construction.
        name = source.Name;
        categoryId = source.CategoryId ?? 0;
        // Formatted with the invariant culture, not the user's locale.
        priceText = source.Price.ToString(
            AppBrand.Money,
            System.Globalization.CultureInfo.InvariantCulture);
        // A zero price loads as a row without a price.
        hasPrice = source.Price > 0;

        if (source.DurationMinutes is { } minutes and > 0)
        {
            // For 2880 minutes, 525600 and 43200 do not divide it but 1440 does, giving index 2
            // and text "2"; for 90 minutes the search falls to index 0 and text "90". Null or
            // non-positive durations keep the defaults.
            var unitIndex = UnitMinutes.Length - 1;
            while (unitIndex > 0 && minutes % UnitMinutes[unitIndex] != 0)
            {
                unitIndex--;
            }

            hasDuration = true;
            durationUnitIndex = unitIndex;
            durationText =
                (minutes / UnitMinutes[unitIndex]).ToString();
        }

        isActive = source.IsActive;
        foreach (var r in source.Resources)
        {
            Resources.Add(new ServiceResourceRowViewModel(
                RemoveResource,
                r.ProductId,
                r.ProductName ?? $"#{r.ProductId}",
                r.Quantity));
        }

        foreach (var option in source.Options)
        {
            Options.Add(new ServiceOptionRowViewModel(RemoveOption, option));
        }
    }

    /// <summary>
    /// Unparsable price text counts as 0.
    /// </summary>
    public decimal Price =>
        HasPrice
            ? ServiceNumberText.ParseDecimal(PriceText) ?? 0m
            : 0m;

    public int? DurationMinutes
    {
        get
        {
            if (!HasDuration)
            {
                return null;
            }

            var parsed = ServiceNumberText.ParseDecimal(DurationText);
            // Fractional or negative amounts give null, so "1.5" at unit 60 yields null, not 90.
            if (parsed is not { } amount
                || amount != Math.Floor(amount)
                || amount < 0m)
            {
                return null;
            }

            // The index is clamped and the product stays decimal, so the maximum check happens
            // before the int cast.
            var total = amount * UnitMinutes[
                Math.Clamp(DurationUnitIndex, 0, UnitMinutes.Length - 1)];

            return total > MaxDurationMinutes ? null : (int)total;
        }
    }

    public string PriceDisplay =>
        Price > 0 ? $"{Price:##,##0.##} {AppBrand.Currency}" : AppBrand.Free;

    /// <summary>
    /// Category, duration and commission joined with a middle dot, with empty parts dropped.
    /// </summary>
    public string Summary =>
        string.Join(
            " · ",
            new[]
            {
                categoryName,
                DurationDisplay != AppBrand.NotSet ? DurationDisplay : string.Empty,
                Commission.Summary.Length > 0
                    ? $"{AppBrand.Commission} {Commission.Summary}"
                    : string.Empty,
            }.Where(s => s.Length > 0));

    public bool HasSummary => Summary.Length > 0;

    public string CategoryDisplay => categoryName ?? string.Empty;

    public bool HasCategory => CategoryDisplay.Length > 0;

    public string DurationDisplay
    {
        get
        {
            var minutes = DurationMinutes;
            if (minutes is not > 0)
            {
                return AppBrand.NotSet;
            }

            // This is the constructor's search, so 120 entered at unit index 0 displays as 2 of
            // the unit at index 1.
            var unitIndex = UnitMinutes.Length - 1;
            while (unitIndex > 0 && minutes.Value % UnitMinutes[unitIndex] != 0)
            {
                unitIndex--;
            }

            return $"{minutes.Value / UnitMinutes[unitIndex]} {AppBrand.DurationUnit(unitIndex)}";
        }
    }

    public string CommissionDisplay =>
        Commission.Summary.Length > 0 ? Commission.Summary : AppBrand.NotSet;

    public ServiceItem ToEntity()
    {
        // Name is trimmed and a CategoryId of 0 becomes null.
        return new ServiceItem
        {
            Id = Id,
            Name = (Name ?? string.Empty).Trim(),
            CategoryId = CategoryId is not 0 ? CategoryId : null,
            Price = Price,
            DurationMinutes = DurationMinutes,
            CommissionType = Commission.Type,
            CommissionValue = Commission.Value,
            IsActive = IsActive,
            Resources = Resources
                .Select(r => new ServiceResource
                {
                    ProductId = r.ProductId,
                    Quantity = r.Quantity,
                    ProductName = r.ProductName,
                })
                .ToList(),
            Options = Options.Select(o => o.ToEntity()).ToList(),
        };
    }

    partial void OnHasPriceChanged(bool value)
    {
        // Price already reads 0 when HasPrice is off, and clearing the text keeps the field in
        // step with it.
        if (!value)
        {
            PriceText = string.Empty;
        }
    }
}
