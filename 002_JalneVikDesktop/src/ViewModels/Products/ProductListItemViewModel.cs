/*
 * Wraps one Product as a product-list row, turning its stock fields into badge flags, quantity and
 * weight strings, an inventory weight, an estimated stock value and a stock-health colour. Weight
 * strings follow App.WeightUnitDisplay, showing kilograms when it equals the kilogram label and
 * grams otherwise. Every computed property reads Product afresh on each access. The constructor
 * starts the thumbnail load and does not wait for it, so Thumbnail stays null until the decoded
 * image is posted back on the UI thread.
 */
using System.IO;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using JalneVik.Application.Helpers;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Converters;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.Products;

public partial class ProductListItemViewModel : ObservableObject
{
    [ObservableProperty]
    private Product _product = default!;

    [ObservableProperty]
    private Bitmap? _thumbnail;

    [ObservableProperty]
    private bool _hasImage;

    [ObservableProperty]
    private int _sequenceNumber;

    /// <summary>
    /// Looks up the localization service on every call and returns the key itself when no service
    /// is registered or Get yields null.
    /// </summary>
    private string L(string key) => (App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService)?.Get(key) ?? key;

    public ProductListItemViewModel(Product product)
    {
        // Backing fields are set directly, so no change notifications fire during construction.
        // HasImage only records that a path exists, not that the image later loads.
        _product = product;
        _hasImage = !string.IsNullOrEmpty(product.ImagePath);
        _ = LoadThumbnailAsync();
    }

    public decimal TotalLooseWeight
    {
        get
        {
            try
            {
                // Only breakable-bulk products count opened items, and any exception gives 0. For
                // example, opened items with 750 and 1250 remaining give 2000.
                if (Product?.OpenedItems == null || !Product.IsBreakableBulk) return 0;
                return Product.OpenedItems.Sum(o => o.RemainingWeight);
            }
            catch { return 0; }
        }
    }
    /// <summary>The opened sacks' grams in the shown weight unit (kilograms when kilograms are shown).</summary>
    public decimal LooseWeightShown => App.WeightUnitDisplay == Strings.Label_KG ? TotalLooseWeight / 1000m : TotalLooseWeight;
    public bool HasLooseWeight => TotalLooseWeight > 0;
    public bool HasHybridStock => HasLooseWeight;
    /// <summary>
    /// A pure weight product shows only the orange badge when tracked. A breakable-bulk product
    /// with loose weight shows both the blue and orange badges. With a null Product, the blue badge
    /// is shown because TrackStock falls back to true.
    /// </summary>
    public bool IsPureWeightProduct => Product != null && Product.IsSoldByWeight && !Product.IsBreakableBulk;
    public bool ShowBlueQuantityBadge => IsPureWeightProduct ? false : (Product?.TrackStock ?? true);
    public bool ShowNotTrackedBadge => Product != null && !Product.TrackStock;
    public bool ShowOrangeQuantityBadge => (IsPureWeightProduct || HasLooseWeight) ? (Product?.TrackStock ?? true) : false;
    public bool IsNotDeleted => Product != null && !Product.IsDeleted;
    public bool ShowBreakBulkButton => Product != null && Product.IsBreakableBulk && !Product.IsDeleted;

    /// <summary>
    /// Pure weight products print Quantity as-is with one decimal and no gram-to-kilogram division.
    /// Otherwise loose grams are printed, so 2000 becomes "2.0" in kilogram mode or "2,000" in gram
    /// mode under the N0 format.
    /// </summary>
    public string LooseWeightValueDisplay =>
        IsPureWeightProduct ? Product!.Quantity.ToString("N1") :
        (App.WeightUnitDisplay == Strings.Label_KG ? (TotalLooseWeight / 1000m).ToString("N1") : TotalLooseWeight.ToString("N0"));

    public string LooseWeightUnitDisplay =>
        App.WeightUnitDisplay == Strings.Label_KG ? L("Common.UnitKilogramAbbr") : L("Common.UnitGramAbbr");

    public string SearchQuantityDisplay
    {
        get
        {
            if (Product == null) return "-";

            var localizationService = App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService;
            
            if (IsPureWeightProduct)
            {
                string unitAbbr = App.WeightUnitDisplay == Strings.Label_KG ? L("Common.UnitKilogramAbbr") : L("Common.UnitGramAbbr");
                return $"{Product.Quantity.ToString("N1")} {unitAbbr}";
            }

            string unitName = SmartUnitConverter.LocalizeUnitName(Product.BaseUnitName, localizationService);
            string baseStr = $"{Product.Quantity.ToString("N1")} {unitName}";

            // Appends the opened-sack weight, giving text such as "5.0 <unit> + 2.0 kg".
            if (Product.IsBreakableBulk && HasLooseWeight)
            {
                return $"{baseStr} + {LooseWeightValueDisplay} {LooseWeightUnitDisplay}";
            }

            return baseStr;
        }
    }

    public string TotalStockSummary
    {
        get
        {
            if (Product == null) return "-";

            // Sadece genel stok birimini (örn: 5 Kasa) gösterir.
            var localizationService = App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService;
            string unitDisplay;

            // Ignores loose weight entirely, and any sold-by-weight product, breakable bulk
            // included, gets the weight unit instead of its base unit name.
            if (Product.IsSoldByWeight)
            {
                unitDisplay = App.WeightUnitDisplay == Strings.Label_KG ? L("Common.UnitKilogramAbbr") : L("Common.UnitGramAbbr");
            }
            else
            {
                unitDisplay = SmartUnitConverter.LocalizeUnitName(Product.BaseUnitName, localizationService);
            }

            return $"{Product.Quantity.ToString("N1")} {unitDisplay}";
        }
    }

