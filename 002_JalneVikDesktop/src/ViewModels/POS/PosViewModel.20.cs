using Avalonia.Media;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Application.DTOs;
using JalneVik.Application.Scale;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Avalonia.Threading;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.Discounts;
using JalneVik.Desktop.ViewModels.Products;
using JalneVik.Desktop.ViewModels.QuickButtons;
using JalneVik.Desktop.Messages;
using CommunityToolkit.Mvvm.Messaging;
using JalneVik.Core;
using JalneVik.Desktop.Extensions;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Exceptions;
using System.Text.Json;
using JalneVik.Server.DTOs;
using JalneVik.Application.EventArgs;

namespace JalneVik.Desktop.ViewModels.POS
{
    public partial class PosViewModel : ViewModelBase
    {
        private async Task ConfirmSuspendInvoiceAsync()
        {
            // A missing user throws here, and SuspendInvoiceAsync turns that into an error toast.
            // A null DiscountProgram is stored as an empty string.
            var suspended = new SuspendedInvoice
            {
                UserId = (CurrentUser ?? throw new UnauthorizedAccessException("Unauthorized invoice suspension: no user is currently logged in")).Id,
                Data = JsonSerializer.Serialize(new
                {
                    InvoiceItems = InvoiceItems.Select(x => new
                    {
                        x.ProductId,
                        x.ProductVariantId,
                        x.ProductName,
                        x.UnitPrice,
                        x.Quantity,
                        x.PriceType,
                        x.UnitType,
                        x.Barcode,
                        x.ImagePath,
                        x.StockControl,
                        x.DisplayPieceCount,
                        x.VariantName,
                        x.LotNumber,
                        x.DiscountPercent,
                        x.DiscountAmountPerItem,
                        x.IsPriceEditable,
                        x.IsQuantityEditable,
                        x.AdditionalDiscountAmount,
                        x.AdditionalDiscountPercent,
                        x.AdditionalDiscountReason,
                        x.OriginalUnitPrice,
                        x.OriginalDiscountPercent,
                        x.DiscountNotes,
                        x.DetailsList,
                        x.ExcludedPriceListDetailIds,
                        x.ExpiryDate,
                        x.LotId,
                        x.IsFree,
                        x.FreeQuantity,
                        DiscountProgram = x.DiscountProgram ?? ""
                    }),
                    SelectedCustomerId = SelectedCustomer?.Id,
                    SelectedCustomerName = SelectedCustomer?.Name,
                    IsCustomerLoyaltyApplied = IsLoyaltyDiscountApplied,
                    DiscountAmountText,
                    DiscountPercentageText,
                    DefaultOrderType,
                    AppliedCharges = AppliedCharges.Select(x => new { ChargeId = x.Charge.Id, x.Amount }),
                    SelectedPayments = GetSelectedPaymentsData(),
                    ExchangeInvoiceId = (int?)null as int?
                }),
                Notes = string.Format(A(LocalizationClass.AppLanguage.SuspendedInvoiceNoteWithTotalKey), InvoiceItems.Count, Total.ToString(LocalizationClass.AppLanguage.CurrentCurrencyFormat))
            };

            await _invoiceService.SuspendInvoiceAsync(suspended);

            // The list is reloaded from the coordinator so it includes the newly suspended
            // invoice.
            SuspendedInvoices = new ObservableCollection<SuspendedInvoice>(await _invoiceService.GetSuspendedInvoicesAsync());
            HasSuspendedInvoices = SuspendedInvoices.Any();

            CancelSuspendedInvoicePickerTransparent();

            // The sale is cleared only after the suspend has succeeded. If it fails, the exception
            // skips these steps and the current sale stays intact.
            InvoiceItems.Clear();
            _currentSuspendedId = null;
            RefreshOrderFlowState();
            RefreshLayawayCommandState();
            RefreshSaveQuotationCommandState();
            SelectedCustomer = null;

            DiscountAmountText = null;
            DiscountPercentageText = null;
            ViewProductsCommand.Execute(null);
        }

