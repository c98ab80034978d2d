/*
 * Splits a product's stock quantity into whole packages of each of its packaging units, with any
 * leftover shown in the base unit. The constructor picks one base-unit label, formats the total,
 * then builds one row per usable non-base unit. Values are formatted once, so rows don't follow
 * later product changes.
 */
using CommunityToolkit.Mvvm.Input;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Converters;
using JalneVik.Desktop.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalneVik.Desktop.ViewModels.Inventory;

public record PackagingBreakdownRow(string Name, string Size, string Count, string Remainder)
{
    public bool HasRemainder => !string.IsNullOrEmpty(Remainder);
}

public class PackagingBreakdownViewModel : ViewModelBase
{
    private static string Loc(string key) =>
        (App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService)?.Get(key) ?? key;

    public string ProductName { get; }
    public string TotalDisplay { get; }
    public IReadOnlyList<PackagingBreakdownRow> Rows { get; }
    public bool HasRows => Rows.Count > 0;
    public IRelayCommand CloseCommand { get; set; } = null!;

    public PackagingBreakdownViewModel(Product product)
    {
        ProductName = product.Name;

        var loc = App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService;
        // Weight-sold products that are not breakable bulk show grams or kilograms per the app
        // setting; others use their localized base unit name.
        var baseUnit = product.IsSoldByWeight && !product.IsBreakableBulk
            ? (App.WeightUnitDisplay == "gram" ? Loc("unit_g_special") : Loc("kg_special"))
            : SmartUnitConverter.LocalizeUnitName(product.BaseUnitName, loc);

        TotalDisplay = $"{product.Quantity:N3} {baseUnit}";

        // The factor > 0 filter keeps the division below from dividing by zero, and rows run from
        // smallest to largest package.
        Rows = (product.Units ?? new List<ProductUnit>())
            .Where(u => !u.IsDeleted && !u.IsBaseUnit && u.ConversionFactor > 0)
            .OrderBy(u => u.ConversionFactor)
            .Select(unit =>
            {
                // Quantity 25 with factor 12 gives count 2 and remainder 1.
                var count = Math.Floor(product.Quantity / unit.ConversionFactor);
                var rem = product.Quantity - count * unit.ConversionFactor;
                var name = unit.DisplayName ?? unit.UnitName;
                var size = $"{unit.ConversionFactor:N3} {baseUnit}";
                var countDisplay = $"{count:N3}";
                // A zero remainder leaves the string empty, so HasRemainder is false.
                var remDisplay = rem > 0 ? $"+ {rem:N3} {baseUnit}" : string.Empty;
                return new PackagingBreakdownRow(name, size, countDisplay, remDisplay);
            })
            .ToList();
    }
}
