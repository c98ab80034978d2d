/*
 * Backs the form that creates a new product or edits a stored one, including its prices, barcodes,
 * sub-units, weight settings, image and variants. The constructor stores its services and sets
 * defaults, then starts loading reference data on a background task. In edit mode it calls
 * LoadProduct, which copies the product into the bound properties and records an `_original*`
 * baseline for each value. CanSave compares the form with that baseline, so an unchanged stored
 * product cannot be saved again. Save builds or updates a Product entity, converting weight values
 * back to per-gram figures. It then hands the entity to the product service and resets the
 * baseline.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Material.Icons;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Constants;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Messages;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.Products
{
    public partial class AddEditProductViewModel : ViewModelBase
    {
        /// <summary>
        /// Whether the purchase price is required for the current business type.
        /// </summary>
        public bool IsPurchasePriceMandatory => !OrderDetailsBusiness;

        /// <summary>
        /// Read from the BusinessFeatures singleton on every access, so IsPurchasePriceMandatory
        /// follows the current business setting rather than a value captured at construction.
        /// </summary>
        private static bool OrderDetailsBusiness => BusinessFeatures.Instance.UsesOrderDetails;

        /// <summary>
        /// A null product means add mode. onProductCreated receives the entity returned by
        /// CreateAsync after a new product is saved. onCancelRequested is invoked after an existing
        /// product has been updated.
        /// </summary>
        public AddEditProductViewModel(
            IProductService productService,
            IBarcodeService barcodeService,
            IViewNavigationService navigationService,
            IDialogService dialogService,
            IAuthService authService,
            ILocalizationService localizationService,
            IHardwarePrintingService printingService,
            ISettingsService settingsService,
            IQuickButtonService quickButtonService,
            ICategoryService categoryService,
            IErrorTranslationService errorTranslationService,
            Product? product = null,
            Action<Product>? onProductCreated = null,
            Action? onCancelRequested = null)
        {
            _localizationService = localizationService;
            _productService = productService;
            _barcodeService = barcodeService;
            _navigationService = navigationService;
            _dialogService = dialogService;
            _authService = authService;
            _printingService = printingService;
            _settingsService = settingsService;
            _quickButtonService = quickButtonService;
            _categoryService = categoryService;
            _errorTranslationService = errorTranslationService;
            _product = product;
            _onProductCreated = onProductCreated;
            _onCancelRequested = onCancelRequested;

            // Editing a categorised product waits for its category data before it can be saved.
            if (product?.CategoryId != null)
                IsCategoryDataLoaded = false;

            // The reference field starts visible only when editing a product that already has one.
            IsReferenceFieldVisible = _product != null && !string.IsNullOrWhiteSpace(_product.Reference);

            // Load reference data in the background.
            _ = Task.Run(async () =>
            {
                // Runs on a thread-pool thread while the constructor carries on, so LoadDataAsync
                // may still be running after the defaults and LoadProduct below have been applied.
                await LoadDataAsync().ConfigureAwait(false);
            });

            // The add-mode title and the base-unit defaults are set first; LoadProduct overwrites
            // them when a product is passed in.
            Title = Strings.Title_AddProduct;
            AdjustmentReason = Strings.Adjust_Reason_Placeholder;
            // Giving the baseline the same default unit as the field keeps BaseUnitName equal to
            // `_originalBaseUnitName` until the user changes it.
            _originalBaseUnitName = Strings.Unit_Pcs;
            BaseUnitName = Strings.Unit_Pcs;

            // Adding or removing a unit row can change whether saving is allowed and which pricing
            // policy applies, so both are re-evaluated on every collection change.
            Units.CollectionChanged += (sender, e) => 
            {
                SaveCommand.NotifyCanExecuteChanged();
                NotifyAppliedPricingPolicyChanged();
            };

            // A new product starts as Product does: sold at retail, and wholesale where the business
            // sells wholesale (the rule LoadProduct applies to a stored one).
            if (_product == null)
            {
                IsRetailActive = true;
                // When the business does not use wholesale prices, wholesale starts inactive.
                IsWholesaleActive = UsesWholesalePrices;
            }

            // New variant products start with zero quantity and zero minimum stock.
            if (UsesVariants && _product == null)
            {
                Quantity = 0;
                MinStockLevel = 0;
            }

            // Adding or removing a barcode row changes both the barcode part of the change check
            // and the barcode errors, so the Save button is re-evaluated.
            AdditionalBarcodes.CollectionChanged += (sender, e) => SaveCommand.NotifyCanExecuteChanged();

            if (product != null)
            {
                // Runs after the add-mode defaults above, so the stored product's values replace
                // them, including its retail and wholesale flags, quantity and minimum stock.
                LoadProduct(product);
            }

            // Runs after LoadProduct so that `_product` is already set; for a new product the
            // argument is null.
            if (UsesVariants) LoadVariantsForProduct(this._product);

            // WeakReferenceMessenger keeps only a weak reference to this recipient, so the
            // registration does not keep the view model alive after the form is gone.
            WeakReferenceMessenger.Default.Register<BrandingUpdatedMessage>(this, (r, m) =>
            {
                ApplyActiveBranding();
            });

            // A final re-evaluation so the Save button reflects the state after defaults,
            // LoadProduct and the handlers are all in place.
            SaveCommand.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// Sets edit mode and fills the form from p. Each `_original*` field is the value CanSave
        /// compares against, so every baseline must use the same form as the property it is
        /// compared with.
        /// </summary>
        private void LoadProduct(Product p)
        {
            _product = p;
            Title = Strings.Title_EditProduct;

            _originalName = p.Name;
            // The primary barcode is the one flagged IsDefault. When none exists, the field shows
            // the Common_None text, and Save's update branch treats that text as "no primary
            // barcode".
            _originalBarcode = p.Barcodes.FirstOrDefault(b => b.IsDefault)?.Barcode ?? Strings.Common_None;
            _originalImagePath = p.ImagePath;
            // Nulls become empty strings because CanSave compares `Reference ?? string.Empty` and
            // the trimmed `ScaleCode ?? string.Empty` against these values.
            _originalReference = p.Reference ?? string.Empty;
            _originalScaleCode = p.ScaleCode ?? string.Empty;
            _originalPurchasePrice = p.PurchasePrice;
            _originalRetailPrice = p.RetailPrice;
            _originalWholesalePrice = p.WholesalePrice;
            _originalQuantity = p.Quantity;
            _originalMinStockLevel = p.MinStockLevel;
            _originalBaseUnitName = p.BaseUnitName ?? Strings.Unit_Pcs;
            _originalIsSoldByWeight = p.IsSoldByWeight;
            _originalWeightInGrams = p.WeightInGrams;
            _originalPricePerGram = p.PricePerGram;
            _originalWholesalePricePerGram = p.WholesalePricePerGram;

            // Sub-units
            Units.Clear();
            // Both collections are emptied before refilling, so calling LoadProduct again does not
            // duplicate rows.
            AdditionalBarcodes.Clear();
            // A unit removed earlier stays stored (marked deleted) for the history; the form leaves it out.
            foreach (var u in p.Units.Where(u => !u.IsDeleted))
            {
                var vm = new ProductUnitViewModel(u);
                // Prices are recalculated before the change handler is attached, so this initial
                // recalculation does not reach OnUnitPropertyChanged.
                RecalculateAllPricesInTerms(vm);
                vm.PropertyChanged += OnUnitPropertyChanged;
                Units.Add(vm);
            }
            // The baseline is the non-deleted units' ToString values joined with "|", in stored
            // order; CanSave rebuilds the same string from the unit rows to detect edits.
            _originalUnits = string.Join("|", p.Units.Where(u => !u.IsDeleted).Select(u => u.ToString()));

            var additionals = p.Barcodes.Where(b => !b.IsDefault).Select(b => new BarcodeItemViewModel(b.Barcode)).ToList();
            // Sorted, so reordering the additional barcodes alone does not count as a change. For
            // example, rows "B" and "A" both give "A|B".
            _originalBarcodes = string.Join("|", additionals.Select(b => b.Value).OrderBy(b => b));

            Name = p.Name;
            ImagePath = p.ImagePath;
            // HasImage depends only on a stored path being non-empty; the bitmap below is loaded
            // only when that file exists on disk.
            HasImage = !string.IsNullOrEmpty(p.ImagePath);
            // The stored picture is shown, as one chosen with SelectImage is.
            if (File.Exists(p.ImagePath)) ProductImage = new Avalonia.Media.Imaging.Bitmap(p.ImagePath);
            Barcode = _originalBarcode;
            Reference = _originalReference;
            ScaleCode = _originalScaleCode;

            // Handlers are attached before the rows are added, so edits to loaded barcode values
            // are tracked from the start.
            foreach (var b in additionals)
            {
                b.PropertyChanged += OnBarcodePropertyChanged;
                AdditionalBarcodes.Add(b);
            }
            PurchasePrice = p.PurchasePrice;
            RetailPrice = p.RetailPrice;
            WholesalePrice = p.WholesalePrice;
            Quantity = p.Quantity;
            MinStockLevel = p.MinStockLevel;
            BaseUnitName = p.BaseUnitName ?? Strings.Unit_Pcs;

            IsRetailActive = p.IsRetailActive;
            IsWholesaleActive = p.IsWholesaleActive;
            // Without wholesale pricing the form is always retail-only, whatever flags were
            // stored.
            if (!UsesWholesalePrices)
            {
                IsRetailActive = true;
                IsWholesaleActive = false;
            }
            IsSoldOutToday = p.IsSoldOutToday;

            IsStockTracked = p.TrackStock;
            IsSoldByWeight = p.IsSoldByWeight;
            IsBreakableBulk = p.IsBreakableBulk;

            // Stored weights are per gram. With kilograms selected, 1500 g is shown as 1.5, and a
            // price per gram of 0.02 is shown as 20 per kilogram.
            if (App.WeightUnitDisplay == Strings.Label_KG)
            {
                WeightInGrams = p.WeightInGrams.HasValue ? p.WeightInGrams.Value / 1000 : null;
                PricePerGram = p.PricePerGram.HasValue ? p.PricePerGram.Value * 1000 : null;
                WholesalePricePerGram = p.WholesalePricePerGram.HasValue ? p.WholesalePricePerGram.Value * 1000 : null;
            }
            else
            {
                WeightInGrams = p.WeightInGrams;
                PricePerGram = p.PricePerGram;
                WholesalePricePerGram = p.WholesalePricePerGram;
            }

            // Update original unit flags after setting them
            _originalIsSoldByWeight = p.IsSoldByWeight;
            _originalIsBreakableBulk = p.IsBreakableBulk;
            // These baselines take the converted display values, so CanSave compares like units;
            // taking p's per-gram values would make an untouched kilogram form look changed.
            _originalWeightInGrams = WeightInGrams;
            _originalPricePerGram = PricePerGram;
            _originalWholesalePricePerGram = WholesalePricePerGram;

            // Notifies the computed properties that depend on the flags and values just set, so
            // the view refreshes them together.
            OnPropertyChanged(nameof(IsStockTracked));
            OnPropertyChanged(nameof(IsUnitVisible));
            OnPropertyChanged(nameof(IsWeightGroupVisible));
            OnPropertyChanged(nameof(IsManualPriceEnabled));
            OnPropertyChanged(nameof(WeightStep));
            OnPropertyChanged(nameof(CurrencySymbol));
            SaveCommand.NotifyCanExecuteChanged();
        }

        [RelayCommand]
        private void ToggleAdjustment()
        {
            // Opening the panel resets the amount to 0 and the reason to its placeholder; closing
            // it leaves the last values in place.
            IsAdjustmentVisible = !IsAdjustmentVisible;
            if (IsAdjustmentVisible)
            {
                decimal amount = 0;
                AdjustmentAmount = amount;
                AdjustmentReason = Strings.Adjust_Reason_Placeholder;
            }
        }

        [RelayCommand]
        private async Task Delete()
        {
            // Only a stored product can be deleted; in add mode the command does nothing.
            if (_product == null) return;
            // Ask for confirmation before removing the product.
            var result = await _dialogService.ShowConfirmationAsync(Strings.Title_Warning, Strings.Confirm_DeleteProduct);
            if (result)
            {
                await _productService.DeleteAsync(_product.Id);
                // Navigation happens only after the delete call has completed; declining the
                // confirmation leaves the form open.
                _navigationService.NavigateTo("Products");
            }
        }

        [RelayCommand]
        private void AddBarcode()
        {
            // The new row starts empty. Save drops rows that are empty after trimming, so an
            // unfilled row is never stored.
            AdditionalBarcodes.Add(new BarcodeItemViewModel(string.Empty));
            SaveCommand.NotifyCanExecuteChanged();
        }

        [RelayCommand]
        private void RemoveBarcode(BarcodeItemViewModel barcode)
        {
            // The Contains guard keeps a parameter that is not in the list, such as null, from
            // removing nothing and re-evaluating Save.
            if (AdditionalBarcodes.Contains(barcode))
            {
                AdditionalBarcodes.Remove(barcode);
                SaveCommand.NotifyCanExecuteChanged();
            }
        }

        [RelayCommand]
        private void AddUnit()
        {
            // A new unit starts with no conversion factor and no prices, and copies the product's
            // current retail and wholesale flags for both its own and its global settings.
            var newUnitVm = new ProductUnitViewModel
            {
                ConversionFactor = null,
                PurchasePrice = null,
                RetailPrice = null,
                WholesalePrice = null,
                IsRetailActive = IsRetailActive,
                IsWholesaleActive = IsWholesaleActive
            };
            newUnitVm.IsGlobalRetailActive = IsRetailActive;
            newUnitVm.IsGlobalWholesaleActive = IsWholesaleActive;
            RecalculateAllPricesInTerms(newUnitVm);
            // New rows use OnNewUnitPropertyChanged, while rows loaded by LoadProduct use
            // OnUnitPropertyChanged.
            newUnitVm.PropertyChanged += OnNewUnitPropertyChanged;
            Units.Add(newUnitVm);
            SaveCommand.NotifyCanExecuteChanged();
        }

        [RelayCommand]
        private void RemoveUnit(ProductUnitViewModel unit)
        {
            if (Units.Contains(unit))
            {
                Units.Remove(unit);
                SaveCommand.NotifyCanExecuteChanged();
            }
        }

        [RelayCommand]
        private async Task SelectImage()
        {
            // An empty or null result, as when the picker is cancelled, leaves the current image
            // untouched.
            var path = await _dialogService.OpenFilePickerAsync(Strings.Title_AddProduct, new[] { "*.png", "*.jpg", "*.jpeg", "*.bmp" });
            if (!string.IsNullOrEmpty(path))
            {
                // Retry while the file may still be locked by another process
                for (int i = 0; i < 10; i++)
                {
                    try
                    {
                        // ImagePath is set only after the bitmap loads, so a failed load keeps the
                        // previous path. Non-IO exceptions are not caught here.
                        ProductImage = new Avalonia.Media.Imaging.Bitmap(path);
                        ImagePath = path;
                        break;
                    }
                    catch (IOException)
                    {
                        await Task.Delay(100);
                        // The delay runs before this check, so the tenth IOException is rethrown
                        // after ten 100 ms waits, about one second in total.
                        if (i == 9) throw;
                    }
                }
                // Set from the loaded bitmap rather than the path.
                HasImage = ProductImage != null;
                SaveCommand.NotifyCanExecuteChanged();
            }
        }

        [RelayCommand]
        private void RemoveImage()
        {
            // Save turns the null path into an empty string, which is stored as the product's
            // image path.
            ImagePath = null;
            ProductImage = null;
            HasImage = false;
            SaveCommand.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// The checks run in this order: category data loaded, required fields, variant and unit
        /// rows, then change detection. A new product can be saved as soon as it is valid; an
        /// existing one also needs a difference from its loaded state.
        /// </summary>
        private bool CanSave()
        {
            // Block saving while the category dropdown data is still loading
            if (!IsCategoryDataLoaded) return false;

            // These checks are common to both modes. The purchase price may be empty only when it
            // is not mandatory, and retail price and quantity must always be present.
            if (HasErrors || HasBarcodeError || 
                string.IsNullOrWhiteSpace(Name) || 
                (IsPurchasePriceMandatory && PurchasePrice == null) || 
                RetailPrice == null || Quantity == null)
            {
                return false;
            }

            // With variants enabled, every variant row needs valid numbers and a category must be
            // entered.
            if (UsesVariants && Variants.Any(r => !r.HasValidNumbers)) return false;

            if (UsesVariants && string.IsNullOrWhiteSpace(CategoryText)) return false;

            // Any unit row with a validation error blocks saving, including a row that is not
            // enabled.
            if (Units.Any(u => u.HasErrors)) return false;

            // A valid new product needs no change check.
            if (_product == null) return true;

            // Check if any value has actually changed
            bool isChanged = Name != _originalName ||
                             (Reference ?? string.Empty) != _originalReference ||
                             (ScaleCode ?? string.Empty).Trim() != _originalScaleCode ||
                             (Barcode ?? string.Empty) != _originalBarcode ||
                             (ImagePath ?? string.Empty) != (_originalImagePath ?? string.Empty) ||
                             PurchasePrice != _originalPurchasePrice ||
                             RetailPrice != _originalRetailPrice ||
                             WholesalePrice != _originalWholesalePrice ||
                             Quantity != _originalQuantity ||
                             MinStockLevel != _originalMinStockLevel ||
                             IsRetailActive != (_product?.IsRetailActive ?? true) ||
                             IsWholesaleActive != (_product?.IsWholesaleActive ?? true) ||
                             IsSoldOutToday != (_product?.IsSoldOutToday ?? false) ||
                             IsSoldByWeight != _originalIsSoldByWeight ||
                             IsBreakableBulk != _originalIsBreakableBulk ||
                             WeightInGrams != _originalWeightInGrams ||
                             PricePerGram != _originalPricePerGram ||
                             WholesalePricePerGram != _originalWholesalePricePerGram ||
                             BaseUnitName != _originalBaseUnitName ||
                             (CategoryText ?? string.Empty) != _originalCategory ||
                             (BrandText ?? string.Empty).Trim() != (_originalBrand ?? string.Empty).Trim();

            // When no scalar field differs, the units, barcodes and variants are compared next.
            if (isChanged) return true;

            // Unlike the barcodes, the units are not sorted, so reordering unit rows counts as a
            // change.
            var unitsStr = string.Join("|", Units.Select(u => u.ToString()));
            if (unitsStr != _originalUnits) return true;

            var currentBarcodes = string.Join("|", AdditionalBarcodes.Select(b => b.Value).OrderBy(b => b));
            if (currentBarcodes != _originalBarcodes) return true;

            // A new variant row with any selection counts as a change even if all other fields are
            // unchanged.
            if (UsesVariants && Variants.Any(r => r.IsNew && r.IsAnySelected)) return true;

            if (HasVariantChanges()) return true;

            return false;
        }

        /// <summary>
        /// CanSave decides when the command is enabled; code that changes any value it reads must
        /// call SaveCommand.NotifyCanExecuteChanged.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanSave))]
        private async Task Save()
        {
            try
            {
                // Without a server connection, saving returns at once, with no message and no
                // changes.
                if (!App.IsRestserverConnected) return;

                // A variant problem is shown before anything is written, so no product is saved without its variants.
                var variantProblem = ValidateVariants();
                if (variantProblem != null)
                {
                    _dialogService.ShowToast(Localize("Warning"), variantProblem, NotificationType.Warning);
                    return;
                }

                // A missing purchase price is stored as 0, so it also triggers the non-positive
                // price confirmation below.
                var price = PurchasePrice ?? 0;

                // The confirmation is asked only when the warning text differs from its own key
                // name; declining cancels the whole save.
                if (price <= 0 && Strings.Warn_NonPositivePrice != "Warn_NonPositivePrice")
                {
                    var result = await _dialogService.ShowConfirmationAsync(
                        Strings.Title_Warning, Strings.Warn_NonPositivePrice);

                    if (!result)
                        return;
                }

                // Computed before the update branch writes the new prices into `_product`; after
                // that, the comparison would always find equal values.
                bool priceChanged = (_product == null || price != _product.PurchasePrice || RetailPrice != _product.RetailPrice || WholesalePrice != _product.WholesalePrice);

                // A null path is stored as an empty string.
                string imagePath = ImagePath ?? string.Empty;

                // Weight values are shown per kilogram when that unit is selected; store them per gram
                decimal? weightInGrams = WeightInGrams;
                decimal? pricePerGram = PricePerGram;
                decimal? wholesalePricePerGram = WholesalePricePerGram;
                // Reverses the display conversion in LoadProduct. For example, 1.5 shown in
                // kilograms is stored as 1500 g, and 20 per kilogram as 0.02 per gram.
                if (App.WeightUnitDisplay == Strings.Label_KG)
                {
                    weightInGrams = WeightInGrams * 1000;
                    pricePerGram = PricePerGram / 1000;
                    wholesalePricePerGram = WholesalePricePerGram / 1000;
                }

                // Entries are trimmed and stored as typed, so the lookups, which compare the whole
                // code, find them. Entries that are empty after trimming are dropped.
                var additionalBarcodeStrings = AdditionalBarcodes
                    .Select(b => new
                    {
                        Vm = b,
                        Raw = b.Value.Trim(),
                        Ean = b.Value.Trim(),
                    })
                    .Where(x => x.Ean.Length > 0)
                    .ToList();

                // Persist any newly-created additional barcodes to the catalogue
                var newBarcodes = new List<ProductBarcode>();
                // Every remaining entry becomes a non-default barcode. In the update branch these
                // replace all of the product's previous non-default barcodes.
                foreach (var entry in additionalBarcodeStrings)
                {
                    newBarcodes.Add(new ProductBarcode { Barcode = entry.Ean, IsDefault = false });
                }

                // Add mode builds a fresh entity; edit mode changes the loaded `_product` in
                // place.
                if (_product == null)
                {
                    // Persist the primary barcode to the catalogue before creating the product
                    var primaryBarcodeStr = Barcode?.Trim() ?? string.Empty;
                    var primaryEan = primaryBarcodeStr;

                    // Only enabled unit rows are saved; disabled rows are left out of the entity.
                    Product newProduct = new Product
                    {
                        Name = Name,
                        ImagePath = imagePath,
                        Reference = Reference.Trim(),
                        ScaleCode = ScaleCode.Trim(),
                        PurchasePrice = price,
                        RetailPrice = RetailPrice!.Value,
                        WholesalePrice = WholesalePrice,
                        Quantity = Quantity!.Value,
                        MinStockLevel = MinStockLevel ?? 0,
                        BaseUnitName = BaseUnitName,
                        IsRetailActive = IsRetailActive,
                        IsWholesaleActive = IsWholesaleActive,
                        IsUnavailable = IsSoldOutToday,
                        UnavailableSince = IsSoldOutToday ? DateTime.UtcNow : null,
                        TrackStock = IsStockTracked,
                        IsSoldByWeight = IsSoldByWeight,
                        IsBreakableBulk = IsBreakableBulk,
                        WeightInGrams = weightInGrams,
                        PricePerGram = pricePerGram,
                        WholesalePricePerGram = wholesalePricePerGram,
                        Units = Units.Where(u => u.IsEnabled).Select(u => u.ToEntity()).ToList(),
                        Barcodes = new List<ProductBarcode>()
                    };

                    // The primary barcode is added only when it is non-empty after trimming, so a
                    // product can be created without one.
                    if (primaryEan.Length > 0)
                    {
                        newProduct.Barcodes.Add(new ProductBarcode
                        {
                            Barcode = primaryEan,
                            IsDefault = true
                        });
                    }

                    var shopId = App.CurrentUserShopId ?? 0;
                    // The additional barcodes are saved with the product, after its primary one.
                    foreach (var extra in newBarcodes) newProduct.Barcodes.Add(extra);
                    // Category and brand are set on the entity before CreateAsync, so they are
                    // saved in the same call.
                    await ApplyCategoryAndBrandAsync(newProduct);
                    var saved = await _productService.CreateAsync(newProduct);

                    // Variants are saved against the entity returned by CreateAsync, not against
                    // the local newProduct.
                    if (UsesVariants) await SaveFilledVariantRowsForProduct(saved, newProduct.BaseUnitName);

                    // The callback receives the saved entity; unlike the update branch, the create
                    // branch does not reset the baselines.
                    _onProductCreated?.Invoke(saved);
                }
                else
                {
                    // Preserve the primary barcode link (from ProductBarcode table) and append any additional links
                    var existingBarcodes = _product.Barcodes.ToList();
                    // An existing primary barcode entity is kept as it is, so editing the Barcode
                    // field does not replace a primary that already exists.
                    var primaryLink = existingBarcodes.FirstOrDefault(b => b.IsDefault);

                    var updatedBarcodes = new List<ProductBarcode>();
                    if (primaryLink != null)
                    {
                        updatedBarcodes.Add(primaryLink);
                    }
                    else if (!string.IsNullOrWhiteSpace(Barcode) && Barcode != Strings.Common_None)
                    {
                        // Product had no primary link in the old schema — synthesize one and persist it to the catalogue
                        var primaryBarcodeStr = Barcode!.Trim();
                        var primaryEan = primaryBarcodeStr;
                        if (primaryEan.Length > 0)
                        {
                            updatedBarcodes.Add(new ProductBarcode { Barcode = primaryEan, IsDefault = true });
                        }
                    }

                    // The primary barcode, if any, comes first, followed by every additional
                    // barcode.
                    updatedBarcodes.AddRange(newBarcodes);

                    _product.Name = Name;
                    _product.ImagePath = imagePath;
                    _product.Reference = Reference.Trim();
                    _product.ScaleCode = ScaleCode.Trim();
                    _product.PurchasePrice = price;
                    _product.RetailPrice = RetailPrice!.Value;
                    _product.WholesalePrice = WholesalePrice;
                    _product.Quantity = Quantity!.Value;
                    _product.MinStockLevel = MinStockLevel ?? 0;
                    _product.BaseUnitName = BaseUnitName;
                    _product.IsRetailActive = IsRetailActive;
                    _product.IsWholesaleActive = IsWholesaleActive;
                    _product.IsUnavailable = IsSoldOutToday;
                    _product.UnavailableSince = IsSoldOutToday ? DateTime.UtcNow : null;
                    _product.TrackStock = IsStockTracked;
                    _product.IsSoldByWeight = IsSoldByWeight;
                    _product.IsBreakableBulk = IsBreakableBulk;
                    _product.WeightInGrams = weightInGrams;
                    _product.PricePerGram = pricePerGram;
                    _product.WholesalePricePerGram = wholesalePricePerGram;
                    // Units and barcodes are saved with the product.
                    _product.Units = Units.Where(u => u.IsEnabled).Select(u => u.ToEntity()).ToList();
                    _product.Barcodes = updatedBarcodes;
                    // Category and brand are applied to the entity before UpdateAsync, so they are
                    // saved in the same call.
                    await ApplyCategoryAndBrandAsync(_product);
                    await _productService.UpdateAsync(_product);

                    if (UsesVariants) await SaveFilledVariantRowsForProduct(_product, _product.BaseUnitName);

                    // A label is started only when a price changed, auto-printing is on and the
                    // current user has the print-label permission; this task is not awaited.
                    if (priceChanged && _printingService.IsAutoPrintEnabled && _authService.HasPermission(_authService.CurrentUser, PermissionKeys.ProductPrintLabel))
                    {
                        _ = _printingService.PrintProductLabelAsync(_product);
                    }

                    // The baselines take the saved values, so CanSave returns false until the user
                    // edits the form again.
                    _originalName = Name;
                    _originalImagePath = ImagePath;
                    _originalReference = Reference;
                    _originalScaleCode = ScaleCode.Trim();
                    _originalOrderName = Name;
                    _originalOrderReference = Reference;
                    _originalOrderScaleCode = ScaleCode.Trim();
                    _originalBarcode = Barcode;
                    _originalPurchasePrice = PurchasePrice;
                    _originalRetailPrice = RetailPrice;
                    _originalWholesalePrice = WholesalePrice;
                    _originalQuantity = Quantity;
                    _originalMinStockLevel = MinStockLevel;
                    _originalBaseUnitName = BaseUnitName;
                    _originalCategory = CategoryText;
                    _originalBrand = BrandText;

                    // Rebuilt from the rows, disabled ones included, in the same format CanSave
                    // uses.
                    _originalUnits = string.Join("|", Units.Select(u => u.ToString()));
                    _originalBarcodes = string.Join("|", AdditionalBarcodes.Select(b => b.Value).OrderBy(b => b));

                    // Queues a single label for the saved product, using its primary barcode,
                    // retail price, name and base unit.
                    _print = new ProductBarcodePrintItemViewModel();
                    _print.Barcode = Barcode;
                    _print.Price = RetailPrice;
                    _print.Description = Name;
                    _print.UnitName = BaseUnitName;
                    _print.Quantity = 1;

                    PrintItems.Add(_print);

                    // Signals the caller after the update, before the awaited print below.
                    _onCancelRequested?.Invoke();

                    if (_printingService.IsAutoPrintEnabled && _authService.HasPermission(_authService.CurrentUser, PermissionKeys.ProductPrintLabel))
                    {
                        await _printingService.PrintProductLabelAsync(_product);
                    }
                }
                // Clears the warnings in both modes, but only when the save ran to the end without
                // an early return.
                PriceWarning = null;
                WarningRecentCategory = null;
                WarningOldCategory = null;
                WarningPrice = null;
            }
            catch (Exception ex)
            {
                // Any failure, from the dialogs, the product service or the variant saves, is
                // shown as a translated error message and not rethrown.
                await _dialogService.ShowErrorAsync(Strings.AddProduct_Error_Save, _errorTranslationService.GetFriendlyMessage(ex));
            }
        }

        [RelayCommand]
        private void ApplyUnitPurchasePrice(ProductUnitViewModel unit)
        {
            // Requires a positive conversion factor, which also rules out dividing by zero.
            if (unit == null || !unit.ConversionFactor.HasValue || unit.ConversionFactor.Value <= 0) return;

            if (unit.PurchasePrice.HasValue && unit.PurchasePrice.Value > 0)
            {
                // Derive the base purchase price from the unit price and its conversion factor
                PurchasePrice = Math.Round(unit.PurchasePrice.Value / unit.ConversionFactor.Value, 2);
                // Re-validates at once, so an error on PurchasePrice is updated together with the
                // new value.
                ValidateProperty(PurchasePrice, nameof(PurchasePrice));
            }
        }

        /// <summary>
        /// Resets every field to an empty add-mode state, including the category baseline, then
        /// clears validation errors and re-evaluates Save.
        /// </summary>
        private void ClearForm()
        {
            Name = string.Empty;
            ImagePath = null;
            ProductImage = null;
            BarcodeImage = null;
            HasImage = false;
            Barcode = string.Empty;
            Reference = string.Empty;
            ScaleCode = string.Empty;
            CategoryText = string.Empty;
            _originalCategory = string.Empty;
            PurchasePrice = null;
            RetailPrice = null;
            WholesalePrice = null;
            Quantity = null;
            MinStockLevel = null;
            // When stock is not tracked, quantity goes back to 0, so CanSave's check for a missing
            // quantity does not block saving.
            if (!IsStockTracked) Quantity = 0;
            BaseUnitName = Strings.Unit_Pcs;
            IsSoldByWeight = false;
            IsBreakableBulk = false;
            WeightInGrams = null;
            PricePerGram = null;
            WholesalePricePerGram = null;
            AdditionalBarcodes.Clear();
            Units.Clear();
            PriceWarning = null;
            IsAdjustmentVisible = false;
            AdjustmentAmount = null;
            AdjustmentReason = Strings.Adjust_Reason_Placeholder;

            // Variant triggers are reset along with the fields, so no variant state carries into
            // the next entry.
            ResetVariantTriggersToEditMode();

            // Errors are cleared after all fields are reset, so setters that validate do not leave
            // errors on the empty form.
            ClearErrors();
            SaveCommand.NotifyCanExecuteChanged();
        }
    }
}
