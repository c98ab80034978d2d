/*
 * Holds the add/edit product form's observable state for weight pricing, units, extra barcodes,
 * brand, variants and label batch printing, and reacts to edits by recalculating prices, pushing
 * global flags to unit and variant rows, and re-querying whether SaveCommand may run. Its relay
 * commands adjust stock behind a confirmation dialog, pick and store an image, add or remove rows,
 * save with a bounded barcode-collision retry, and drive a paused batch print loop.
 * ConfirmPrintLabelsAsync waits on _batchPrintTcs between batches. PrintNextBatchAsync and
 * StopPrintingAsync complete that task to resume or end the loop, and StopPrintingAsync also sets
 * _stopPrintingRequested.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FluentValidation;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Application.Interfaces;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.Discounts;
using JalneVik.Application.Interfaces.Printing;
using JalneVik.Application.Models.Printing;

namespace JalneVik.Desktop.ViewModels.Products
{ 
    public partial class AddEditProductViewModel : ViewModelBase
    {
        /// <summary>
        /// Each change revalidates against the Range attribute and re-queries SaveCommand; a null
        /// weight passes Range, since DataAnnotations treats null as valid.
        /// </summary>
        [ObservableProperty] [NotifyDataErrorInfo] [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
        [Range(0, double.MaxValue)]
        private decimal? _weightInGrams;
        /// <summary>
        /// Besides validation, a change also raises RetailWeightValueFormatted so the formatted
        /// retail value re-reads the new rate.
        /// </summary>
        [ObservableProperty] [NotifyDataErrorInfo] [NotifyPropertyChangedFor(nameof(RetailWeightValueFormatted))] [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
        [Range(0, double.MaxValue)]
        private decimal? _pricePerGram;
        /// <summary>
        /// Unlike the two fields above, it carries no validation attributes, so only the formatted
        /// wholesale value and SaveCommand are refreshed on change.
        /// </summary>
        [ObservableProperty] [NotifyPropertyChangedFor(nameof(WholesaleWeightValueFormatted))] [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
        private decimal? _wholesalePricePerGram;
        /// <summary>
        /// OnIsRetailActiveChanged and OnIsWholesaleActiveChanged copy the global flags into each
        /// row here, and AddVariant clones these rows into every new variant.
        /// </summary>
        [ObservableProperty] private ObservableCollection<ProductUnitViewModel> _units = new();
        [ObservableProperty] private ObservableCollection<BarcodeItemViewModel> _additionalBarcodes = new();
        [ObservableProperty] private bool _isStockTracked;
        [ObservableProperty] private bool _isSoldOutToday;
        [ObservableProperty] private string _brandText = string.Empty;
        [ObservableProperty] private bool _isBrandReady;
        [ObservableProperty] private string _sizeGroupHint = string.Empty;
        [ObservableProperty] private bool _hasVariants;
        [ObservableProperty] private bool _isVariantsDialogOpen;
        [ObservableProperty] private bool _canEditVariants = true;
        [ObservableProperty] private string _variantsSummary = string.Empty;
        [ObservableProperty] private bool _isManualBarcodeMode;
        [ObservableProperty] private bool _isVariantPrintMode;
        [ObservableProperty] private string _batchHeader = string.Empty;
        [ObservableProperty] private string _lastPrintedText = string.Empty;
        [ObservableProperty] private bool _hasLastPrinted;
        /// <summary>
        /// ConfirmPrintLabelsAsync resets the button to this same text before each pause between
        /// batches.
        /// </summary>
        [ObservableProperty] private string _nextButtonText = "طباعة الدفعة التالية";
        [ObservableProperty] private bool _isPrintingBatch;
        /// <summary>
        /// Runs the printer command on the thread pool without awaiting, so the caller never blocks
        /// on the printer. True sends EnableAutoPrint, false sends DisableAutoPrint; it does
        /// nothing when no label printer is configured.
        /// </summary>
        private void UpdateIsManualForVariants(bool isManual)
        {
            if (!IsLabelPrinterConfigured) return;
            _ = Task.Run(async () =>
            {
                await _labelPrinterService.SetCommandAsync(isManual ? PrinterCommand.EnableAutoPrint : PrinterCommand.DisableAutoPrint);
            });
        }
        /// <summary>
        /// Fire-and-forget like the method above: true sends WaitForCommandEndPrint, false sends
        /// PrintImmediately, and no configured-printer check is made first.
        /// </summary>
        private void UpdatePrintModeForVariants(bool isPrintMode)
        {
            _ = Task.Run(async () =>
            {
                await _labelPrinterService.SetCommandAsync(isPrintMode ? PrinterCommand.WaitForCommandEndPrint : PrinterCommand.PrintImmediately);
            });
        }
        /// <summary>
        /// Variant text only matters in variant mode, so outside it neither the save state nor the
        /// summary is touched.
        /// </summary>
        private void HandleVariantTextChanged(string value)
        {
            if (UsesVariants)
            {
                SaveCommand.NotifyCanExecuteChanged();
                UpdateVariantsSummary();
            }
        }
        /// <summary>
        /// Base prices are recalculated first, then the raw text is handed to
        /// ApplyPricingToVariants.
        /// </summary>
        private void HandlePricingTextChanged(string value)
        {
            RecalculatePricesFromBase();
            ApplyPricingToVariants(value);
        }
        /// <summary>
        /// The placeholder path set by RemoveImage is non-empty, so HasImage stays true after an
        /// image is removed.
        /// </summary>
        partial void OnImagePathChanged(string? value)
        {
            HasImage = !string.IsNullOrEmpty(value);
            TriggerImprovePhotoHint();
        }
        /// <summary>
        /// The weight, price and rate handlers all funnel into the same RecalculatePrices call.
        /// </summary>
        private void HandleWeightInputChanged(decimal? value)
        {
            RecalculatePrices();
        }
        private void HandlePriceInputChanged(decimal? value)
        {
            RecalculatePrices();
        }
        private void HandleRateInputChanged(decimal? value)
        {
            RecalculatePrices();
        }
        /// <summary>
        /// Keeps at least one price mode on: turning retail off while wholesale is off forces
        /// wholesale on. The nested wholesale handler then sees true and does not flip retail back,
        /// so there is no loop.
        /// </summary>
        partial void OnIsRetailActiveChanged(bool value)
        {
            if (!value && !IsWholesaleActive)
            {
                IsWholesaleActive = true;
            }
            foreach (var unit in Units)
                unit.IsGlobalRetailActive = IsRetailActive;
            OnPropertyChanged(nameof(IsWholesaleActiveTooltip));
            if (UsesVariants) RecalculateVariantPrices();
            RefreshPricingDisplay();
        }
        /// <summary>
        /// Mirror of the retail handler, but it also reruns ValidateBusinessRules and re-queries
        /// SaveCommand, which the retail handler does not.
        /// </summary>
        partial void OnIsWholesaleActiveChanged(bool value)
        {
            if (!value && !IsRetailActive)
            {
                IsRetailActive = true;
            }
            foreach (var unit in Units)
                unit.IsGlobalWholesaleActive = IsWholesaleActive;
            OnPropertyChanged(nameof(IsRetailActiveTooltip));
            if (UsesVariants) RecalculateVariantPrices();
            RefreshPricingDisplay();
            ValidateBusinessRules();
            SaveCommand.NotifyCanExecuteChanged();
        }
        /// <summary>
        /// When tracking is turned off, a missing quantity becomes 0 and an existing one is kept;
        /// the SKU preview is refreshed either way.
        /// </summary>
        partial void OnIsStockTrackedChanged(bool value)
        {
            if (!value)
            {
                if (!Quantity.HasValue)
                    Quantity = 0;
            }
            UpdateSkuPreview();
        }
        partial void OnBrandTextChanged(string value)
        {
            SaveCommand.NotifyCanExecuteChanged();
        }
        /// <summary>
        /// Switching manual mode off restores each variant's BarcodeText from its Barcode,
        /// discarding typed text. Barcode errors are cleared in both directions.
        /// </summary>
        partial void OnIsManualBarcodeModeChanged(bool value)
        {
            foreach (var variant in Variants)
            {
                variant.IsManualBarcode = value;
                if (!value)
                {
                    variant.BarcodeText = variant.Barcode;
                }
                variant.BarcodeError = null;
            }
            SaveCommand.NotifyCanExecuteChanged();
        }
        [RelayCommand]
        private void ToggleAdjustment() => IsAdjusting = !IsAdjusting;
        /// <summary>
        /// Example: Quantity 10 with AdjustType "Add" and AdjustQuantity 3 gives 13. Any other type
        /// subtracts, so 12 gives -2, which is rejected before the dialog. A null Quantity returns
        /// silently.
        /// </summary>
        [RelayCommand]
        private async Task AdjustStockAsync()
        {
            if (!Quantity.HasValue) return;
            decimal newVal = AdjustType == "Add" ? Quantity.Value + AdjustQuantity : Quantity.Value - AdjustQuantity;
            if (newVal < 0) { ErrorMessage = "الكمية الناتجة لا يمكن أن تكون سالبة."; return; }
            await _dialogService.ShowConfirmAsync("تعديل الكمية", $"هل أنت متأكد من تعديل الكمية بمقدار {AdjustQuantity:0.###}؟\nالكمية الجديدة: {newVal:0.###}", async () =>
            {
                ErrorMessage = null;
                // The service receives a signed delta: positive for "Add", negated otherwise.
                if (AdjustType == "Add") await _productService.AdjustStockAsync(_productId!, AdjustQuantity, AdjustNotes);
                else await _productService.AdjustStockAsync(_productId!, -AdjustQuantity, AdjustNotes);
                var items = await _productService.GetAllAsync(CurrentSearchTerm);
                // The list is re-paged at 10 per page, so 23 items give 3 pages. Math.Max keeps at
                // least one page for an empty result, so CurrentPage stays at least 1 and Skip
                // never goes negative.
                TotalPages = Math.Max(1, (int)Math.Ceiling(items.Count() / 10.0));
                CurrentPage = Math.Min(CurrentPage, TotalPages);
                FilteredProducts = new System.Collections.ObjectModel.ObservableCollection<ProductRowViewModel>(
                    items.Skip((CurrentPage - 1) * 10).Take(10).Select(p =>
                    {
                        var row = new ProductRowViewModel(p, _printProductLabelCommand, _printVariantLabelCommand, _openAddEditCommand, _confirmDeleteRequest);
                        // Only rows the service reports as variant-eligible check variant
                        // availability.
                        if (_productService.IsVariantEligible(p))
                        {
                            row.CheckVariantsAvailability();
                        }
                        return row;
                    }));
                // Templates are refreshed before the modal closes and OnAdjustmentCompleted is
                // raised.
                await _printingService.RefreshTemplatesAsync();
                IsModalOpen = false;
                OnAdjustmentCompleted?.Invoke();
            });
        }
        [RelayCommand]
        private void AddBarcode()
        {
            AdditionalBarcodes.Add(new BarcodeItemViewModel { BarcodeText = string.Empty, IsReadOnly = false });
        }
        [RelayCommand]
        private void RemoveBarcode(BarcodeItemViewModel? barcode)
        {
            if (barcode != null) AdditionalBarcodes.Remove(barcode);
        }
        [RelayCommand]
        private void AddUnit() => Units.Add(new ProductUnitViewModel());
        [RelayCommand]
        private void RemoveUnit(ProductUnitViewModel? unit)
        {
            if (unit != null) Units.Remove(unit);
        }
        /// <summary>
        /// Requires the main window for its storage provider. Only the first picked file with a
        /// local path is used; it is saved through _fileService, and the returned destination
        /// becomes ImagePath.
        /// </summary>
        [RelayCommand]
        private async Task SelectImageAsync()
        {
            var topLevel = App.MainWindow;
            if (topLevel == null) return;
            var files = await topLevel.StorageProvider.OpenFilePickerAsync(new Avalonia.Platform.Storage.FilePickerOpenOptions
            {
                Title = "اختر صورة المنتج",
                FileTypeFilter = new[]
                {
                    new Avalonia.Platform.Storage.FilePickerFileType("Images")
                    {
                        Patterns = new[] { "*.png", "*.jpg", "*.jpeg", "*.bmp" }
                    }
                },
                AllowMultiple = false
            });
            if (files != null && files.Count > 0 && files[0].TryGetLocalPath() is string path)
            {
                try
                {
                    string destPath = _fileService.SaveProductImage(path);
                    ImagePath = destPath;
                }
                catch (Exception ex)
                {
                    // A failed save leaves ImagePath unchanged and shows the exception message.
                    ErrorMessage = "حدث خطأ أثناء حفظ الصورة: " + ex.Message;
                }
            }
        }
        [RelayCommand]
        private void RemoveImage()
        {
            // Returns early when the placeholder is already in use; otherwise the image is
            // replaced by the placeholder path.
            if (UsingImagePlaceholder) return;
            ImagePath = @"/Assets/Placeholders/product-image-placeholder.svg";
        }
        [RelayCommand(CanExecute = nameof(CanSave))]
        private async Task SaveAsync()
        {
            // An invalid form returns before IsLoading is set, so no loading state is shown.
            if (!ValidateForm())
            {
                return;
            }

            IsLoading = true;
            ErrorMessage = null;
            int barcodeRetryCount = 0;

            // These are computed once before the loop. An edited product keeps its parsed id and a
            // new one gets a single Guid, so every retry saves under the same id.
            var existingVariantIds = GetExistingVariantIds();
            var productId = _productId != null ? Guid.Parse(_productId) : Guid.NewGuid();
            var barcodesToSave = GetBarcodesToSave();

            while (true)
            {
                try
                {
                    await SaveWithOrWithoutVariantsAsync(productId, existingVariantIds, barcodesToSave);

                    // The success path returns here, so IsLoading = false at the end only runs
                    // after a break.
                    await SaveSuccessfulCompletion();
                    return;
                }
                catch (BarcodeConcurrencyException)
                {
                    barcodeRetryCount++;
                    // Barcode collisions are retried three times: the fourth
                    // BarcodeConcurrencyException stops, so there are at most four save attempts.
                    if (barcodeRetryCount > 3)
                    {
                        ErrorMessage = "فشل في توليد باركود فريد بعد عدة محاولات. يرجى المحاولة مرة أخرى.";
                        break;
                    }

                    try
                    {
                        // Only the barcodes are replaced between attempts; validation or other
                        // errors during regeneration end the loop with a message.
                        barcodesToSave = await RegenerateBarcodesWithNewSkusAsync();
                    }
                    catch (FluentValidation.ValidationException vex)
                    {
                        ErrorMessage = vex.Message;
                        break;
                    }
                    catch (Exception ex)
                    {
                        ErrorMessage = $"حدث خطأ أثناء إعادة توليد الباركود: {ex.Message}";
                        break;
                    }
                }
                catch (FluentValidation.ValidationException vex)
                {
                    ErrorMessage = vex.Message;
                    break;
                }
                catch (Exception ex)
                {
                    ErrorMessage = "حدث خطأ أثناء الحفظ: " + ex.Message;
                    break;
                }
            }
            IsLoading = false;
        }
        [RelayCommand]
        private void AutoCalculateBasePrice(ProductUnitViewModel? unit)
        {
            if (unit == null || unit.IsBaseUnit) return;
            var baseUnit = Units.FirstOrDefault(u => u.IsBaseUnit);
            if (baseUnit != null && unit.ConversionFactor > 0)
            {

            }
        }
        /// <summary>
        /// Setting manual mode first also runs OnIsManualBarcodeModeChanged, which marks every
        /// variant as manual before the generated barcode is assigned.
        /// </summary>
        [RelayCommand]
        private async Task GenerateBarcodeAsync()
        {
            string generatedBarcode = await _productService.GenerateInternalBarcodeAsync();
            IsManualBarcodeMode = true;
            Barcode = generatedBarcode;
        }
        /// <summary>
        /// Per-unit version: only the given unit switches to manual mode and receives a generated
        /// barcode; a null unit does nothing.
        /// </summary>
        [RelayCommand]
        private async Task GenerateUnitBarcodeAsync(ProductUnitViewModel? unit)
        {
            if (unit == null) return;
            string generatedBarcode = await _productService.GenerateInternalBarcodeAsync();
            unit.IsManualBarcodeMode = true;
            unit.Barcode = generatedBarcode;
        }
        [RelayCommand]
        private void Cancel() => Closed();

        [RelayCommand]
        private async Task ConfirmPrintLabelsAsync()
        {
            if (!IsLabelPrinterConfigured)
            {
                ErrorMessage = "الرجاء إعداد طابعة الليبل أولاً.";
                return;
            }

            IsPrintingBatch = true;
            ErrorMessage = null;

            // Each pass enqueues one batch and then ends on a stop request, on failure, or when
            // _flowCompleted is set. Otherwise it updates the button and status text and waits on
            // _batchPrintTcs until PrintNextBatchAsync or StopPrintingAsync completes it.
            while (true)
            {
                bool success = await EnqueueBatchAsync();

                if (_stopPrintingRequested)
                {
                    // The flag is cleared here so the next print session does not stop at once.
                    _stopPrintingRequested = false;
                    break;
                }

                if (!success)
                    break;

                if (!_flowCompleted)
                {
                    NextButtonText = "طباعة الدفعة التالية";
                    HasLastPrinted = true;
                    LastPrintedText = $"آخر دفعة مطبوعة: {UnitsBatchCounts.LastOrDefault() ?? _currentBatchCount}";

                    // If _batchPrintTcs is already completed at this point, the await returns
                    // immediately and the next batch is enqueued without a pause.
                    await _batchPrintTcs.Task;
                }
                else
                {
                    break;
                }
            }

            // The view closes on every exit from the loop, including failures.
            IsPrintingBatch = false;
            Closed();
        }

        /// <summary>
        /// Drops queued printer jobs but leaves any pending _batchPrintTcs wait untouched.
        /// </summary>
        [RelayCommand]
        private async Task CancelPrintLabelsAsync()
        {
            IsPrintingBatch = false;
            await _labelPrinterService.DropAllJobsAsync();
        }
        [RelayCommand]
        private void OpenVariantsDialog() => IsVariantsDialogOpen = true;
        [RelayCommand]
        private void CloseVariantsDialog() => IsVariantsDialogOpen = false;
        /// <summary>
        /// A new variant copies attribute keys and values from the first variant. The first two
        /// dictionary entries take precedence over Attribute1Key, so a first variant with {Color:
        /// Red, Size: M} yields keys Color and Size prefilled with Red and M. With no variants,
        /// both stay null.
        /// </summary>
        [RelayCommand]
        private void AddVariant()
        {
            string? attr1Key = null, attr1Value = null;
            string? attr2Key = null, attr2Value = null;
            if (Variants.Count > 0)
            {
                var firstVariant = Variants[0];
                attr1Key = firstVariant.Attribute1Key;
                var attrsDict = firstVariant.Attributes;
                if (attrsDict.Count > 0)
                {
                    var firstKvp = attrsDict.First();
                    attr1Key = firstKvp.Key;
                    attr1Value = firstKvp.Value;

                    if (attrsDict.Count > 1)
                    {
                        var secondKvp = attrsDict.ElementAt(1);
                        attr2Key = secondKvp.Key;
                        attr2Value = secondKvp.Value;
                    }
                }
            }
            var newVariant = new VariantRowViewModel
            {
                IsSkuPreview = IsSkuPreview,
                IsStockTracked = IsStockTracked,
                IsManualBarcode = IsManualBarcodeMode,
                ProductHasImage = HasImage,
                SizeGroupHint = SizeGroupHint,
                VariantNameLabel = VariantNameLabel,
                Attribute1Key = attr1Key,
                Attribute2Key = attr2Key,
                RetailPricePerGram = RetailPricePerGram,
                RetailPricePerGram24K = RetailPricePerGram24K,
                WholesalePricePerGram = WholesalePricePerGram,
                WholesalePricePerGram24K = WholesalePricePerGram24K,
                LaborFeePerGram = LaborFeePerGram,
                SalePricePerGram24K = SalePricePerGram24K,
                IsGlobalRetailEnabled = IsRetailActive,
                IsGlobalWholesaleEnabled = IsWholesaleActive
            };
            if (attr1Key != null) newVariant.SetAttribute(attr1Key, attr1Value ?? string.Empty);
            if (attr2Key != null) newVariant.SetAttribute(attr2Key, attr2Value ?? string.Empty);
            // Clears any default units, then clones every parent unit so the variant starts with
            // the product's unit structure.
            newVariant.Units.Clear();
            foreach (var unit in Units)
            {
                newVariant.Units.Add(newVariant.CreateChildUnit(unit.UnitName, unit.BasePricePerGram, unit.UnitWeightInBaseUnit, unit.ConversionFactor, unit.IsBaseUnit));
            }
            // Listeners are attached before the row is added and its SKUs are regenerated.
            AttachVariantListeners(newVariant);
            Variants.Add(newVariant);
            RegenerateVariantsSkusFromRow(newVariant);
            // Quantity is re-announced so bindings re-read it after a variant is added.
            OnPropertyChanged(nameof(Quantity));
            UpdateVariantsSummary();
            // Every variant is revalidated, not only the new row, before SaveCommand is
            // re-queried.
            foreach (var variant in Variants)
            {
                variant.ValidateVariantBarcode();
                variant.ValidateVariantSku();
            }
            SaveCommand.NotifyCanExecuteChanged();
        }
        [RelayCommand]
        private async Task PrintNextBatchAsync()
        {
            // Completing with true resumes the paused loop in ConfirmPrintLabelsAsync; with no
            // pending wait, this does nothing.
            if (_batchPrintTcs != null && !_batchPrintTcs.Task.IsCompleted)
            {
                _batchPrintTcs.TrySetResult(true);
            }
            await Task.CompletedTask;
        }
        [RelayCommand]
        private async Task ReprintLastBatchAsync()
        {
            if (!IsLabelPrinterConfigured)
            {
                ErrorMessage = "الرجاء إعداد طابعة الليبل أولاً.";
                return;
            }

            // Reprints outside the batch loop, reusing the last batch count. A missing or zero
            // count enqueues nothing.
            var lastCount = UnitsBatchCounts.LastOrDefault();
            if (lastCount > 0)
            {
                await EnqueueBatchAsync(overrideCount: lastCount);
            }
        }
        [RelayCommand]
        private async Task StopPrintingAsync()
        {
            // The flag is set before jobs are dropped, so the print loop sees it as soon as its
            // current EnqueueBatchAsync returns.
            _stopPrintingRequested = true;
            IsPrintingBatch = false;

            await _labelPrinterService.DropAllJobsAsync();

            if (_batchPrintTcs != null && !_batchPrintTcs.Task.IsCompleted)
            {
                // Completing with false releases a loop that is paused between batches.
                _batchPrintTcs.TrySetResult(false);
            }

            // In variant print mode, stopping also leaves that mode and closes the view.
            if (IsVariantPrintMode)
            {
                IsVariantPrintMode = false;
                Closed();
            }
        }
        /// <summary>
        /// This and the three handlers below only re-query SaveCommand, so any edit inside a unit,
        /// extra-barcode, variant or variant-unit row re-evaluates CanSave.
        /// </summary>
        private void OnUnitPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            SaveCommand.NotifyCanExecuteChanged();
        }
        private void OnAdditionalBarcodePropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            SaveCommand.NotifyCanExecuteChanged();
        }
        private void OnVariantPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            SaveCommand.NotifyCanExecuteChanged();
        }
        private void OnVariantUnitPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            SaveCommand.NotifyCanExecuteChanged();
        }
    }
}