    public string OpenedWeightSummary
    {
        get
        {
            // Returns the localized "none" text unless the product is breakable bulk with positive
            // loose weight.
            if (!IsAuditDetailVisible || TotalLooseWeight <= 0) return L("Audit.StockSummaryNone");

            if (App.WeightUnitDisplay == Strings.Label_KG)
            {
                decimal wKg = TotalLooseWeight / 1000m;
                return $"{wKg.ToString("N1")} {L("Common.UnitKilogramAbbr")}";
            }
            else
            {
                // In gram mode the whole sentence comes from a localized format string that
                // receives the N0 gram count as its first argument.
                return string.Format(L("Audit.StockAcikgr"), TotalLooseWeight.ToString("N0"));
            }
        }
    }

    public bool IsAuditDetailVisible => Product != null && Product.IsBreakableBulk;

    public decimal TotalInventoryWeightKg
    {
        get
        {
            try
            {
                if (Product == null) return 0;
                decimal unitG = Product.WeightInGrams ?? 0;
                // Full units times grams per unit, plus loose grams, divided by 1000. For example,
                // 3 × 25000 g + 2000 g = 77000 g, which gives 77 kg. A missing WeightInGrams
                // counts full units as 0 g.
                return ((Product.Quantity * unitG) + TotalLooseWeight) / 1000m;
            }
            catch { return 0; }
        }
    }

    public decimal EstimatedStockValue
    {
        get
        {
            try
            {
                if (Product == null) return 0;
                decimal totalValue = Product.Quantity * Product.PurchasePrice;
                // Loose grams are valued as a fraction of one full unit at its purchase price. For
                // example, 5000 g loose of a 25000 g unit adds 0.2 × PurchasePrice. A null
                // WeightInGrams fails the comparison, so loose stock is skipped.
                if (Product.IsBreakableBulk && Product.WeightInGrams > 0)
                {
                    decimal unitG = Product.WeightInGrams ?? 1;
                    decimal looseFraction = TotalLooseWeight / unitG;
                    totalValue += (looseFraction * Product.PurchasePrice);
                }
                return Math.Round(totalValue, 2);
            }
            catch { return 0; }
        }
    }

    public double StockHealthPercentage
    {
        get
        {
            // With no positive minimum level, stock counts as fully healthy. Otherwise the result
            // is capped at 100. For example, Quantity 3 with minimum 10 gives 30%, which
            // HealthColor shows as red.
            if (Product == null || Product.MinStockLevel <= 0) return 100.0;
            double current = (double)Product.Quantity;
            double min = (double)Product.MinStockLevel;
            return Math.Min((current / min) * 100.0, 100.0);
        }
    }

    public string HealthColor
    {
        get
        {
            // Thresholds are inclusive: up to 30 is red, above 30 up to 70 is orange, and above 70
            // is green.
            double perc = StockHealthPercentage;
            if (perc <= 30) return "#E74C3C"; // Kritik Kırmızı
            if (perc <= 70) return "#F39C12"; // Uyarı Turuncu
            return "#2ECC71";                 // Sağlıklı Yeşil
        }
    }

    public string StatusIcon
    {
        get
        {
            // Breakable bulk is tested first, so a breakable product that is also sold by weight
            // gets the package icon, not the scale.
            if (Product.IsBreakableBulk) return "PackageVariant"; // Bölünebilir
            if (Product.IsSoldByWeight) return "Scale";           // Ağırlık bazlı
            return "PackageVariantClosed";                        // Standart
        }
    }

    /// <summary>
    /// Shares the health colour rather than deriving one from the product type.
    /// </summary>
    public string StatusColor => HealthColor;

    public decimal DisplayPurchasePrice => Product?.PurchasePrice ?? 0m;

    public decimal DisplayOriginalRetailPrice => Product?.RetailPrice ?? 0m;

    public decimal DisplayEffectiveRetailPrice => Product?.EffectiveRetailPrice ?? 0m;

    /// <summary>
    /// Wholesale prices stay null when absent, while the retail and purchase prices above fall back
    /// to 0 for a null Product.
    /// </summary>
    public decimal? DisplayOriginalWholesalePrice => Product?.WholesalePrice;

    public decimal? DisplayEffectiveWholesalePrice => Product?.EffectiveWholesalePrice;
}

public partial class ProductListItemViewModel
{
    private async Task LoadThumbnailAsync()
    {
        // Resolves the stored path through the image cache service when one is registered,
        // otherwise through PathResolver. An empty result ends the load silently.
        if (string.IsNullOrEmpty(Product?.ImagePath)) return;

        string fullPath;

        var imageCache = App.Services?.GetService(typeof(IImageCacheService)) as IImageCacheService;
        if (imageCache != null)
        {
            fullPath = await imageCache.ResolveAndCacheAsync(Product.ImagePath);
        }
        else
        {
            fullPath = PathResolver.Resolve(Product.ImagePath);
        }

        if (string.IsNullOrEmpty(fullPath)) return;

        try
        {
            if (File.Exists(fullPath))
            {
                // Opening and decoding to 64 pixels wide run on the thread pool. Only the
                // Thumbnail assignment is posted to the UI thread, since its change notification
                // reaches bound controls. Any failure is swallowed, leaving Thumbnail null.
                await Task.Run(() =>
                {
                    try
                    {
                        using var stream = File.OpenRead(fullPath);
                        var decodedBitmap = Bitmap.DecodeToWidth(stream, 64, global::Avalonia.Media.Imaging.BitmapInterpolationMode.HighQuality);
                        Avalonia.Threading.Dispatcher.UIThread.Post(() =>
                        {
                            Thumbnail = decodedBitmap;
                        });
                    }
                    catch { }
                });
            }
        }
        catch { }
    }
}