        [RelayCommand(CanExecute = nameof(CanSuspend))]
        private async Task SuspendInvoiceAsync()
        {
            // CanExecute already uses CanSuspend. The check is repeated to give feedback when the
            // command is run without that check.
            if (!CanSuspend)
            {
                _dialogService.ShowToast(A(LocalizationClass.AppLanguage.errorTitle_key), A(LocalizationClass.AppLanguage.Can_not_Suspend_Invoice_key), NotificationType.Error);
                return;
            }

            if (IsInvoicePaymentBlocked()) return;

            if (!InvoiceItems.Any())
            {
                _dialogService.ShowToast(A(LocalizationClass.AppLanguage.warningTitle_key), A(LocalizationClass.AppLanguage.CanNotSuspendEmptyInvoice_key), NotificationType.Warning);
                WeakReferenceMessenger.Default.Send(new FocusSearchBoxMessage());
                return;
            }

            if (await _dialogService.ConfirmAsync(A(LocalizationClass.AppLanguage.confirmSuspendInvoiceTitle_key), A(LocalizationClass.AppLanguage.confirmSuspendInvoiceMessage_key)))
            {
                try
                {
                    await ConfirmSuspendInvoiceAsync();
                    StatusMessage = A(LocalizationClass.AppLanguage.invoiceSuspendedMessage_key);
                }
                catch (Exception ex)
                {
                    _dialogService.ShowToast(A(LocalizationClass.AppLanguage.errorTitle_key), _errorHandler.GetFriendlyMessage(ex), NotificationType.Error);
                }
                finally
                {
                    // The search box gets focus back whether suspending succeeded or failed.
                    WeakReferenceMessenger.Default.Send(new FocusSearchBoxMessage());
                }
            }
        }

        private async Task ExecuteToggleSoldOutAsync(QuickButtonViewModel button)
        {
            if (button?.QuickButton?.ProductId is not int productId) return;
            if (button.IsCategoryButton) return;
            if (!CanToggleSoldOut)
            {
                _dialogService.ShowToast(A(LocalizationClass.AppLanguage.errorTitle_key), A(LocalizationClass.AppLanguage.MarkAsUnavailable_ProductWithNoStockAreAlreadyUnavailable_Error_key), NotificationType.Error);
                return;
            }

            // The new state is the opposite of what the button currently shows.
            bool newState = !button.IsSoldOut;

            try
            {
                await _productService.SetSoldOutTodayAsync(productId, newState);
            }
            catch (Exception ex)
            {
                _dialogService.ShowToast(A(LocalizationClass.AppLanguage.errorTitle_key), _errorHandler.GetFriendlyMessage(ex), NotificationType.Error);
                return;
            }

            // Every grid button for the same product is updated, including recommended items.
            // Distinct drops a button that appears in both lists. ToList takes a snapshot before
            // the loop changes state.
            foreach (var gridItem in GridSourceItems.Concat(_recommendedGridItems)
                                    .OfType<PosButtonItem>()
                                    .Select(b => b.Button)
                                    .Where(b => b.QuickButton?.ProductId == productId && !b.IsCategoryButton)
                                    .Distinct()
                                    .ToList())
            {
                if (gridItem.QuickButton?.Product != null)
                {
                    gridItem.QuickButton.Product.IsUnavailable = newState;
                    gridItem.QuickButton.Product.UnavailableSince = newState ? DateTime.UtcNow : null;
                }
                gridItem.IsSoldOut = newState;
            }

            // The pressed button is updated separately because it may not be among the grid items.
            if (button.QuickButton?.Product != null)
            {
                button.QuickButton.Product.IsUnavailable = newState;
                button.QuickButton.Product.UnavailableSince = newState ? DateTime.UtcNow : null;
            }

            button.IsSoldOut = newState;
            _dialogService.ShowToast(A(LocalizationClass.AppLanguage.warningTitle_key), string.Format(A(newState ? LocalizationClass.AppLanguage.ProductMarkedUnavailable_Text_key : LocalizationClass.AppLanguage.ProductMarkedAvailable_Text_key), button.Name), NotificationType.Information);
        }

