/*
 * Command handlers and helpers for the point-of-sale screen. A product is first staged with a
 * price type, a selling unit and a quantity, and only then added to the invoice or used to update
 * an edited item. The same code edits and removes invoice lines, recomputes totals with discount
 * and rounding, and sends the checkout and suspended-invoice commands to shared core routines. The
 * staging state (StagedProduct, StagedUnitType, StagedSpecificUnitId, _selectedUnitInSelector) is
 * shared by every unit command, and _editingItem with _editingOriginalListIndex connects
 * EditItemInInvoice, Search and CancelStaging. Each unit command sets the unit fields, then
 * recalculates the price, refreshes the quantity text and updates the option highlights, in that
 * order.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Desktop.Messages;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.QuickButtons;
using JalneVik.Desktop.Views.Dialogs;

namespace JalneVik.Desktop.ViewModels.POS;

public partial class PosViewModel
{
    /// <summary>
    /// Copies notes, note cost and details, order-type state and sent quantity/signature onto
    /// another line. ToList gives the target its own list instances, so a later change to one
    /// item's note lists does not change the other item.
    /// </summary>
    private static void CopyItemNotesAndOrderState(InvoiceItemViewModel source, InvoiceItemViewModel target)
    {
        target.Notes = source.Notes;
        target.PresetNoteIds = source.PresetNoteIds.ToList();
        target.FreeNote = source.FreeNote;
        target.NotesCost = source.NotesCost;
        target.NoteDetails = source.NoteDetails.ToList();
        target.NotesExtra = source.NotesExtra;
        target.OrderType = source.OrderType;
        target.FollowsDefaultOrderType = source.FollowsDefaultOrderType;
        target.OrderTypeAssigned = source.OrderTypeAssigned;
        target.SentQuantity = source.SentQuantity;
        target.SentSignature = source.SentSignature;
    }

    /// <summary>
    /// Returns stock as a (quantity, unit label) pair for the selected unit. For a breakable bulk
    /// box product it adds sealed grams to the grams left in opened items. Example: Quantity 3 and
    /// WeightInGrams 500 give 1500 g; an opened item with 200 g left makes 1700 g, shown as 1.7 kg
    /// when the display setting is "kg". A null weight counts as 1000 g per unit.
    /// </summary>
    private (decimal Quantity, string Unit) GetStockQuantityDisplay(Product product, UnitType unitType, ProductUnit? specificUnit)
    {
        if (unitType == UnitType.Box)
        {
            if (product.IsBreakableBulk)
            {
                var sealedGrams = product.Quantity * product.WeightInGrams.GetValueOrDefault(1000m);
                var openedGrams = product.OpenedItems is null
                    ? 0m
                    : product.OpenedItems
                        .Where(opened => opened.RemainingWeightInGrams > 0)
                        .Sum(opened => opened.RemainingWeightInGrams);
                var totalGrams = sealedGrams + openedGrams;

                if (App.WeightUnitDisplay == "kg")
                    return (totalGrams / 1000m, T("kg"));

                return (totalGrams, T("g"));
            }

            // A box product that is not breakable bulk returns its raw Quantity unchanged; only
            // the label depends on the kg/gram display setting.
            return (product.Quantity, App.WeightUnitDisplay == "kg" ? T("kg") : T("gram"));
        }

        if (specificUnit is not null)
        {
            var quantity = product.Quantity;
            // Stock is shown in the specific unit by dividing by its conversion factor, for
            // example 12 / 6 = 2. A zero or negative factor shows 0 instead of dividing.
            return (specificUnit.ConversionFactor > 0m ? quantity / specificUnit.ConversionFactor : 0m, specificUnit.UnitName);
        }

        // With no box and no specific unit, the quantity is shown in the product's base unit, or
        // as "Piece" when no base unit name is set.
        return (product.Quantity, product.BaseUnitName ?? T("Piece"));
    }

    #region Cancellation & Routing

    /// <summary>
    /// Clears all staging fields back to their defaults. While an edit is in progress, it first
    /// puts the edited item back into the invoice.
    /// </summary>
    [RelayCommand]
    private void CancelStaging()
    {
        // Restore original item if editing
        if (_editingItem != null)
        {
            // The clamp keeps the insert position valid if the list has shrunk or the stored index
            // is -1. Example: a stored index of 5 with 3 items inserts at 3, the end of the list.
            // The Contains check stops the item from being inserted twice.
            var insertIndex = Math.Clamp(_editingOriginalListIndex, 0, InvoiceItems.Count);
            if (!InvoiceItems.Contains(_editingItem))
                InvoiceItems.Insert(insertIndex, _editingItem);
            // Clearing the edit marker here means a later Search adds a new item instead of
            // updating the old one.
            _editingItem = null;
            RecalculateTotals();
            OnPropertyChanged(nameof(HasItems));
        }

        StagedProduct = null;
        _stagedInvoiceItem = null;
        _selectedUnitInSelector = null;
        StagedSpecificUnitId = null;
        HasSpecificUnit = false;
        StagedQuickButton = null;
        StagedItemName = string.Empty;
        StagedImagePath = null;
        StagedThumbnail = null;
        StagedQuantityText = "0";
        StagedPriceType = PriceType.Retail;
        StagedUnitType = UnitType.Weight;
        StagedUnitPrice = 0m;
        _stagedOriginalBasePrice = null;
        _stagedLoyaltyMargin = 0m;
        StagedTotal = 0m;
        IsStagedPriceEntryMode = false;
        CanSellByWeight = false;
        CanSellByBox = false;
        HasStagedItem = false;
    }

    /// <summary>
    /// Commits the staged product. An inactive product is dropped with a full CancelStaging.
    /// Otherwise the call goes to the update path when an item is being edited, and to the add path
    /// when not.
    /// </summary>
    [RelayCommand]
    private async Task Search()
    {
        if (StagedProduct == null)
        {
            Console.WriteLine("Search called but StagedProduct is null");
            return;
        }

        // Block inactive products from being added
        if (!StagedProduct.IsActive)
        {
            Console.WriteLine($"Product '{StagedProduct.Name}' is inactive.");
            CancelStaging();
            return;
        }

        if (_editingItem != null)
            await UpdateItemInInvoice();
        else
            await AddToInvoice();
    }

    [RelayCommand]
    private async Task EditStagedUnitQuantity()
    {
        if (StagedProduct == null)
        {
            Console.WriteLine("EditStagedUnitQuantity called but StagedProduct is null");
            return;
        }

        // Box and weight-specific units get the auto-calculated weight/box editor,
        // not a tare-weight entry
        if (StagedUnitType is UnitType.Box or UnitType.Piece or UnitType.Liter || HasSpecificUnit)
        {
            await EditAutoWeightUnitQuantity();
            return;
        }

        // The quantity and unit type from GetSelectedUnitInfo are used here only in the log
        // message below.
        var (quantity, targetUnitType) = GetSelectedUnitInfo();
        // Use the already-calculated staged quantity
        var currentQty = ParseProductQuantity(StagedQuantityText);

        // Pre-populate the dialog with the current converted amount
        var currentWeightText = ConvertQuantityForUnitDisplay(currentQty, UnitType.Weight).ToString("0.######");
        var currentBoxText = ConvertQuantityForUnitDisplay(currentQty, UnitType.Box).ToString("0.######");

        var dialog = new ProductSearchDialogView(StagedProduct, currentWeightText, currentBoxText)
        {
            Title = $"عدل کمیت \"{StagedProduct.Name}\" برای فروش",
            CustomConfirmText = "ذخیره و رجوع"
        };

        // Focus is requested on the UI thread before the dialog is shown modally, so the quantity
        // field is ready for typing.
        await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() => dialog.FocusQuantitySearch());

        var confirmed = await dialog.ShowDialogAsync();

        // A cancelled dialog, or one with no selected product, leaves the staged quantity as it
        // was.
        if (confirmed is not true || dialog.SelectedProduct == null) return;

        Serilog.Log.Information($"Staged quantity updated via search dialog: {quantity} {targetUnitType} of {StagedProduct.Name}");

        // The text the cashier typed is applied to the staged item; the unit computed above plays
        // no part in this.
        ApplyWeightFromDialog(dialog.QuantityText);
    }

    [RelayCommand]
    private void SelectRetailPrice()
    {
        Serilog.Log.Information("Selected price type: Retail");
        StagedPriceType = PriceType.Retail;
    }

    [RelayCommand]
    private void SelectWholesalePrice()
    {
        Serilog.Log.Information("Selected price type: Wholesale");
        StagedPriceType = PriceType.Wholesale;
    }

    /// <summary>
    /// Switches staging to plain weight. Any specific unit is dropped, the item name goes back to
    /// the product name, and wholesale is allowed only if the product has it active. The price type
    /// is forced to Retail when wholesale is not allowed.
    /// </summary>
    [RelayCommand]
    private void StageByWeight()
    {
        Serilog.Log.Information("Selected unit type: Weight");
        StagedUnitType = UnitType.Weight;
        _selectedUnitInSelector = null;
        StagedSpecificUnitId = null;
        HasSpecificUnit = false;
        StagedItemName = StagedProduct?.Name ?? string.Empty;
        CanSelectWholesale = StagedProduct?.IsWholesaleActive ?? false;
        if (!CanSelectWholesale) StagedPriceType = PriceType.Retail;
        RecalculateTotalPrice();
        RefreshQuantityText();
        UpdateUnitOptionSelection();
    }

    /// <summary>
    /// Same steps as StageByWeight, but for the box unit. Any specific unit is cleared, so the box
    /// option is the one highlighted.
    /// </summary>
    [RelayCommand]
    private void StageByBox()
    {
        Serilog.Log.Information("Selected unit type: Box");
        StagedUnitType = UnitType.Box;
        _selectedUnitInSelector = null;
        StagedSpecificUnitId = null;
        HasSpecificUnit = false;
        StagedItemName = StagedProduct?.Name ?? string.Empty;
        CanSelectWholesale = StagedProduct?.IsWholesaleActive ?? false;
        if (!CanSelectWholesale) StagedPriceType = PriceType.Retail;
        RecalculateTotalPrice();
        RefreshQuantityText();
        UpdateUnitOptionSelection();
    }

    /// <summary>
    /// Stages a product-specific unit. StagedUnitType stays Weight, and HasSpecificUnit with
    /// StagedSpecificUnitId mark the finer unit. The item name adds the unit's display name, or its
    /// unit name when the display name is blank. Wholesale availability comes from the unit, not
    /// the product.
    /// </summary>
    [RelayCommand]
    private void StageBySpecificUnit(ProductUnit? unit)
    {
        if (unit == null || StagedProduct is null) return;

        Serilog.Log.Information("Selected specific unit: {UnitName} ({ConversionFactor})", unit.UnitName, unit.ConversionFactor);

        // Bypass SelectedUnit here! Set the more granular unit instead.
        _selectedUnitInSelector = unit;

        StagedSpecificUnitId = unit.Id;
        HasSpecificUnit = true;
        StagedUnitType = UnitType.Weight;
        StagedItemName = StagedProduct.Name + " - " + (string.IsNullOrWhiteSpace(unit.DisplayName) ? unit.UnitName : unit.DisplayName) + "";
        CanSelectWholesale = unit.IsWholesaleActive;
        if (!CanSelectWholesale) StagedPriceType = PriceType.Retail;
        RecalculateTotalPrice();
        RefreshQuantityText();
        UpdateUnitOptionSelection();
    }

    [RelayCommand]
    private void ToggleCartViewMode()
    {
    }

    /// <summary>
    /// Dispatches a unit option in this order: a specific unit first, then box, otherwise weight.
    /// Null options are ignored.
    /// </summary>
    [RelayCommand]
    private void SelectUnitOption(PosUnitOption? option)
    {
        if (option == null) return;

        // An explicit selection replaces free-form price typing; the entered
        // value must never carry over into the chosen unit.
        IsStagedPriceEntryMode = false;

        if (option.SpecificUnit != null)
            StageBySpecificUnit(option.SpecificUnit);
        else if (option.UnitType == UnitType.Box)
            StageByBox();
        else
            StageByWeight();

        UpdateUnitOptionSelection();
    }

    /// <summary>
    /// Updates the highlight flags. Specific-unit options match by unit id. Box and weight options
    /// are highlighted only when no specific unit is staged, so the weight option stays off while a
    /// specific unit (staged as Weight) is active.
    /// </summary>
    private void UpdateUnitOptionSelection()
    {
        if (StagedUnitOptions == null) return;

        foreach (var option in StagedUnitOptions)
        {
            if (option.SpecificUnit != null)
                option.IsSelected = StagedSpecificUnitId == option.SpecificUnit.Id;
            else if (option.UnitType == UnitType.Box)
                option.IsSelected = StagedUnitType == UnitType.Box && StagedSpecificUnitId == null;
            else
                option.IsSelected = StagedUnitType == UnitType.Weight && StagedSpecificUnitId == null;
        }
    }

    /// <summary>
    /// Keyboard-style use: records the quick button as staged and clears the add-after-staging flag
    /// before handing off.
    /// </summary>
    [RelayCommand]
    private async Task UseQuickDigitalButton(QuickButtonViewModel? quickButtonVm)
    {
        if (quickButtonVm == null) return;
        Serilog.Log.Information($"UseQuickDigitalButton: {quickButtonVm.Name}");
        StagedQuickButton = quickButtonVm;
        StagedProduct = null;
        _addToArabelleAfterStaging = false;
        await AddDigitalItemToArabelle(quickButtonVm);
    }

    /// <summary>
    /// Click use: sets the add-after-staging flag but, unlike the other two variants, does not set
    /// StagedQuickButton.
    /// </summary>
    [RelayCommand]
    private async Task UseQuickDigitalButtonByClick(QuickButtonViewModel? quickButtonVm)
    {
        if (quickButtonVm == null) return;
        Serilog.Log.Information($"UseQuickDigitalButtonByClick: {quickButtonVm.Name}");
        StagedProduct = null;
        _addToArabelleAfterStaging = true;
        await AddDigitalItemToArabelle(quickButtonVm);
    }

    /// <summary>
    /// Right-click use: same as the click path but also records the staged button and forces the
    /// digital item to be editable.
    /// </summary>
    [RelayCommand]
    private async Task UseQuickDigitalButtonByRightClick(QuickButtonViewModel? quickButtonVm)
    {
        if (quickButtonVm == null) return;
        Serilog.Log.Information($"UseQuickDigitalButtonByRightClick: {quickButtonVm.Name}");
        StagedQuickButton = quickButtonVm;
        StagedProduct = null;
        _addToArabelleAfterStaging = true;
        await AddDigitalItemToArabelle(quickButtonVm, forceEditable: true);
    }
    #endregion

    #region Arabelle Operations

    /// <summary>
    /// The permission check comes before the null check, so a user without removal rights always
    /// gets the denial toast. After removal, totals and HasItems are refreshed and focus goes back
    /// to the search box.
    /// </summary>
    [RelayCommand]
    private void RemoveFromInvoice(InvoiceItemViewModel? item)
    {
        if (!CanRemoveItem)
        {
            _notificationService.ShowToast(T("Permission Denied"), T("You do not have permission to remove items from invoice"), NotificationType.Error);
            return;
        }

        if (item is null) return;
        Serilog.Log.Information("[INVOICE-FLOW] Item '{ProductName}' removed from invoice", item.ProductName);
        InvoiceItems.Remove(item);
        RecalculateTotals();
        OnPropertyChanged(nameof(HasItems));
        WeakReferenceMessenger.Default.Send(new FocusSearchBoxMessage());
    }

    [RelayCommand]
    private async Task RemoveSelectedInvoiceItem(InvoiceItemViewModel? item)
    {
        // An explicit item argument takes priority; otherwise the current grid selection is used.
        var target = item ?? SelectedInvoiceItem;

        if (target is null)
        {
            Serilog.Log.Information("Remove selected invoice item ignored because no invoice item is selected");
            _notificationService.ShowToast("بدون انتخاب", "هیچ آیتمی در فاکتور انتخاب نشده");
            WeakReferenceMessenger.Default.Send(new FocusSearchBoxMessage());
            return;
        }

        if (!CanRemoveItem)
        {
            _notificationService.ShowToast(T("Permission Denied"), T("You do not have permission to remove items from invoice"), NotificationType.Error);
            WeakReferenceMessenger.Default.Send(new FocusSearchBoxMessage());
            return;
        }

        // The confirmation dialog shows the session's email, or its name if there is no email, or
        // a fixed placeholder.
        var confirmationDialog = new DeleteConfirmationDialogView(
            "تأیید حذف آیتم",
            "آیا از حذف آیتم انتخاب‌شده از فاکتور اطمینان دارید؟ این عمل قابل بازگشت نیست.",
            ActiveSession?.Email ?? ActiveSession?.Name ?? "نامشخص");

        var response = await confirmationDialog.ShowDialogAsync();
        // Every exit path, including a declined confirmation, sends focus back to the search box.
        if (response != true)
        {
            WeakReferenceMessenger.Default.Send(new FocusSearchBoxMessage());
            return;
        }

        InvoiceItems.Remove(target);
        RecalculateTotals();
        OnPropertyChanged(nameof(HasItems));
        WeakReferenceMessenger.Default.Send(new FocusSearchBoxMessage());
    }

    /// <summary>
    /// Opens the edit dialog for a normal line; "other" items are skipped. The item and its list
    /// position are stored first, so CancelStaging can put it back if the edit is abandoned.
    /// </summary>
    [RelayCommand]
    private async Task EditItemInInvoice(InvoiceItemViewModel? item)
    {
        if (item is null || item.IsOtherItem) return;

        _logger.Information($"[EDIT-INVOICE-ITEM] Editing invoice item '{item.ProductName}'");
        _editingItem = item;
        _editingOriginalListIndex = InvoiceItems.IndexOf(item);

        var dialog = new EditInvoiceItemDialogView(item) { };

        await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() => dialog.FocusQuantitySearch());

        var confirmed = await dialog.ShowDialogAsync();

        if (confirmed is bool bResult && bResult && dialog.UpdatedItem != null)
        {
            // When the dialog returns this exact quantity text, the edit becomes a removal request
            // instead of an update.
            if (dialog.QuantityText == "التير")
            {
                if (CanRemoveItem)
                {
                    // The edit marker is cleared before removal, so CancelStaging cannot insert
                    // the removed item again.
                    _editingItem = null;
                    RemoveFromInvoice(item);
                    return;
                }
                _notificationService.ShowToast(T("Permission Denied"), T("You do not have permission to remove items from invoice"), NotificationType.Error);
                _editingItem = null;
                return;
            }

            // Confirmed edits go to UpdateItemInInvoice, which receives the dialog's updated copy
            // of the item.
            await UpdateItemInInvoice(dialog.UpdatedItem);
        }
        else
        {
            _editingItem = null;
        }
        WeakReferenceMessenger.Default.Send(new FocusSearchBoxMessage());
    }

    /// <summary>
    /// Lowers the quantity by one only while it is above 1, so a line never drops below 1 this way.
    /// At 1 nothing happens: no log, no toast and no focus change. Example: 3 becomes 2 and totals
    /// are recalculated.
    /// </summary>
    [RelayCommand]
    private void DecrementItemQuantity(InvoiceItemViewModel? item)
    {
        if (item is null || item.IsOtherItem) return;

        var prev = item.Quantity;
        if (item.Quantity > 1)
        {
            item.Quantity -= 1;
            Serilog.Log.Information("[WEIGHT-FORMAT] DecrementItemQuantity: Reduced '{ProductName}' quantity from {Previous} to {Quantity}", item.ProductName, prev, item.Quantity);
            RecalculateTotals();
            ShowToast("کاهش تعداد", item.ProductName, item.Quantity, item.UnitPrice, item.Total);
            WeakReferenceMessenger.Default.Send(new FocusSearchBoxMessage());
        }
    }
    #endregion

    #region Context Menu Commands

    [RelayCommand]
    private async Task AddNoteButton()
    {
        // Any exception from the remote call, including one from building its argument, is shown
        // as an error toast instead of being thrown further.
        try
        {
            var btn = await RemoteApi.AddNoteToQuickBarAsync((int)ActiveSessionUserId.Value);

            if (btn != null)
            {
                // The null-conditional calls mean a missing manager or collection skips the local
                // add without error.
                QuickButtonManagerService?.QuickButtons?.Add(btn);
                _notificationService.ShowToast(
                    "افزودن اتی",
                    "ااتی به نوار اصلی تسریعه دادوشد",
                    NotificationType.Success);
            }
        }
        catch (Exception ex)
        {
            _notificationService.ShowToast("خطا", ex.Message, NotificationType.Error);
        }
    }
    #endregion

    #region Internal Logic

    /// <summary>
    /// Moves the first service-charge item to the end of the invoice. Only the first match is
    /// moved, and lists with 0 or 1 items are left alone.
    /// </summary>
    private void MovePinnedItemToEnd()
    {
        if (InvoiceItems == null || InvoiceItems.Count <= 1) return;

        var pinned = InvoiceItems.FirstOrDefault(i => i.IsServiceCharge);
        if (pinned is null) return;

        var index = InvoiceItems.IndexOf(pinned);
        if (index != InvoiceItems.Count - 1)
        {
            InvoiceItems.RemoveAt(index);
            InvoiceItems.Add(pinned);
        }
    }

    /// <summary>
    /// Full totals pipeline: move the pinned item to the end, sum the line totals, apply the
    /// discount, round, clamp at zero, then refresh labels, flags and command availability. Every
    /// add, remove or edit path depends on this to keep the displayed totals current.
    /// </summary>
    private void RecalculateTotals()
    {
        MovePinnedItemToEnd();

        var previousSubTotal = SubTotal;
        var previousTotal = Total;

        SubTotal = InvoiceItems.Sum(i => i.Total);

        decimal discount = 0m;
        decimal percentage = 0m;

        // A comma is accepted as the decimal separator and parsed with the invariant culture. Text
        // that cannot be parsed counts as no amount discount.
        if (decimal.TryParse((DiscountAmountText ?? "").Replace(",", ".").Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out var amount))
            discount = amount;

        // A positive percentage is added on top of any amount discount. Example: SubTotal 200,
        // amount 10 and 5% give 10 + 10 = 20.
        if (decimal.TryParse((DiscountPercentageText ?? "").Replace(",", ".").Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out var percent) && percent > 0)
        {
            discount += SubTotal * (percent / 100m);
            percentage = percent;
        }

        DiscountValue = Math.Round(discount, 2, MidpointRounding.AwayFromZero);

        var net = SubTotal - DiscountValue;
        // With rounding on, net is first brought to a whole number ("Up" uses the ceiling, "Down"
        // the floor, anything else rounds to nearest, away from zero), then optionally to a
        // multiple of the step. Example: 1234.4 rounds to 1234; with step 50, 1234/50 = 24.68, so
        // nearest gives 1250, Up gives 1250 and Down gives 1200.
        if (_isRoundingEnabled)
        {
            if (_roundingMode == "Up")
                net = Math.Ceiling(net);
            else if (_roundingMode == "Down")
                net = Math.Floor(net);
            else
                net = Math.Round(net, 0, MidpointRounding.AwayFromZero);

            if (_roundingStep > 1)
            {
                var steps = net / _roundingStep;
                if (_roundingStepMode == "Up")
                    net = Math.Ceiling(steps) * _roundingStep;
                else if (_roundingStepMode == "Down")
                    net = Math.Floor(steps) * _roundingStep;
                else
                    net = Math.Round(steps, 0, MidpointRounding.AwayFromZero) * _roundingStep;
            }

            Total = net;
        }
        else
        {
            // Without rounding, the total keeps two decimals.
            Total = Math.Round(net, 2, MidpointRounding.AwayFromZero);
        }

        // A discount larger than the subtotal would make the total negative; it is clamped to
        // zero.
        if (Total < 0) Total = 0;

        // Checkout availability is refreshed only after Total is final, so the command guards see
        // the new value.
        NotifyCheckoutCommandsChanged();

        Serilog.Log.Information(
            "Totals recalculated: SubTotal {SubTotal} (was {PreviousSubTotal}), Total {Total} (was {PreviousTotal}), Discount {Discount}",
            SubTotal, previousSubTotal, Total, previousTotal, DiscountValue);

        var discountLabel = IsLoyaltyDiscountApplied ? T("Loyalty Discount") : T("Discount");
        // The label shows the percentage only when a positive percentage was applied, for example
        // "Discount - 5%".
        DiscountLabelText = percentage > 0
            ? $"{discountLabel} - {percentage:0.##}%"
            : discountLabel;

        HasItems = InvoiceItems.Any();
        InvoiceItemCount = InvoiceItems.Count;
        OnPropertyChanged(nameof(HasItems));
        OnPropertyChanged(nameof(InvoiceItemCount));
        UpdateDiscountInputAvailability();
    }

    /// <summary>
    /// Both discount inputs are disabled when the invoice is empty or a loyalty discount is
    /// applied. Otherwise they exclude each other: any non-empty text other than "0" in one field
    /// disables the other.
    /// </summary>
    private void UpdateDiscountInputAvailability()
    {
        if (!HasItems)
        {
            IsDiscountAmountEnabled = false;
            IsDiscountPercentageEnabled = false;
            return;
        }

        if (IsLoyaltyDiscountApplied)
        {
            IsDiscountAmountEnabled = false;
            IsDiscountPercentageEnabled = false;
            return;
        }

        var hasAmount = !string.IsNullOrWhiteSpace(DiscountAmountText) && DiscountAmountText != "0";
        var hasPercentage = !string.IsNullOrWhiteSpace(DiscountPercentageText) && DiscountPercentageText != "0";
        IsDiscountAmountEnabled = !hasPercentage;
        IsDiscountPercentageEnabled = !hasAmount;
    }

    /// <summary>
    /// Cleans typed discount text. With rounding off, it keeps digits and the first dot, cuts the
    /// fraction to two digits, drops leading zeros and caps the length at 15. Example: "0012,345"
    /// becomes "0012.34" and then "12.34"; "00.5" becomes "0.5".
    /// </summary>
    private string SanitizeDiscountInput(string input)
    {
        if (string.IsNullOrWhiteSpace(input)) return string.Empty;

        var normalized = input.Replace(",", ".");

        if (!_isRoundingEnabled)
        {
            var cleaned = Regex.Replace(normalized, "[^0-9.]", "");
            var dotIndex = cleaned.IndexOf('.');
            if (dotIndex != -1)
            {
                var whole = cleaned.Substring(0, dotIndex);
                var fraction = cleaned.Substring(dotIndex + 1).Replace(".", "");
                if (fraction.Length > 2) fraction = fraction.Substring(0, 2);
                cleaned = whole + "." + fraction;
            }

            if (cleaned.StartsWith("0") && cleaned.Length > 1 && cleaned[1] != '.')
            {
                cleaned = cleaned.TrimStart('0');
                if (cleaned.StartsWith(".")) cleaned = "0" + cleaned;
            }

            if (cleaned.Length > 15) cleaned = cleaned.Substring(0, 15);
            return cleaned;
        }

        // With rounding on, only whole digits are kept, leading zeros are removed and the length
        // is capped at 12. For example "007,5" becomes "75", and an all-zero input gives an empty
        // string.
        var digits = Regex.Replace(normalized, "[^0-9]", "");
        digits = digits.TrimStart('0');
        if (digits.Length > 12)
            digits = digits.Length == 0 ? "0" : digits.Substring(0, 12);
        return digits;
    }

    /// <summary>
    /// Switches between retail and wholesale only when wholesale is allowed for the staged product
    /// or unit; otherwise the call does nothing.
    /// </summary>
    [RelayCommand]
    private void ToggleWholesaleMode()
    {
        if (CanSelectWholesale)
            StagedPriceType = StagedPriceType == PriceType.Retail ? PriceType.Wholesale : PriceType.Retail;
    }
    #endregion

    #region Markets

    /// <summary>
    /// Steps through the product's units in list order. With no specific unit staged, or one not
    /// found in the list, FindIndex gives -1 and the first unit is chosen. Moving past the last
    /// unit goes back to staging without a specific unit. Products with no units are left
    /// unchanged.
    /// </summary>
    [RelayCommand]
    private void CycleMarketToNextUnit()
    {
        if (StagedProduct is null) return;

        var units = StagedProduct.Units?.ToList();
        if (units is { Count: > 0 })
        {
            int currentIdx = -1;
            if (StagedSpecificUnitId.HasValue)
                currentIdx = units.FindIndex(u => u.Id == StagedSpecificUnitId.Value);

            int nextIdx = currentIdx + 1;
            if (nextIdx >= units.Count)
            {
                PrepareMarketStaging(StagedProduct, StagedThumbnail, null, StagedPriceType);
                return;
            }

            PrepareMarketStaging(StagedProduct, StagedThumbnail, units[nextIdx], StagedPriceType);
            return;
        }
    }

    /// <summary>
    /// Cash and digital checkout share the same CanExecute guard. The digital path also stops early
    /// unless EnsureDigitalPaymentsEnabled reports success.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanCheckoutCash))]
    private async Task CheckoutCash()
    {
        await ProcessCheckout(PaymentType.Cash, false);
    }

    [RelayCommand(CanExecute = nameof(CanCheckoutCash))]
    private async Task CheckoutDigital()
    {
        if (!await EnsureDigitalPaymentsEnabled()) return;

        await ProcessCheckout(PaymentType.TRANSFER, false);
    }
    #endregion

    #region Helpers & Sessions

    /// <summary>
    /// Debt checkout and invoice issuing both go through ProcessCheckoutWithCashChoice. Payment
    /// receipt shares the same guard but uses its own core routine.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanCheckoutDebt))]
    private async Task CheckoutDebt()
    {
        await ProcessCheckoutWithCashChoice();
    }

    [RelayCommand(CanExecute = nameof(CanCheckoutDebt))]
    private async Task ReceivePayment()
    {
        await ReceivePaymentCore();
    }

    /// <summary>
    /// Thin wrapper that passes its arguments straight to ProcessCheckoutCore.
    /// </summary>
    private async Task ProcessCheckout(
        PaymentType? paymentType,
        bool isDebt,
        bool isReceivingPayment = false)
    {
        await ProcessCheckoutCore(paymentType, isDebt, isReceivingPayment);
    }

    [RelayCommand]
    private async Task IssueInvoice()
    {
        await ProcessCheckoutWithCashChoice();
    }

    private async Task ProcessCheckoutWithCashChoice()
    {
        // No payment type is fixed here and the debt flag is set, so the core routine handles the
        // payment choice itself.
        await ProcessCheckoutCore(null, true, false, false);
    }

    /// <summary>
    /// The two continue commands differ only in the last flag they pass to LoadSuspendedInvoice.
    /// </summary>
    [RelayCommand]
    private Task ContinueSuspendedInvoice(Core.Entities.SuspendedInvoice suspended)
    {
        return LoadSuspendedInvoice(suspended, true, false);
    }

    [RelayCommand]
    private Task ContinueSuspendedInvoiceWithProduction(Core.Entities.SuspendedInvoice suspended)
    {
        return LoadSuspendedInvoice(suspended, true, true);
    }
    #endregion
}
