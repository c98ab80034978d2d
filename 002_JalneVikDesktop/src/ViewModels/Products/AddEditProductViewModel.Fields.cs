/*
 * Holds the shared state of the product add/edit form: its services, the values as loaded, the
 * observable fields that refresh SaveCommand, and the reference lists the form offers.
 * LoadDataAsync reads categories, and for variant businesses also colours, brands, size groups and
 * variants. It then fills the lists and the loaded values in a single UI-thread step and finally
 * raises IsCategoryDataLoaded. Typing a barcode starts a delayed, cancellable duplicate lookup,
 * and changing the category reloads size groups in the background. On save,
 * ApplyCategoryAndBrandAsync resolves the category and brand, and SaveFilledVariantRowsForProduct
 * stores the variant rows and reloads them. Work that finishes off the UI thread goes through
 * OnUiAsync.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.Products;

/// <summary>
/// The state the pieces of the product form share: the services, the values as loaded (the
/// change check compares with them), the form fields and the reference data the form offers.
/// </summary>
public partial class AddEditProductViewModel
{
    private readonly ILocalizationService _localizationService;
    private readonly IProductService _productService;
    private readonly IBarcodeService _barcodeService;
    private readonly IViewNavigationService _navigationService;
    private readonly IDialogService _dialogService;
    private readonly IAuthService _authService;
    private readonly IHardwarePrintingService _printingService;
    private readonly ISettingsService _settingsService;
    private readonly IQuickButtonService _quickButtonService;
    private readonly ICategoryService _categoryService;
    private readonly IErrorTranslationService _errorTranslationService;
    /// <summary>
    /// Optional callbacks with no initializer, so only the constructor can set them; either may be
    /// null.
    /// </summary>
    private readonly Action<Product>? _onProductCreated;
    private readonly Action? _onCancelRequested;

    /// <summary>The product being edited; null while adding.</summary>
    private Product? _product;

    /// <summary>The running check of the typed barcode against the other products.</summary>
    private CancellationTokenSource? _barcodeCheck;

    // The values as loaded.
    private string _originalName = string.Empty;
    private string? _originalBarcode;
    private string? _originalImagePath;
    private string _originalReference = string.Empty;
    private string _originalScaleCode = string.Empty;
    private decimal? _originalPurchasePrice;
    private decimal? _originalRetailPrice;
    private decimal? _originalWholesalePrice;
    private decimal? _originalQuantity;
    private decimal? _originalMinStockLevel;
    private string _originalBaseUnitName = string.Empty;
    private bool _originalIsSoldByWeight;
    private bool _originalIsBreakableBulk;
    private decimal? _originalWeightInGrams;
    private decimal? _originalPricePerGram;
    private decimal? _originalWholesalePricePerGram;
    /// <summary>
    /// The unit and extra-barcode lists are kept as single strings, not as item lists.
    /// </summary>
    private string _originalUnits = string.Empty;
    private string _originalBarcodes = string.Empty;
    private string _originalCategory = string.Empty;
    private string? _originalBrand = string.Empty;
    private string _originalOrderName = string.Empty;
    private string _originalOrderReference = string.Empty;
    private string _originalOrderScaleCode = string.Empty;
    private string _unitsText = string.Empty;
    private string _additionalBarcodesText = string.Empty;

    // Label printing.
    private ProductBarcodePrintItemViewModel? _print;
    /// <summary>
    /// The batch position is kept as an index into the queue, separate from the item currently
    /// shown.
    /// </summary>
    private List<ProductBarcodePrintItemViewModel> _printQueue = new();
    private int _printQueueIndex;
    private ProductBarcodePrintItemViewModel? _currentPrintItem;
    private bool _isBatchPrinting;

    // Variants.
    private readonly ObservableCollection<VariantRowViewModel> _variants = new();
    /// <summary>
    /// These collections are readonly, so LoadDataAsync refills them in place with Clear and Add
    /// instead of replacing them.
    /// </summary>
    private readonly ObservableCollection<ProductColor> _colorOptions = new();
    private readonly ObservableCollection<Brand> _brandOptions = new();
    private readonly ObservableCollection<string> _brandSuggestions = new();
    /// <summary>
    /// Replaced whole on the UI thread, both by LoadDataAsync and by each category change.
    /// </summary>
    private List<SizeGroup> _sizeGroups = new();
    /// <summary>
    /// Filled by LoadDataAsync; until then a typed category matches nothing here, so
    /// OnCategoryTextChanged fetches no size groups.
    /// </summary>
    private List<Category> _categories = new();
    private bool _isSyncingVariants;
    /// <summary>
    /// Reset from BuildVariantsSnapshot at the end of every ApplyLoadedVariants, so it reflects the
    /// rows as last loaded or saved.
    /// </summary>
    private string _savedVariantsSnapshot = string.Empty;
    private Dictionary<string, string> _variantAttributes = new();
    /// <summary>
    /// When set, LoadDataAsync reads variants for this product in preference to _product.
    /// </summary>
    private Product? _variantsProduct;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private string _reference = string.Empty;

    /// <summary>
    /// Range validation runs on each set; RangeAttribute treats null as valid, so null and 0 pass
    /// and -5 gives an error.
    /// </summary>
    [ObservableProperty] [NotifyDataErrorInfo] [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    [Range(0, double.MaxValue)]
    private decimal? _weightInGrams;

    [ObservableProperty] [NotifyDataErrorInfo] [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    [Range(0, double.MaxValue)]
    private decimal? _pricePerGram;

    /// <summary>
    /// Unlike weight and price per gram, this field has no range check.
    /// </summary>
    [ObservableProperty] [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private decimal? _wholesalePricePerGram;

    /// <summary>
    /// Stock tracking starts on for a form that nothing has changed yet.
    /// </summary>
    [ObservableProperty] private bool _isStockTracked = true;
    [ObservableProperty] [NotifyCanExecuteChangedFor(nameof(SaveCommand))] private bool _isSoldOutToday;
    [ObservableProperty] [NotifyCanExecuteChangedFor(nameof(SaveCommand))] private string _brandText = string.Empty;
    /// <summary>
    /// Starts null and becomes true once LoadDataAsync has applied the brand; nothing here sets it
    /// to false.
    /// </summary>
    [ObservableProperty] private bool? _isBrandReady;
    [ObservableProperty] private bool _hasVariants;
    [ObservableProperty] private bool _isVariantsDialogOpen;
    [ObservableProperty] private bool _canEditVariants = true;
    [ObservableProperty] private string _variantsSummary = string.Empty;
    [ObservableProperty] private bool _isManualBarcodeMode;
    [ObservableProperty] private bool _isVariantPrintMode;
    [ObservableProperty] private string _batchHeader = string.Empty;
    [ObservableProperty] private string _lastPrintedText = string.Empty;
    [ObservableProperty] private bool _hasLastPrinted;
    [ObservableProperty] private string _nextButtonText = string.Empty;

    /// <summary>Warnings shown by the form about the entered price and category.</summary>
    [ObservableProperty] private string? _warningPrice;
    [ObservableProperty] private string? _warningRecentCategory;
    [ObservableProperty] private string? _warningOldCategory;

    public ObservableCollection<ProductUnitViewModel> Units { get; } = new();
    public ObservableCollection<BarcodeItemViewModel> AdditionalBarcodes { get; } = new();
    public ObservableCollection<string> CategoryPathSuggestions { get; } = new();

    /// <summary>The base unit names offered; the first is the default.</summary>
    public List<string> BaseUnitOptions { get; } = new() { Strings.Unit_Pcs };

    /// <summary>Set by a host that shows the form in place of a screen (the POS).</summary>
    public Action? NavigateBackAction { get; set; }

    public bool UsesWeight => BusinessFeatures.Instance.UsesWeight;
    /// <summary>
    /// The packaging units section is hidden whenever the product is sold by weight.
    /// </summary>
    public bool IsUnitVisible => BusinessFeatures.Instance.UsesPackaging && !IsSoldByWeight;
    public bool IsWeightGroupVisible => UsesWeight && IsSoldByWeight;
    /// <summary>
    /// Example: sold by weight and not breakable bulk gives false; sold by weight and breakable
    /// bulk gives true; not sold by weight always gives true.
    /// </summary>
    public bool IsManualPriceEnabled => !IsSoldByWeight || IsBreakableBulk;
    /// <summary>
    /// With kilograms displayed, the step is 0.001, which is one gram; any other display unit steps
    /// by 1.
    /// </summary>
    public decimal WeightStep => App.WeightUnitDisplay == Strings.Label_KG ? 0.001m : 1m;
    public string CurrencySymbol => _localizationService.Get("Currency_Symbol");
    public bool IsEditMode => _product != null;

    private string Localize(string key) => _localizationService.Get(key);

    private static Dictionary<string, string> CreateVariantAttributes() => new();

    /// <summary>Runs on the UI thread when the program runs, at once otherwise (tests).</summary>
    private static Task OnUiAsync(Action action)
    {
        // With no running Avalonia application (as in tests), or when already on the UI thread,
        // the action runs inline and a completed task is returned.
        if (Avalonia.Application.Current == null || Dispatcher.UIThread.CheckAccess())
        {
            action();
            return Task.CompletedTask;
        }
        // GetTask turns the dispatcher operation into a Task, so callers wait until the action has
        // run.
        return Dispatcher.UIThread.InvokeAsync(action).GetTask();
    }

    /// <summary>
    /// Reads what the form offers: category paths, and for variant products the colours, brands,
    /// size groups and the product's variants. Saving waits for it (IsCategoryDataLoaded).
    /// </summary>
    [RelayCommand]
    private async Task LoadDataAsync()
    {
        // Any failed read skips every UI update but still sets IsCategoryDataLoaded, so whatever
        // waits on the flag is not left waiting.
        try
        {
            var categories = await _categoryService.GetPathListAsync();
            // GetService returns null when the service is not registered; without it, or when
            // UsesVariants is false, colours, brands, size groups and variants are empty lists.
            var clothing = App.Services?.GetService<IClothingCatalogService>();
            var colors = UsesVariants && clothing != null ? await clothing.GetColorsAsync() : new List<ProductColor>();
            var brands = UsesVariants && clothing != null ? await clothing.GetBrandsAsync(true) : new List<Brand>();
            // For a new product the category id is null.
            var sizeGroups = UsesVariants && clothing != null
                ? await clothing.GetSizeGroupsForCategoryAsync(_product?.CategoryId)
                : new List<SizeGroup>();
            var variantService = App.Services?.GetService<IProductVariantService>();
            // The constructor starts this before it names the product whose variants to read.
            var variantsProduct = _variantsProduct ?? _product;
            var variants = UsesVariants && variantService != null && variantsProduct != null
                ? await variantService.GetByProductAsync(variantsProduct.Id, includeInactive: true)
                : new List<ProductVariant>();

            // All form state changes happen in one UI-thread step after every read has finished.
            await OnUiAsync(() =>
            {
                _categories = categories;
                CategoryPathSuggestions.Clear();
                foreach (var cat in categories) CategoryPathSuggestions.Add(cat.PathDisplay);
                // The loaded category also becomes the original, so loading it does not count as a
                // user change; an id that is missing from the list leaves both untouched.
                if (_product?.CategoryId is { } categoryId && categories.FirstOrDefault(c => c.Id == categoryId) is { } category)
                {
                    CategoryText = category.PathDisplay;
                    _originalCategory = category.PathDisplay;
                }

                ColorOptions.Clear();
                foreach (var color in colors) ColorOptions.Add(color);
                BrandOptions.Clear();
                BrandSuggestions.Clear();
                // Example: an inactive brand with id 7 on a product whose BrandId is 7 goes into
                // BrandOptions but not into BrandSuggestions.
                foreach (var brand in brands.Where(b => b.IsActive || b.Id == _product?.BrandId))
                {
                    BrandOptions.Add(brand);
                    if (brand.IsActive) BrandSuggestions.Add(brand.Name);
                }
                if (_product?.BrandId is { } brandId)
                {
                    // A brand id with no matching option gives empty text.
                    BrandText = BrandOptions.FirstOrDefault(b => b.Id == brandId)?.Name ?? string.Empty;
                    _originalBrand = BrandText;
                }
                // Set even when the product has no brand.
                IsBrandReady = true;

                _sizeGroups = sizeGroups;
                // Rows are built after ColorOptions is filled, because each row looks its colour
                // up there.
                ApplyLoadedVariants(variants);
                // Raised last, after categories, brands and variants are all in place.
                IsCategoryDataLoaded = true;
            });
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Loading the product form data failed");
            await OnUiAsync(() => IsCategoryDataLoaded = true);
        }
    }

    /// <summary>The variants of a product are read with the rest of the form data.</summary>
    private void LoadVariantsForProduct(Product? product) => _variantsProduct = product;

    /// <summary>A category chosen on a variant product offers its size groups to the variant rows.</summary>
    partial void OnCategoryTextChanged(string value)
    {
        // Matching trims the text and ignores case; a null value matches nothing.
        var category = _categories.FirstOrDefault(c => string.Equals(c.PathDisplay, value?.Trim(), StringComparison.OrdinalIgnoreCase));
        var clothing = App.Services?.GetService<IClothingCatalogService>();
        if (!UsesVariants || category == null || clothing == null) return;
        // Runs on a pool thread without being awaited; its failures are logged and not rethrown.
        _ = Task.Run(async () =>
        {
            try
            {
                var groups = await clothing.GetSizeGroupsForCategoryAsync(category.Id);
                await OnUiAsync(() => { _sizeGroups = groups; RebuildAllSizePicks(); });
            }
            catch (Exception ex) { Serilog.Log.Error(ex, "Loading the category's size groups failed"); }
        });
    }

    /// <summary>A newer barcode cancels the check of the one before.</summary>
    partial void OnBarcodeChanged(string value)
    {
        _barcodeCheck?.Cancel();
        _barcodeCheck = new CancellationTokenSource();
        // The returned task is discarded; ValidateBarcodeDuplicateAsync catches its own
        // exceptions.
        _ = ValidateBarcodeDuplicateAsync(value, _barcodeCheck.Token);
    }

    private async Task ValidateBarcodeDuplicateAsync(string barcode, CancellationToken token)
    {
        try
        {
            // The pause lets a later keystroke cancel this check before any lookup runs.
            await Task.Delay(300, token);
            // Covers a cancellation that arrives just as the delay completes.
            if (token.IsCancellationRequested) return;

            // Check products
            var existingProduct = await _productService.GetByBarcodeAsync(barcode.Trim());

            // If duplicate product found and it's not the current product being edited
            if (existingProduct != null && (_product == null || existingProduct.Id != _product.Id))
            {
                await OnUiAsync(() =>
                {
                    // A newer keystroke may cancel this check while it waits for the UI thread, so the
                    // token is checked again on the UI thread to keep a stale result from
                    // overwriting the newer one.
                    if (token.IsCancellationRequested) return;
                    // The localized message takes the other product's name as its argument.
                    BarcodeValidationError = string.Format(
                        Localize("Products.BarcodeExistsProduct"), existingProduct.Name);
                    HasBarcodeError = true;
                });
            }
            else
            {
                // No match, or a match that is the product being edited, clears the error; for
                // example, editing product 12 whose barcode finds product 12 shows no error.
                await OnUiAsync(() =>
                {
                    if (token.IsCancellationRequested) return;
                    BarcodeValidationError = null;
                    HasBarcodeError = false;
                });
            }
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Error validating barcode");
        }
    }

    /// <summary>
    /// Used both for the first load and after saving, so it rebuilds the rows from scratch each
    /// time.
    /// </summary>
    private void ApplyLoadedVariants(List<ProductVariant> variants)
    {
        Variants.Clear();
        foreach (var variant in variants)
        {
            var row = CreateVariantRow();
            row.Id = variant.Id;
            row.Barcode = variant.Barcode;
            // Null sizes are skipped and the Size, Size2, Size3 order is kept.
            row.PendingSizes = new[] { variant.Size, variant.Size2, variant.Size3 }.Where(s => s != null).Select(s => s!).ToList();
            BuildSizePicks(row);
            // The instance from ColorOptions is preferred so the selection is the same object as a
            // list item; the variant's own Color is the fallback.
            row.SelectedColor = variant.Color is null ? null : ColorOptions.FirstOrDefault(c => c.Id == variant.ColorId) ?? variant.Color;
            // Invariant culture with optional decimals: 2.50 shows as "2.5" and 3 as "3".
            row.QuantityText = variant.Quantity.ToString("0.###", CultureInfo.InvariantCulture);
            // A minimum stock of 0 shows as an empty field.
            row.MinStockText = variant.MinStockLevel == 0 ? string.Empty : variant.MinStockLevel.ToString("0.###", CultureInfo.InvariantCulture);
            row.RetailText = variant.RetailPrice?.ToString("0.##", CultureInfo.InvariantCulture) ?? string.Empty;
            row.WholesaleText = variant.WholesalePrice?.ToString("0.##", CultureInfo.InvariantCulture) ?? string.Empty;
            row.PurchaseText = variant.PurchasePrice?.ToString("0.##", CultureInfo.InvariantCulture) ?? string.Empty;
            // A set price always formats to at least one digit, so the fields are empty only when
            // all three prices are null.
            row.UseDefaultPrices = row.RetailText.Length == 0 && row.WholesaleText.Length == 0 && row.PurchaseText.Length == 0;
            row.IsActive = variant.IsActive;
            Variants.Add(row);
        }
        // The snapshot is taken last, so it matches the placeholders and summary just refreshed.
        HasVariants = Variants.Count > 0;
        RefreshVariantPlaceholders();
        UpdateVariantsSummary();
        _savedVariantsSnapshot = BuildVariantsSnapshot();
    }

    /// <summary>
    /// Saves the variant rows that have a size or colour chosen (and every saved row), then reads
    /// them back as stored.
    /// </summary>
    private async Task SaveFilledVariantRowsForProduct(Product product, string baseUnitName)
    {
        var variantService = App.Services?.GetService<IProductVariantService>();
        // Without a registered variant service, nothing is saved and no error is raised.
        if (variantService == null) return;
        // Rows already stored are always sent; new rows are sent only when a size or colour is
        // chosen.
        var rows = Variants.Where(v => !v.IsNew || v.IsAnySelected).Select(v => v.ToEntity()).ToList();
        var saved = await variantService.SaveVariantsAsync(product.Id, rows);
        // Rows are reloaded from what the service returned, so they carry the stored ids and the
        // snapshot resets.
        await OnUiAsync(() => ApplyLoadedVariants(saved));
    }

    /// <summary>The category typed as a path (created when new) and the brand typed by name.</summary>
    private async Task ApplyCategoryAndBrandAsync(Product product)
    {
        // Blank or whitespace text clears the category; otherwise the trimmed path is looked up or
        // created. This runs whether or not variants are used.
        product.CategoryId = string.IsNullOrWhiteSpace(CategoryText)
            ? null
            : (await _categoryService.GetOrCreateByPathAsync(CategoryText.Trim())).Id;

        var brandName = (BrandText ?? string.Empty).Trim();
        var clothing = App.Services?.GetService<IClothingCatalogService>();
        // Without variants or the clothing service, BrandId is left as it was.
        if (!UsesVariants || clothing == null) return;
        if (brandName.Length == 0)
        {
            product.BrandId = null;
            return;
        }
        // The name match ignores case, so "north" reuses an option named "North"; only an
        // unmatched name creates a new active brand.
        var brand = BrandOptions.FirstOrDefault(b => string.Equals(b.Name, brandName, StringComparison.OrdinalIgnoreCase))
            ?? await clothing.SaveBrandAsync(new Brand { Name = brandName, IsActive = true });
        product.BrandId = brand.Id;
    }

    /// <summary>
    /// A unit row shows its purchase price in terms of the base unit when none is entered.
    /// </summary>
    private void RecalculateAllPricesInTerms(ProductUnitViewModel unit)
    {
        // Fills the unit price only when it is empty, the factor is positive and a base purchase
        // price is set. Example: 1.20 × 12 = 14.40. Math.Round rounds halves to even, so 0.3125 ×
        // 2 = 0.625 becomes 0.62.
        if (unit.PurchasePrice == null && unit.ConversionFactor is > 0 && PurchasePrice.HasValue)
            unit.PurchasePrice = Math.Round(PurchasePrice.Value * unit.ConversionFactor.Value, 2);
    }

    private void NotifyAppliedPricingPolicyChanged()
    {
        OnPropertyChanged(nameof(IsManualPriceEnabled));
        OnPropertyChanged(nameof(IsUnitVisible));
    }

    /// <summary>
    /// Raising CurrencySymbol makes bindings read the localized symbol again.
    /// </summary>
    private void ApplyActiveBranding() => OnPropertyChanged(nameof(CurrencySymbol));

    /// <summary>
    /// Closes the dialog, allows editing again and removes the current rows.
    /// </summary>
    private void ResetVariantTriggersToEditMode()
    {
        IsVariantsDialogOpen = false;
        CanEditVariants = true;
        ClearVariants();
    }

    /// <summary>
    /// Any unit edit can change whether saving is allowed and which pricing fields apply.
    /// </summary>
    private void OnUnitPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        SaveCommand.NotifyCanExecuteChanged();
        NotifyAppliedPricingPolicyChanged();
    }

    /// <summary>
    /// For new units, the derived price is filled before the shared handler refreshes SaveCommand.
    /// </summary>
    private void OnNewUnitPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (sender is ProductUnitViewModel unit && e.PropertyName == nameof(ProductUnitViewModel.ConversionFactor))
            RecalculateAllPricesInTerms(unit);
        OnUnitPropertyChanged(sender, e);
    }

    /// <summary>
    /// Barcode row edits only affect whether saving is allowed.
    /// </summary>
    private void OnBarcodePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        SaveCommand.NotifyCanExecuteChanged();
    }
}
