/*
 * Represents one editable purchase-order line in the desktop UI. It holds a product, a quantity
 * and a unit cost, and offers the product's base unit plus any extra units. For products with
 * variants, it also builds size and color selectors from catalog data. The constructor seeds the
 * units, quantity and cost, starts a background thumbnail load and subscribes to branding
 * messages. For variant products, BeginVariantLoadAsync must finish before edits mark the row
 * dirty, ResolveVariantAsync fills ResolvedVariantId, and ToEntity then copies the state into a
 * PurchaseOrderItem.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Helpers;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Converters;
using JalneVik.Desktop.Messages;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.Products;
using Serilog;

namespace JalneVik.Desktop.ViewModels.PurchaseOrders
{
    public partial class PurchaseOrderItemViewModel : ObservableObject
    {
        [ObservableProperty] private int _id;

        // ‚úÖ Nullable
        [ObservableProperty, NotifyPropertyChangedFor(nameof(Total))]
        private decimal? _quantity;

        /// <summary>
        /// Quantity and UnitCost are nullable so an input box can stay empty; Total and ToEntity
        /// read null as 0, and every change raises Total's notification.
        /// </summary>
        [ObservableProperty, NotifyPropertyChangedFor(nameof(Total))]
        private decimal? _unitCost;

        [ObservableProperty] private Bitmap? _thumbnail;
        /// <summary>
        /// HasImage only checks that ImagePath is non-empty, so it can be true while Thumbnail
        /// stays null if the file is missing or fails to decode.
        /// </summary>
        [ObservableProperty] private bool _hasImage;

        // ‚úÖ Units + SelectedUnit
        [ObservableProperty]
        private ObservableCollection<ProductUnit> _availableUnits = new();

        /// <summary>
        /// Starts as the synthetic base unit; each change runs OnSelectedUnitChanged, which may
        /// overwrite UnitCost.
        /// </summary>
        [ObservableProperty]
        private ProductUnit? _selectedUnit;

        public string UnitName
        {
            get
            {
                // Prefers the selected unit's name, falls back to the product's base unit name,
                // then localizes the result.
                var raw = SelectedUnit?.UnitName ?? Product?.BaseUnitName;
                var locSvc = App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService;
                return SmartUnitConverter.LocalizeUnitName(raw, locSvc);
            }
        }
        /// <summary>
        /// Falls back to 1 when no unit is selected.
        /// </summary>
        public decimal ConversionFactor => SelectedUnit?.ConversionFactor ?? 1m;

        public string DisplayName
        {
            get
            {
                var locSvc = App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService;
                var baseUnit = SmartUnitConverter.LocalizeUnitName(Product?.BaseUnitName, locSvc);
                // A blank name, a name containing the localized key or "unit", or a name equal to
                // the second localized key shows the base unit name instead.
                var selected = string.IsNullOrWhiteSpace(UnitName) || UnitName.Contains(L("ÿßŸÑŸàÿ≠ÿØÿ©")) || UnitName.Contains("unit") || UnitName == L("ÿ∫Ÿäÿßÿ®ŸäÿßŸã")
                    ? baseUnit
                    : UnitName;

                // Factors of 1 or less show the bare name; a factor of 12 gives "(×12)" and 1.5
                // gives "(×1.5)".
                if (ConversionFactor <= 1) return selected;

                return $"{selected} (√ó{ConversionFactor:0.#})";
            }
        }

        private readonly Product _product;
        public Product Product => _product;

        /// <summary>
        /// For example, Quantity 3 with UnitCost null gives 3 × 0 = 0.
        /// </summary>
        public decimal Total => (Quantity ?? 0m) * (UnitCost ?? 0m);

        public PurchaseOrderItemViewModel(Product product)
        {
            _product = product;
            // Set while _suppressDirty is still false, so OnQuantityChanged does not mark the row
            // dirty.
            Quantity = 1;

            // Add base unit
            var baseUnit = new ProductUnit
            {
                Id = 0,
                UnitName = SmartUnitConverter.LocalizeUnitName(
                    product.BaseUnitName,
                    App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService),
                ConversionFactor = 1m,
                PurchasePrice = product.PurchasePrice,
                IsBaseUnit = true
            };

            // The base unit sits at index 0 with Id 0. OnBrandingUpdated relies on that position,
            // and ToEntity turns Id 0 into a null ProductUnitId.
            AvailableUnits.Add(baseUnit);

            if (product.Units != null)
            {
                foreach (var u in product.Units)
                    AvailableUnits.Add(u);
            }

            // This fires OnSelectedUnitChanged, which copies a positive base price into UnitCost;
            // the next statement sets it again, leaving null when the price is not positive.
            SelectedUnit = baseUnit;
            UnitCost = product.PurchasePrice > 0 ?
                product.PurchasePrice : null;

            HasImage = !string.IsNullOrEmpty(product.ImagePath);
            // Not awaited; LoadThumbAsync catches its own exceptions.
            _ = LoadThumbAsync();

            // Refresh the localized unit names whenever the branding
            // settings change, so the row doesn't keep its
            // construction-time strings.
            WeakReferenceMessenger.Default.Register<BrandingUpdatedMessage>(
                this, (_, _) => OnBrandingUpdated());
        }
        // ‚îÄ‚îÄ Variant loading & selection (clothing / variable products) ‚îÄ‚îÄ
        private List<ProductVariant> _variants = new();
        private readonly ObservableCollection<SizePickViewModel> _sizePicks = new();
        private readonly ObservableCollection<ProductColor> _colorOptions = new();

        /// <summary>
        /// Stays false until BeginVariantLoadAsync finishes its UI-thread work. While it is false,
        /// quantity and selection changes neither set IsVariantDirty nor re-resolve the variant.
        /// </summary>
        private bool _suppressDirty;

        [ObservableProperty] private bool _isVariantDirty;

        public bool IsVariantItem => Product.HasVariants;

        public ObservableCollection<SizePickViewModel> SizePicks => _sizePicks;
        /// <summary>
        /// True only if at least one size group has an option.
        /// </summary>
        public bool HasSizePicks => SizePicks.Any(p => p.Options.Count > 0);

        /// <summary>
        /// Keeps SizePicks order and skips groups with no selection, so a size's position depends
        /// on group order; ResolveVariantAsync uses that position.
        /// </summary>
        private List<ProductSize> ChosenSizes => SizePicks
            .Select(p => p.SelectedSize)
            .Where(s => s != null)
            .Select(s => s!)
            .ToList();

        public ObservableCollection<ProductColor> ColorOptions => _colorOptions;

        /// <summary>Set once a matching variant is resolved.</summary>
        public int? ResolvedVariantId { get; set; }

        [ObservableProperty] private ProductColor? _selectedColor;

        /// <summary>
        /// Combines the chosen size names with the color name for display.
        /// </summary>
        public string VariantDisplay =>
            VariantText.Join(
                VariantText.JoinSizes(ChosenSizes.Select(s => s.Name).ToArray()),
                SelectedColor?.Name);

        partial void OnQuantityChanged(decimal? value)
        {
            if (_suppressDirty) IsVariantDirty = true;
        }

        partial void OnSelectedUnitChanged(ProductUnit? value)
        {
            // Only a unit with a positive purchase price replaces UnitCost; otherwise the current
            // cost is kept. The derived unit properties are then raised.
            if (value is { PurchasePrice: > 0 })
                UnitCost = value.PurchasePrice;
            OnPropertyChanged(nameof(DisplayName));
            OnPropertyChanged(nameof(UnitName));
            OnPropertyChanged(nameof(ConversionFactor));
        }

        partial void OnSelectedColorChanged(ProductColor? value) => RefreshSelection();

        /// <summary>
        /// Runs on color changes and through each size pick's changed callback.
        /// </summary>
        private void RefreshSelection()
        {
            OnPropertyChanged(nameof(VariantDisplay));
            if (!_suppressDirty) return;

            IsVariantDirty = true;
            // A variant matches only if both its size key and its ColorId agree. A null color
            // matches only variants without a color, and no match leaves ResolvedVariantId null.
            var sizeKey = VariantText.SizeKey(ChosenSizes.Select(s => (int?)s.Id).ToArray());
            ResolvedVariantId = _variants.FirstOrDefault(v =>
                v.SizeKey == sizeKey &&
                v.ColorId == SelectedColor?.Id)?.Id;

            // Re-read the item price for the new configuration.
            var matched = _variants.FirstOrDefault(v => v.Id == ResolvedVariantId);
            // Without a match UnitCost is left alone; a matched variant with no own price falls
            // back to the product's price.
            if (matched != null)
                UnitCost = matched.PurchasePrice ?? Product.PurchasePrice;
        }

        /// <summary>
        /// Loads the product's variants + the category size groups and
        /// builds the selectors.
        ///
        /// Pass the `ProductVariant` Id when re-opening an existing
        /// purchase line. For a fresh add, leave it null and let the
        /// user pick.
        /// </summary>
        public async Task BeginVariantLoadAsync(int? variantId)
        {
            // Returns quietly for non-variant products or when either service cannot be resolved.
            if (!IsVariantItem) return;
            var catalogSvc = App.Services?.GetService(typeof(IClothingCatalogService)) as IClothingCatalogService;
            var variantSvc = App.Services?.GetService(typeof(IProductVariantService)) as IProductVariantService;
            if (catalogSvc == null || variantSvc == null) return;

            try
            {
                // The three lookups run one after another. Their results are applied inside
                // Dispatcher.UIThread.InvokeAsync because the collections they fill are bound to
                // the view.
                var groups = await catalogSvc.GetSizeGroupsForCategoryAsync(Product.CategoryId);
                var colors = await catalogSvc.GetColorsAsync(false);
                var list = await variantSvc.GetByProductAsync(Product.Id, true);

                await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
                {
                    _variants = list;

                    // Snapshot the variant we're editing before the
                    // SizePicks clear - its sizes drive the
                    // auto-select loop below.
                    var currentVariant = variantId.HasValue
                        ? _variants.FirstOrDefault(v => v.Id == variantId.Value)
                        : null;
                    // Collects up to three non-null sizes of the variant being edited.
                    var currentSizes = currentVariant == null
                        ? new List<ProductSize>()
                        : new[] { currentVariant.Size, currentVariant.Size2, currentVariant.Size3 }
                            .Where(s => s != null)
                            .Select(s => s!)
                            .ToList();

                    _sizePicks.Clear();
                    foreach (var grp in groups)
                    {
                        var activeOpts = grp.Sizes.Where(s => s.IsActive).ToList();
                        // If this group has the variant the user is
                        // editing, ensure its current option appears
                        // even if the category's IsActive filter has
                        // since dropped it. Otherwise the binding to
                        // SelectedItem below can't find anything and
                        // the dropdown silently reverts to the first
                        // option.
                        var current = currentSizes.FirstOrDefault(s => s.SizeGroupId == grp.Id);
                        if (current != null && !activeOpts.Any(s => s.Id == current.Id))
                            activeOpts.Add(current);

                        // Passing RefreshSelection makes every size change update the display and,
                        // once loading is done, the resolved variant.
                        var pick = new SizePickViewModel(grp.Name, activeOpts, isEditable: true,
                            changed: RefreshSelection);
                        _sizePicks.Add(pick);

                        // Auto-select the matching size in this group so
                        // the size dropdown lands on what we're editing.
                        if (current != null)
                            pick.SelectedSize = pick.Options.First(s => s.Id == current.Id);
                    }

                    _colorOptions.Clear();
                    // Category colors come first; after this, colors found only on variants are
                    // added once each by Id.
                    foreach (var c in colors) _colorOptions.Add(c);
                    // variants may carry a color the category never declared
                    foreach (var c in _variants.Where(v => v.Color != null && _colorOptions.All(o => o.Id != v.ColorId)).Select(v => v.Color!))
                        _colorOptions.Add(c);

                    var initialVariant = variantId.HasValue
                        ? _variants.FirstOrDefault(v => v.Id == variantId.Value)
                        : null;
                    if (initialVariant != null)
                    {
                        ResolvedVariantId = initialVariant.Id;
                        // This triggers RefreshSelection while _suppressDirty is still false, so
                        // only VariantDisplay is raised and the Id set just above is kept.
                        SelectedColor = _colorOptions.FirstOrDefault(c => c.Id == initialVariant.ColorId);
                    }

                    // From here on, edits count as dirty; the flag is cleared so the automatic
                    // selections above do not.
                    _suppressDirty = true;
                    IsVariantDirty = false;
                });
            }
            catch (Exception ex)
            {
                // On failure the error is logged, and the selectors may keep their earlier
                // contents.
                Log.Error(ex, "PO: loading variants failed");
            }
        }

        /// <summary>
        /// Non-variant items are always valid. With size groups, every group that has options needs
        /// a selection. Without them, a chosen color or a variant with no sizes and no color is
        /// enough.
        /// </summary>
        public bool IsVariantSelectionValid =>
            !IsVariantItem ||
            (HasSizePicks ? SizePicks.All(p => p.Options.Count == 0 || p.SelectedSize != null)
                          : SelectedColor != null ||
                            _variants.Any(v => v.SizeKey.Length == 0 && v.ColorId == null));

        /// <summary>Resolves (or creates) the variant record for the
        /// current selection. Must be called before posting the PO so the
        /// item gets a real ProductVariantId.</summary>
        public async Task ResolveVariantAsync(IProductVariantService variantService)
        {
            if (!IsVariantItem) return;
            var chosen = ChosenSizes;
            // Sizes are passed by position, and any that are missing become null.
            var variant = await variantService.GetOrCreateAsync(
                Product.Id,
                chosen.ElementAtOrDefault(0)?.Id,
                SelectedColor?.Id,
                chosen.ElementAtOrDefault(1)?.Id,
                chosen.ElementAtOrDefault(2)?.Id);
            ResolvedVariantId = variant.Id;
        }

        /// <summary>
        /// Variant items drop the unit link and use factor 1; the base unit's Id 0 becomes a null
        /// ProductUnitId, and null quantity or cost are stored as 0.
        /// </summary>
        public PurchaseOrderItem ToEntity() => new PurchaseOrderItem
        {
            Id = Id,
            ProductId = Product.Id,
            // ‚úÖ Unit fields
            ProductUnitId = IsVariantItem ? null : (SelectedUnit?.Id > 0 ? SelectedUnit.Id : null),
            UnitName = SelectedUnit?.UnitName ?? L("ÿ∫Ÿäÿßÿ®ŸäÿßŸã"),
            ConversionFactor = IsVariantItem ? 1m : (SelectedUnit?.ConversionFactor ?? 1m),
            BaseUnitName = Product.BaseUnitName,

            Quantity = Quantity ?? 0m,
            UnitCost = UnitCost ?? 0m,
            // ‚úÖ Variant link
            ProductVariantId = IsVariantItem ? ResolvedVariantId : null,
            Total = Total
        };

        /// <summary>
        /// Returns the key itself when the service is missing or Get returns null.
        /// </summary>
        private string L(string key)
        {
            var ls = App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService;
            return ls?.Get(key) ?? key;
        }

        /// <summary>
        /// Raises the localized name properties and renames only the base unit at index 0 with Id
        /// 0; the other units keep their names.
        /// </summary>
        private void OnBrandingUpdated()
        {
            var ls = App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService;
            OnPropertyChanged(nameof(UnitName));
            OnPropertyChanged(nameof(DisplayName));
            // Refresh the base-unit entry's localized name in place.
            if (AvailableUnits.Count > 0 && AvailableUnits[0].Id == 0)
            {
                AvailableUnits[0].UnitName = SmartUnitConverter.LocalizeUnitName(
                    Product.BaseUnitName, ls);
            }
        }

        /// <summary>
        /// Resolves the image path, decodes it to a width of 64 on a pool thread and posts the
        /// bitmap to the UI thread. Any exception is swallowed, leaving Thumbnail null.
        /// </summary>
        private async Task LoadThumbAsync()
        {
            var path = JalneVik.Application.Helpers.PathResolver.Resolve(Product?.ImagePath);
            if (string.IsNullOrEmpty(path)) return;
            try
            {
                if (!File.Exists(path)) return;
                await Task.Run(() =>
                {
                    try
                    {
                        using var fs = File.OpenRead(path);
                        var decoded = Bitmap.DecodeToWidth(fs, 64, BitmapInterpolationMode.HighQuality);
                        Dispatcher.UIThread.Post(() => Thumbnail = decoded);
                    }
                    catch { }
                });
            }
            catch { }
        }
    }
}
