/*
 * Backs one editable service option row with a name, price text and a list of part rows, and
 * converts them to a ServiceOption through ToEntity. Typing in PartSearch starts an asynchronous
 * product search that refills PartResults, and AddPart moves a chosen result into Parts. The owner
 * supplies the callback that removes the row, so it controls the collection the row lives in.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Serilog;
using System.Linq;
using System.Threading.Tasks;

namespace JalneVik.Desktop.ViewModels.ServiceCatalog;

/// <summary>
/// Stock is display text: the quantity with up to two decimals for stock-tracked products,
/// otherwise a fixed label.
/// </summary>
public sealed record ResourceProductOption(int Id, string Name, string Stock);

public partial class ServiceOptionRowViewModel : ObservableObject
{
    private readonly Action<ServiceOptionRowViewModel> _remove;
    /// <summary>
    /// Resolved from the application container when the row is created; if it is null, part search
    /// returns without querying.
    /// </summary>
    private readonly IProductService? _productService = App.Services?.GetService(typeof(IProductService)) as IProductService;
    /// <summary>
    /// Stays 0 for rows created without a source, and ToEntity passes it through unchanged.
    /// </summary>
    private readonly int _id;

    [ObservableProperty]
    private string _name = string.Empty;

    [ObservableProperty]
    private string _priceText = string.Empty;

    [ObservableProperty]
    private string _partSearch = string.Empty;

    [ObservableProperty]
    private bool _hasPartResults;

    public ServiceOptionRowViewModel(Action<ServiceOptionRowViewModel> remove, ServiceOption? source = null)
    {
        _remove = remove;
        // A row created without a source keeps an empty name, an empty price and no parts.
        if (source is null) return;
        _id = source.Id;
        Name = source.Name;
        PriceText = source.Price.ToString(CultureInfo.InvariantCulture);
        foreach (var part in source.Parts)
            Parts.Add(new ServiceResourceRowViewModel(RemovePart, part.ProductId, part.ProductName ?? $"#{part.ProductId}", part.Quantity));
    }

    public int Id => _id;
    /// <summary>
    /// Read as the service's own price is ("12,5" or "12.5"). Unparsable text gives 0.
    /// </summary>
    public decimal Price => PriceText.ParseDecimal() ?? 0;
    public ObservableCollection<ServiceResourceRowViewModel> Parts { get; } = new();
    public ObservableCollection<ResourceProductOption> PartResults { get; } = new();

    partial void OnPartSearchChanged(string value)
    {
        // The task is not awaited; exceptions are caught and logged inside SearchPartsAsync.
        _ = SearchPartsAsync(value);
    }

    private async Task SearchPartsAsync(string value)
    {
        PartResults.Clear();
        HasPartResults = false;
        if (_productService is null || value.Trim().Length < 1)
            return;

        try
        {
            var products = await _productService.SearchAsync(value.Trim(), false, false, false, 8);
            // Drops stale responses: if "ac" returns after the user has typed "acei", that result
            // is discarded.
            if (!string.Equals(value, PartSearch, StringComparison.Ordinal))
                return;

            // Filtering happens after the service has returned at most 8 items, so fewer than 8
            // may be shown.
            foreach (var product in products.Where(p => p.BaseUnitName != "Lote" && p.Reference != "Servicio de reparación").Take(8))
                PartResults.Add(new ResourceProductOption(product.Id, product.Name, product.TrackStock ? product.Quantity.ToString("0.##") : "Sin stock"));
            HasPartResults = PartResults.Count > 0;
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "No se pudieron buscar repuestos para el servicio.");
        }
    }

    [RelayCommand]
    private void AddPart(ResourceProductOption? option)
    {
        // A product already in Parts is not added again, so its existing quantity is kept.
        if (option is not null && !Parts.Any(p => p.ProductId == option.Id))
            Parts.Add(new ServiceResourceRowViewModel(RemovePart, option.Id, option.Name, 1));
        // Clearing the search runs OnPartSearchChanged, which empties PartResults.
        PartSearch = string.Empty;
    }

    private void RemovePart(ServiceResourceRowViewModel row)
    {
        Parts.Remove(row);
    }

    [RelayCommand]
    private void Remove()
    {
        _remove(this);
    }

    public ServiceOption ToEntity()
    {
        return new ServiceOption
        {
            Id = Id,
            Name = (Name ?? string.Empty).Trim(),
            Price = Price,
            Parts = Parts.Select(p => new ServiceOptionPart
            {
                ProductId = p.ProductId,
                Quantity = p.Quantity,
                ProductName = p.ProductName
            }).ToList()
        };
    }
}
