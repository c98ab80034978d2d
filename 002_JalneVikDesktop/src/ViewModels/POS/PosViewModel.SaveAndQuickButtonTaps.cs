/*
 * Saves the current cart as an unpaid proforma invoice, printed on an A4 printer or exported to a
 * PDF path, and turns quick-button taps into staged and added cart items. It also loads station,
 * table and rounding state. The three tap commands share one order: drop a null button, let
 * barcode quantity mode take the tap, flush any already staged item through AddItemAsync, send
 * variant products to the variant picker, and only then stage and add the tapped product. They
 * work on shared state: the staged item, InvoiceItems, StatusMessage and the search state.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using CommunityToolkit.Mvvm.Messaging;
using JalneVik.Desktop.ViewModels.QuickButtons;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Desktop.ViewModels;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.Messages;
using App = JalneVik.Desktop.App;
using PriceType = JalneVik.Core.Enums.PriceType;
using JalneVik.Core.Constants;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.ViewModels.POS
{
    public partial class PosViewModel : ViewModelBase
    {
        [RelayCommand]
        private async Task SaveInvoice()
        {
            // Saving runs only when the business uses proformas and CanSaveProforma allows it. The
            // invoice is built from the cart without clearing it, with IsPaid false and
            // AffectsCashDrawer false.
            if (!BusinessFeatures.Instance.UsesProforma || !CanSaveProforma)
                return;

            // An empty cart saves nothing and only shows a warning toast.
            if (!InvoiceItems.Any())
            {
                _dialogService.ShowToast(L("ProformaNotWaitingCustomer"), L("ProformaCannotSaveMessage"), NotificationType.Warning);
                return;
            }

            try
            {
                // The TryParse results are not checked, so text that fails to parse gives 0; a
                // blank percentage field therefore counts as no percentage discount.
                decimal.TryParse(DiscountAmountText, System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out var discAmt);
                decimal.TryParse(DiscountPercentageText, System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out var discPct);

                var discType = JalneVik.Core.Entities.DiscountType.None;
                var rawDiscountTotal = DiscountValue;
                // Loyalty part is the fixed loyalty total plus a percentage of the subtotal,
                // rounded to cents with midpoints away from zero. Example: 1.00 + 200 × 2.5% =
                // 6.00, and 0.125 becomes 0.13; no more than the totals took off, as the saved sale.
                var autoLoyaltyDiscount = Math.Min(rawDiscountTotal, Math.Round(
                    _savedLoyaltyDiscountAmount + (SubTotal * (_savedLoyaltyDiscountPercentage / 100m)),
                    2,
                    MidpointRounding.AwayFromZero));
                // The manual discount is what is left of the total discount after the loyalty
                // part. Example: total discount 10.00 and loyalty 6.00 give 4.00.
                var manualDiscount = rawDiscountTotal - autoLoyaltyDiscount;
                // The clamp keeps a negative remainder from being stored as a manual discount.
                if (manualDiscount < 0) manualDiscount = 0;

                // A percentage wins over an amount when both apply; with neither, the type stays
                // None.
                if (discPct > 0) discType = JalneVik.Core.Entities.DiscountType.Percentage;
                else if (manualDiscount > 0) discType = JalneVik.Core.Entities.DiscountType.Amount;

                // The invoice number comes from the local clock down to the millisecond, with FFF
                // dropping trailing zeros. The user id falls back to 0 when nobody is signed in.
                var invoice = new JalneVik.Core.Entities.Invoice
                {
                    InvoiceNumber = "I-" + DateTime.Now.ToString("yyyyMMdd-HHmmssFFF"),
                    Date = DateTime.Now,
                    UserId = _authService.CurrentUser?.Id ?? 0,
                    CustomerId = SelectedCustomer?.Id,
                    SubTotal = SubTotal,
                    DiscountAmount = manualDiscount,
                    DiscountPercentage = discPct,
                    DiscountType = discType,
                    LoyaltyDiscount = autoLoyaltyDiscount,
                    Total = Total,
                    PaymentType = SelectedPaymentType,
                    PaymentMethod = SelectedPaymentMethod,
                    AffectsCashDrawer = false,
                    OrderType = GetSelectedOrderType(),
                    TableName = GetSelectedTableName(),
                    ExtraChargeAmount = ChargeAmount,
                    ExtraChargeLabel = GetManualExtraChargeLabel(),
                    ExtraChargeProfit = GetManualExtraChargeProfit(),
                    Charges = BuildInvoiceCharges(),
                    Status = JalneVik.Core.Enums.InvoiceStatus.Completed,
                    IsPaid = false,
                    User = _authService.CurrentUser,
                    Customer = SelectedCustomer,
                    Items = InvoiceItems.Select(BuildDetailedInvoiceItem).ToList()
                };

                // A configured A4 printer prints the invoice at once; otherwise the user picks
                // where to write a PDF.
                if (IsA4PrinterConfigured)
                {
                    await _a4InvoicePrintService.PrintA4InvoiceAsync(invoice, true);
                    _dialogService.ShowToast(L("InvoiceSavedTitle"), L("InvoiceSavedMessage"), NotificationType.Success);
                }
                else
                {
                    var lang = _localizationService.CurrentLanguage;

                    // The default file name joins the localized archive title, the invoice number
                    // and the date as dd-MM-yyyy, for example
                    // "<title>-I-20240105-1030001-05-01-2024.pdf".
                    var defaultFileName = $"{_localizationService.Get("ExportArchiveTitle", lang)}-{invoice.InvoiceNumber}-{invoice.Date:dd-MM-yyyy}.pdf";
                    var filePath = await _dialogService.SaveFilePickerAsync(
                        L("ExportArchiveSaveTitle"),
                        defaultFileName,
                        new[] { ".pdf" });

                    // A cancelled picker returns no path, so nothing is exported and no toast
                    // appears.
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        await _a4InvoicePrintService.ExportA4InvoiceToPdfAsync(invoice, filePath, true);
                        _dialogService.ShowToast(L("InvoiceSavedTitle"), L("InvoiceSavedMessage"), NotificationType.Success);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure while building, printing or exporting is logged and shown as a
                // friendly toast, and the command does not rethrow.
                Serilog.Log.Error(ex, "Failed to save invoice");
                _dialogService.ShowToast(L("ErrorTitle"), _errorHandler.GetFriendlyMessage(ex), NotificationType.Error);
            }
        }

        [RelayCommand]
        private async Task TapButton(QuickButtonViewModel button)
        {
            // A button with no QuickButton behind it is ignored.
            if (button?.QuickButton == null) return;
            // A tap refused at the tile (a sold-out product, a tile menu just shown) stages nothing.
            if (IsTileTapBlocked(button)) return;

            // A category tile chooses its category (a second tap clears it); it is no product.
            if (button.QuickButton.IsCategoryButton)
            {
                SelectCategoryHeader(new PosSectionHeaderItem { CategoryButton = button.QuickButton });
                return;
            }
            
            // When barcode quantity mode takes the tap, nothing is staged.
            if (TryEnterBarcodeQuantityMode(button))
                return;
            
            // A product already staged is added first. If it is still staged afterwards, the add
            // did not go through, so the tap stops rather than replace it.
            if (HasStagedItem)
            {
                await AddItemAsync();
                if (HasStagedItem)
                    return;
            }

            // A product sold in variants is added through the variant picker, as from the search.
            if (button.QuickButton.Product is { } product && RequiresVariantPick(product))
            {
                await PickVariantAsync(product, SaleMode);
                return;
            }

            // The product is staged and added at once, at the current SaleMode price.
            StageProduct(button.QuickButton, button.Thumbnail);
            StatusMessage = string.Format(L("StatusSelectedFormat"), button.QuickButton.Name);
            await AddItemAsync();
        }

        [RelayCommand]
        private async Task TapLongPressRetail(QuickButtonViewModel button)
        {
            // This long-press skips the blocked-tile and category checks that a plain tap makes,
            // and forces the retail price.
            if (button?.QuickButton == null) return;

            if (TryEnterBarcodeQuantityMode(button))
                return;

            if (HasStagedItem)
            {
                await AddItemAsync();
                if (HasStagedItem)
                    return;
            }

            // A product sold in variants is added through the variant picker, at this price.
            if (button.QuickButton.Product is { } product && RequiresVariantPick(product))
            {
                await PickVariantAsync(product, PriceType.Retail);
                return;
            }

            StageProduct(button.QuickButton, button.Thumbnail);
            // The price type must be set before RecomputeStagedPriceFromQuantity, so the recompute
            // uses the retail price.
            StagedPriceType = PriceType.Retail;
            RecomputeStagedPriceFromQuantity();
            ClearSearchState();
            StatusMessage = string.Format(L("StatusRetailPricingFormat"), button.QuickButton.Name);
            await AddItemAsync();
            // After the add, focus goes back to the search box through the messenger.
            WeakReferenceMessenger.Default.Send(new FocusSearchBoxMessage());
        }

        [RelayCommand]
        private async Task TapLongPressWholesale(QuickButtonViewModel button)
        {
            if (button?.QuickButton == null) return;

            if (TryEnterBarcodeQuantityMode(button))
                return;

            // A linked product decides through its own IsWholesaleActive flag. An unlinked button
            // counts as wholesale only when its own wholesale price is above zero.
            var hasWholesale = false;
            if (button.QuickButton.Product != null)
            {
                hasWholesale = button.QuickButton.Product.IsWholesaleActive;
            }
            else
            {
                // Unlinked button — fall back to button's own wholesale price
                hasWholesale = button.QuickButton.WholesalePrice > 0;
            }

            // This check runs before any staged item is flushed, so a refused wholesale long-press
            // leaves the pending item untouched.
            if (!hasWholesale)
            {
                StatusMessage = L("StatusNoWholesaleOverride");
                return;
            }

            if (HasStagedItem)
            {
                await AddItemAsync();
                if (HasStagedItem)
                    return;
            }

            // A product sold in variants is added through the variant picker, at this price.
            if (button.QuickButton.Product is { } product && RequiresVariantPick(product))
            {
                await PickVariantAsync(product, PriceType.Wholesale);
                return;
            }

            StageProduct(button.QuickButton, button.Thumbnail);
            // The wholesale price type is set before the recompute, for the same reason as in the
            // retail long-press.
            StagedPriceType = PriceType.Wholesale;
            RecomputeStagedPriceFromQuantity();
            ClearSearchState();
            StatusMessage = string.Format(L("StatusWholesalePricingFormat"), button.QuickButton.Name);
            await AddItemAsync();
            WeakReferenceMessenger.Default.Send(new FocusSearchBoxMessage());
        }

        private async Task LoadStationStateAsync()
        {
            // Station state matters only when order details are used; otherwise HasStations keeps
            // its value.
            if (!UsesOrderDetails) return;
            try
            {
                // The service is resolved from App.Services on first use and cached in the field.
                // When it cannot be resolved, the method returns without changing HasStations.
                _stationService ??= App.Services?.GetService(typeof(JalneVik.Application.Interfaces.IStationService))
                                    as JalneVik.Application.Interfaces.IStationService;
                if (_stationService == null) return;
                var stations = await _stationService.GetAllAsync(false);
                // Failures are only logged as warnings, so HasStations keeps its previous value.
                HasStations = stations.Count > 0;
            }
            catch (Exception ex) { Serilog.Log.Warning(ex, "Failed to load station state"); }
        }

        private async Task LoadFloorStateAsync()
        {
            if (!UsesOrderDetails) return;
            try
            {
                _floorService ??= App.Services?.GetService(typeof(JalneVik.Application.Interfaces.IFloorService))
                                  as JalneVik.Application.Interfaces.IFloorService;
                if (_floorService == null) return;
                var floors = await _floorService.GetAllAsync();
                // HasTables is true when at least one floor has a table that is not deleted.
                // Floors holding only deleted tables count as having none.
                HasTables = floors.Any(f => f.Tables.Any(t => !t.IsDeleted));
            }
            catch (Exception ex) { Serilog.Log.Warning(ex, "Failed to load floor state"); }
        }

        private async Task LoadRoundingSettingsAsync()
        {
            try
            {
                // The setting defaults to false and is mirrored into App.IsRoundingEnabled. The
                // step is always fixed at 5.0, whatever is stored.
                RoundingEnabled = await _settingsService.GetSettingAsync(SettingsKeys.RoundingEnabled, false);
                App.IsRoundingEnabled = RoundingEnabled;
                RoundingToNearest = 5.0m;

                var roundingType = await _settingsService.GetSettingAsync(SettingsKeys.RoundingType);
                // Legacy and label spellings are mapped to the canonical keys. Down also accepts
                // the label form; nearest accepts only its key and legacy form. Any other value,
                // missing ones included, becomes RoundingUp.
                RoundingType = roundingType == SettingsKeys.RoundingDown || roundingType == SettingsKeys.RoundingDownLegacy || roundingType == SettingsKeys.RoundingDownLabel 
                                ? SettingsKeys.RoundingDown 
                                : roundingType == SettingsKeys.RoundingNearest || roundingType == SettingsKeys.RoundingNearestLegacy 
                                    ? SettingsKeys.RoundingNearest 
                                    : SettingsKeys.RoundingUp;

                var wholesaleRoundingType = await _settingsService.GetSettingAsync(SettingsKeys.WholesaleRoundingType);
                // Wholesale rounding is normalized the same way, and also falls back to
                // RoundingUp.
                WholesaleRoundingType = wholesaleRoundingType == SettingsKeys.RoundingDown || wholesaleRoundingType == SettingsKeys.RoundingDownLegacy || wholesaleRoundingType == SettingsKeys.RoundingDownLabel 
                                ? SettingsKeys.RoundingDown 
                                : wholesaleRoundingType == SettingsKeys.RoundingNearest || wholesaleRoundingType == SettingsKeys.RoundingNearestLegacy 
                                    ? SettingsKeys.RoundingNearest 
                                    : SettingsKeys.RoundingUp;

                // Recalculate prices in the grid
                foreach (var item in InvoiceItems)
                {
                    // Each cart line recomputes its rounded price first. UpdateTotals then
                    // rebuilds the totals from those lines, so the cart reflects the new settings.
                    item.RefreshRounding();
                }
                UpdateTotals();
            }
            catch (Exception ex)
            {
                // When loading fails, the error is logged and shown, and any values already
                // assigned before the failure stay in place.
                Serilog.Log.Error(ex, "Failed to load rounding settings");
                _dialogService.ShowToast(L("ErrorTitle"), _errorHandler.GetFriendlyMessage(ex), NotificationType.Error);
            }
        }
    }
}