        private async Task<bool> TryHandleScaleBarcodeAsync(string barcode)
        {
            var config = ScaleBarcodeSettings.Instance.Current;
            // Returning false means the barcode is not treated as a scale barcode.
            if (!config.Enabled)
                return false;

            var outcome = ScaleBarcodeParser.Parse(barcode, config);
            if (!outcome.Success)
                return false;

            var parsed = outcome.Result!;
            var scaleProduct = await ScaleBarcodeSettings.FindProductAsync(_productService, parsed);

            if (scaleProduct == null)
            {
                StatusMessage = string.Format(A(LocalizationClass.AppLanguage.ScaleProductNotFound_Format_key), parsed.Code);
                _dialogService.ShowToast(A(LocalizationClass.AppLanguage.notFoundTitle_key), StatusMessage, NotificationType.Error);
                // Returning true marks the barcode as handled, even though nothing was added.
                return true;
            }

            if (!scaleProduct.IsSoldByWeight && !scaleProduct.IsBreakableBulk)
            {
                StatusMessage = string.Format(A(LocalizationClass.AppLanguage.ScaleProductNotWeighted_Format_key), scaleProduct.Name);
                _dialogService.ShowToast(A(LocalizationClass.AppLanguage.notFoundTitle_key), StatusMessage, NotificationType.Error);
                return true;
            }

            // Any item already staged is added first, so it is not replaced by the scale product.
            if (HasStagedItem)
                await AddToInvoiceAsync();

            // If the earlier staged item could not be added, it stays staged. Return here so the
            // scale product does not replace it. The barcode still counts as handled.
            if (HasStagedItem)
                return true;

            StageProduct(scaleProduct, null, null, PriceType.Retail);

            // Breakable bulk is counted in pieces, even when the barcode carries a weight.
            if (scaleProduct.IsBreakableBulk)
                StagedUnitType = UnitType.Piece;

            decimal? pieceQuantity = null;
            if (parsed.WeightKg is decimal weight)
            {
                // For breakable bulk shown in a unit other than kilograms, the weight is scaled by
                // 1000 and rounded to 2 places, so 0.125 kg gives 125. Otherwise the kilogram
                // value is rounded to 3 places, so 1.23456 gives 1.235.
                pieceQuantity = scaleProduct.IsBreakableBulk && App.WeightUnitDisplay != LocalizationClass.AppLanguage.weightKgKey
                    ? Math.Round(weight * 1000m, 2)
                    : Math.Round(weight, 3);
            }

            // The printed price is used only when there is a positive staged unit price. It also
            // needs either a price mode other than None or no weight at all. With mode None and a
            // weight present, the weight is used instead.
            if (parsed.Price.HasValue && StagedUnitPrice > 0m && (config.PriceMode != ScalePriceMode.None || !pieceQuantity.HasValue))
            {
                if (config.PriceMode == ScalePriceMode.UnitPrice && pieceQuantity.HasValue)
                {
                    decimal derived = Math.Round(pieceQuantity.Value * StagedUnitPrice, 2);
                    // A mismatch only warns, and the scale's price is still used. For example,
                    // 1.250 kg at 4.00 gives 5.00, and a printed 5.80 is off by more than 0.5, so
                    // it warns.
                    if (Math.Abs(derived - parsed.Price.Value) > 0.5m)
                    {
                        _dialogService.ShowToast(A(LocalizationClass.AppLanguage.warningTitle_key),
                            string.Format(A(LocalizationClass.AppLanguage.ScalePriceMismatch_Format_key), scaleProduct.Name, parsed.Price.Value, derived),
                            NotificationType.Warning);
                    }
                }

                // Invariant culture keeps the decimal separator independent of the machine's
                // regional settings.
                StagedTotalInputText = parsed.Price.Value.ToString(LocalizationClass.AppLanguage.CurrencyInputFormat, System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (pieceQuantity.HasValue)
            {
                StagedQuantityText = pieceQuantity.Value.ToString(LocalizationClass.AppLanguage.NumericQuantityFormat, System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                // The barcode has neither a usable price nor a weight. The staged product is
                // discarded so no item with a guessed quantity is added.
                CancelStagedItem();
                StatusMessage = string.Format(A(LocalizationClass.AppLanguage.ScaleWeightNotFound_Format_key), scaleProduct.Name);
                _dialogService.ShowToast(A(LocalizationClass.AppLanguage.notFoundTitle_key), StatusMessage, NotificationType.Error);
                return true;
            }

            await AddToInvoiceAsync();
            return true;
        }

        private async Task<bool> TryApplyVariantAsync(Product product, InvoiceItemViewModel invoiceItem)
        {
            if (invoiceItem.ProductVariantId == null) return false;

            // Without a variant service there are no variants, so this returns false.
            var variants = VariantService == null
                ? []
                : await VariantService.GetByProductAsync(product.Id, availableOnly: true);

            var variant = variants.FirstOrDefault(v => v.Id == invoiceItem.ProductVariantId);
            // The stored variant may have been removed or may no longer be available. Either way
            // the caller gets false.
            if (variant == null) return false;

            StageProduct(product, variant, invoiceItem.PriceType);
            return true;
        }
    }
}
