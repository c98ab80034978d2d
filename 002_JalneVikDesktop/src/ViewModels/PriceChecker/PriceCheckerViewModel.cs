/*
 * Drives a price-check screen: a scanned barcode is trimmed, looked up through the product service
 * with price-marker suffix handling, and the matched product, unit, price type and promotion are
 * exposed as bindable properties. The store name and logo are read from settings once, without
 * awaiting, when the object is built. The product picture loads in the background, and a version
 * counter discards any load a newer scan has overtaken. While a connection-status popup is
 * assigned, its testing and connected flags are copied onto this ViewModel, and IsDisconnected is
 * derived from them.
 */
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.Shared;
using System.ComponentModel;
using System.Linq;

namespace JalneVik.Desktop.ViewModels.PriceChecker;

public partial class PriceCheckerViewModel : ObservableObject
{
    private readonly IProductService _productService;
    private readonly ISettingsService _settingsService;
    private readonly ILocalizationService _localization;
    private readonly IErrorTranslationService _errorTranslation;

    /// <summary>
    /// Falls back to the key itself when the localization service is null or returns null, so a
    /// missing translation shows the key instead of empty text.
    /// </summary>
    private string L(string key) => _localization?.Get(key) ?? key;

    [ObservableProperty]
    private string _scanInput = string.Empty;

    [ObservableProperty]
    private bool _hasResult;

    [ObservableProperty]
    private bool _isNotFound;

    [ObservableProperty]
    private string _productName = string.Empty;

    [ObservableProperty]
    private string _statusMessage = string.Empty;

    [ObservableProperty]
    private Bitmap? _productImage;

    // Incremented for each scan so that only the latest picture load is applied.
    private int _imageLoadVersion;

    /// <summary>
    /// Disposes the previous bitmap whenever the picture is replaced, including when it is set to
    /// null, so a bitmap assigned here is owned by this ViewModel and is no longer usable once
    /// replaced.
    /// </summary>
    partial void OnProductImageChanged(Bitmap? oldValue, Bitmap? newValue) => oldValue?.Dispose();

    [ObservableProperty]
    private string _unitTypeText = string.Empty;

    [ObservableProperty]
    private string _priceTypeLabel = string.Empty;

    [ObservableProperty]
    private string _priceText = string.Empty;

    [ObservableProperty]
    private string? _originalPriceText;

    [ObservableProperty]
    private bool _hasPromotion;

    [ObservableProperty]
    private string _storeName = string.Empty;

    [ObservableProperty]
    private Bitmap? _storeLogo;

