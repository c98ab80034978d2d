/*
 * Holds one product unit as an observable, validated row: its names, conversion factor, prices,
 * barcode and retail/wholesale flags. It is built either empty or from a stored ProductUnit, which
 * it keeps as _original. ToEntity writes the current values back onto that same object, or onto a
 * new one. HasChanges compares values normalized the same way ToEntity normalizes them against the
 * stored object. Generated change hooks keep the auto/manual price flags and the two activity
 * flags consistent, and the command properties are left for other code to assign.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Attributes;
using JalneVik.Desktop.Services;
using System.Windows.Input;

namespace JalneVik.Desktop.ViewModels.Products;

public partial class ProductUnitViewModel : ObservableValidator
{
    /// <summary>
    /// Null for rows created by the parameterless constructor; HasChanges then always reports a
    /// change and ToEntity creates a new entity.
    /// </summary>
    private ProductUnit? _original;

    public ProductUnitViewModel()
    {
    }

    /// <summary>
    /// A row for a stored unit; ToEntity writes back onto it and HasChanges compares with it.
    /// A stored null price means the price follows the base unit (auto).
    /// </summary>
    public ProductUnitViewModel(ProductUnit unit)
    {
        _original = unit;
        // Values go straight into the backing fields, bypassing the generated setters, so the
        // change hooks below do not fire while loading. A stored price of 5 therefore does not
        // flip its auto flag, and stored activity flags are not adjusted.
        _id = unit.Id;
        _unitName = unit.UnitName;
        _unitNameAr = unit.UnitNameAr;
        _unitNameFr = unit.UnitNameFr;
        _conversionFactor = unit.ConversionFactor;
        _retailPrice = unit.RetailPrice;
        _wholesalePrice = unit.WholesalePrice;
        _isAutoRetailPrice = unit.RetailPrice == null;
        _isAutoWholesalePrice = unit.WholesalePrice == null;
        _purchasePrice = unit.PurchasePrice;
        _isBaseUnit = unit.IsBaseUnit;
        _barcode = unit.Barcode;
        _isRetailActive = unit.IsRetailActive;
        _isWholesaleActive = unit.IsWholesaleActive;
    }

    /// <summary>Rows without a unit name are not saved.</summary>
    public bool IsEnabled => !string.IsNullOrWhiteSpace(UnitName);


    [ObservableProperty] private int _id;

    [ObservableProperty]
    [LocalizedRequired("ProductUnit_Legacy_556")]
    private string _unitName = null!;

    [ObservableProperty] private string? _unitNameAr;
    [ObservableProperty] private string? _unitNameFr;

    [ObservableProperty]
    [LocalizedRange(0.0001, 100000, "ProductUnit_Legacy_557")]
    private decimal? _conversionFactor;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsManualRetailPrice))]
    private bool _isAutoRetailPrice;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsManualWholesalePrice))]
    private bool _isAutoWholesalePrice;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsManualRetailPrice))]
    private decimal? _retailPrice;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsManualWholesalePrice))]
    private decimal? _wholesalePrice;

    [ObservableProperty]
    private decimal? _purchasePrice;

    [ObservableProperty]
    private bool _isBaseUnit;

    [ObservableProperty]
    private string? _barcode;

    [ObservableProperty]
    private bool _isRetailActive;

    [ObservableProperty]
    private bool _isWholesaleActive;

    [ObservableProperty]
    private bool _isGlobalRetailActive;

    [ObservableProperty]
    private bool _isGlobalWholesaleActive;

    public bool IsManualRetailPrice => !IsAutoRetailPrice;
    public bool IsManualWholesalePrice => !IsAutoWholesalePrice;

    /// <summary>
    /// Returns the key itself when no service provider or localization service is available, or
    /// when the lookup yields null.
    /// </summary>
    private string T(string key)
    {
        if (App.Services?.GetService(typeof(ILocalizationService)) is ILocalizationService ls)
            return ls.Get(key) ?? key;
        return key;
    }

    public ProductUnit ToEntity()
    {
        // Reusing the stored instance means the caller's tracked entity is updated in place rather
        // than replaced.
        ProductUnit pu = _original ?? new ProductUnit();

        pu.Id = Id;
        pu.UnitName = UnitName;
        pu.UnitNameAr = UnitNameAr;
        pu.UnitNameFr = UnitNameFr;
        // An empty conversion factor is saved as 1, and an empty purchase price is saved as 0.
        pu.ConversionFactor = ConversionFactor ?? 1;
        // The base unit keeps its entered price even when its auto flag is set. For any other
        // unit, auto stores null: with IsAutoRetailPrice set, IsBaseUnit false and RetailPrice 12,
        // null is saved.
        pu.RetailPrice = IsAutoRetailPrice && !IsBaseUnit ? null : RetailPrice;
        pu.WholesalePrice = IsAutoWholesalePrice && !IsBaseUnit ? null : WholesalePrice;
        pu.PurchasePrice = PurchasePrice ?? 0;
        pu.IsBaseUnit = IsBaseUnit;
        pu.Barcode = Barcode;
        pu.IsRetailActive = IsRetailActive;
        pu.IsWholesaleActive = IsWholesaleActive;

       
        return pu;
    }

    public bool HasChanges()
    {
        // Id is not part of the comparison below.
        if (_original == null) return true;
        // Applies the same normalization as ToEntity, so a price still typed in while auto is on
        // is not counted as a change.
        decimal? retailPrice = (IsAutoRetailPrice && !IsBaseUnit) ? null : RetailPrice;
        decimal? wholesalePrice = (IsAutoWholesalePrice && !IsBaseUnit) ? null : WholesalePrice;
        decimal purchasePrice = PurchasePrice ?? 0;
        decimal conversionFactor = ConversionFactor ?? 1;
        if (_original.UnitName != UnitName ||
            _original.UnitNameAr != UnitNameAr ||
            _original.UnitNameFr != UnitNameFr ||
            _original.ConversionFactor != conversionFactor ||
            _original.RetailPrice != retailPrice ||
            _original.WholesalePrice != wholesalePrice ||
            _original.PurchasePrice != purchasePrice ||
            _original.IsBaseUnit != IsBaseUnit ||
            _original.Barcode != Barcode ||
            _original.IsRetailActive != IsRetailActive ||
            _original.IsWholesaleActive != IsWholesaleActive)
        {
            return true;
        }
        
        return false;
    }

    public ICommand? InferPurchaseFromBaseCommand { get; set; }
    public ICommand? PushPurchaseToBaseCommand { get; set; }

    public ICommand? InferRetailFromBaseCommand { get; set; }
    public ICommand? PushRetailToBaseCommand { get; set; }

    public ICommand? InferWholesaleFromBaseCommand { get; set; }
    public ICommand? PushWholesaleToBaseCommand { get; set; }

    public ICommand? InferFromBaseCommand { get; set; }
    public ICommand? PushToBaseCommand { get; set; }

    // Auto -> Manual When Value Entered

    partial void OnRetailPriceChanged(decimal? value)
    {
        // Only a positive value switches the price to manual; null or 0 leaves the auto flag as it
        // is.
        if (value is > 0)
            IsAutoRetailPrice = false;
    }

    partial void OnWholesalePriceChanged(decimal? value)
    {
        if (value is > 0)
            IsAutoWholesalePrice = false;
    }

    // Status Toggle Logic
    partial void OnIsRetailActiveChanged(bool value)
    {
        // Prevents both channels from being inactive at once: turning retail off while wholesale
        // is already off switches wholesale back on.
        if (!value && !IsWholesaleActive)
            IsWholesaleActive = true;
    }

    partial void OnIsWholesaleActiveChanged(bool value)
    {
        if (!value && !IsRetailActive)
            IsRetailActive = true;
    }
    
    partial void OnIsGlobalRetailActiveChanged(bool value)
    {
        // Switching the global flag off forces this unit's retail flag off, which through the hook
        // above can turn wholesale on. Switching the global flag back on does not restore the
        // unit's flag.
        if (!value)
            IsRetailActive = false;
    }

    partial void OnIsGlobalWholesaleActiveChanged(bool value)
    {
        // Mirrors the retail case: forcing wholesale off can turn retail on if retail was off.
        if (!value)
            IsWholesaleActive = false;
    }
}
