/*
 * Suspends the current invoice as a JSON snapshot, toggles a product's sold-out state on the
 * quick-button grid, and restages a product with the variant of an existing line.
 * SuspendInvoiceAsync checks, in order, whether suspending is allowed, whether payment is blocked
 * and whether the invoice is empty. It then asks for confirmation and only afterwards calls
 * ConfirmSuspendInvoiceAsync, which saves the snapshot, reloads the suspended list and clears the
 * working invoice. Failures during suspension appear as an error toast, and focus always returns
 * to the search box after a confirmed attempt.
 */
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
using JalneVik.Desktop.ViewModels.Products;
using JalneVik.Desktop.ViewModels.QuickButtons;
using JalneVik.Desktop.Messages;
using CommunityToolkit.Mvvm.Messaging;
using JalneVik.Core;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Exceptions;
using System.Text.Json;

namespace JalneVik.Desktop.ViewModels.POS
{
    public partial class PosViewModel : ViewModelBase
    {
        private async Task ConfirmSuspendInvoiceAsync()
        {
            // A missing CurrentUser throws before anything is saved, and SuspendInvoiceAsync
            // catches it. The anonymous object's property names become the JSON keys. A null
            // DiscountProgram is stored as an empty string, and ExchangeInvoiceId is always
            // written as null.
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

            // After the save, the list is reloaded from the service, so HasSuspendedInvoices
            // reflects the stored records.
            await _invoiceService.SuspendInvoiceAsync(suspended);

            SuspendedInvoices = new ObservableCollection<SuspendedInvoice>(await _invoiceService.GetSuspendedInvoicesAsync());
            HasSuspendedInvoices = SuspendedInvoices.Any();

            CancelSuspendedInvoicePickerTransparent();

            // Items are cleared before the order-flow, layaway and quotation states are refreshed,
            // so those refreshes see an empty cart that is no longer linked to a suspended record.
            InvoiceItems.Clear();
            _currentSuspendedId = null;
            RefreshOrderFlowState();
            RefreshLayawayCommandState();
            RefreshSaveQuotationCommandState();
            SelectedCustomer = null;

            DiscountAmountText = null;
            DiscountPercentageText = null;
            // Discount text is reset before the view returns to the products list, ready for a new
            // sale.
            ViewProductsCommand.Execute(null);
        }

        [RelayCommand(CanExecute = nameof(CanSuspend))]
        private async Task SuspendInvoiceAsync()
        {
            // CanSuspend is checked again here, so a direct call still shows the error toast
            // instead of proceeding.
            if (!CanSuspend)
            {
                _dialogService.ShowToast(A(LocalizationClass.AppLanguage.errorTitle_key), A(LocalizationClass.AppLanguage.Can_not_Suspend_Invoice_key), NotificationType.Error);
                return;
            }

            if (IsInvoicePaymentBlocked()) return;

            // An empty invoice only warns the user and sends focus back to the search box. Nothing
            // is saved.
            if (!InvoiceItems.Any())
            {
                _dialogService.ShowToast(A(LocalizationClass.AppLanguage.warningTitle_key), A(LocalizationClass.AppLanguage.CanNotSuspendEmptyInvoice_key), NotificationType.Warning);
                WeakReferenceMessenger.Default.Send(new FocusSearchBoxMessage());
                return;
            }

            // If the user declines, nothing happens, and no focus message is sent.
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
                    WeakReferenceMessenger.Default.Send(new FocusSearchBoxMessage());
                }
            }
        }

        private async Task ExecuteToggleSoldOutAsync(QuickButtonViewModel button)
        {
            // The method returns when the button, its QuickButton or its ProductId is null, and
            // category buttons are skipped.
            if (button?.QuickButton?.ProductId is not int productId) return;
            if (button.IsCategoryButton) return;
            if (!CanToggleSoldOut)
            {
                _dialogService.ShowToast(A(LocalizationClass.AppLanguage.errorTitle_key), A(LocalizationClass.AppLanguage.MarkAsUnavailable_ProductWithNoStockAreAlreadyUnavailable_Error_key), NotificationType.Error);
                return;
            }

            // The new state is the opposite of the clicked button's current state.
            bool newState = !button.IsSoldOut;

            // The service call runs first, so if it fails, no grid item or product is changed.
            try
            {
                await _productService.SetSoldOutTodayAsync(productId, newState);
            }
            catch (Exception ex)
            {
                _dialogService.ShowToast(A(LocalizationClass.AppLanguage.errorTitle_key), _errorHandler.GetFriendlyMessage(ex), NotificationType.Error);
                return;
            }

            // One product can appear on several grid and recommended items. Distinct collapses
            // repeated button instances, and ToList takes a snapshot before the loop.
            // UnavailableSince gets the current UTC time when a product is marked sold out and
            // null when it is marked available again.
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

            // The clicked button is updated separately because it may not be in either grid
            // collection.
            if (button.QuickButton?.Product != null)
            {
                button.QuickButton.Product.IsUnavailable = newState;
                button.QuickButton.Product.UnavailableSince = newState ? DateTime.UtcNow : null;
            }

            button.IsSoldOut = newState;
            _dialogService.ShowToast(A(LocalizationClass.AppLanguage.warningTitle_key), string.Format(A(newState ? LocalizationClass.AppLanguage.ProductMarkedUnavailable_Text_key : LocalizationClass.AppLanguage.ProductMarkedAvailable_Text_key), button.Name), NotificationType.Information);
        }

        /// <summary>
        /// Returns true only when the line has a variant id that matches a currently available
        /// variant of the product. If VariantService is null, the variant list is empty, so the
        /// result is false and no product is staged.
        /// </summary>
        private async Task<bool> TryApplyVariantAsync(Product product, InvoiceItemViewModel invoiceItem)
        {
            if (invoiceItem.ProductVariantId == null) return false;

            var variants = VariantService == null
                ? []
                : await VariantService.GetByProductAsync(product.Id, availableOnly: true);

            var variant = variants.FirstOrDefault(v => v.Id == invoiceItem.ProductVariantId);
            if (variant == null) return false;

            // The line's PriceType is reused, so the product is staged with the same price type
            // the line had.
            StageProduct(product, variant, invoiceItem.PriceType);
            return true;
        }
    }
}
