/*
 * Reprints the current sale's receipt, and loads the kitchen stations with the ticket plans for
 * them. RePrintReceipt stops early when the business does not use order details, in a suspended or
 * void context, with no items, or with no receipt printer. Otherwise it builds an unpaid Invoice
 * from the screen's current totals, customer and items and only hands it to the print service.
 * LoadStations resolves the station service on first use, maps categories to stations, and gathers
 * new ticket lines unless firedOnly. It passes these, with the lines already fired per station, to
 * StationTicketPlanner.Plan.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Stations;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Desktop.Models;
using JalneVik.Desktop.Services;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;


namespace JalneVik.Desktop.ViewModels.POS;

public partial class PosViewModel : ViewModelBase
{
    private async Task RePrintReceipt()
    {
        if (!BusinessFeatures.Instance.UsesOrderDetails) return;

        if (IsSuspendedContext || VoidMode) return;

        if (!InvoiceItems.Any())
        {
            _dialogService.ShowToast(L(eaa.fkk.bIo()), L(eaa.fkk.bII()), NotificationType.Warning);
            return;
        }

        if (!IsReceiptPrinterConfigured)
        {
            _dialogService.ShowToast(L(eaa.fkk.aGJ()), L(eaa.fkk.bCT()), NotificationType.Warning);
            return;
        }

        try
        {
            // A text that does not parse leaves discountPct at 0, so the percentage type is not
            // chosen.
            decimal.TryParse(DiscountPercentageText, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal discountPct);
            // Fixed loyalty rate plus a percent of SubTotal, rounded to cents; e.g. rate 5,
            // SubTotal 200, percent 10 gives 5 + 20 = 25.
            var loyaltyDisc = Math.Round(LoyaltyDiscountRate + SubTotal * (LoyaltyDiscountPercent / 100m), 2, MidpointRounding.AwayFromZero);
            // The loyalty part is taken out of DiscountValue so the invoice carries it separately;
            // e.g. 30 - 25 = 5, and a negative result becomes 0.
            var discValue   = Math.Max(0, DiscountValue - loyaltyDisc);
            // A percentage discount wins over a fixed amount when both are present.
            var discType    = discountPct > 0 ? DiscountType.Percentage
                            : discValue   > 0 ? DiscountType.FixedAmount
                            : DiscountType.None;
            var invoice = new Invoice
            {
                InvoiceNumber    = eaa.fkk.dum() + DateTime.Now.ToString(eaa.fkk.Ecw()),
                Date             = DateTime.Now,
                UserId           = _sessionService.CurrentUser?.Id ?? 0,
                CustomerId       = SelectedCustomer?.Id,
                Customer         = SelectedCustomer,
                User             = _sessionService.CurrentUser,
                SubTotal         = SubTotal,
                DiscountAmount   = discValue,
                DiscountPercentage = discountPct,
                DiscountType     = discType,
                LoyaltyDiscount  = loyaltyDisc,
                Total            = Total,
                PaymentType      = SelectedPaymentType,
                PaymentMethod    = SelectedPaymentMethod,
                AffectsCashDrawer = false,
                OrderType        = SelectedOrderType!.Type,
                TableName        = CurrentTableName,
                ExtraChargeAmount = ChargeAmount,
                ExtraChargeLabel = RevenueCenterLabel,
                ExtraChargeProfit = ExtraChargeProfit,
                Charges = EffectiveCharges().ToList(),
                Status           = InvoiceStatus.Issued,
                IsPaid           = false,
                Items            = InvoiceItems.Select(ToInvoiceItem).ToList(),
            };

            // Any failure here or in building the invoice is logged and shown as a friendly error
            // toast.
            await _printService.PrintReceiptAsync(invoice);
            _dialogService.ShowToast(L(eaa.fkk.aGJ()), L(eaa.fkk.bCU()), NotificationType.Success);
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, eaa.fkk.EcX());
            _dialogService.ShowToast(L(eaa.fkk.bIM()), _errorHandler.GetFriendlyMessage(ex), NotificationType.Error);
        }
    }

    private async Task<(List<Station> Stations, Dictionary<int, int?> CategoryToStation, List<TicketLine> Lines, List<StationTicketPlan> Plans)> LoadStations(bool firedOnly)
    {
        // Resolved once and kept; with no service registered, the station list is empty and
        // HasStations is false.
        _stationService ??= App.Services?.GetService(typeof(IStationService)) as IStationService;
        var stations = _stationService == null ? new List<Station>() : await _stationService.GetAllAsync(false);
        HasStations = stations.Count > 0;

        var categories = await _categoryService.GetAllAsync();
        // Categories without a station are left out of the map.
        var categoryToStation = categories
            .Where(c => c.StationId.HasValue)
            .ToDictionary(c => c.Id, c => c.StationId);

        // Cleared on every call, including firedOnly calls, which collect no new lines.
        _pendingTicketLines.Clear();
        var lines = firedOnly ? new List<TicketLine>() : await CollectTicketLinesAsync();

        // Each station's fired lines are passed as read-only lists.
        var fired = _firedLinesByStation.ToDictionary(kv => kv.Key, kv => (IReadOnlyList<TicketLine>)kv.Value);

        var plans = StationTicketPlanner.Plan(stations, categoryToStation, lines, fired, firedOnly);

        return (stations, categoryToStation, lines, plans);
    }
}
