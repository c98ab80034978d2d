/*
 * Loads the data the point-of-sale screen shows: the store name and logo, the product grid for one
 * category, the charge choices and, at startup, the quick buttons, shortcuts, chips, payment
 * settings and suspended invoices. LoadProductsAsync is the entry point. It builds
 * _allQuickButtons once, and LoadCategoryProductsAsync later filters that list by category. Either
 * the whole grid is paged, or, with section tabs, the store name and order-detail options load
 * before the first section page. Failures are turned into a status message, a toast or a log
 * warning and are not rethrown.
 */
using Avalonia;
using Avalonia.Controls;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.QuickButtons;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using JalneVik.Core.Interfaces;
using Avalonia.Media.Imaging;
using Serilog;

namespace JalneVik.Desktop.ViewModels.POS
{
    public partial class PosViewModel : ViewModelBase
    {
        /// <summary>
        /// Tries three sources in order and stops at the first hit: a variant whose product is set
        /// (only when variants are in use and the service exists), then a direct product barcode
        /// lookup, and then a text search that must return a product whose barcode matches exactly,
        /// ignoring case.
        /// </summary>
        private async Task<bool> CanUseBarcodeFromCenterSearchAsync(string barcode)
        {
            if (BusinessFeatures.Instance.UsesVariants
                && VariantService is { } variantService
                && (await variantService.GetByBarcodeAsync(barcode))?.Product is not null)
                return true;

            return await _productService.GetByBarcodeAsync(barcode) is not null
                || (await _productService.SearchAsync(barcode, false)).Any(product =>
                    string.Equals(product.Barcode, barcode, StringComparison.OrdinalIgnoreCase));
        }

        private async Task LoadStoreIdentityAsync()
        {
            try
            {
                var storedName = await _settingsService.GetSettingAsync(AppSettingsKeys.PrinterStoreName);
                // The printer store name wins, and a blank or whitespace value falls back to the
                // localized default.
                StoreName = !string.IsNullOrWhiteSpace(storedName)
                    ? storedName
                    : LocalizationService.Instance.Get(AppSettingsKeys.StoreName);

                var logoPath = await _settingsService.GetSettingAsync(AppSettingsKeys.PrinterLogoPath);
                // If the path is empty or the file is missing, StoreLogo keeps whatever value it
                // already had.
                if (!string.IsNullOrWhiteSpace(logoPath) && File.Exists(logoPath))
                {
                    try
                    {
                        using var stream = File.OpenRead(logoPath);
                        StoreLogo = new Bitmap(stream);
                    }
                    catch
                    {
                        // An unreadable image clears the logo without affecting the store name
                        // that was already set.
                        StoreLogo = null;
                    }
                }
            }
            catch
            {
                // A settings failure still leaves a usable name, and the logo is not touched.
                StoreName = LocalizationService.Instance.Get(AppSettingsKeys.StoreName);
            }
        }

