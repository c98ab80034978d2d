/*
 * Wraps one product as a row of the label screen that hands clicks to a callback and prints one
 * label with the row's current price type. The caller's setPrinting callback gets true before
 * printing and false afterwards, even when printing throws, so the caller can track a print in
 * progress.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.Products;

/// <summary>One product row of the label-printing screen; a click opens its variants.</summary>
public partial class ProductViewModel : ObservableObject
{
    private readonly IHardwarePrintingService _printingService;
    private readonly Action<bool> _setPrinting;
    private readonly Func<ProductViewModel, Task> _onClicked;

    public ProductViewModel(Product product, IHardwarePrintingService printingService, IDialogService dialogService,
        ISettingsService settingsService, string priceType, ILocalizationService? localizationService,
        Action<bool> setPrinting, Func<ProductViewModel, Task> onClicked)
    {
        Product = product;
        _printingService = printingService;
        _priceType = priceType;
        _setPrinting = setPrinting;
        _onClicked = onClicked;
    }

    public Product Product { get; }

    [ObservableProperty]
    private string _priceType;

    /// <summary>
    /// Sets the observable property, so bound views update and the next Print uses the new price
    /// type.
    /// </summary>
    public void UpdatePriceType(string priceType) => PriceType = priceType;

    [RelayCommand]
    private Task Open() => _onClicked(this);

    [RelayCommand]
    private async Task Print()
    {
        _setPrinting(true);
        // Prints a single label for this product.
        try { await _printingService.PrintProductLabelAsync(Product, null, 1, null, PriceType); }
        finally { _setPrinting(false); }
    }
}
