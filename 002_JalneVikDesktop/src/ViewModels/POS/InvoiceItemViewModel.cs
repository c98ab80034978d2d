using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;

namespace JalneVik.Desktop.ViewModels.POS;

/// <summary>
/// One line of the sale on the POS screen: what was sold, how many, at which price, and the
/// restaurant details (notes, order type, what already went to the stations).
/// </summary>
public partial class InvoiceItemViewModel : ObservableObject
{
    public int ProductId { get; set; }
    public int? QuickButtonId { get; set; }
    public bool IsQuickButtonItem { get; set; }

    /// <summary>A free-amount line (open price) that stands for no stocked product.</summary>
    public bool IsOtherItem { get; set; }

    [ObservableProperty]
    private string _productName = string.Empty;

    /// <summary>
    /// Setting the quantity recomputes the line total.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(QuantityText))]
    private decimal _quantity;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(UnitPriceText))]
    private decimal _unitPrice;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(TotalText))]
    private decimal _total;

    public PriceType PriceType { get; set; }
    public UnitType UnitType { get; set; }
    public string UnitName { get; set; } = string.Empty;
    public int? ProductUnitId { get; set; }
    public decimal ConversionFactor { get; set; } = 1;

    public int? ProductVariantId { get; set; }
    public string? VariantSizeName { get; set; }
    public string? VariantColorName { get; set; }

    /// <summary>Size and colour joined, as the variant's display name.</summary>
    public string VariantDisplay => VariantText.Join(VariantSizeName, VariantColorName);

    /// <summary>The product's base unit name; the weight unit for lines sold by weight.</summary>
    public string UnitTypeName => UnitType == UnitType.Kilogram ? App.WeightUnitDisplay : _baseUnitName;
    private string _baseUnitName = "Piece";
    public string BaseUnitName { init => _baseUnitName = value; }

    public decimal RetailPrice { get; set; }
    public decimal WholesalePrice { get; set; }
    /// <summary>The list price before promotions.</summary>
    public decimal OriginalPrice { get; set; }
    public decimal DiscountValue { get; set; }
    public decimal DiscountPercentage { get; set; }
    public bool IsPercentageDiscount { get; set; }

    [ObservableProperty]
    private bool _isPriceOverridden;

    /// <summary>An override set by an open deposit (electronic) price entry.</summary>
    public bool IsElectronicOverrideApplied { get; set; }

    public Bitmap? Thumbnail { get; set; }

    // ── Notes ──
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasNotes))]
    private string? _notes;

    public bool HasNotes => !string.IsNullOrWhiteSpace(Notes);
    public string? FreeNote { get; set; }
    public List<int> PresetNoteIds { get; set; } = new();
    public List<NoteDetail> NoteDetails { get; set; } = new();

    /// <summary>
    /// The notes' surcharge per unit; it is added to the unit price in the total.
    /// </summary>
    [ObservableProperty]
    private decimal _notesExtra;

    public decimal NotesCost { get; set; }

    // ── Order type and stations ──
    [ObservableProperty]
    private string? _orderType;

    public bool FollowsDefaultOrderType { get; set; } = true;
    public bool OrderTypeAssigned { get; set; }
    public decimal SentQuantity { get; set; }
    public string? SentSignature { get; set; }

    /// <summary>A line sent to the stations at its current quantity cannot be edited.</summary>
    public bool IsReadOnly => SentQuantity > 0 && SentQuantity >= Quantity;

    /// <summary>
    /// What identifies the line on a station ticket (TicketLine.Key): product, trimmed note and order type.
    /// </summary>
    public string StationSignature => $"{ProductId}|{Notes?.Trim() ?? string.Empty}|{OrderType ?? string.Empty}";

    public string QuantityText => Quantity.ToString("0.###", CultureInfo.InvariantCulture);
    public string UnitPriceText => UnitPrice.ToString("0.00", CultureInfo.InvariantCulture);
    public string TotalText => Total.ToString("0.00", CultureInfo.InvariantCulture);

    partial void OnQuantityChanged(decimal value) => RecalculateTotal();
    partial void OnUnitPriceChanged(decimal value) => RecalculateTotal();
    partial void OnNotesExtraChanged(decimal value) => RecalculateTotal();

    private void RecalculateTotal() => Total = Math.Round(Quantity * (UnitPrice + NotesExtra), 2);

    /// <summary>Sets a manual unit price.</summary>
    public void ApplyPriceOverride(decimal unitPrice)
    {
        UnitPrice = unitPrice;
        IsPriceOverridden = true;
    }

    /// <summary>Returns to the list price of the line's price type.</summary>
    public void ClearPriceOverride()
    {
        IsPriceOverridden = false;
        IsElectronicOverrideApplied = false;
        UnitPrice = PriceType == PriceType.Wholesale && WholesalePrice > 0 ? WholesalePrice : RetailPrice;
    }

    /// <summary>Re-applies the rounding of the totals after the rounding settings change.</summary>
    public void RefreshRounding() => RecalculateTotal();

    /// <summary>
    /// Takes the current catalogue prices of the product (its unit or variant when given),
    /// promotions applied; a manual override stays.
    /// </summary>
    public void TakePricesOf(Product product, ProductUnit? unit, ProductVariant? variant)
    {
        var (retail, wholesale, original) = PricesOf(product, unit, variant, UnitType);
        RetailPrice = retail;
        WholesalePrice = wholesale;
        OriginalPrice = PriceType == PriceType.Wholesale && wholesale > 0 ? wholesale : original;
        if (!IsPriceOverridden)
            UnitPrice = PriceType == PriceType.Wholesale && wholesale > 0 ? wholesale : retail;
        RecalculateTotal();
    }

    private static (decimal Retail, decimal Wholesale, decimal Original) PricesOf(Product product, ProductUnit? unit, ProductVariant? variant, UnitType unitType)
    {
        if (variant != null)
            // A variant without its own price sells at the product's; its own promotion comes first, then the product's.
            return (VariantPricing.EffectiveRetail(product, variant), VariantPricing.EffectiveWholesale(product, variant),
                VariantPricing.ListRetail(product, variant));
        if (unit != null)
        {
            // A packing without its own price sells at the base price times its factor.
            var retail = unit.RetailPrice ?? product.EffectiveRetailPrice * unit.ConversionFactor;
            var wholesale = unit.WholesalePrice ?? product.EffectiveWholesalePrice * unit.ConversionFactor;
            return (retail, wholesale, unit.RetailPrice ?? product.RetailPrice * unit.ConversionFactor);
        }
        if (product.IsBreakableBulk && unitType == UnitType.Weight)
        {
            // Loose weight of a sack sells at the price per gram, per kilogram when kilograms are shown.
            var grams = App.WeightUnitDisplay == "kg" ? 1000m : 1m;
            return (product.EffectivePricePerGram * grams, product.EffectiveWholesalePricePerGram * grams, (product.PricePerGram ?? 0m) * grams);
        }
        return (product.EffectiveRetailPrice, product.EffectiveWholesalePrice, product.RetailPrice);
    }

    public static InvoiceItemViewModel FromProduct(Product product, decimal quantity, PriceType priceType = PriceType.Retail,
        UnitType unitType = UnitType.Piece, ProductUnit? productUnit = null)
    {
        var item = new InvoiceItemViewModel
        {
            ProductId = product.Id,
            ProductName = productUnit != null ? $"{product.Name} ({productUnit.DisplayName})" : product.Name,
            PriceType = priceType,
            UnitType = unitType,
            UnitName = productUnit?.UnitName ?? (unitType == UnitType.Kilogram ? App.WeightUnitDisplay : product.BaseUnitName),
            ProductUnitId = productUnit?.Id,
            ConversionFactor = productUnit?.ConversionFactor ?? 1m,
            _baseUnitName = product.BaseUnitName,
        };
        item.TakePricesOf(product, productUnit, null);
        item.Quantity = quantity;
        return item;
    }

    public static InvoiceItemViewModel FromVariant(Product product, ProductVariant variant, decimal quantity, PriceType priceType = PriceType.Retail)
    {
        var item = new InvoiceItemViewModel
        {
            ProductId = product.Id,
            ProductName = string.IsNullOrEmpty(variant.DisplayName) ? product.Name : $"{product.Name} ({variant.DisplayName})",
            PriceType = priceType,
            UnitType = UnitType.Piece,
            UnitName = product.BaseUnitName,
            ProductVariantId = variant.Id,
            VariantSizeName = variant.SizeName,
            VariantColorName = variant.ColorName,
            _baseUnitName = product.BaseUnitName,
        };
        item.TakePricesOf(product, null, variant);
        item.Quantity = quantity;
        return item;
    }

    public static InvoiceItemViewModel FromQuickButton(QuickButton button, decimal quantity, PriceType priceType = PriceType.Retail)
    {
        // A button linked to a product sells that product at its current prices.
        if (button.Product != null)
        {
            var linked = FromProduct(button.Product, quantity, priceType);
            linked.QuickButtonId = button.Id;
            linked.IsQuickButtonItem = true;
            return linked;
        }

        var item = new InvoiceItemViewModel
        {
            ProductId = button.ProductId ?? 0,
            QuickButtonId = button.Id,
            IsQuickButtonItem = true,
            ProductName = string.IsNullOrEmpty(button.Label) ? button.Name : button.Label,
            PriceType = priceType,
            UnitType = UnitType.Piece,
            RetailPrice = button.RetailPrice,
            WholesalePrice = button.WholesalePrice,
        };
        item.UnitPrice = priceType == PriceType.Wholesale && button.WholesalePrice > 0 ? button.WholesalePrice : button.RetailPrice;
        item.OriginalPrice = item.UnitPrice;
        item.Quantity = quantity;
        return item;
    }
}
