/*
 * Fills the product add/edit form with its lookup data, variant rows and settings-driven flags.
 * `LoadDataAsync` seeds from the existing product if one is pending, starts nine lookups in
 * parallel and awaits them all. It then fills the colour, brand, category and variant collections
 * and restores the brand and category text after queued UI work has run. It finishes by resolving
 * size groups for the typed category path. `LoadSizeOptionsInternalAsync` shares a generation
 * counter, so only the newest call applies its results.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Application.Services;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.Services.Dialogs;
using JalneVik.Desktop.ViewModels;

namespace JalneVik.Desktop.ViewModels.Products
{
    public partial class AddEditProductViewModel : ViewModelBase
    {
        private List<SizeGroup> _sizeGroups = new();
        private List<Category> _categories = new();
        /// <summary>
        /// Category whose size groups were last applied to the variants; it separates a real
        /// category change from reloading the same category.
        /// </summary>
        private int? _sizeGroupAssignCategoryId;
        /// <summary>
        /// Raised by each size-option load; a load whose captured value no longer matches drops its
        /// results.
        /// </summary>
        private int _categorySelectionGeneration;

        [RelayCommand]
        private async Task LoadDataAsync()
        {
            // Seeding must come first because `variantTask` below reads `_seedProduct?.Id`; a new
            // product passes 0 instead.
            if (IsEditMode && !_seeded && _pendingLoadProductId.HasValue)
                await SeedFromExistingProductAsync(_pendingLoadProductId.Value);

            var unitTask = UnitOfMeasureService.GetActiveAsync();
            var sizeGroupTask = SizeService.GetActiveSizeGroupsAsync();
            var categoryTask = CategoryService.GetActiveByPathAsync();
            var sizeOptionsTask = SizeService.GetActiveOptionsAsync();
            // Reads the settings in its own DI scope on a thread-pool thread, where blocking on
            // the async calls with `GetResult` does not hold the UI thread.
            var printLabelSettingTask = Task.Run(() =>
            {
                using var scope = App.Services.CreateScope();
                var settings = scope.ServiceProvider.GetRequiredService<ISettingsService>();
                var binding = scope.ServiceProvider.GetRequiredService<IAppSettingsBinding>();
                return new
                {
                    printer = settings.GetSettingValueAsync("LabelPrinterName").GetAwaiter().GetResult(),
                    askFirst = settings.GetSettingValueAsync("AskLabelCountOnAdd").GetAwaiter().GetResult(),
                    quickPrompt = AppSettingPolicy.IsAskForQuickAddPrintLabel(binding)
                };
            });
            var featureModeTask = AppSettingPolicy.GetFeatureModeAsync();
            var colorTask = ColorService.GetActiveAsync();
            var variantTask = ProductVariantService.GetByProductIdAsync(_seedProduct?.Id ?? 0);
            var brandTask = BrandService.GetActiveAsync();
            // After this all tasks are complete, so the `.Result` reads below do not block.
            await Task.WhenAll(unitTask, sizeGroupTask, categoryTask, sizeOptionsTask, printLabelSettingTask, featureModeTask, colorTask, variantTask, brandTask);

            var labelSetting = printLabelSettingTask.Result;
            IsLabelPrinterConfigured = !string.IsNullOrEmpty(labelSetting.printer);
            IsReferenceFieldVisible = _showReferenceField;
            // Any non-empty value other than "False" (any case) counts as on; for example "yes"
            // enables it and "false" disables it. A printer name and the print-center feature are
            // also required.
            IsPrintQuestionEnabled =
                !string.IsNullOrEmpty(labelSetting.askFirst)
                && !string.Equals(labelSetting.askFirst, bool.FalseString, StringComparison.OrdinalIgnoreCase)
                && IsLabelPrinterConfigured
                && BusinessFeatures.Instance.UsesPrintCenter;
            // Unlike the check above, this needs the exact text "True", so "true" in lower case
            // leaves the prompt off.
            IsQuickButtonPromptEnabled =
                !string.IsNullOrEmpty(labelSetting.quickPrompt) && labelSetting.quickPrompt == true.ToString();

            _sizeGroups = sizeGroupTask.Result;
            _categories = categoryTask.Result;
            var colors = colorTask.Result;
            var brands = brandTask.Result;
            ColorOptions.Clear();
            foreach (var color in colors)
                ColorOptions.Add(color);
            // Variants whose colour is no longer active are collected so that colour can be
            // appended and their rows can still show it.
            var existingVariants = variantTask.Result
                .Where(v =>
                    v.Color is not null
                    && ColorOptions.All(active => active.Id != v.ColorId))
                .ToList();
            // Re-checked because two variants may share the same inactive colour; only the first
            // adds it.
            foreach (var variant in existingVariants)
                if (ColorOptions.All(c => c.Id != variant.ColorId))
                    ColorOptions.Add(variant.Color!);
            BrandOptions.Clear();
            // An inactive brand is kept only when it is this product's current brand; suggestions
            // below list active brands only.
            foreach (var brand in brands.Where(b => b.IsActive || b.Id == _seedProduct?.BrandId))
                BrandOptions.Add(brand);
            BrandSuggestions.Clear();
            foreach (var brand in BrandOptions.Where(b => b.IsActive))
                BrandSuggestions.Add(brand.Name);
            // If the product's brand is not among the options, the box starts empty.
            BrandText = _seedProduct?.BrandId is { } brandId
                ? BrandOptions.FirstOrDefault(b => b.Id == brandId)?.Name ?? string.Empty
                : string.Empty;
            _originalBrandText = BrandText;
            var brandTextAfterInit = BrandText;
            if (brandTextAfterInit.Length > 0)
            {
                // The brand text is restored twice, once at Loaded priority and again after 150
                // ms, each time only if it has changed by then. `IsBrandReady` turns true only
                // after the second pass.
                Dispatcher.UIThread.Post(() =>
                {
                    if (BrandText != brandTextAfterInit)
                        BrandText = brandTextAfterInit;
                }, DispatcherPriority.Loaded);
                DispatcherTimer.RunOnce(() =>
                {
                    if (BrandText != brandTextAfterInit)
                        BrandText = brandTextAfterInit;
                    IsBrandReady = true;
                }, TimeSpan.FromMilliseconds(150));
            }
            else
            {
                IsBrandReady = true;
            }

            Variants.Clear();
            foreach (var variant in variantTask.Result)
            {
                var row = CreateVariantRow();
                row.Id = variant.Id;
                row.Barcode = variant.Barcode;
                // Keeps up to three sizes in order, skipping nulls; Size "M", Size2 null and Size3
                // "L" give ["M", "L"].
                row.PendingSizes = new[] { variant.Size, variant.Size2, variant.Size3 }
                    .Where(size => size is not null)
                    .Select(size => size!)
                    .ToList();
                // Prefers the matching `ColorOptions` instance so the selection matches a list
                // item, falling back to the variant's own colour object.
                row.SelectedColor = variant.Color is null
                    ? null
                    : ColorOptions.FirstOrDefault(c => c.Id == variant.ColorId) ?? variant.Color;
                row.QuantityText = variant.Quantity.ToString(AppFormatPolicy.QuantityDisplayFormat, CultureInfo.InvariantCulture);
                // A minimum stock of zero is shown as a blank field.
                row.MinStockText = variant.MinStockLevel == 0
                    ? ""
                    : variant.MinStockLevel.ToString(AppFormatPolicy.QuantityDisplayFormat, CultureInfo.InvariantCulture);
                row.RetailText = variant.RetailPrice?.ToString(AppFormatPolicy.MoneyFormat, CultureInfo.InvariantCulture) ?? "";
                row.WholesaleText = variant.WholesalePrice?.ToString(AppFormatPolicy.MoneyFormat, CultureInfo.InvariantCulture) ?? "";
                row.PurchaseText = variant.PurchasePrice?.ToString(AppFormatPolicy.MoneyFormat, CultureInfo.InvariantCulture) ?? "";
                // Default prices are used only when all three price texts are empty; a purchase
                // price alone turns this off.
                row.UseDefaultPrices = string.IsNullOrWhiteSpace(row.RetailText)
                    && string.IsNullOrWhiteSpace(row.WholesaleText)
                    && string.IsNullOrWhiteSpace(row.PurchaseText);
                row.IsActive = variant.IsActive;
                Variants.Add(row);
            }
            HasVariants = Variants.Count > 0;

            // The category text is set only when the stored category is among the active
            // categories loaded.
            if (_seedProduct?.CategoryId is { } seedCatId)
            {
                var match = _categories.FirstOrDefault(c => c.Id == seedCatId);
                if (match is not null)
                {
                    CategoryText = match.PathDisplay;
                    _originalCategoryText = match.PathDisplay;
                }
            }

            if (_seedProduct is null)
            {
                IsRetailActive = _defaultActivateRetailOnAdd;
                IsWholesaleActive = _defaultActivateWholesaleOnAdd;
                // Stock tracking is forced on unless `OrderDetailsBusiness` is set, in which case
                // the configured default applies.
                IsStockTracked = !OrderDetailsBusiness || _defaultIsStockTrackedOnAdd;
                ApplyStockTrackingUi();
            }

            CategoryPathSuggestions.Clear();
            foreach (var cat in _categories)
                CategoryPathSuggestions.Add(cat.PathDisplay);

            // Re-apply the category path once the pending UI work has settled.
            if (!string.IsNullOrEmpty(CategoryText))
            {
                var pathToRestore = CategoryText;
                // Background priority runs after the pending UI work, putting the path back if it
                // was changed meanwhile.
                Dispatcher.UIThread.Post(() => CategoryText = pathToRestore, DispatcherPriority.Background);
            }

            IsCategoryDataLoaded = true;

            // Runs after the flag above so size groups are resolved against the loaded categories.
            await LoadSizeOptionsInternalAsync();

            RefreshValidationState();
        }

        private async Task LoadSizeOptionsInternalAsync()
        {
            // Captures this call's generation; a later call raises the counter and makes this one
            // stop at the checks below.
            var myGen = ++_categorySelectionGeneration;
            CategoryText = CategoryText.Trim();
            var text = CategoryText;
            // Only a case-insensitive match of the whole trimmed path selects a category.
            var matchedCategory = _categories.FirstOrDefault(c =>
                string.Equals(c.PathDisplay, text, StringComparison.OrdinalIgnoreCase));

            var nextSizeGroups = await SizeService.GetActiveSizeGroupsAsync(matchedCategory?.Id);
            // Another load started during the await, so its results win and this one stops.
            if (myGen != _categorySelectionGeneration)
                return;
            _sizeGroups = nextSizeGroups;

            await Dispatcher.UIThread.InvokeAsync(() =>
            {
                // Checked again because a newer load may start before this UI-thread callback
                // runs.
                if (myGen != _categorySelectionGeneration)
                    return;
                CanEditVariants = matchedCategory is not null;
                if (matchedCategory is null)
                    IsVariantsDialogOpen = false;

                // On the first load with category 5 the stored id is null, so sizes are reassigned
                // and the id becomes 5. Re-entering the same path later gives false, and unmatched
                // text gives true. Clearing the text gives false and resets the id to null.
                var isUserChange = !string.IsNullOrEmpty(text)
                    && (matchedCategory is null || _sizeGroupAssignCategoryId != matchedCategory.Id);
                if (isUserChange)
                    AssignSizesToAllVariants(clearIncompatible: true);
                if (matchedCategory is not null)
                    _sizeGroupAssignCategoryId = matchedCategory.Id;
                else if (string.IsNullOrEmpty(text))
                    _sizeGroupAssignCategoryId = null;
                // Lists the group names, or explains that there are none, worded by whether a
                // category path was typed.
                SizeGroupHint = _sizeGroups.Count > 0
                    ? string.Format(T("Products_GroupsMessageFormat"), string.Join(", ", _sizeGroups.Select(g => g.Name)))
                    : string.IsNullOrEmpty(text) ? T("Products_NoCategoryGroups") : T("Products_NoGroupsForCategory");
                RefreshValidationState();
            });
            // Column visibility is updated after the size groups and hint are applied.
            await LoadSizeColumnVisibilityAsync();
        }

        // --- Variant Dialog Commands ---
        [RelayCommand]
        private void AddVariant()
        {
            // The new row changes how many rows exist, so the remove command is told to re-check
            // whether it can run.
            Variants.Add(CreateVariantRow());
            ((RelayCommand<VariantRowViewModel>)RemoveVariantCommand).NotifyCanExecuteChanged();
        }

    }
}
