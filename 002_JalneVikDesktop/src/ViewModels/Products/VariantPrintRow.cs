/*
 * Wraps one variant label line, and an optional product, as a bindable print row whose properties
 * pass through or format the line's fields for display. A colour brush is built once in the
 * constructor, and only when the line has a hex colour. The print quantity is changed through
 * generated increase and decrease commands, and a static helper turns decimal amounts into whole
 * counts.
 */
using System;
using System.Linq;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.DTOs;
using JalneVik.Desktop.Helpers;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.ViewModels.Products;

public partial class VariantPrintRow : ObservableObject
{
    private readonly Product? _product;
    private readonly VariantLabelLine _line;
    private readonly IBrush? _colorBrush;
    private bool _showProduct;

    public VariantPrintRow(Product? product, VariantLabelLine line)
    {
        _product = product;
        _line = line;
        // With a blank or whitespace hex, the brush stays null, so HasColor is false.
        if (!string.IsNullOrWhiteSpace(line.ColorHex))
            _colorBrush = new SolidColorBrush(ColorPill.ParseHex(line.ColorHex), 1);
    }

    public Product? Product => _product;
    public VariantLabelLine Line => _line;
    public IBrush? ColorBrush => _colorBrush;
    public bool HasColor => _colorBrush is not null;
    public bool ShowProduct { get => _showProduct; set => _showProduct = value; }

    public string ProductName => _line.ProductName;
    public string SizeText => _line.SizeText;
    public string ColorName => _line.ColorName;
    public string Barcode => _line.Barcode;

    public LabelVariantInfo Info => new(_line.BrandName, _line.SizeText, _line.ColorName);
    public string StockText => _line.Stock.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
    /// <summary>
    /// A value of zero or below shows a dash; otherwise 2.5 shows as "2.5" and 3.0 as "3".
    /// </summary>
    public string LastReceivedText => _line.LastReceived > 0m ? _line.LastReceived.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) : "—";
    /// <summary>
    /// Blank parts are dropped, so size "M" with no colour gives "M" and no separator.
    /// </summary>
    public string Description => string.Join(" · ", new[] { _line.SizeText, _line.ColorName }.Where(s => !string.IsNullOrWhiteSpace(s)));

    [ObservableProperty]
    private int quantity;

    [RelayCommand]
    private void IncreaseQuantity() => Quantity++;

    [RelayCommand]
    private void DecreaseQuantity()
    {
        // Stops at zero so the quantity never goes negative.
        if (Quantity > 0) Quantity--;
    }

    /// <summary>
    /// Any zero or negative amount gives 0, while a fractional amount rounds up, so 2.1 becomes 3.
    /// </summary>
    public static int ToCount(decimal value) => value <= 0 ? 0 : (int)Math.Ceiling(value);
}
