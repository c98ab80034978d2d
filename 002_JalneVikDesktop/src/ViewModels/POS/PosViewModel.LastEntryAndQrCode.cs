/*
 * Pulls invoice lines back into staging for editing, applies customer and discount data from a
 * scanned QR payload, refreshes a line's prices, delays the staging modal, and quick-creates a
 * customer. Both editing paths share _stagedInvoiceItem and _stagedInvoiceItemIndex. Any item
 * already staged is passed to SaveBarcodeToActiveItem first. The target line is then removed from
 * InvoiceItems, its product is reloaded, and the staging fields are filled from the line. If
 * loading fails, the line is appended back and staging is cleared. QR processing resets loyalty
 * state before it attaches the customer and chooses between a loyalty discount and the payload's
 * discount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LiveChartsCore;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using Material.Icons;
using Microsoft.Extensions.DependencyInjection;
using SkiaSharp;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Helpers;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.POS;

public partial class PosViewModel : ViewModelBase
    {
        /// <summary>
        /// Moves the given line into staging for editing; a null item does nothing.
        /// </summary>
        private async Task EditLastBarcodeEntry(InvoiceItemViewModel newActiveItem)
        {
            if (newActiveItem != null)
            {
                // Sauvegarde l'item en staging
                if (_stagedInvoiceItem != null)
                {
                    // The current staged item is handed over before _stagedInvoiceItem is replaced
                    // below.
                    SaveBarcodeToActiveItem();
                }

                // Met en staging l'item qu'on va éditer
                _stagedInvoiceItem = newActiveItem;
                // The index is read before Remove, because afterwards IndexOf would return -1.
                _stagedInvoiceItemIndex = InvoiceItems.IndexOf(newActiveItem);
                InvoiceItems.Remove(newActiveItem);
                // Totals are recomputed without the staged line.
                UpdateTotals();
                OnPropertyChanged(nameof(InvoiceItems));

                Product? prod;
                try
                {
                    prod = await _productService.GetByIdAsync(newActiveItem.ProductId);
                }
                catch (Exception ex)
                {
                    // En cas d'erreur, remet l'item dans la liste
                    InvoiceItems.Add(newActiveItem);
                    // The line is restored with Add, so it lands at the end of the list rather
                    // than at its original index.
                    _stagedInvoiceItem = null;
                    UpdateTotals();
                    OnPropertyChanged(nameof(InvoiceItems));
                    _dialogService.ShowToast(L("ErrorTitle"), _errorHandler.GetFriendlyMessage(ex), NotificationType.Error);
                    return;
                }

                // Product not found: the line stays staged and is passed to
                // SaveBarcodeToActiveItem.
                if (prod == null)
                {
                    SaveBarcodeToActiveItem();
                    return;
                }

                // When this returns false, staging falls back to StageProduct. It uses no variant,
                // the unit matching ProductUnitId (null if none matches or Units is null), and the
                // line's price type.
                var ok = await ApplyProductToStagingAsync(prod, newActiveItem);
                if (!ok)
                {
                    var u = prod.Units?.FirstOrDefault(u => u.Id == newActiveItem.ProductUnitId);
                    StageProduct(prod, null, u, newActiveItem.PriceType);
                }

                // These fields are written after the product is staged, so the line's own values
                // are the last ones set.
                StagedUnitType = newActiveItem.UnitType;
                UpdateStagedUnitLabel();
                // The quantity uses a localized format string but the invariant culture.
                StagedQuantityText = newActiveItem.Quantity.ToString(L("QuantityFormat"), System.Globalization.CultureInfo.InvariantCulture);
                // The price override is kept only for manually priced lines.
                _stagedUnitPriceOverride = newActiveItem.IsPriceOverridden ? newActiveItem.UnitPrice : null;
                _stagedNotesExtra = newActiveItem.NotesExtra;
                RefreshStagingUnitOptions();
                StatusMessage = string.Format(L("EditArticleFormat"), newActiveItem.ProductName);
            }
        }

        /// <summary>
        /// Same flow as EditLastBarcodeEntry, but the target is always the last invoice line.
        /// </summary>
        private async Task HandleLastBarcodeEntryDeletion()
        {
            // With an empty invoice there is nothing to edit.
            if (!InvoiceItems.Any())
                return;

            // Last() is read only after this call, so it reflects any change the save makes to
            // InvoiceItems.
            if (_stagedInvoiceItem != null)
                SaveBarcodeToActiveItem();

            // N'édite pas "Autre Article" avec sa mémoire libre
            if (InvoiceItems.Last().IsOtherItem)
                return;

            var lastItem = InvoiceItems.Last();
            _stagedInvoiceItem = lastItem;
            // The index is captured before removal, as in EditLastBarcodeEntry.
            _stagedInvoiceItemIndex = InvoiceItems.IndexOf(lastItem);
            InvoiceItems.Remove(lastItem);
            UpdateTotals();
            OnPropertyChanged(nameof(InvoiceItems));

            Product? prod;
            try
            {
                prod = await _productService.GetByIdAsync(lastItem.ProductId);
            }
            catch (Exception ex)
            {
                // On a lookup error the line is appended back and staging is cleared.
                InvoiceItems.Add(lastItem);
                _stagedInvoiceItem = null;
                UpdateTotals();
                OnPropertyChanged(nameof(InvoiceItems));
                _dialogService.ShowToast(L("ErrorTitle"), _errorHandler.GetFriendlyMessage(ex), NotificationType.Error);
                return;
            }

            if (prod == null)
            {
                SaveBarcodeToActiveItem();
                return;
            }

            // Falls back to staging with the line's unit and price type when applying the product
            // fails.
            if (!await ApplyProductToStagingAsync(prod, lastItem))
            {
                var unit = prod.Units?.FirstOrDefault(x => x.Id == lastItem.ProductUnitId);
                StageProduct(prod, null, unit, lastItem.PriceType);
            }

            StagedUnitType = lastItem.UnitType;
            UpdateStagedUnitLabel();
            StagedQuantityText = lastItem.Quantity.ToString(L("QuantityFormat"), System.Globalization.CultureInfo.InvariantCulture);
            _stagedUnitPriceOverride = lastItem.IsPriceOverridden ? lastItem.UnitPrice : null;
            _stagedNotesExtra = lastItem.NotesExtra;
            RefreshStagingUnitOptions();
            StatusMessage = string.Format(L("EditLastArticleFormat"), lastItem.ProductName);
        }

        /// <summary>
        /// Reads customerId, loyaltyEligible, discountAmount and discountPercentage from the
        /// scanned JSON.
        /// </summary>
        private async Task ProcessProductFromQrCode(System.Text.Json.JsonElement data)
        {
            // Clears loyalty state so a discount from an earlier customer cannot carry over.
            _loyaltyDiscountAmount = 0m;
            _loyaltyDiscountPercentage = 0m;
            IsLoyaltyDiscountApplied = false;
            LoyaltyMessage = null;

            // customerId is used only when it is a JSON number; otherwise no customer is looked
            // up.
            Customer? customer = data.TryGetProperty("customerId", out var idElement) && idElement.ValueKind == System.Text.Json.JsonValueKind.Number
                ? await _customerService.GetByIdAsync(idElement.GetInt32())
                : null;

            // Le client est automatiquement attaché à la vente comme informé
            SelectedCustomer = customer != null && customer.IsActive ? customer : null;
            // Inactive or missing customers leave the sale without a customer.
            OnPropertyChanged(nameof(SelectedCustomer));

            // A manual discount counts only when loyaltyEligible is present and not true and a
            // discount string is non-zero. Example: loyaltyEligible false with discountAmount "50"
            // gives hasManualDiscount true.
            bool hasLoyaltyFlag = data.TryGetProperty("loyaltyEligible", out var le);
            bool loyaltyEligible = hasLoyaltyFlag && le.ValueKind == System.Text.Json.JsonValueKind.True;
            bool hasManualDiscount = hasLoyaltyFlag && !loyaltyEligible
                && (JsonHasNonZeroString(data, "discountAmount") || JsonHasNonZeroString(data, "discountPercentage"));

            if (SelectedCustomer != null)
                await ApplyLoyaltyDiscountAsync(SelectedCustomer.Id);

            // Loyalty applied: warn if it replaced a manual discount. Not applied and not
            // eligible: restore the payload's discount texts. Eligible but not applied: nothing is
            // restored.
            if (IsLoyaltyDiscountApplied)
            {
                if (hasManualDiscount)
                    _dialogService.ShowToast(L("WarningTitle"), L("LoyaltyReplacedManualMessage"), NotificationType.Warning);
            }
            else if (!loyaltyEligible)
            {
                UpdateTotals();
                if (data.TryGetProperty("discountAmount", out var da))
                    DiscountAmountText = da.GetString() ?? L("EmptyPlaceholder");
                if (data.TryGetProperty("discountPercentage", out var dp))
                    DiscountPercentageText = dp.GetString() ?? L("EmptyPlaceholder");
            }
        }

        /// <summary>
        /// Prefers current catalog prices and falls back to the prices stored in the payload.
        /// </summary>
        private async Task QuickRefreshProductInfo(InvoiceItemViewModel item, System.Text.Json.JsonElement data)
        {
            if (!item.IsOtherItem)
            {
                var prod = await _productService.GetByIdAsync(item.ProductId);

                // A line without ProductUnitId gets a null unit without a lookup.
                int? effectiveUnitId = item.ProductUnitId;
                ProductUnit? unit = effectiveUnitId != null
                    ? prod?.Units?.FirstOrDefault(u => u.Id == effectiveUnitId)
                    : null;

                ProductVariant? variant = null;
                if (prod != null && item.ProductVariantId != null && VariantService != null)
                {
                    // Variants are only looked up when VariantService exists. Without it, a line
                    // with a variant falls through to the payload prices.
                    var variants = await VariantService.GetByProductAsync(prod.Id, true);
                    variant = variants.FirstOrDefault(v => v.Id == item.ProductVariantId);
                }

                // Catalog prices are used only if the product exists and every unit or variant the
                // line references was found.
                if (prod != null
                    && (item.ProductUnitId == null || unit != null)
                    && (item.ProductVariantId == null || variant != null))
                {
                    item.TakePricesOf(prod, unit, variant);
                    return;
                }
            }

            // GetProperty throws if unitPrice or total is missing from the payload.
            item.UnitPrice = data.GetProperty("unitPrice").GetDecimal();
            item.Total = data.GetProperty("total").GetDecimal();
        }

        // ---- Timer staging — ouvre la modal après un délai court lors d'un scan ----

        private async Task ShowStagingModalIfNotCancelledAsync(CancellationToken ct)
        {
            try
            {
                // A 150 ms delay lets a rapid follow-up scan cancel the token before the modal
                // opens.
                await Task.Delay(150, ct);
                // Cancellation is checked again after the delay before the modal is shown.
                if (!ct.IsCancellationRequested)
                    ShowStagingModal = true;
            }
            catch (TaskCanceledException)
            {
            }
        }

        /// <summary>
        /// Creates a customer from the quick-add form and attaches it to the current sale.
        /// </summary>
        [RelayCommand]
        private async Task SaveQuickCustomerAsync()
        {
            // Users without add permission get an error toast and nothing is created.
            if (!CanAddCustomer)
            {
                _dialogService.ShowToast(L("WarningTitle"), L("QuickCustomerPermissionDenied"), NotificationType.Error);
                return;
            }

            // The phone is optional and is validated against ValidationPatterns.Phone only when
            // not blank.
            if (!string.IsNullOrWhiteSpace(QuickCustomerPhone) &&
                !System.Text.RegularExpressions.Regex.Match(QuickCustomerPhone, JalneVik.Desktop.Helpers.ValidationPatterns.Phone).Success)
            {
                _dialogService.ShowToast(L("WarningTitleShort"), L("InvalidPhoneToast"), NotificationType.Warning);
                return;
            }

            try
            {
                // Blank optional text fields are stored as null; Name, Gender and the initial debt
                // are stored as entered.
                var customer = new Customer
                {
                    Name = QuickCustomerName,
                    Phone = string.IsNullOrWhiteSpace(QuickCustomerPhone) ? null : QuickCustomerPhone,
                    Address = string.IsNullOrWhiteSpace(QuickCustomerAddress) ? null : QuickCustomerAddress,
                    Email = string.IsNullOrWhiteSpace(QuickCustomerEmail) ? null : QuickCustomerEmail,
                    PostalCode = string.IsNullOrWhiteSpace(QuickCustomerPostalCode) ? null : QuickCustomerPostalCode,
                    Gender = QuickCustomerGender,
                    TotalDebt = QuickCustomerInitialDebt,
                    Rc = string.IsNullOrWhiteSpace(QuickCustomerRc) ? null : QuickCustomerRc,
                    Nif = string.IsNullOrWhiteSpace(QuickCustomerNif) ? null : QuickCustomerNif,
                    Nis = string.IsNullOrWhiteSpace(QuickCustomerNis) ? null : QuickCustomerNis,
                    Art = string.IsNullOrWhiteSpace(QuickCustomerArt) ? null : QuickCustomerArt,
                    Activity = string.IsNullOrWhiteSpace(QuickCustomerActivity) ? null : QuickCustomerActivity
                };

                var created = await _customerService.CreateAsync(customer);
                // Id and Name are copied from the created record so the message and the sale use
                // the stored values.
                customer.Id = created.Id;
                customer.Name = created.Name;

                // Broadcasts the new customer so other views subscribed to CustomerUpdatedMessage
                // can refresh.
                WeakReferenceMessenger.Default.Send(new Desktop.Messages.CustomerUpdatedMessage(customer));
                await AttachCustomerToSaleAsync(customer);

                // The popup closes only on success; on any error it stays open with the toast
                // below.
                IsQuickAddCustomerOpen = false;
                _dialogService.ShowToast(L("NewCustomerTitle"), string.Format(L("CustomerAttachedFormat"), customer.Name), NotificationType.Success);
            }
            catch (Exception ex)
            {
                _dialogService.ShowToast(L("WarningTitle"), _errorHandler.GetFriendlyMessage(ex), NotificationType.Error);
            }
        }

    }
