/*
 * Runs the point-of-sale checkout command. It checks the cart, the signed-in user, the cash drawer
 * session, payment permissions, stock and stock-deduction settings, then builds an Invoice from
 * the cart, discounts and charges and passes it to the invoice service with the current drawer
 * session. After saving, it records any loyalty redemption, prints or exports the invoice, and
 * uses settings to decide whether to open the cash drawer. Printing and drawer steps each catch
 * their own errors, so a failure there still ends with the cart reset, a success toast and the
 * completion and focus messages.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Constants;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Desktop.Messages;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.POS
{
    public partial class PosViewModel : ViewModelBase
    {
        /// <summary>
        /// The optional argument lets a caller force Cash or Debt for this checkout; when it is
        /// null, the payment type selected in the view model is used.
        /// </summary>
        [RelayCommand]
        private async Task ProcessCheckoutAsync(PaymentType? paymentTypeOverride)
        {
            // Stops a second run while a save is in progress. IsSaving is only set once every
            // check has passed and is cleared in the finally block, so a check that returns early
            // never leaves it set.
            if (IsSaving)
            {
                return;
            }

            if (IsCheckoutBlocked())
            {
                return;
            }

            if (!InvoiceItems.Any())
            {
                _dialogService.ShowToast(
                    L(LocalizationKeys.Pos.CartEmpty),
                    L(LocalizationKeys.Pos.CartEmptyMessage),
                    NotificationType.Warning
                );
                return;
            }

            // The user is read once here for the drawer session check; the invoice itself reads
            // CurrentUser again further down.
            var currentUser = _authService.CurrentUser;
            if (currentUser == null)
            {
                _dialogService.ShowToast(L(LocalizationKeys.Pos.SessionError), L(LocalizationKeys.Pos.SessionErrorMessage), NotificationType.Error);
                return;
            }

            var currentUserId = currentUser.Id;

            var sessionOpen = false;
            try
            {
                // With drawer sessions enabled (true is passed as the default) the user's open
                // session decides sessionOpen; with them disabled sessionOpen stays false.
                if (await _settingsService.GetSettingAsync(SettingKeys.EnableCashDrawerSessions, true))
                {
                    sessionOpen = await _cashDrawerService.HasOpenSessionAsync(currentUserId);
                }
            }
            catch (Exception ex)
            {
                // A failure while reading the setting or the session aborts the checkout before
                // anything is saved.
                _dialogService.ShowToast(L(LocalizationKeys.Pos.CheckError), _errorHandler.GetFriendlyMessage(ex), NotificationType.Error);
                return;
            }
            // Both flags follow whether the current user has an open cash drawer session, so with
            // drawer sessions disabled or no open session nothing is printed and the invoice does
            // not count against the drawer. With an A4 printer set up the invoice is printed on A4,
            // otherwise the receipt goes to the receipt printer.
            var printReceipt = sessionOpen && IsA4PrinterConfigured;
            var printStatus = sessionOpen;
            var effectivePaymentType = paymentTypeOverride ?? SelectedPaymentType;

            // The Cash and Debt permission checks use the effective type, so an override cannot
            // get past a permission the selected type would need.
            if (effectivePaymentType == PaymentType.Cash && !CanCheckoutCash)
            {
                _dialogService.ShowToast(L(LocalizationKeys.Pos.AccessDenied), L(LocalizationKeys.Pos.AccessDeniedCheckoutCash), NotificationType.Error);
                return;
            }

            if (effectivePaymentType == PaymentType.Debt && !CanCheckoutDebt)
            {
                _dialogService.ShowToast(L(LocalizationKeys.Pos.AccessDenied), L(LocalizationKeys.Pos.AccessDeniedCheckoutDebt), NotificationType.Error);
                return;
            }

            // A debt sale must be tied to a customer, because the unpaid amount has to be booked
            // against someone.
            if (effectivePaymentType == PaymentType.Debt && SelectedCustomer == null)
            {
                _dialogService.ShowToast(L(LocalizationKeys.Pos.AccessDenied), L(LocalizationKeys.Pos.DebtNoCustomer), NotificationType.Error);
                return;
            }

            // The stock check and the deduction-settings check both run before IsSaving is set;
            // either one returning false ends the checkout silently here.
            if (!await EnsureCheckoutStockAvailabilityAsync())
            {
                return;
            }

            if (!await EnsureCheckoutStockDeductionConfigurationAsync())
            {
                return;
            }

            IsSaving = true;

            try
            {
                var invoiceNum = await _invoiceService.GenerateInvoiceNumberAsync();

                decimal parsedDiscountAmount;
                decimal parsedDiscountPercentage;
                // The return values are ignored, so the parsed out values are used whatever the
                // parse result.
                invoiceDecimalTextParser.TryNormalize(DiscountAmountText, out parsedDiscountAmount);
                invoiceDecimalTextParser.TryNormalize(DiscountPercentageText, out parsedDiscountPercentage);

                // Calculate persisted effective totals, including any saved loyalty component (no more than the totals took off).
                decimal calculatedLoyaltyDiscount = Math.Min(DiscountValue, Math.Round(_savedLoyaltyDiscountAmount + (SubTotal * (_savedLoyaltyDiscountPercentage / 100m)), 2, MidpointRounding.AwayFromZero));
                // Takes the saved loyalty part out of the entered discount to leave only the
                // manual part, floored at zero. Example: SubTotal 100, loyalty 10% saved, text 10%
                // entered: 10 − 10 = 0, so no manual discount is left and no confirmation is
                // needed.
                var effectiveDiscountAmount = Math.Max(0, parsedDiscountAmount - _savedLoyaltyDiscountAmount);
                var effectiveDiscountPercentage = Math.Max(0, parsedDiscountPercentage - _savedLoyaltyDiscountPercentage);

                // Rule: Manual discounts by users without permission need confirmation
                if ((Math.Round(effectiveDiscountAmount, 2) > 0 || effectiveDiscountPercentage > 0) && 
                    (_authService.CurrentUser != null && !_authService.HasPermission(_authService.CurrentUser, PermissionKeys.PosDiscount)))
                {
                    // The amount shown to the user combines the manual fixed amount and the manual
                    // percentage of SubTotal. Example: 5 fixed plus 10% of 200 gives 25.00.
                    var finalDisc = Math.Round(effectiveDiscountAmount + (SubTotal * (effectiveDiscountPercentage / 100m)), 2);
                    // Whether the user confirms or not, the checkout returns. Confirming only
                    // clears the manual discount texts and recalculates totals, so the sale must
                    // be started again.
                    if (await _dialogService.ShowConfirmationAsync(L(LocalizationKeys.Pos.ManualDiscountTitle), string.Format(L(LocalizationKeys.Pos.ManualDiscountBody), finalDisc.ToString(InvoiceMonetaryText.DisplayFormat))))
                    {
                        DiscountAmountText = null;
                        DiscountPercentageText = null;
                        UpdateTotals();
                    }
                    return;
                }

                // When both a percentage and a fixed amount remain, Percentage wins.
                DiscountType discountType = DiscountType.None;
                if (effectiveDiscountPercentage > 0) discountType = DiscountType.Percentage;
                else if (effectiveDiscountAmount > 0) discountType = DiscountType.FixedAmount;

                var invoice = new Invoice
                {
                    InvoiceNumber = invoiceNum,
                    OrderNumber = ReservedOrderNumber,
                    Date = DateTime.Now,
                    UserId = _authService.CurrentUser?.Id ?? throw new UnauthorizedAccessException(L(LocalizationKeys.Pos.AuthenticatedUserRequired)),
                    CustomerId = SelectedCustomer?.Id,
                    SubTotal = SubTotal,
                    // The money taken off by the manual discount, a percentage's too (the receipt, reports and drawer read it).
                    DiscountAmount = Math.Max(0, DiscountValue - calculatedLoyaltyDiscount),
                    DiscountPercentage = effectiveDiscountPercentage,
                    DiscountType = discountType,
                    LoyaltyDiscount = calculatedLoyaltyDiscount,
                    Total = Total,
                    PaymentType = effectivePaymentType,
                    PaymentMethod = SelectedPaymentMethod,
                    AffectsCashDrawer = printStatus && SelectedPaymentMethod == PaymentMethod.Cash,
                    OrderType = GetSelectedOrderType(),
                    TableName = GetSelectedTableName(),
                    ExtraChargeAmount = ChargeAmount,
                    ExtraChargeLabel = GetManualExtraChargeLabel(),
                    ExtraChargeProfit = GetManualExtraChargeProfit(),
                    Charges = BuildInvoiceCharges(),
                    Status = InvoiceStatus.Open,
                    IsPaid = effectivePaymentType == PaymentType.Cash,
                    Items = InvoiceItems.Select(BuildDetailedInvoiceItem).ToList()
                };

                // The current session is fetched again here, even when sessions are disabled; a
                // null session passes a null id to the invoice service.
                var session = await _cashDrawerService.GetCurrentSessionAsync(_authService.CurrentUser!.Id);
                var processResult = await _invoiceService.ProcessInvoiceAsync(invoice, session?.Id);
                // An order number returned by processing replaces the reserved one; otherwise the
                // reserved number stays.
                invoice.OrderNumber = processResult?.OrderNumber ?? invoice.OrderNumber;

                // Only runs when a loyalty discount is applied and a customer is set; the amount
                // recorded is the capped loyalty value stored on the invoice.
                if (IsLoyaltyDiscountApplied && invoice.CustomerId.HasValue)
                {
                    await _loyaltyService.RecordRedemptionAsync(invoice.CustomerId.Value, invoice.Id, calculatedLoyaltyDiscount);
                }

                // Print or export the invoice
                try
                {
                    // User and Customer are attached only after processing, for the printed
                    // output.
                    invoice.User = _authService.CurrentUser;
                    invoice.Customer = SelectedCustomer;

                    // Build the loyalty message for the receipt when loyalty is enabled.
                    string? loyaltySummary = null;
                    // Any error while building the loyalty text is swallowed and leaves
                    // loyaltySummary null, so the receipt still prints without it.
                    try
                    {
                        var loyaltySettings = await _loyaltyService.GetSettingsAsync();
                        if (loyaltySettings != null && loyaltySettings.IsEnabled)
                        {
                            // The order of checks decides the message: no customer, then debt
                            // sale, then total below the minimum, and only then a progress lookup.
                            if (!invoice.CustomerId.HasValue)
                            {
                                loyaltySummary = L(LocalizationKeys.Pos.LoyaltyReceiptAnonymous);
                            }
                            else if (invoice.PaymentType == PaymentType.Debt)
                            {
                                loyaltySummary = L(LocalizationKeys.Pos.LoyaltyReceiptDebt);
                            }
                            else if (invoice.Total < loyaltySettings.MinimumInvoiceAmount)
                            {
                                loyaltySummary = string.Format(L(LocalizationKeys.Pos.LoyaltyReceiptBelowMinimum), loyaltySettings.MinimumInvoiceAmount.ToString(InvoiceMonetaryText.DisplayFormat));
                            }
                            else
                            {
                                var (completedPurchases, requiredPurchases) = await _loyaltyService.GetLoyaltyStatusAsync(invoice.CustomerId.Value);
                                // Example: 5 purchases required and 3 completed gives 2, which
                                // goes into the progress message with the threshold and the
                                // discount text.
                                var remaining = requiredPurchases - completedPurchases;
                                if (remaining > 0)
                                {
                                    // The discount is shown as a percentage or as an amount with
                                    // the currency label, depending on the loyalty settings.
                                    var discountText = loyaltySettings.IsPercentageDiscount
                                        ? $"{loyaltySettings.DiscountPercentage.ToString(InvoiceMonetaryText.DisplayFormat)}%"
                                        : $"{loyaltySettings.DiscountAmount.ToString(InvoiceMonetaryText.DisplayFormat)} {L(LocalizationKeys.Common.Currency)}";
                                    var threshold = loyaltySettings.MinimumInvoiceAmount.ToString(InvoiceMonetaryText.DisplayFormat);
                                    loyaltySummary = string.Format(L(LocalizationKeys.Pos.LoyaltyReceiptProgress), remaining, threshold, discountText);
                                }
                                else
                                {
                                    loyaltySummary = L(LocalizationKeys.Pos.LoyaltyReceiptEligible);
                                }
                            }
                        }
                    }
                    catch
                    {
                    }

                    // The loyalty summary is only passed to the receipt printer; the A4 print and
                    // PDF export calls do not receive it.
                    if (printReceipt)
                    {
                        if (IsA4PrinterConfigured)
                        {
                            await _a4InvoicePrintService.PrintA4InvoiceAsync(invoice);
                        }
                        else
                        {
                            var printLanguage = _localizationService.CurrentLanguage;
                            // The file name is built from the localized invoice label, the invoice
                            // number and the date, e.g. label_INV123_2024-01-31.pdf style.
                            var fileName = $"{_localizationService.Get(LocalizationKeys.Invoice.File, printLanguage)}_{invoice.InvoiceNumber}_{invoice.Date:yyyy-MM-dd}.pdf";
                            var outputPath = await _dialogService.SaveFilePickerAsync(L(LocalizationKeys.Pos.ExportInvoicePdf), fileName, new[] { ".pdf" });

                            // An empty or cancelled path skips the export and the toast.
                            if (!string.IsNullOrEmpty(outputPath))
                            {
                                await _a4InvoicePrintService.ExportA4InvoiceToPdfAsync(invoice, outputPath);
                                _dialogService.ShowToast(
                                    L(LocalizationKeys.Pos.ToastSaleSuccess),
                                    L(LocalizationKeys.Pos.InvoicesWillPrint),
                                    NotificationType.Success
                                );
                            }
                        }
                    }
                    else if (printStatus)
                    {
                        // The receipt printer is used when a session is open but no A4 printer is
                        // configured.
                        await _printService.PrintReceiptAsync(invoice, loyaltySummary);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Printing invoice failed: " + ex.Message);
                    // A print failure only shows a warning; the invoice is already saved and the
                    // checkout continues.
                    _dialogService.ShowToast(L("PosError"), _errorHandler.GetFriendlyMessage(ex), NotificationType.Warning);
                }
                
                try
                {
                    // Payment types other than Cash and Debt keep the drawer closed, with the
                    // default reason kept for the log.
                    var enableCashDrawer = false;
                    var decisionReason = "Payment type does not open the cash drawer";
                    if (effectivePaymentType == PaymentType.Cash)
                    {
                        if (printStatus)
                        {
                            // For cash sales the drawer opens by default, printed or not; each
                            // case has its own setting key.
                            enableCashDrawer = await _settingsService.GetSettingAsync(SettingKeys.OpenCashDrawerCashPrinted, true);
                            decisionReason = $"Cash payment with printed receipt, open cash drawer setting: {enableCashDrawer}";
                        }
                        else
                        {
                            enableCashDrawer = await _settingsService.GetSettingAsync(SettingKeys.OpenCashDrawerCashNotPrinted, true);
                            decisionReason = $"Cash payment without printed receipt, open cash drawer setting: {enableCashDrawer}";
                        }
                    }
                    else if (effectivePaymentType == PaymentType.Debt)
                    {
                        if (printStatus)
                        {
                            // For debt sales the default is false, so the drawer stays closed
                            // unless a setting turns it on.
                            enableCashDrawer = await _settingsService.GetSettingAsync(SettingKeys.OpenCashDrawerDebtPrinted, false);
                            decisionReason = $"Debt payment with printed receipt, open cash drawer setting: {enableCashDrawer}";
                        }
                        else
                        {
                            enableCashDrawer = await _settingsService.GetSettingAsync(SettingKeys.OpenCashDrawerDebtNotPrinted, false);
                            decisionReason = $"Debt payment without printed receipt, open cash drawer setting: {enableCashDrawer}";
                        }
                    }

                    Serilog.Log.Information(
                        "Cash drawer decision: EnableCashDrawer={EnableCashDrawer}, Reason={Reason}",
                        enableCashDrawer,
                        decisionReason);

                    if (enableCashDrawer)
                    {
                        await _printService.OpenCashDrawerAsync();
                    }
                }
                catch (Exception ex)
                {
                    // Drawer errors are only logged, with no toast, and do not stop the success
                    // path below.
                    Serilog.Log.Information(ex, "Cash drawer decision failed: {Message}", ex.Message);
                    Serilog.Log.Error(ex, "Printing/drawer action failed");
                }

                string successMsg = string.Format(L(LocalizationKeys.Pos.InvoiceSaved), invoiceNum);
                StatusMessage = successMsg;
                // The reset runs only after a successful save: cart, active order, customer,
                // discount texts and loyalty state are cleared, then totals are recalculated.
                // UpdateTotals comes last so it sees the cleared values.
                InvoiceItems.Clear();
                _activeOrderDocumentId = null;
                ClearActiveOrder();
                LoadRecentInvoices();
                SelectedCustomer = null;
                DiscountAmountText = null;
                DiscountPercentageText = null;
                IsLoyaltyDiscountApplied = false;
                LoyaltyMessage = null;
                ResetOrderContext();
                UpdateTotals();

                // Add the order number to the toast message when there is one
                var notificationMessage = string.Format(L(LocalizationKeys.Pos.ToastOrderCreated), invoiceNum);
                // Uses the final order number, which may have come from the processing result.
                if (invoice.OrderNumber.HasValue)
                {
                    notificationMessage += $" - {L(LocalizationKeys.Pos.OrderNumber)} {invoice.OrderNumber.Value}";
                }

                _dialogService.ShowToast(
                    L(LocalizationKeys.Pos.ToastSaleSuccess),
                    notificationMessage,
                    NotificationType.Success
                );
                Serilog.Log.Information("Sale completed: {InvoiceNum}", invoiceNum);

                // Send notification to update stats
                var invoiceCompletedMessage = new InvoiceCompletedMessage();
                // Sent through the weak-reference messenger so listeners such as statistics views
                // can refresh without the view model holding references to them.
                WeakReferenceMessenger.Default.Send(invoiceCompletedMessage);

                // Focus the search box after payment
                WeakReferenceMessenger.Default.Send(new FocusSearchBoxMessage());
            }
            catch (Exception ex)
            {
                // Catches failures from number generation, processing, the loyalty redemption and
                // the reset steps; the cart is left as it was so the user can retry.
                var friendlyMessage = _errorHandler.GetFriendlyMessage(ex);
                StatusMessage = string.Format(L(LocalizationKeys.Pos.SaleError), friendlyMessage);
                _dialogService.ShowToast(L(LocalizationKeys.Pos.AccessDenied), string.Format(L(LocalizationKeys.Pos.ToastSaleError), friendlyMessage), NotificationType.Error);
            }
            finally
            {
                // Always clears the flag, so the command can run again after either success or
                // failure.
                IsSaving = false;
            }
        }
    }
}