        private async Task LoadCategoryProductsAsync(int categoryId)
        {
            try
            {
                // Buttons already placed for this category are kept, and their product ids are
                // collected so those products are not added a second time below.
                var categoryButtons = _allQuickButtons
                    .OfType<PosButtonItem>()
                    .Where(b => b.Button?.CategoryId == categoryId)
                    .ToList();
                var placedProductIds = categoryButtons
                    .Where(b => b.Button?.ProductId is not null)
                    .Select(b => b.Button!.ProductId!.Value)
                    .ToHashSet();

                var products = (await _productService.GetAllAsync())
                    .Where(p => p.CategoryId == categoryId && !placedProductIds.Contains(p.Id))
                    .OrderBy(p => p.Name);

                // The user may have switched category while the products loaded, so a result for a
                // category that is no longer active is dropped instead of overwriting the newer
                // grid.
                if (ActiveCategoryFilterId != categoryId)
                    return;

                var grid = new List<PosGridItemBase>(categoryButtons);
                // Generated buttons continue the numbering after the placed ones: with 3 placed
                // buttons, the first unplaced product gets badge 4, the next gets 5, and so on.
                var badgeNumber = categoryButtons.Count + 1;
                foreach (var product in products)
                {
                    // Each unplaced product becomes a temporary button view model in name order,
                    // and a null wholesale price becomes 0.
                    var buttonVm = new QuickButtonViewModel(new QuickButton
                    {
                        Name = product.Name,
                        Label = product.Name,
                        RetailPrice = product.RetailPrice,
                        WholesalePrice = product.WholesalePrice ?? 0,
                        Color = "#3B82F6",
                        ProductId = product.Id,
                        Product = product,
                        IsActive = true
                    }, true)
                    {
                        BadgeNumber = badgeNumber++
                    };
                    grid.Add(new PosButtonItem { ButtonVm = buttonVm });
                }

                // Headers go in at index 0 so they come before every button.
                if (UseSectionTabs)
                    grid.InsertRange(0, BuildSectionHeaders(categoryId));

                ApplyGridPage(grid);
            }
            catch (Exception ex)
            {
                // On failure the current grid stays as it was, and the user only sees a toast.
                _dialogService.ShowToast(LocalizationService.Instance.Get("S.pos.ErrorTitle"), _errorHandler.GetFriendlyMessage(ex), NotificationType.Error);
            }
        }

        private async Task LoadChargeChoicesAsync()
        {
            if (!UsesOrderDetails) return;

            try
            {
                // The service is resolved from App.Services on the first call and cached. If it
                // cannot be resolved, ChargeChoices is left unchanged.
                _chargeTypeService ??= App.Services?.GetService(typeof(IChargeTypeService)) as IChargeTypeService;
                if (_chargeTypeService is null) return;

                var chargeTypes = await _chargeTypeService.GetAllAsync();
                // Kind and colour come from matching the type name against two fixed names, and
                // any other name becomes Deferred. The Code is the id as text.
                ChargeChoices = new ObservableCollection<ChargeChoice>(chargeTypes.Select(t => new ChargeChoice
                {
                    Id = t.Id,
                    Name = t.Name,
                    Code = t.Id.ToString(),
                    Color = t.Name == "مجاني" ? "#10B981"
                        : t.Name == "حجز مقدم" ? "#F97316"
                        : "#2563EB",
                    Kind = t.Name == "مجاني" ? ChargeChoiceKind.Free
                        : t.Name == "حجز مقدم" ? ChargeChoiceKind.Deposit
                        : ChargeChoiceKind.Deferred
                }));
                HasChargeChoices = ChargeChoices.Count > 0;
            }
            catch (Exception ex)
            {
                // A failure is only logged, so any earlier choices and HasChargeChoices stay as
                // they were.
                Log.Warning(ex, LocalizationService.Instance.Get("S.pos.ChargeChoicesLoadFailed"));
            }
        }

        // ───── Data loading ─────

