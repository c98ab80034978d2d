/*
 * Holds one product variant as a read-only row for a stock dialog. The constructor copies the
 * variant's fields once, works out one size cell per size group, builds a color brush and gets
 * three prices from VariantPricing. Every display property then reads these copies, so the row
 * shows the variant as it was when the row was built. The permission check and the adjustment
 * action are passed on to the owning dialog view model.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.ViewModels.Inventory;

/// <summary>
/// Varyant stok penceresinde bir ürünün her varyantı için gösterilen satır.
/// </summary>
public partial class VariantStockRowViewModel : ObservableObject
{
    private readonly VariantStockDialogViewModel _owner;
    private readonly int _variantId;
    private readonly string _sizeName;
    private readonly List<string> _sizeCells;          // sizeGroupIds sırasıyla beden hücreleri
    private readonly string _colorName;
    private readonly bool _hasColor;
    private readonly Avalonia.Media.IBrush? _colorBrush;
    private readonly decimal _quantity;
    private readonly decimal _minStock;
    private readonly string? _barcode;
    private readonly bool _isActive;
    private readonly decimal _retailPrice;
    private readonly decimal _wholesalePrice;
    private readonly decimal _purchasePrice;

    public VariantStockRowViewModel(VariantStockDialogViewModel owner, ProductVariant variant,
        Product? product, IReadOnlyList<int> sizeGroupIds)
    {
        _owner = owner;
        _variantId = variant.Id;
        _sizeName = variant.SizeName;
        var sizes = new[] { variant.Size, variant.Size2, variant.Size3 }
            .Where(s => s is not null).Select(s => s!).ToList();
        // For each group id, in sizeGroupIds order, this takes the first of the variant's up to
        // three sizes in that group, or Strings.Yok if there is none. For example, ids [4, 7] with
        // a size only in group 7 give [Strings.Yok, that size's name], so there is one cell per
        // group id.
        _sizeCells = sizeGroupIds.Select(gid =>
            sizes.FirstOrDefault(s => s.SizeGroupId == gid)?.Name ?? Strings.Yok).ToList();
        _colorName = variant.ColorName;
        _hasColor = variant.Color is not null;
        // The brush depends on Color being set, not on ColorHex, so a color with a blank hex still
        // gets a brush through ParseColor's fallback.
        _colorBrush = _hasColor ? new Avalonia.Media.SolidColorBrush(ParseColor(variant.ColorHex)) : null;
        _quantity = variant.Quantity;
        _minStock = variant.MinStockLevel;
        _barcode = variant.Barcode;
        _isActive = variant.IsActive;
        _retailPrice = VariantPricing.ListRetail(product, variant);
        _wholesalePrice = VariantPricing.ListWholesale(product, variant);
        _purchasePrice = VariantPricing.Cost(product, variant);
    }

    /// <summary>
    /// Blank or null input is parsed as Strings.CHex0, and any value Color.Parse rejects gives
    /// black instead of throwing, so a bad hex cannot stop the row from being built.
    /// </summary>
    private static Avalonia.Media.Color ParseColor(string? c)
    {
        try { return Avalonia.Media.Color.Parse(string.IsNullOrWhiteSpace(c) ? Strings.CHex0 : c); }
        catch { return Avalonia.Media.Colors.Black; }
    }

    public int Id => _variantId;
    public string SizeName => _sizeName;
    public List<string> SizeCells => _sizeCells;
    public string ColorName => _colorName;
    public bool HasColor => _hasColor;
    public Avalonia.Media.IBrush? ColorBrush => _colorBrush;
    public decimal Quantity => _quantity;
    public decimal MinStock => _minStock;
    public string? Barcode => _barcode;
    public bool IsActive => _isActive;
    public double RowOpacity => IsActive ? 1.0 : 0.5;
    public decimal RetailPrice => _retailPrice;
    public decimal WholesalePrice => _wholesalePrice;
    public decimal PurchasePrice => _purchasePrice;

    /// <summary>
    /// Invariant culture keeps the text the same whatever the machine's locale is.
    /// </summary>
    public string PurchaseText => PurchasePrice.ToString(Strings.N2, CultureInfo.InvariantCulture);
    public string MinStockText => MinStock.ToString(Strings.U7, CultureInfo.InvariantCulture);
    public string QuantityText => Quantity.ToString(Strings.U7, CultureInfo.InvariantCulture);
    public string RetailText => RetailPrice.ToString(Strings.N2, CultureInfo.InvariantCulture);
    /// <summary>
    /// A wholesale price of zero or less shows Strings.Yok instead of a number.
    /// </summary>
    public string WholesaleText => WholesalePrice > 0
        ? WholesalePrice.ToString(Strings.N2, CultureInfo.InvariantCulture)
        : Strings.Yok;

    /// <summary>
    /// Only one of the three states holds at a time. A row is out at quantity ≤ 0, and low only
    /// when min stock is positive and 0 &lt; quantity ≤ min stock. For example, min 5 and quantity
    /// 3 gives low, while min 0 never gives low.
    /// </summary>
    public bool IsOut => Quantity <= 0;
    public bool IsLow => MinStock > 0 && Quantity > 0 && Quantity <= MinStock;
    public bool IsOk => !IsOut && !IsLow;

    /// <summary>Listelerde görünen ad; ayraç VariantText'te.</summary>
    public string DisplayName => VariantText.Join(SizeName, ColorName);

    /// <summary>
    /// This is read from the owner each time rather than copied at construction.
    /// </summary>
    public bool CanAdjust => _owner.CanAdjust;

    [RelayCommand]
    private void Adjust() => _owner.StartAdjust(this);
}
