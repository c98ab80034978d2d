/*
 * Prints station tickets for the current order and adds variants chosen in the picker.
 * SendToStationsAsync checks the table, loads per-station plans, adds note-only plans for stations
 * that already hold lines, reserves an order number, prints each plan, and records in
 * _sentToStations what each station now holds. RefreshStationTotalsIfNeededAsync reuses it in
 * refresh mode once something has been sent. AddVariantCardAsync resets the picker, stages the
 * chosen variant and then awaits AddItemAsync.
 */
using System;
using CommunityToolkit.Mvvm.Input;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalneVik.Application.Stations;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.Products;

namespace JalneVik.Desktop.ViewModels.POS;

public partial class PosViewModel : ViewModelBase
{
    /// <summary>
    /// Once something has already left for the stations, re-sends the tickets so the stations see the current state.
    /// No-op otherwise.
    /// </summary>
    private async Task RefreshStationTotalsIfNeededAsync()
    {
        if (HasSentToStations)
        {
            // With refreshOnly true, the table check and order-number reservation are skipped, and
            // notify true still shows the toasts.
            await SendToStationsAsync(true, true);
        }
    }

    /// <returns><c>true</c> when no station ticket failed to print; <c>false</c> otherwise.</returns>
    private async Task<bool> SendToStationsAsync(bool refreshOnly, bool notify)
    {
        // Without order details there is nothing to route, so this counts as success.
        if (!UsesOrderDetails)
        {
            return true;
        }

        try
        {
            // The table check runs only on a real send, and failing it stops before anything
            // prints.
            if (!refreshOnly && !await ValidateCheckoutAgainstTableAsync())
            {
                return false;
            }

            var (stations, quantitiesSent, added, plans) = await LoadStationPlansAsync(refreshOnly);
            if (stations.Count == 0)
            {
                if (notify)
                {
                    _dialogService.ShowToast(L(PosStrings.StationsUnavailableTitle), L(PosStrings.StationsUnavailable), NotificationType.Warning);
                }

                // Having no stations returns true rather than false, so callers treat it as
                // success after the warning.
                return true;
            }

            // A note also goes to every station that already holds part of this order, even with nothing new for it.
            var note = refreshOnly ? null : BuildStationNote();
            if (note is not null)
            {
                foreach (var station in stations)
                {
                    // A station gets a FreeForm plan with no added or cancelled lines only when it
                    // has no plan yet and its recorded sent lines are non-empty.
                    if (!plans.Any(p => p.Station.Id == station.Id)
                        && _sentToStations.TryGetValue(station.Id, out var sent) && sent.Count > 0)
                    {
                        plans.Add(new StationTicketPlan(station, StationTicketKind.FreeForm, [], []));
                    }
                }
            }

            if (plans.Count == 0)
            {
                if (notify)
                {
                    _dialogService.ShowToast(L(PosStrings.StationTicketTitle), L(PosStrings.StationTicketNothingNew), NotificationType.Information);
                }

                return true;
            }

            // The number is reserved once and then reused by later sends of the same order. A
            // refresh never reserves one, so it prints with whatever is already set, possibly
            // null.
            if (ReservedOrderNumber is null && !refreshOnly)
            {
                ReservedOrderNumber = await _invoiceService.ReserveOrderNumberAsync();
            }

            var storeName = _authService.CurrentUser?.FullName;

            var printed = new List<string>();
            var failed = new List<string>();
            foreach (var plan in plans)
            {
                // A refresh prints under the table of the last fully successful send, falling back
                // to the current selection.
                var table = refreshOnly ? _lastSentTableName ?? SelectedTableName : SelectedTableName;
                var ok = await _printService.PrintStationTicketAsync(
                    plan.Station,
                    plan.Kind,
                    plan.Added,
                    plan.Cancelled,
                    ReservedOrderNumber,
                    storeName,
                    UsesOrderDetails ? table : null,
                    note);

                if (ok)
                {
                    printed.Add(plan.Station.Name);
                    // Only stations that printed have their record replaced: it is emptied on
                    // refresh, otherwise rebuilt from added and quantitiesSent. Failed stations
                    // keep their previous record.
                    _sentToStations[plan.Station.Id] = refreshOnly
                        ? []
                        : StationTicketPlanner.LinesFor(plan.Station, added, quantitiesSent);
                }
                else
                {
                    failed.Add(plan.Station.Name);
                }
            }

            // The table name is remembered only when every station printed on a real send.
            if (failed.Count == 0 && !refreshOnly)
            {
                _lastSentTableName = SelectedTableName;
            }

            // This runs even after partial failure, once the loop has finished.
            MarkSentItems();
            NotifyStationState();

            if (printed.Count > 0 && notify)
            {
                _dialogService.ShowToast(
                    L(PosStrings.StationTicketTitle),
                    string.Format(L(PosStrings.StationTicketSentFormat), string.Join(", ", printed)),
                    NotificationType.Success);
            }

            if (failed.Count > 0)
            {
                _dialogService.ShowToast(
                    L(PosStrings.StationTicketTitle),
                    string.Format(L(PosStrings.StationTicketFailedFormat), string.Join(", ", failed)),
                    NotificationType.Error);
            }

            // A partial failure returns false even though the stations that printed were already
            // updated.
            return failed.Count == 0;
        }
        catch (Exception ex)
        {
            // Any exception, including one from reservation or printing, becomes a toast and a
            // false result.
            _dialogService.ShowToast(L(PosStrings.StationTicketTitle), _errorHandler.GetFriendlyMessage(ex), NotificationType.Error);
            return false;
        }
    }

    /// <summary>
    /// Add the variant chosen in the matrix picker.
    /// </summary>
    [RelayCommand]
    private async Task AddVariantCardAsync(VariantPickCard? card)
    {
        // Nothing changes when there is no card or no product is open in the picker.
        if (card is null || _variantPickerProduct is not { } product)
        {
            return;
        }

        // The price type is read before the picker state is cleared below.
        var priceType = _variantPickPriceType;
        IsVariantPickerOpen = false;
        _variantPickerProduct = null;
        VariantCards.Clear();

        StageVariant(product, card.Variant, priceType);
        BarcodeInput = string.Empty;
        SelectedSearchResult = null;
        // The status message shows the product and variant names and whether the wholesale or
        // retail price applied.
        StatusMessage = string.Format(L(I18n.VariantAddedFormat), product.Name + " · " + card.Variant.DisplayName,
            L(priceType == PriceType.Wholesale ? I18n.PriceWholesale : I18n.PriceRetail));
        await AddItemAsync();
    }
}
