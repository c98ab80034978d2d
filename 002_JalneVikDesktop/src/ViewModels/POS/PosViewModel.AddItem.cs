/*
 * Handles the invoice-cart actions of the point-of-sale view model: adding the staged product,
 * variant or quick button, clearing the cart, building order ticket lines, applying a customer's
 * loyalty discount and a default checkout. Adding checks the quantity text, re-reads the product,
 * compares against stock and either merges into a matching cart line or appends a new one. It then
 * clears the staging state and recomputes totals. These methods share the cart collection, the
 * staged fields, a per-product category cache and the loyalty flag and values, and most paths end
 * by sending a message that returns focus to the search box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Stations;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Desktop.Services;
using Serilog;
using static JalneVik.Desktop.StringsHelper.Strings;
using CommunityToolkit.Mvvm.Messaging;
using JalneVik.Desktop.Messages;

namespace JalneVik.Desktop.ViewModels.POS;

public partial class PosViewModel : ViewModelBase
{
    #region Action Methods

    /// <summary>
    /// Adds the staged product or quick button to the invoice cart.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanAddItem))]
    private async Task AddItemAsync()
    {
        // CanExecute only governs the bound command, so a direct call is checked again here and
        // reports the problem with a toast instead of doing nothing.
        if (!CanAddItem)
        {
            _dialogService.ShowToast(L(LADT_ABH), L(A_WARNING), NotificationType.Error);
            return;
        }
        if (!HasStagedItem) return;
        // A breakable product stops once in the staging panel, where a whole sack or loose weight is chosen.
        if (CanSellByBox && !ShowStagingModal)
        {
            OpenStagingModal();
            return;
        }

        // Parsing uses the invariant culture after one character sequence is replaced, so text
        // such as "1.5" parses; text that is not a number, "0" and negative values are all
        // rejected with a toast.
        if (!decimal.TryParse((StagedQuantityText ?? LADT_ADE).Replace(ASAH_ABI, L_AU).Trim(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var quantity) || quantity <= 0)
        {
            _dialogService.ShowToast(L(LADT_ABH), L(LADT_ABL), NotificationType.Error);
            return;
        }
        try
        {
            // The selected invoice line for the same product takes over the staged details.
            var stagedDrawing = _stagedInvoiceItem is { } si && StagedProduct is not null && si.ProductId == StagedProduct.Id
                ? si
                : null;

            // Staged details that carry notes are never merged, so an annotated item gets its own
            // cart line; otherwise the first cart line that matches the staged item is the merge
            // target.
            InvoiceItemViewModel? mergeCandidate = !string.IsNullOrWhiteSpace(stagedDrawing?.Notes)
                ? null
                : InvoiceItems.FirstOrDefault(MatchesStagedItem);

            // Re-fetch the staged product so its stock flags are current
            if (StagedProduct != null)
            {
                // If the product is no longer found, the earlier staged copy is kept and the
                // checks below use it.
                var dbProduct = await _productService.GetByIdAsync(StagedProduct.Id);
                if (dbProduct != null)
                {
                    StagedProduct = dbProduct;
                }
            }

            // For order-details mode a product marked sold out today is refused outright, before
            // any stock arithmetic, and focus returns to the search box.
            if (UsesOrderDetails &&
                StagedProduct is { IsSoldOutToday: true })
            {
                _dialogService.ShowToast(L(LADT_ABN), string.Format(L(SSAC_BCN), StagedProduct.Name), NotificationType.Warning);
                UpdateInventoryDisplayAndState();
                WeakReferenceMessenger.Default.Send(new FocusSearchBoxMessage());
                return;
            }

            if (StagedProduct is { TrackStock: true } soldOutCheck)
            {
                // Returns the sellable maximum in the staged unit together with the unit label
                // used in the warning text.
                var soEffective = ResolveMaxInventoryQuantity(
                    soldOutCheck, StagedUnitType, StagedProductUnit);

                decimal soBase = soEffective.Item1;
                string soUnitLabel = soEffective.Item2;

                // When a variant is staged, use its current stock balance instead.
                if (StagedProductVariant is not null)
                {
                    var currentBalance = await GetCurrentInventoryQuantityAsync(soldOutCheck.Id, StagedProductVariant.Id);
                    // A null balance falls back to the quantity stored on the variant itself.
                    soBase = currentBalance ?? StagedProductVariant.Quantity;
                    soUnitLabel = (soldOutCheck.BaseUnitName ?? L(K_QUICK_PIECE))
                                  + I_ARABIC_LAM
                                  + StagedProductVariant.DisplayName
                                  + I_ARABIC_PE_2;
                }

                // The existing merge line counts toward the limit: staging 3 with 4 already in the
                // cart against a stock of 6 gives 7 > 6 and the warning.
                decimal additional = quantity + (mergeCandidate?.Quantity ?? 0m);
                if (additional > soBase)
                {
                    _dialogService.ShowPersistentToast(
                        L(LADT_ABM),
                        string.Format(L(LADT_ABJ), additional.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture), soUnitLabel,
                            soBase.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture), soUnitLabel),
                        NotificationType.Warning);

                    // When the setting is off, the warning is only shown and the add still goes
                    // ahead below; when it is on, the add stops in both branches.
                    var proceed = await _settingsService.GetSettingAsync(S_ARABIC_ONES, false);
                    if (proceed && CanForceAddBelowZero(soldOutCheck, StagedUnitType, StagedProductUnit))
                    {
                        // This branch leaves the staging area in weight mode with an empty
                        // quantity and returns without adding anything.
                        StagedUnitType = UnitType.Weight;
                        ResetStagedProductVariantState();
                        StagedQuantityText = string.Empty;
                        return;
                    }
                    else if (proceed)
                    {
                        UpdateInventoryDisplayAndState();
                        return;
                    }
                }
            }

            bool allowsPartialQuantities = StagedUnitType == UnitType.Weight;

            // Whole numbers are required for pieces and product units: 1.5 pieces is rejected,
            // while 1.5 in weight mode passes.
            if ((StagedUnitType == UnitType.Piece || StagedProductUnit != null) &&
                !allowsPartialQuantities &&
                quantity % 1 != 0)
            {
                _dialogService.ShowToast(L(LADT_ABN), L(LADT_ABO), NotificationType.Warning);
                return;
            }

            InvoiceItemViewModel itemToAddOrMerge;
            var priceType = StagedPriceType;

            if (StagedProduct != null)
            {
                if (StagedProductVariant != null)
                {
                    itemToAddOrMerge = InvoiceItemViewModel.FromVariant(
                        StagedProduct,
                        StagedProductVariant,
                        quantity,
                        priceType: priceType);
                }
                else
                {
                    itemToAddOrMerge = InvoiceItemViewModel.FromProduct(
                        StagedProduct,
                        quantity,
                        priceType: priceType,
                        unitType: StagedUnitType,
                        productUnit: StagedProductUnit);
                }
            }
            else if (StagedQuickButton != null)
            {
                itemToAddOrMerge = InvoiceItemViewModel.FromQuickButton(StagedQuickButton, quantity, priceType: priceType);
            }
            else
            {
                return;
            }

            // An override is scaled by the ratio of the built line's unit price to the staged unit
            // price: an override of 10, a line price of 20 and a staged price of 5 give 10 × 20 /
            // 5 = 40. With a staged price of zero or less, the override is used unchanged.
            decimal? priceOverride = _stagedUnitPriceOverride.HasValue && CanEditStagedPrice
                ? (StagedUnitPrice > 0
                    ? Math.Round((_stagedUnitPriceOverride!.Value * itemToAddOrMerge.UnitPrice) / StagedUnitPrice, 2)
                    : _stagedUnitPriceOverride.Value)
                : null;

            if (stagedDrawing is not null) ApplyStagedProductToInvoiceItem(stagedDrawing, itemToAddOrMerge);

            if (priceOverride.HasValue)
                itemToAddOrMerge.ApplyPriceOverride(priceOverride.Value);

            // On a merge only the quantity of the existing line grows; the newly built item is not
            // added and is used only for the log and status text below.
            if (mergeCandidate is not null)
            {
                mergeCandidate.Quantity += quantity;
            }
            else
            {
                InvoiceItems.Add(itemToAddOrMerge);
            }
            
            // The staged line is cleared so the next add cannot copy its details again, and the
            // staging area is emptied: an added item no longer counts as staged.
            _stagedInvoiceItem = null;
            ResetStagedProductVariantState();
            UpdateInventoryDisplayAndState();
            UpdateTotals();

            // In a merge, the logged quantity and total are those of the staged amount, not the
            // whole merged line.
            LogAudit(
                "INVOICE_ITEM_ADDED",
                itemToAddOrMerge.ProductName,
                itemToAddOrMerge.Quantity,
                itemToAddOrMerge.UnitPrice,
                itemToAddOrMerge.Total,
                $"Type={itemToAddOrMerge.UnitType}, UnitId={itemToAddOrMerge.ProductUnitId}");

            OnPropertyChanged(nameof(CurrentInvoiceTotalDisplay));
            StatusMessage = string.Format(L(LADT_RM), itemToAddOrMerge.ProductName);

            // Auto-focus back to search box so barcode scanner can continue scanning
            WeakReferenceMessenger.Default.Send(new FocusSearchBoxMessage());
        }
        catch (Exception ex)
        {  
            _dialogService.ShowToast(L(LADT_ACE), _errorHandler.GetFriendlyMessage(ex), NotificationType.Error);
        }
    }

    /// <summary>
    /// Clears all items from the invoice cart.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanClearCart))]
    private async Task ClearCartAsync()
    {
        if (!CanClearCart)
        {
            _dialogService.ShowToast(L(LADT_ABH), L(LADT_ABP), NotificationType.Error);
            return;
        }
        if (!InvoiceItems.Any())  // If cart is already empty
        {
            UpdateInventoryDisplayAndState();
            WeakReferenceMessenger.Default.Send(new FocusSearchBoxMessage());
            return;
        }

        try
        {
            // Nothing is cleared unless the user confirms; on cancel only the refocus in finally
            // runs.
            var confirm = await _dialogService.ShowConfirmationAsync(L(LADT_ACI), L(LADT_ACJ) + LINE_FEED + L(LADT_ACK));
            if (confirm)
            {
                // The customer display is updated before the in-memory cart is emptied.
                await PersistEmptyCartToCustomerDisplayAsync();
                Log.Information(_1ADN);

                // Clearing also drops added charges, the selected customer and all discount
                // inputs, so the next sale starts from a blank state.
                InvoiceItems.Clear();
                AppliedCharges.Clear();
                _stagedInvoiceItem = null;
                UpdateInventoryDisplayAndState();
                RefreshSelectedItemState();
                UpdateTotals();
                SelectedCustomer = null;
                DiscountAmountText = null;
                DiscountPercentageText = null;
                ResetDiscountPresetSelection();
                StatusMessage = L(AADTLWA_K);
            }
        }
        finally
        {
            // Runs on confirm, cancel and failure alike; any exception still propagates to the
            // caller after the focus message is sent.
            WeakReferenceMessenger.Default.Send(new FocusSearchBoxMessage());
        }
    }

    /// <summary>
    /// Builds the order ticket lines for the items in the cart.
    /// </summary>
    private async Task<List<TicketLine>> BuildTicketLinesAsync()
    {
        var ticketLines = new List<TicketLine>();
        foreach (var item in InvoiceItems)
        {
            // Look up the product's category so each line can be routed to its station.
            var productCategoryId = item.IsOtherItem
                ? null
                : await GetCachedCategoryIdAsync(item.ProductId);
            // Notes that are empty or only whitespace become null; other notes are trimmed.
            ticketLines.Add(new TicketLine(
                item.ProductId,
                item.ProductName,
                item.Quantity,
                string.IsNullOrWhiteSpace(item.Notes) ? null : item.Notes.Trim(),
                item.OrderType,
                productCategoryId));
        }
        return ticketLines;
    }

    /// <summary>
    /// Returns the category of a product, caching the result per product.
    /// </summary>
    private async Task<int?> GetCachedCategoryIdAsync(int productId)
    {
        // A cached null is returned as well, so a product that was not found is not fetched again.
        // Repeated lines for the same product share one lookup.
        if (_productCategoryCache.TryGetValue(productId, out var cachedCategoryId))
        {
            return cachedCategoryId;
        }

        var product = await _productService.GetByIdAsync(productId);
        _productCategoryCache[productId] = product?.CategoryId;
        return product?.CategoryId;
    }

    /// <summary>
    /// Resets the current discount and applies the loyalty discount of the given customer.
    /// </summary>
    private async Task ApplyLoyaltyDiscountAsync(int customerId)
    {
        IsLoyaltyDiscountApplied = false;
        LoyaltyMessage = null;
        // The flag is raised while the discount texts are cleared and raised again for the whole
        // fetch; finally always lowers it.
        _isApplyingLoyaltyDiscount = true;
        DiscountAmountText = null;
        DiscountPercentageText = null;
        _isApplyingLoyaltyDiscount = false;

        try
        {
            _isApplyingLoyaltyDiscount = true;
            var (discountPercentage, discountAmount) = await _loyaltyService.GetApplicableDiscountAsync(customerId);
            _loyaltyDiscountPercentage = discountPercentage;
            _loyaltyDiscountAmount = discountAmount;

            // A percentage takes precedence over an amount; when both are zero, no discount is
            // applied and both texts stay cleared.
            if (discountPercentage > 0)
            {
                IsLoyaltyDiscountApplied = true;
                LoyaltyMessage = string.Format(L(LOYALTY_PERCENT_DISCOUNT_MESSAGE), discountPercentage);
                DiscountPercentageText = discountPercentage.ToString(DISCOUNT_NUMBER_FORMAT);
                UpdateTotals();
            }
            else if (discountAmount > 0)
            {
                IsLoyaltyDiscountApplied = true;
                LoyaltyMessage = string.Format(L(LOYALTY_AMOUNT_DISCOUNT_MESSAGE), discountAmount.ToString(CURRENCY_NUMBER_FORMAT));
                DiscountAmountText = discountAmount.ToString(DISCOUNT_NUMBER_FORMAT);
                UpdateTotals();
            }
        }
        catch (Exception ex)
        {
            // A failed lookup is reported as a toast, and the discount stays cleared.
            _dialogService.ShowToast(L(LADT_ACE), _errorHandler.GetFriendlyMessage(ex), NotificationType.Error);
        }
        finally
        {
            _isApplyingLoyaltyDiscount = false;
            // Runs after success or failure, so the discount state is refreshed either way.
            RefreshDiscountState();
        }
    }

    /// <summary>
    /// Completes the sale with the default payment settings.
    /// </summary>
    private async Task QuickCheckoutAsync()
    {
        // Passes null to the shared checkout routine rather than a specific payment choice.
        await ProcessCheckoutAsync(null);
    }

    #endregion
}
