/*
 * Turns a committed POS scan or typed entry into an invoice action and also feeds the live product
 * and customer search popups. HandleBarcodeInputAsync tries its interpretations in a fixed order:
 * invoice-order command, invoice discount marker, price-mode suffix, quick action, variant
 * barcode, product barcode, scale barcode, open-price amount, and finally a by-name offer. A
 * matched product is staged and then committed through AddItemAsync. LoadSearchResultsAsync fills
 * SearchResults as text is typed and drops its results when the box text no longer matches the
 * term it searched for. Customer selection updates SelectedCustomer, closes the popup and asks the
 * view to refocus the barcode box.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Globalization;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Serilog;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.Messages;
using JalneVik.Desktop.ViewModels.Customers;
using JalneVik.Desktop.ViewModels.Products;
using JalneVik.Core.Constants;

namespace JalneVik.Desktop.ViewModels.POS
{
    /// <summary>
    /// ViewModel for POS page
    /// </summary>
    public partial class PosViewModel : ViewModelBase
    {
        /// <summary>
        /// Handle barcode/search input with automatic commit behavior
        /// - If barcode ends with the wholesale marker, sell by wholesale price
        /// - If barcode ends with the retail marker, sell by retail price (customer price)
        /// - Normal barcode sells by the mode selected in SaleMode ComboBox
        /// - A barcode carrying the open price marker adds an open price amount to the invoice
        /// - If product found, automatically add to cart with appropriate mode
        /// - If product not found, offer to search by name
        /// </summary>
        [RelayCommand]
        private async Task HandleBarcodeInputAsync()
        {
            // Blank or whitespace-only input does nothing, so IsSearching is not toggled and
            // BarcodeInput is not cleared.
            if (!string.IsNullOrWhiteSpace(BarcodeInput))
            {
                IsSearching = true;
                try
                {
                    // Two forms are kept: the trimmed text as typed, which scale, open-price and
                    // by-name handling use, and an upper-cased copy for lookups that the suffix
                    // branches below may replace.
                    var barcodeInput = BarcodeInput.Trim();
                    var normalizedBarcodeInput = barcodeInput.ToUpperInvariant();
                    // The mode is copied so a suffix can override it for this scan only, leaving
                    // the SaleMode selection unchanged.
                    var saleMode = SaleMode;

                    Log.Information("Barcode committed from POS search: {BarcodeInput}", barcodeInput);

                    // Invoice-order commands are checked first, so such input is never treated as
                    // a product barcode.
                    if (await TryHandleInvoiceOrderCommandAsync(barcodeInput))
                    {
                        return;
                    }

                    // A wholesale or retail suffix is first offered to the invoice discount check
                    // with the full upper-cased text; only if that declines does the suffix switch
                    // the price mode. The && skips the discount call when neither suffix is
                    // present.
                    var suffixHandled = (barcodeInput.EndsWith(AppConstants.WholesalePriceBarcodeMarker) || barcodeInput.EndsWith(AppConstants.RetailPriceBarcodeMarker))
                        && await TryApplyInvoiceDiscountAsync(normalizedBarcodeInput);

                    // When the discount check took the input, saleMode and the lookup text stay as
                    // they were and the lookups below still run with the full upper-cased text.
                    if (suffixHandled)
                    {
                        Log.Information("Barcode suffix handled by invoice discount check: {BarcodeInput}", normalizedBarcodeInput);
                    }
                    else if (barcodeInput.EndsWith(AppConstants.WholesalePriceBarcodeMarker))
                    {
                        saleMode = PriceType.Wholesale;
                        // Exactly one trailing character is dropped, and it is cut from the
                        // trimmed text rather than the upper-cased copy, so the lookups below get
                        // the original casing.
                        normalizedBarcodeInput = barcodeInput[..^1];
                        Log.Information("Wholesale mode requested via barcode suffix: {BarcodeInput}", normalizedBarcodeInput);
                    }
                    else if (barcodeInput.EndsWith(AppConstants.RetailPriceBarcodeMarker))
                    {
                        saleMode = PriceType.Retail;
                        normalizedBarcodeInput = barcodeInput[..^1];
                        Log.Information("Retail mode requested via barcode suffix: {BarcodeInput}", normalizedBarcodeInput);
                    }
                    else
                    {
                        Log.Information("Using default POS mode for barcode: {BarcodeInput}", normalizedBarcodeInput);
                    }

                    // Each handler below ends processing when it reports success. The order
                    // decides which one wins when a code could match more than one of them.
                    if (await TrySelectQuickActionBarcodeAsync(normalizedBarcodeInput, saleMode))
                    {
                        return;
                    }

                    // A variant's own barcode puts that variant on the invoice.
                    if (await TryAddVariantByBarcodeAsync(normalizedBarcodeInput, saleMode))
                    {
                        return;
                    }

                    // An exact barcode lookup is tried first. The broader search is then filtered
                    // to products that list this exact code among their extra barcodes.
                    var product = await _productService.GetByBarcodeAsync(normalizedBarcodeInput);
                    if (product == null)
                    {
                        var products = await _productService.SearchAsync(normalizedBarcodeInput, false, false, false, take: null);
                        product = products.FirstOrDefault(p => p.Barcodes != null && p.Barcodes.Any(b => b.Barcode == normalizedBarcodeInput));
                    }

                    // Scale barcodes get the untouched trimmed text and are only tried when no
                    // product matched.
                    if (product == null && await TryHandleScaleBarcodeAsync(barcodeInput))
                    {
                        return;
                    }

                    if (product == null)
                    {
                        decimal openPrice = 0;
                        var isOpenPrice = false;
                        // The amount may sit after a leading marker or before a trailing one, and
                        // one character is cut in each case. With the invariant culture and
                        // NumberStyles.Any, a comma is read as a thousands separator, so "12,50"
                        // parses as 1250.
                        if (barcodeInput.StartsWith(AppConstants.OpenPriceBarcodeMarker)
                            && decimal.TryParse(barcodeInput.Substring(1), NumberStyles.Any, CultureInfo.InvariantCulture, out openPrice))
                        {
                            isOpenPrice = true;
                        }
                        else if (barcodeInput.EndsWith(AppConstants.OpenPriceBarcodeMarker)
                            && decimal.TryParse(barcodeInput.Substring(0, barcodeInput.Length - 1), NumberStyles.Any, CultureInfo.InvariantCulture, out openPrice))
                        {
                            isOpenPrice = true;
                        }

                        // A zero, negative or unparsable amount skips this block and ends up in
                        // the not-found branch below.
                        if (isOpenPrice && openPrice > 0)
                        {
                            // Open-price lines need a configured product behind them to supply the
                            // ProductId. Without it the scan is rejected with a toast.
                            var openPriceProduct = await _productService.GetByBarcodeAsync(AppConstants.OpenPriceBarcode);
                            if (openPriceProduct == null)
                            {
                                Log.Warning("Approximate price barcode detected, but approximate price item is not configured");
                                StatusMessage = L("Pos.ProductNotFound");
                                _dialogService.ShowToast(L("Common.Warning"), L("Pos.Status.OpenPriceUnavailableMessage"), NotificationType.Error);
                                return;
                            }

                            // Open-price amounts build up on one line: with 5 already on the
                            // invoice, scanning 3 makes UnitPrice and Total 8. Total follows
                            // UnitPrice because quantity stays 1.
                            var openPriceItem = InvoiceItems.FirstOrDefault(i => i.IsOtherItem);
                            if (openPriceItem != null)
                            {
                                openPriceItem.UnitPrice += openPrice;
                                openPriceItem.Total = openPriceItem.UnitPrice;
                                RecalculateTotals();
                                StatusMessage = string.Format(L("Pos.OpenPrice.Added"), openPrice);
                            }
                            else
                            {
                                var newItem = new InvoiceItemViewModel
                                {
                                    ProductId = openPriceProduct.Id,
                                    ProductName = L("Pos.OpenPrice.ItemName"),
                                    Quantity = 1,
                                    UnitPrice = openPrice,
                                    Total = openPrice,
                                    IsOtherItem = true,
                                    UnitName = AppConstants.OpenPriceUnitName,
                                    UnitType = UnitType.Piece,
                                    PriceType = PriceType.Retail,
                                    OriginalPrice = openPrice,
                                    DiscountValue = 0
                                };
                                InvoiceItems.Add(newItem);
                                RecalculateTotals();
                                StatusMessage = string.Format(L("Pos.OpenPrice.Added"), openPrice);
                            }

                            return;
                        }
                    }

                    // A product arrives here from the barcode lookup or the search fallback. Scale
                    // and open-price matches have already returned.
                    if (product != null)
                    {
                        // An item that is already staged is committed before the new one is
                        // staged. If it is still staged afterwards, the add did not finish and
                        // this scan is discarded so the pending item is kept.
                        if (HasStagedItem)
                        {
                            await AddItemAsync();

                            if (HasStagedItem)
                            {
                                BarcodeInput = string.Empty;
                                return;
                            }
                        }

                        // Unit matching the scanned barcode
                        var defaultUnit = product.Units?.FirstOrDefault(u => u.Barcode == normalizedBarcodeInput);
                        // If no unit carries the barcode itself, the matching barcode record may
                        // point to a unit through ProductUnitId. Zero or null ids are ignored and
                        // the product default is used.
                        if (defaultUnit == null)
                        {
                            var matchingBarcode = product.Barcodes?.FirstOrDefault(b => b.Barcode == normalizedBarcodeInput);
                            if (matchingBarcode?.ProductUnitId is > 0)
                            {
                                defaultUnit = product.Units?.FirstOrDefault(u => u.Id == matchingBarcode.ProductUnitId.Value);
                            }
                        }

                        // Inventory-report items are staged without a unit and never passed to
                        // AddItemAsync, so they show up for inspection but are not added
                        // automatically.
                        if (IsInventoryReportItem(product))
                        {
                            StatusMessage = string.Format(L("Pos.Barcode.InventoryReportBlocked"), product.Name);
                            _dialogService.ShowToast(
                                L("Common.Information"),
                                StatusMessage,
                                NotificationType.Warning);
                            StageProduct(product, null, null, saleMode);
                            return;
                        }

                        StageProduct(product, null, defaultUnit, saleMode);
                        Log.Information("Staged product from POS barcode input: '{ProductName}', unit='{UnitName}', mode='{SaleMode}'", product.Name, defaultUnit?.DisplayName ?? "default", saleMode);

                        var modeText = saleMode == PriceType.Wholesale ? L("Pos.Price.Wholesale") : L("Pos.Price.Retail");
                        StatusMessage = string.Format(L("Pos.Barcode.Staged"), product.Name, modeText);
                        // Staging and adding run back to back, so a recognised product goes
                        // straight onto the invoice with the chosen mode and unit.
                        await AddItemAsync();
                    }
                    else
                    {
                        StatusMessage = L("Pos.ProductNotFound");

                        // The by-name offer appears only when the business uses barcodes. It
                        // passes the raw trimmed input, not the upper-cased or suffix-stripped
                        // form.
                        if (BusinessFeatures.Instance.UsesBarcode
                            && await _dialogService.ShowConfirmationAsync(
                                L("Pos.Barcode.ManualEntryTitle"),
                                string.Format(L("Pos.Barcode.ManualEntryPrompt"), barcodeInput)))
                        {
                            await StageProductByNameAsync(barcodeInput);
                        }
                        else
                        {
                            // Refocus search box for another attempt
                            WeakReferenceMessenger.Default.Send(new FocusSearchBoxMessage());
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is shown as a friendly status message. The finally block still
                    // clears the input.
                    StatusMessage = _errorHandler.GetFriendlyMessage(ex);
                }
                finally
                {
                    // Always clear barcode input after processing
                    BarcodeInput = string.Empty;
                    // Early returns inside the try also pass through here, so every committed
                    // entry leaves the box empty and the busy flag off.
                    IsSearching = false;
                }
            }
        }

        /// <summary>
        /// Loads product search results for the typed input.
        /// </summary>
        private async Task LoadSearchResultsAsync(string? input, CancellationToken cancellationToken = default)
        {
            // Empty input leaves the current results and flags untouched.
            if (string.IsNullOrWhiteSpace(input))
            {
                return;
            }

            try
            {
                IsSearching = true;
                // The term is upper-cased here before suffix handling, unlike the commit path,
                // which strips the suffix from the trimmed text.
                var normalizedInput = input.Trim().ToUpperInvariant();

                string? searchInput = normalizedInput;

                // The discount check runs here too, so typing a discount code can apply it before
                // the entry is committed. Only when it declines is the suffix removed for
                // searching.
                if ((normalizedInput.EndsWith(AppConstants.WholesalePriceBarcodeMarker) || normalizedInput.EndsWith(AppConstants.RetailPriceBarcodeMarker))
                    && !await TryApplyInvoiceDiscountAsync(normalizedInput))
                {
                    searchInput = normalizedInput[..^1];
                }

                // At most 50 matches are returned. If there are none, an exact barcode lookup is
                // tried so a code the search misses can still appear.
                var products = await _productService.SearchAsync(searchInput, false, false, false, take: 50);

                if (!products.Any())
                {
                    var exactBarcodeProduct = await _productService.GetByBarcodeAsync(searchInput);
                    if (exactBarcodeProduct is not null)
                    {
                        products.Add(exactBarcodeProduct);
                    }
                }

                // Cancellation is checked only after both lookups have finished, so they are not
                // interrupted, but their results are discarded.
                cancellationToken.ThrowIfCancellationRequested();

                // Results are shown only if the box still holds exactly the text this search began
                // with. A newer keystroke makes them stale.
                if (BarcodeInput != input)
                {
                    return;
                }

                var results = products.Select(p => new ProductListItemViewModel(p));
                SearchErrorMessage = null;
                // The status line is cleared only when something was found, so an earlier message
                // stays visible for an empty result set.
                if (products.Any()) StatusMessage = string.Empty;
                SearchResults = new ObservableCollection<ProductListItemViewModel>(results);
                ShowSearchResults = SearchResults.Any();
                SearchResultsQuery = input;
            }
            catch (OperationCanceledException)
            {
                // User kept typing; no stale results to show.
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Search lookup failed for term '{SearchTerm}'", input);
                var message = _errorHandler.GetFriendlyMessage(ex);

                // Errors from a search that is cancelled or outdated are logged but not shown, so
                // they cannot overwrite a newer search.
                if (cancellationToken.IsCancellationRequested || BarcodeInput != input)
                {
                    return;
                }

                SearchResults.Clear();
                SearchResultsQuery = null;
                SearchErrorMessage = string.IsNullOrWhiteSpace(message)
                    ? L("Pos.Search.FailedPrefix")
                    : $"{L("Pos.Search.FailedPrefix")} {message}";
                // The popup is opened with an empty list so the error message is visible to the
                // user.
                ShowSearchResults = true;
            }
            finally
            {
                IsSearching = false;
            }
        }

        /// <summary>
        /// Searches for customers by query in various fields.
        /// </summary>
        private async Task SearchCustomerAsync(string query)
        {
            // The service receives the query exactly as passed, with no trimming or case change.
            try
            {
                var results = await _customerService.SearchAsync(query);
                CustomerSearchResults = new ObservableCollection<JalneVik.Core.Entities.Customer>(results);
            }
            catch (Exception ex)
            {
                var message = _errorHandler.GetFriendlyMessage(ex);
                // On failure the list is emptied and no message is shown to the user.
                CustomerSearchResults.Clear();
            }
        }

        /// <summary>
        /// Selects a customer from search results and applies it to the current invoice.
        /// Closes the popup and refocuses the search box ready for scanning.
        /// </summary>
        [RelayCommand]
        private async Task SelectCustomerFromSearchAsync(Customer? customer)
        {
            if (customer != null)
            {
                // The customer is set before the monthly payments are loaded, so that load works
                // with the new selection already in place.
                SelectedCustomer = customer;
                StatusMessage = string.Format(L("PosCustomer.CustomerSelected"), customer.Name);

                // Load the customer's monthly payments
                await LoadCustomerMonthlyPaymentsAsync(customer.Id);
            }
            else
            {
                IsCustomerSelectionOpen = false;
            }

            // The popup closes whether or not a customer was chosen, so a null argument acts as a
            // cancel.
            IsCustomerSelectionOpen = false;

            // Signal the view to refocus the barcode search box
            WeakReferenceMessenger.Default.Send(new FocusSearchBoxMessage());
        }
    }
}