    // ── Connection status indicator ────────────────────────────────────────
    // Mirrors the state of the shared ConnectionLostDialogViewModel popup.
    // IsDisconnected is not stored, it is computed as
    //   IsDisconnected = !IsTestingConnection && !IsConnected
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsDisconnected))]
    private bool _isTestingConnection;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsDisconnected))]
    private bool _isConnected = true;

    /// <summary>
    /// Example: testing false and connected false gives true; while a test runs, the indicator
    /// never reads as disconnected, whatever the last result was.
    /// </summary>
    public bool IsDisconnected => !IsTestingConnection && !IsConnected;

    /// <summary>
    /// The connection-status popup's ViewModel. While it is assigned, its
    /// testing and connected state is mirrored on this ViewModel.
    /// </summary>
    [ObservableProperty]
    private ConnectionLostDialogViewModel? _connectionLostOverlay;

    private void OnOverlayPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Only the two mirrored properties trigger a copy; any other property change on the popup
        // is ignored.
        if (sender is not ConnectionLostDialogViewModel o) return;
        if (e.PropertyName == nameof(ConnectionLostDialogViewModel.IsTestingConnection)
            || e.PropertyName == nameof(ConnectionLostDialogViewModel.IsConnected))
        {
            ApplyOverlayState(o);
        }
    }

    private void ApplyOverlayState(ConnectionLostDialogViewModel o)
    {
        IsTestingConnection = o.IsTestingConnection;
        IsConnected = o.IsConnected;
    }

    partial void OnConnectionLostOverlayChanged(ConnectionLostDialogViewModel? oldValue, ConnectionLostDialogViewModel? newValue)
    {
        // Unsubscribing the old popup first stops a replaced popup from still pushing its state
        // here. The new one's current values are copied at once, because PropertyChanged only
        // reports later changes. Setting null keeps the last mirrored values.
        if (oldValue != null)
            oldValue.PropertyChanged -= OnOverlayPropertyChanged;
        if (newValue != null)
        {
            newValue.PropertyChanged += OnOverlayPropertyChanged;
            ApplyOverlayState(newValue);
        }
    }

    public PriceCheckerViewModel(
        IProductService productService,
        ISettingsService settingsService,
        ILocalizationService localizationService,
        IErrorTranslationService errorTranslationService)
    {
        _productService = productService;
        _settingsService = settingsService;
        _localization = localizationService;
        _errorTranslation = errorTranslationService;
        // Default texts are set before the settings load so the screen has text while that load is
        // still pending.
        StatusMessage = L("pricechecker.status.idle");
        StoreName     = L("pricechecker.store.default");
        // Not awaited; the outer catch in LoadStoreSettingsAsync swallows any failure, leaving the
        // default store name.
        _ = LoadStoreSettingsAsync();
    }

    private async Task LoadStoreSettingsAsync()
    {
        try
        {
            var name = await _settingsService.GetSettingAsync(JalneVik.Core.Constants.SettingsKeys.CompanyName);
            StoreName = string.IsNullOrWhiteSpace(name) ? L("pricechecker.store.default") : name;

            var logoPath = await _settingsService.GetSettingAsync("StoreLogoPath");
            // A logo is only decoded when the path is non-blank and the file exists; a decode
            // failure leaves the logo null.
            if (!string.IsNullOrWhiteSpace(logoPath) && System.IO.File.Exists(logoPath))
            {
                try
                {
                    using var stream = System.IO.File.OpenRead(logoPath);
                    StoreLogo = new Bitmap(stream);
                }
                catch { StoreLogo = null; }
            }
            else
            {
                StoreLogo = null;
            }
        }
        catch { }
    }

    [RelayCommand]
    private async Task SubmitScanAsync()
    {
        var barcode = ScanInput.Trim();
        // The input box is cleared before the lookup, so it is ready for the next scan even when
        // the lookup fails or nothing is found.
        ScanInput = string.Empty;

        if (string.IsNullOrEmpty(barcode)) return;

        try
        {
            var wantRetailFromSuffix = true;

            // Suffix detection: a barcode carrying a price marker is looked
            // up as-is first; only when nothing matches is the marker
            // stripped and the lookup repeated.
            Product? product = null;
            if (PriceSuffix.Has(barcode))
            {
                product = await _productService.GetByBarcodeAsync(barcode);
            }

            // Runs only when no as-is match exists; the final character is dropped and the
            // requested price type set from the marker.
            if (product == null && barcode.EndsWith(PriceSuffix.Wholesale, StringComparison.OrdinalIgnoreCase))
            {
                wantRetailFromSuffix = false;
                barcode = barcode[..^1];
            }
            else if (product == null && barcode.EndsWith(PriceSuffix.Retail, StringComparison.OrdinalIgnoreCase))
            {
                wantRetailFromSuffix = true;
                barcode = barcode[..^1];
            }

            // Reuses the as-is match when there was one; in that case wantRetailFromSuffix stays
            // true, so the retail price is shown.
            var searched = product ?? await _productService.GetByBarcodeAsync(barcode);

            if (searched == null)
            {
                // Clears the previous product so a failed scan never shows a stale name,
                // picture or struck-through price.
                HasResult = false;
                IsNotFound = true;
                ProductName = string.Empty;
                // Bumping the version makes a picture load still running from an earlier scan drop
                // its result instead of showing it over the not-found state.
                _imageLoadVersion++;
                ProductImage = null;
                HasPromotion = false;
                StatusMessage = L("pricechecker.notfound");
                return;
            }

            IsNotFound = false;
            HasResult = true;
            ProductName = searched.Name;
            StatusMessage = string.Empty;

            // Not awaited, so prices appear without waiting for the picture; LoadImageAsync takes
            // its own version number.
            _ = LoadImageAsync(searched.ImagePath);

            // Resolve which unit (parent or child) the barcode belongs to.
            // null = parent unit (barcode on Product.Barcode itself).
            var matchedUnit = searched.Units?.FirstOrDefault(u => u.Barcode == barcode);
            // Falls back to the product's extra barcodes; one carrying a ProductUnitId selects
            // that unit, while one without it leaves matchedUnit null, so parent pricing applies.
            if (matchedUnit == null)
            {
                var unitBarcode = searched.Barcodes?
                    .FirstOrDefault(ub => ub.Barcode == barcode);
                if (unitBarcode?.ProductUnitId is int unitId)
                    matchedUnit = searched.Units?.FirstOrDefault(u => u.Id == unitId);
            }

            UnitTypeText = GetUnitPriceLabel(matchedUnit, searched.BaseUnitName);

            // Fall back to retail when the matched unit (or the product) has
            // no active wholesale pricing.
            var hasWholesaleTier = matchedUnit?.IsWholesaleActive ?? searched.IsWholesaleActive;
            // Example: a wholesale-marked barcode on a unit whose IsWholesaleActive is false shows
            // the retail price; with no matched unit, the product's own flag decides.
            if (!wantRetailFromSuffix && !hasWholesaleTier)
                wantRetailFromSuffix = true;

            PriceTypeLabel = wantRetailFromSuffix ? L("pricechecker.type.retail") : L("pricechecker.type.wholesale");
            var unit = L("pricechecker.unit.perKg");
            // Per-gram prices become per-kilogram only for the parent unit of a weighed product; a
            // matched unit goes through GetUnitPrices. Example: an effective 0.045 per gram shows
            // 45.00 per kg.
            if (searched.IsSoldByWeight && matchedUnit == null)
            {
                var effectivePerKg = (wantRetailFromSuffix ? searched.EffectivePricePerGram : searched.EffectiveWholesalePricePerGram) * 1000m;
                // A missing base per-gram price counts as 0, so a positive effective price is then
                // never flagged as a promotion.
                var originalPerKg  = (wantRetailFromSuffix ? (searched.PricePerGram ?? 0m) : (searched.WholesalePricePerGram ?? 0m)) * 1000m;
                HasPromotion      = effectivePerKg < originalPerKg;
                PriceText         = $"{effectivePerKg:F2}\u00a0{unit}\u00a0/\u00a0{L("pricechecker.price.customer")}";
                OriginalPriceText = HasPromotion ? $"{originalPerKg:F2}\u00a0{unit}" : null;
            }
            else
            {
                var (currentPrice, originalPrice) = GetUnitPrices(searched, matchedUnit, wantRetailFromSuffix);
                HasPromotion      = currentPrice < originalPrice;
                PriceText         = $"{currentPrice:F2}";
                OriginalPriceText = HasPromotion ? $"{originalPrice:F2}" : null;
            }
        }
        catch (Exception ex)
        {
            // On failure, both the result and not-found flags are cleared, so only the translated
            // error message is shown.
            HasResult    = false;
            IsNotFound   = false;
            StatusMessage = _errorTranslation.GetFriendlyMessage(ex);
        }
    }

    // Localised name of the matched unit; the base unit name when the
    // barcode belongs to the product itself.
    private string GetUnitPriceLabel(ProductUnit? unit, string baseUnitName)
    {
        if (unit == null)
            return baseUnitName;

        // With no localization service the language defaults to "ar"; Arabic and French pick their
        // own names, any other language uses UnitName, and a blank localized name also falls back
        // to UnitName.
        var lang = _localization?.CurrentLanguage ?? "ar";
        string selected = lang switch
        {
            var l when l == "ar" => unit.UnitNameAr,
            var l when l == "fr" => unit.UnitNameFr,
            _ => unit.UnitName
        };

        return string.IsNullOrWhiteSpace(selected) ? unit.UnitName : selected;
    }

    // A unit's own price wins when set; otherwise the product price is
    // scaled by the unit's conversion factor.
    private static (decimal currentPrice, decimal originalPrice) GetUnitPrices(Product product,
        ProductUnit? unit, bool wantRetailFromSuffix)
    {
        // Example: a unit with RetailPrice 12 gives (12, 12), no promotion. A unit with no
        // positive price, factor 6, product effective retail 2.5 and retail 3 gives (15, 18), a
        // promotion. A missing product wholesale price counts as 0.
        if (unit != null)
        {
            var unitPrice = wantRetailFromSuffix ? unit.RetailPrice : unit.WholesalePrice;
            if (unitPrice.HasValue && unitPrice.Value > 0m)
                return (unitPrice.Value, unitPrice.Value);

            var factor         = unit.ConversionFactor;
            var effectivePrice = (wantRetailFromSuffix ? product.EffectiveRetailPrice : product.EffectiveWholesalePrice) * factor;
            var originalPrice  = (wantRetailFromSuffix ? product.RetailPrice : (product.WholesalePrice ?? 0m)) * factor;
            return (effectivePrice, originalPrice);
        }

        return wantRetailFromSuffix
            ? (product.EffectiveRetailPrice, product.RetailPrice)
            : (product.EffectiveWholesalePrice, product.WholesalePrice ?? 0m);
    }

    private async Task LoadImageAsync(string? imagePath)
    {
        // Each load takes a fresh version; if a newer scan or load bumps the counter while
        // decoding, this result is disposed instead of shown.
        var version = ++_imageLoadVersion;
        var resolved = PathResolver.Resolve(imagePath);
        // An unresolved or missing file clears the picture straight away, without the version
        // check.
        if (string.IsNullOrEmpty(resolved) || !File.Exists(resolved))
        {
            ProductImage = null;
            return;
        }

        try
        {
            using var stream = File.OpenRead(resolved);
            // Decoding runs on the thread pool at width 240 so the UI thread is not blocked; the
            // stream stays open until the decode finishes.
            var bitmap = await Task.Run(() => Bitmap.DecodeToWidth(stream, 240));
            if (version != _imageLoadVersion)
            {
                bitmap.Dispose();
                return;
            }
            ProductImage = bitmap;
        }
        catch
        {
            // A failed load only clears the picture when it is still the latest one, so it cannot
            // blank a newer scan's image.
            if (version == _imageLoadVersion)
                ProductImage = null;
        }
    }
}
