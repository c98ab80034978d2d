/*
 * Handles cart checks and edits in the POS view model: a table check before checkout, a note
 * dialog built from stored notes that match the product's category, a variant stock lookup, adding
 * a product picked in the add-product dialog, and raising a cart line's quantity after a stock
 * check. The methods share view-model state such as InvoiceItems, the staged item, _activeNoteItem
 * and the note dialog's bound properties. Failures are reported through toasts or logs and are not
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Serilog;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Desktop.Messages;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels;

namespace JalneVik.Desktop.ViewModels.POS
{
    public partial class PosViewModel : ViewModelBase
    {
        /// <summary>
        /// Returns false and resets the table choice only when order details are on, a table
        /// applies, no table is chosen, tables exist and the cart holds a non-other item.
        /// </summary>
        private async Task<bool> ValidateCheckoutAgainstTableAsync()
        {
            // When order details are off or no table applies, checkout passes without any table
            // check.
            if (!UsesOrderDetails || !TableApplies)
                return true;

            if (SelectedTableId.HasValue)
                return true;

            // Floor state is loaded only when no table is chosen, before HasTables is read.
            await LoadFloorStateAsync();

            // A floor with no tables, or a cart holding only other items, still passes.
            if (!HasTables || !InvoiceItems.Any(item => !item.IsOtherItem))
                return true;

            _dialogService.ShowToast(L("PosTableEmptyTitle"), L("PosTableEmptyMessage"), NotificationType.Warning);
            await ResetTableSelectionAsync();
            return false;
        }

        private async Task OpenItemNoteDialogAsync(InvoiceItemViewModel? item)
        {
            if (item == null)
                return;

            // Set before any await, so the item is recorded even if note loading fails.
            _activeNoteItem = item;

            var available = new List<NoteChoice>();
            // Other items, and modes without order details, get no choices and only free text.
            if (UsesOrderDetails && !item.IsOtherItem)
            {
                try
                {
                    // Resolved from App.Services on first use and kept in the field; if nothing
                    // resolves, the list stays empty.
                    _itemNoteService ??= App.Services?.GetService(typeof(IItemNoteService)) as IItemNoteService;

                    if (_itemNoteService != null)
                    {
                        var notes = await _itemNoteService.GetAllAsync();
                        if (notes.Count > 0)
                        {
                            var categories = await _categoryService.GetAllAsync();
                            // Maps each positive category id to its parent id for AppliesTo; a
                            // duplicate id makes ToDictionary throw, which the catch below logs.
                            var categoryById = categories
                                .Where(category => category.Id > 0)
                                .ToDictionary(category => category.Id, category => category.ParentCategoryId);
                            var productCategoryId = await GetCachedCategoryIdAsync(item.ProductId);

                            foreach (var note in notes.Where(note => note.AppliesTo(productCategoryId, categoryById)))
                            {
                                // The second argument is a 1-based position, so the third matching
                                // note gets 3; it starts selected when its id is among the item's
                                // preset note ids.
                                available.Add(new NoteChoice(note, available.Count + 1)
                                {
                                    IsSelected = item.PresetNoteIds.Contains(note.Id)
                                });
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The dialog still opens with whatever choices were added before the failure.
                    Log.Warning(ex, "Could not load item notes");
                }
            }

            // Handlers are attached before the choices are published to the bound collection.
            foreach (var choice in available)
                choice.PropertyChanged += OnNoteChoicePropertyChanged;

            NoteChoices = new ObservableCollection<NoteChoice>(available);
            NoteSearchText = string.Empty;
            // The search box appears only for more than 8 choices, for example 9.
            ShowNoteSearch = available.Count > 8;
            UpdateNoteExtraText();
            // With preset notes, free text comes from FreeNote; otherwise from Notes. A null value
            // becomes empty.
            FreeNoteText = item.PresetNoteIds.Count > 0 ? item.FreeNote ?? string.Empty : item.Notes ?? string.Empty;
            NoteWindowTitle = string.Format(L("PosNoteDialogTitle"), item.ProductName);
            // The filter runs after the search text has been reset to empty.
            ApplyNoteFilter();
            IsNoteWindowOpen = true;
        }

        private async Task<decimal?> GetAvailableQuantityAsync(int productId, int variantId)
        {
            // Yields null when there is no VariantService or no variant has the id; the caller
            // then keeps the unit-based quantity.
            var variants = VariantService == null
                ? null
                : await VariantService.GetByProductAsync(productId, true);

            return variants?.FirstOrDefault(v => v.Id == variantId)?.Quantity;
        }

        [RelayCommand]
        private async Task AddItemFromProduct(Product product)
        {
            // The add-product dialog is closed and its view model dropped before the product
            // loads.
            IsAddProductDialogOpen = false;
            AddProductViewModel = null;

            try
            {
                var fullProduct = await _productService.GetByIdAsync(product.Id);
                // If the lookup returns null, the product passed in is used.
                var productToAdd = fullProduct ?? product;

                // Any item already staged is added first, so staging the new product does not
                // replace it.
                if (HasStagedItem)
                    await AddItemAsync();

                // Staged with no unit or variant and at retail price, then added at once.
                StageProduct(productToAdd, null, null, PriceType.Retail);

                await AddItemAsync();
                _dialogService.ShowToast(L("PosSuccess"), string.Format(L("PosAddedToCart"), productToAdd.Name), NotificationType.Success);
            }
            catch (Exception ex)
            {
                // On failure, focus goes back to the search box; the success path does not send
                // this message.
                _dialogService.ShowToast(L("PosError"), _errorHandler.GetFriendlyMessage(ex), NotificationType.Error);
                WeakReferenceMessenger.Default.Send(new FocusSearchBoxMessage());
            }
        }

        [RelayCommand]
        private async Task IncrementInvoiceItemAsync(InvoiceItemViewModel? item)
        {
            // A null item or an other item is ignored.
            if (item == null || item.IsOtherItem)
                return;

            // Stock is checked only for a positive product id whose product tracks stock;
            // otherwise the quantity rises with no check.
            if (item.ProductId > 0)
            {
                try
                {
                    var product = await _productService.GetByIdAsync(item.ProductId);
                    if (product != null && product.TrackStock)
                    {
                        var unit = item.ProductUnitId != null
                            ? product.Units?.FirstOrDefault(u => u.Id == item.ProductUnitId)
                            : null;

                        var resolved = ResolveTotalBaseQuantity(product, item.UnitType, unit);
                        var available = resolved.TotalBaseQuantity;
                        var unitLabel = resolved.UnitLabel;

                        if (item.ProductVariantId != null)
                        {
                            // A found variant quantity replaces the unit-based figure, and the
                            // label becomes the base unit name plus the variant display.
                            var variantAvailable = await GetAvailableQuantityAsync(product.Id, item.ProductVariantId.Value);
                            if (variantAvailable != null)
                                available = variantAvailable.Value;

                            unitLabel = $"{product.BaseUnitName ?? L("PosUnit")} ({item.VariantDisplay})";
                        }

                        var nextQuantity = item.Quantity + 1m;
                        // For example, with quantity 3 and 3 available, next is 4 > 3, so a
                        // persistent warning appears.
                        if (nextQuantity > available)
                        {
                            _dialogService.ShowPersistentToast(
                                L("PosNotEnoughStock"),
                                string.Format(L("PosInsufficientStockMessage"), nextQuantity, unitLabel, available, unitLabel),
                                NotificationType.Warning);

                            // When this setting is true, the method returns without incrementing;
                            // when false, the increment goes ahead after the warning.
                            var stopOnInsufficientStock = await _settingsService.GetSettingAsync("AllowOversellWithWarning", false);
                            if (stopOnInsufficientStock)
                                return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    _dialogService.ShowToast(L("PosStockCheckError"), _errorHandler.GetFriendlyMessage(ex), NotificationType.Error);
                    // A failed stock check leaves the quantity unchanged.
                    return;
                }
            }

            var oldQty = item.Quantity;
            item.Quantity++;
            Log.Information("PosIncrementedQuantity", item.ProductName, oldQty, item.Quantity);
            // Totals are recalculated after the change, then the action is logged and focus
            // returns to the search box.
            RecalculateTotals();
            LogProductAction("PosIncreasedCartItemQuantity", item.ProductName, item.Quantity, item.UnitPrice, item.Total, "PosIncrementCartItem");
            WeakReferenceMessenger.Default.Send(new FocusSearchBoxMessage());
        }
    }
}
