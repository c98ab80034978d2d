/*
 * Keeps the point-of-sale screen's note picker, order types, staged prices, table button and
 * kitchen-station send state in step with the invoice lines. In the note picker, choices are
 * filtered and toggled, then ConfirmNotes writes them onto the active invoice line and closes the
 * window. A handler on InvoiceItems re-checks the table button after every line change and stamps
 * the default order type on new lines. The record of what was sent to stations is kept in
 * _sentToStations and saved and restored through a JSON shape. ClearStationState and
 * ResetOrderState return all of this to an empty order.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Text.Json;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using JalneVik.Application.Stations;
using JalneVik.Core.Constants;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Messages;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.QuickButtons;

namespace JalneVik.Desktop.ViewModels.POS;

public partial class PosViewModel : ViewModelBase
{
    public bool HasNoteChoices => ShownNoteChoices.Count > 0;
    public bool HasNoteExtra => !string.IsNullOrEmpty(NoteExtraText);

    /// <summary>
    /// Matches a trimmed, case-insensitive substring against each choice's text, with null text
    /// treated as empty; a blank query shows every choice. A new collection replaces the old one
    /// rather than being edited in place.
    /// </summary>
    private void ApplyNoteFilter()
    {
        string query = (NoteSearchText ?? string.Empty).Trim();
        IEnumerable<NoteChoice> shown = query.Length != 0
            ? NoteChoices.Where(choice => (choice.Text ?? string.Empty).Contains(query, StringComparison.OrdinalIgnoreCase))
            : NoteChoices;
        ShownNoteChoices = new ObservableCollection<NoteChoice>(shown);
    }

    /// <summary>
    /// Sums the prices of selected choices across the whole list, not just the filtered view. Whole
    /// amounts drop decimals, so 5 shows as "5" and 2.5 as "2.50"; a total of zero or less clears
    /// the text.
    /// </summary>
    private void UpdateNoteExtraText()
    {
        decimal extra = NoteChoices.Where(choice => choice.IsSelected).Sum(choice => choice.Price);
        NoteExtraText = extra > decimal.Zero
            ? string.Format(L("Pos_NoteExtraFormat"),
                extra.ToString(extra % decimal.One == decimal.Zero ? "0" : "0.00", CultureInfo.CurrentCulture))
            : string.Empty;
    }

    [RelayCommand]
    private void ToggleNote(NoteChoice? choice)
    {
        if (choice != null)
            choice.IsSelected = !choice.IsSelected;
    }

    /// <summary>
    /// Looks only among the currently filtered choices, so a number hidden by the search returns
    /// false and toggles nothing.
    /// </summary>
    public bool ToggleNoteByNumber(int number)
    {
        NoteChoice? choice = ShownNoteChoices.FirstOrDefault(c => c.Number == number);
        if (choice == null) return false;
        choice.IsSelected = !choice.IsSelected;
        return true;
    }

    [RelayCommand]
    private void ConfirmNotes()
    {
        // With no line being edited, only the window flag is cleared; focus is not sent back to
        // the search box.
        InvoiceItemViewModel? item = _activeNoteItem;
        if (item == null)
        {
            IsNoteWindowOpen = false;
            return;
        }

        List<NoteChoice> selected = NoteChoices.Where(choice => choice.IsSelected).ToList();
        string freeNote = (FreeNoteText ?? string.Empty).Trim();
        // Preset texts keep the order of NoteChoices and the free note always comes last, e.g. "No
        // onion", "Extra cheese" and "well done" join to "No onion, Extra cheese, well done".
        List<string> parts = selected.Select(choice => choice.Text).ToList();
        if (freeNote.Length > 0)
            parts.Add(freeNote);

        item.PresetNoteIds = selected.Select(choice => choice.Id).ToList();
        item.FreeNote = freeNote.Length > 0 ? freeNote : null;
        item.Notes = parts.Count == 0 ? null : string.Join(", ", parts);
        // Extra price and cost come from preset choices only; the free-note detail added below
        // keeps default price and cost.
        item.NotesExtra = selected.Sum(choice => choice.Price);
        item.NotesCost = selected.Sum(choice => choice.Cost);
        item.NoteDetails = selected.Select(choice => new NoteDetail { Text = choice.Text, Price = choice.Price, Cost = choice.Cost }).ToList();
        if (freeNote.Length > 0)
            item.NoteDetails.Add(new NoteDetail { Text = freeNote });

        // Totals are recomputed before closing, because CloseNoteWindow clears _activeNoteItem.
        UpdateTotals();
        CloseNoteWindow();
    }

    [RelayCommand]
    private void CloseNoteWindow()
    {
        IsNoteWindowOpen = false;
        _activeNoteItem = null;
        WeakReferenceMessenger.Default.Send(new FocusSearchBoxMessage());
    }

    [RelayCommand]
    private void ShowNote(InvoiceItemViewModel? item)
    {
        // Lines with blank or whitespace-only notes open no viewer.
        if (item == null || string.IsNullOrWhiteSpace(item.Notes)) return;
        NoteViewTitle = item.ProductName;
        NoteViewText = item.Notes;
        IsNoteViewOpen = true;
    }

    [RelayCommand]
    private void CloseNoteView()
    {
        IsNoteViewOpen = false;
        WeakReferenceMessenger.Default.Send(new FocusSearchBoxMessage());
    }

    private static bool UsesOrderDetails => BusinessFeatures.Instance.UsesOrderDetails;

    public bool IsDefaultDineIn => DefaultOrderType == OrderTypes.DineIn;
    public bool IsDefaultTakeaway => DefaultOrderType == OrderTypes.Takeaway;
    public bool IsDefaultDelivery => DefaultOrderType == OrderTypes.Delivery;

    private void WirePosPlugs()
    {
        // Every add, remove or reset re-checks the table button, which can drop the selected table
        // once no dine-in line remains.
        InvoiceItems.CollectionChanged += (_, e) =>
        {
            OnPropertyChanged("AreNotesAllowedForTypes");
            RefreshTableButton();
            if (e.NewItems != null)              // الجلسة الجديدة تحمل النمط الافتراضي
                foreach (InvoiceItemViewModel entry in e.NewItems)
                    if (!entry.OrderTypeAssigned)
                    {
                        entry.OrderType = DefaultOrderType;
                        entry.OrderTypeAssigned = true;
                    }
        };
        RecomputeOrderSummary();
    }

    /// <summary>تبديل نمط الطلب الافتراضي (الترويسة).</summary>
    [RelayCommand]
    private void ChangeDefaultOrderType(string? type)
    {
        // A null or empty type leaves the current default unchanged.
        if (string.IsNullOrEmpty(type)) return; 

        DefaultOrderType = type;
    }

    [RelayCommand]
    private void CycleItemOrderType(InvoiceItemViewModel? item)
    {
        if (item == null) return;
        // The line stops following the header default, and the table button is re-checked because
        // the line may have left or joined dine-in.
        item.OrderType = OrderTypes.Next(item.OrderType);
        item.FollowsDefaultOrderType = false;
        RefreshTableButton();
    }

    /// <summary>
    /// Returns to dine-in and clears charges, station send history, the reserved number and the
    /// table in one step.
    /// </summary>
    private void ResetOrderState()
    {
        DefaultOrderType = OrderTypes.DineIn;
        AppliedCharges.Clear();
        ClearStationState();
        ClearSelectedTable();
    }

    private string? UniqueOrderType
    {
        get
        {
            if (!UsesOrderDetails) return null;
            List<string> types = InvoiceItems.Select(entry => entry.OrderType).Distinct().ToList();
            // Returns null when order details are off. With lines [DineIn, DineIn] the result is
            // DineIn, [DineIn, Takeaway] gives Mixed, and an empty invoice falls back to
            // DefaultOrderType.
            return types.Count == 1 ? types[0] : types.Count > 1 ? OrderTypes.Mixed : DefaultOrderType;
        }
    }

    private string? EntryModeValue(InvoiceItemViewModel entry) => UsesOrderDetails ? entry.OrderType : null;

    public DateTime LastTileMenuAt
    {
        get => _lastTileMenuAt;
        set => _lastTileMenuAt = value;
    }

    public bool IsTileMenuOpen
    {
        get => _isTileMenuOpen;
        set => _isTileMenuOpen = value;
    }

    private bool IsTileTapBlocked(QuickButtonViewModel tile)
    {
        // LastTileMenuAt is compared against UtcNow, so a menu closed at t blocks a tap at t+0.8s
        // but lets one through at t+1.5s.
        if (IsTileMenuOpen || (DateTime.UtcNow - LastTileMenuAt).TotalMilliseconds < 1200d)
            return true;
        // The sold-out check and its warning toast only apply when order details are in use.
        if (UsesOrderDetails && tile.IsSoldOut)
        {
            _dialogService.ShowToast(L("Pos_SoldOutTitle"), string.Format(L("Pos_SoldOutMessage"), tile.Name), NotificationType.Warning);
            return true;
        }
        return false;
    }

    public bool CanEditPrice => AllowPriceChange && CanChangePrice;

    public bool CanEditStagedPrice => CanEditPrice && !IsStagedPriceEntryMode;

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        // Any change to the price source also raises the dependent property, so bindings on it
        // refresh.
        if (e.PropertyName == "PriceSourceProperty")
            base.OnPropertyChanged("PriceDependentProperty");
    }

    private void SetEntryPriceDeposit(bool deposit)
    {
        AllowPriceChange = deposit;
        // Turning the option off drops the staged override and clears electronic overrides. The
        // filtered lines are copied with ToList before any of them is cleared.
        if (!deposit)
        {
            _stagedUnitPriceOverride = null;
            foreach (InvoiceItemViewModel item in InvoiceItems.Where(i => i.IsElectronicOverrideApplied).ToList())
                item.ClearPriceOverride();
        }
    }

    private void ApplyStagedTotal(string? totalText)
    {
        // Ignored while updates are suppressed or while staged prices are not editable.
        if (_suppressPriceUpdate || !CanEditStagedPrice) return;
        // Commas become dots, so "1,5" reads as 1.5. A quantity of zero or less stops here, which
        // also keeps the division below from dividing by zero.
        if (!decimal.TryParse((StagedQuantityText ?? string.Empty).Replace(",", ".").Trim(),
                System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture,
                out decimal quantity) || quantity <= 0)
            return;
        if (!decimal.TryParse((totalText ?? string.Empty).Replace(",", ".").Trim(),
                System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture,
                out decimal total) || total < 0) return;
        // Quantity 3 and total 10 give 3.33. If the staged price also rounds to 3.33, the override
        // is dropped instead of stored.
        decimal unit = Math.Round(total / quantity, 2);
        _stagedUnitPriceOverride = unit == Math.Round(StagedUnitPrice, 2) ? null : unit;
    }

    /// <summary>سعر قطعة الصنف المحضّر مع دفعة مفتوحة.</summary>
    private decimal StagedSaleUnitPrice => _stagedUnitPriceOverride ?? StagedUnitPrice;

    /// <summary>
    /// Note extras are hidden once a manual unit price is set or a weight unit is selected.
    /// </summary>
    private decimal ShownNotesExtra => _stagedUnitPriceOverride == null && !IsWeightUnitSelected ? _stagedNotesExtra : decimal.Zero;

    private string? OriginalInvoiceText()
    {
        // Gives the last sent table only when both names are set and differ exactly, e.g. sent to
        // "T4" and now on "T7" yields "T4".
        if (_lastSentTableName == null || SelectedTableName == null || string.Equals(_lastSentTableName, SelectedTableName, StringComparison.Ordinal))
            return null;
        return _lastSentTableName;
    }

    public bool HasReservedOrderNumber => ReservedOrderNumber.HasValue;

    public string ReservedOrderNumberText =>
        ReservedOrderNumber.HasValue ? "#" + ReservedOrderNumber.Value.ToString() : string.Empty;

    public bool ShowStationsButton => UsesOrderDetails && HasStations;

    /// <summary>
    /// Stations with empty line lists do not count as sent.
    /// </summary>
    public bool HasSentToStations => _sentToStations.Values.Any(lines => lines.Count > 0);

    public bool CanPrintToStations => HasInvoiceItems || HasSentToStations;

    private void NotifyStationState()
    {
        OnPropertyChanged("StationStateProperty");
        OnPropertyChanged("AreNotesAllowedForTypes");
    }

    [RelayCommand]
    private Task PrintToStations()
    {
        // When checkout is blocked nothing is sent and an already finished task is returned.
        if (!IsCheckoutBlocked())
            return SendToStationsAsync(false, true);
        return Task.CompletedTask;
    }

    private void MarkSentItems()
    {
        // Line keys from all stations are pooled. A line whose current signature appears anywhere
        // is marked fully sent at its present quantity, and every other line is reset to unsent.
        HashSet<string?> sent = _sentToStations.Values.SelectMany(lines => lines).Select(line => line.Key).ToHashSet();
        foreach (InvoiceItemViewModel item in InvoiceItems)
        {
            string signature = item.StationSignature;
            if (sent.Contains(signature))
            {
                item.SentQuantity = item.Quantity;
                item.SentSignature = signature;
            }
            else
            {
                item.SentQuantity = decimal.Zero;
                item.SentSignature = null;
            }
        }
    }

    private void ClearStationState()
    {
        _sentToStations.Clear();
        _lastSentTableName = null;
        ReservedOrderNumber = null;
        NotifyStationState();
    }

    private object CaptureStationState()
    {
        // These top-level names, ReservedOrderNumber, OriginalTableName and Stations with
        // StationId and Lines, are the ones RestoreStationState reads back.
        return new
        {
            ReservedOrderNumber,
            OriginalTableName = _lastSentTableName,
            Stations = _sentToStations.Select(pair => new { StationId = pair.Key, Lines = pair.Value })
        };
    }

    private void RestoreStationState(JsonElement state)
    {
        // Old state is wiped first, so a state with no Stations array leaves nothing marked as
        // sent.
        _sentToStations.Clear();
        _lastSentTableName = null;

        ReservedOrderNumber = state.TryGetProperty("ReservedOrderNumber", out JsonElement number)
            && number.ValueKind == JsonValueKind.Number
                ? number.GetInt32()
                : null;
        _lastSentTableName = state.TryGetProperty("OriginalTableName", out JsonElement table)
            && table.ValueKind == JsonValueKind.String
                ? table.GetString()
                : null;

        if (state.TryGetProperty("Stations", out JsonElement stations) && stations.ValueKind == JsonValueKind.Array)
        {
            foreach (JsonElement station in stations.EnumerateArray())
            {
                List<TicketLine> lines = [];
                // Lines, ProductId, Name, Quantity and StationId are read with GetProperty, which
                // throws when they are absent. Note, OrderType and CategoryId are optional and
                // become null when missing or of another kind.
                foreach (JsonElement line in station.GetProperty("Lines").EnumerateArray())
                {
                    int productId = line.GetProperty("ProductId").GetInt32();
                    string name = line.GetProperty("Name").GetString() ?? string.Empty;
                    decimal quantity = line.GetProperty("Quantity").GetDecimal();
                    string? notes = line.TryGetProperty("Note", out JsonElement notesValue)
                        && notesValue.ValueKind == JsonValueKind.String ? notesValue.GetString() : null;
                    string? signature = line.TryGetProperty("OrderType", out JsonElement signatureValue)
                        && signatureValue.ValueKind == JsonValueKind.String ? signatureValue.GetString() : null;
                    int? parentId = line.TryGetProperty("CategoryId", out JsonElement parentValue)
                        && parentValue.ValueKind == JsonValueKind.Number ? parentValue.GetInt32() : null;
                    lines.Add(new TicketLine(productId, name, quantity, notes, signature, parentId));
                }
                // A repeated StationId overwrites the earlier station's lines.
                _sentToStations[station.GetProperty("StationId").GetInt32()] = lines;
            }
        }

        NotifyStationState();
    }

    public bool HasSelectedTable => SelectedTableId.HasValue;

    /// <summary>
    /// A table is relevant when the default is dine-in or any single line is dine-in.
    /// </summary>
    private bool TableApplies => IsDefaultDineIn || InvoiceItems.Any(item => item.OrderType == OrderTypes.DineIn);

    public bool ShowTableButton => UsesOrderDetails && HasTables && TableApplies;

    private void RefreshTableButton()
    {
        // Switching the last dine-in line away under a non-dine-in default clears the chosen
        // table.
        if (!TableApplies && SelectedTableId.HasValue)
            ClearSelectedTable();
        OnPropertyChanged(nameof(ShowTableButton));
    }

    public string TableButtonText =>
        HasSelectedTable
            ? string.Format(L("Pos_TableButtonSelected"), SelectedTableName)
            : L("Pos_TableButtonEmpty");

    public string TableButtonAutomationName =>
        HasSelectedTable
            ? string.Format(L("Pos_TableButtonSelectedAutomation"), SelectedTableName)
            : L("Pos_TableButtonEmptyAutomation");

    /// <summary>
    /// Shows free tables against total tables, each summed over all picker floors.
    /// </summary>
    public string PickerFreeSummary =>
        string.Format(L("Pos_PickerFreeSummary"),
            PickerFloors.Sum(floor => floor.FreeCount),
            PickerFloors.Sum(floor => floor.TableCount));
}