        private async void LoadProductsAsync()
        {
            // Because the method is async void, every exception has to be caught here, or it would
            // escape to the caller's synchronization context.
            try
            {
                // The stopwatch marks the load, build and ready times that are written to the grid
                // diagnostics.
                var diagnostics = System.Diagnostics.Stopwatch.StartNew();
                PosGridDiagnostics.ResetPictures();

                var quickButtons = await _quickButtonService.GetAllAsync();
                var loadedAt = diagnostics.ElapsedMilliseconds;
                _allQuickButtons = BuildDisplayGrid(quickButtons);
                var builtAt = diagnostics.ElapsedMilliseconds;
                PosGridDiagnostics.Write(LocalizationService.Instance.GetFormatted("S.pos.GridLoadDiag", new object?[] { quickButtons.Count, loadedAt, _allQuickButtons.Count, builtAt, PosGridDiagnostics.Memory() }));
                // Shortcuts are named buttons that are neither go nor back-page buttons and sit in
                // GridPosition 0 to 17, the same 18 slots as the page size set below.
                CategoryShortcuts = quickButtons.Where(b =>
                        !string.IsNullOrWhiteSpace(b.Name)
                        && !PosButtonItem.IsGoButton(b.Name)
                        && b.Name != LocalizationService.Instance.Get("S.pos.BackPage")
                        && b.GridPosition >= 0 && b.GridPosition < 18).ToList();
                CategoryChips = BuildCategoryChips(quickButtons);
                HasCategoryChips = CategoryChips.Any();

                // Select the first visible section and render only its first screen. Other
                // sections' C# objects are already prepared and appear on navigation/search.
                if (UseSectionTabs)
                {
                    await EnsureStoreNameLoadedAsync();
                    if (BusinessFeatures.Instance.UsesOrderDetails)
                    {
                        await LoadChargeChoicesAsync();
                        await LoadCustomersAndRepsAsync();
                        await LoadOrderDetailOptionsAsync();
                    }
                    // Section tabs replace the chips, so the chips are hidden even though they
                    // were built just above.
                    HasCategoryChips = false;
                    ActiveCategoryFilterId = -1;
                    await LoadPageProductItemsAsync(-1);
                }
                else
                {
                    // A null filter means no category, so the full button list is paged.
                    ActiveCategoryFilterId = null;
                    ApplyGridPage(_allQuickButtons);
                }

                var gridReadyAt = diagnostics.ElapsedMilliseconds;
                // The page size and the ready timing are set at background priority after the grid
                // work has been queued. The task is not awaited, so the settings load goes on at
                // once.
                _ = Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
                {
                    PosGridPageSize = 18;
                    PosGridDiagnostics.Write(LocalizationService.Instance.GetFormatted("S.pos.GridReadyDiag", new object?[] { gridReadyAt, diagnostics.ElapsedMilliseconds }));
                }, Avalonia.Threading.DispatcherPriority.Background);

                // Rounding defaults to off, and the step is always 5. App.IsRoundingEnabled
                // mirrors the flag for code outside this view model.
                var rounding = await _settingsService.GetSettingAsync<bool>(AppSettingsKeys.RoundToNearest5, false);
                _isRoundingEnabled = rounding;
                App.IsRoundingEnabled = _isRoundingEnabled;
                _roundingStep = 5m;

                var cashPaymentAccount = await _settingsService.GetSettingAsync(AppSettingsKeys.CashPaymentAccount);
                // Only the exact spellings listed match. "cash" gives Cash and "card" gives Card,
                // while "CARD", null or any other value gives Credit.
                _cashPaymentAccount = cashPaymentAccount == "Cash" || cashPaymentAccount == "cash" || cashPaymentAccount == "CASH"
                    ? "Cash"
                    : cashPaymentAccount == "Card" || cashPaymentAccount == "card"
                        ? "Card"
                        : "Credit";

                var paymentTypeValue = await _settingsService.GetSettingAsync(AppSettingsKeys.DefaultPaymentTypeId);
                // This uses the same mapping as the cash payment account, so a missing or
                // unrecognized default payment type ends up as Credit.
                _defaultPaymentType = paymentTypeValue == "Cash" || paymentTypeValue == "cash" || paymentTypeValue == "CASH"
                    ? "Cash"
                    : paymentTypeValue == "Card" || paymentTypeValue == "card"
                        ? "Card"
                        : "Credit";

                var suspended = await _invoiceService.GetSuspendedInvoicesAsync();
                SuspendedInvoices = new ObservableCollection<SuspendedInvoice>(suspended);
                HasSuspendedInvoices = SuspendedInvoices.Any();

                // These notifications run after the settings load so that the numpad and
                // document-action states reflect the values loaded above.
                OnPropertyChanged(nameof(IsNumpadButtonSelected));
                NotifyDocumentActionStates();

            }
            catch (Exception ex)
            {
                // A failure at any step skips every later step, so the settings or invoices may
                // stay unloaded while the user sees the friendly message.
                StatusMessage = _errorHandler.GetFriendlyMessage(ex);
            }
        }
    }
}
